/*
 * Turns raw helpdesk API replies into the typed completion results of the business-layer helpdesk
 * manager. Each public static task method passes its arguments to one shared HelpdeskSource,
 * awaits the reply and hands it to a matching private parser. Most parsers read the reply
 * dictionary only when the reply's Error is null. Any exception while reading is logged and turned
 * into a Parse CallError, which is written back onto the reply's Error before the result is built.
 * Message items are converted one by one through ParseHelpdeskMessage. The shared need-report flag
 * and error text are read through ParseCommonAttributes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Core.BL;
using Core.DL;
using Core.BL.Managers;


namespace Core.DAL
{
    using e = Translate.DAL.Translate;

    /// <summary>
    /// Used only through its static methods: the protected constructor and the private static
    /// instance mean one object, and one HelpdeskSource, serve every call made through this class.
    /// </summary>
    public class HelpdeskManager
    {
        protected HelpdeskManager() {
            // The source is created once here and reused by every task method through the static
            // instance; nothing in this class replaces it later.
            this.source = new HelpdeskSource();
        }

        /// <summary>
        /// Initialized with the type, so the source exists before the first static task method
        /// runs.
        /// </summary>
        private static HelpdeskManager instance = new HelpdeskManager();

        private HelpdeskSource source;

        /// <summary>
        /// Exact pattern for each message's creation date string: four-digit year, two-digit month
        /// and day, 24-hour time with seconds, no fraction or zone; any other shape makes
        /// ParseExact throw.
        /// </summary>
        private const String dateFormat = @"yyyy-MM-dd HH:mm:ss";

        #region Parsing
        /// <summary>
        /// Builds the add-message result. The messages dictionary stays null when the reply carried
        /// an error or parsing failed, and is empty rather than null when the reply simply has no
        /// items.
        /// </summary>
        private Core.BL.Managers.HelpdeskManager.AddMessageCompletedEventArgs ParseAddMessageCompleted(Core.DL.ApiCallCompletedEventArgs args)
        {
            Dictionary<long, HelpdeskMessage> messages = null;
            bool ok = false;
            String errorInfo = "";

            if (args.Error == null)
            {
                try
                {
                    messages = new Dictionary<long, HelpdeskMessage>();

                    // ok receives the need-report flag here, not a success flag, and errorInfo the
                    // optional error text; both keep false and empty when those fields are absent.
                    ParseCommonAttributes(args, out ok, out errorInfo);

                    // Items are optional: without them the result carries the empty dictionary
                    // created above.
                    if (BaseParser.HasOptionalAttribute(args.Reply, e.ParameterItems, typeof(Dictionary<String, Object>), e.Url))
                    {
                        foreach (var entry in (args.Reply[e.ParameterItems] as Dictionary<String, Object>))
                        {
                            // Per-item path passed to the attribute checks for their error
                            // messages, so a failure names the offending key.
                            String entryUrl = String.Format(e.UrlItem, entry.Key);

                            long key;
                            // Keys must be numeric strings; a key such as "abc" throws, and the
                            // catch below turns that into a parse error for the whole reply.
                            if (!long.TryParse(entry.Key, out key))
                            {
                                throw new Exception(e.ErrorParsingResponse + entry.Key);
                            }

                            if (!(entry.Value is Dictionary<String, Object>))
                            {
                                throw new Exception(String.Format(e.MessageItemMustBeOfKindDictionaryFoundInstead, entry.Key, entry.Value.GetType()));
                            }

                            // Add throws if two keys parse to the same number, for example "07"
                            // and "7", which also ends up as a parse error.
                            messages.Add(key, ParseHelpdeskMessage(entry.Value as Dictionary<String, Object>, entryUrl));
                        }

                        // Rebuilds the dictionary from the values ordered by creation timestamp,
                        // ties broken by Id, and rekeys it by each message's own Id instead of the
                        // reply key. Example: key 9 with timestamp 200 and key 4 with timestamp
                        // 100 are re-added as 4, then 9. ToDictionary throws if two messages share
                        // an Id.
                        messages = messages.Values.OrderBy(a => a.CreationTimestamp).ThenBy(a => a.Id).ToDictionary(a => a.Id);
                    }
                }
                catch (Exception ex)
                {
                    Logging.Error(ex.Message);
                    // The failure is written onto the incoming args, so the returned result
                    // carries it; ok and errorInfo keep whatever ParseCommonAttributes had already
                    // set.
                    args.Error = new CallError(CallError.ErrorTypes.Parse, (long)ParseErrorCodes.MessageStructureError, args.Url, ex.Message);
                    messages = null;
                }
            }

            return new Core.BL.Managers.HelpdeskManager.AddMessageCompletedEventArgs(messages, ok, errorInfo, args.Error);
        }

        /// <summary>
        /// Converts one reply item to a HelpdeskMessage. Id, status, text, creation date string and
        /// creation timestamp are checked against their expected types first, and the casts below
        /// rely on those checks; the username is optional.
        /// </summary>
        private HelpdeskMessage ParseHelpdeskMessage(Dictionary<String, Object> item, String url)
        {
            BaseParser.CheckAttribute(item, e.ParameterHelpdeskMessageId, typeof(long), url);
            BaseParser.CheckAttribute(item, e.ParameterStatus, typeof(long), url);
            BaseParser.CheckAttribute(item, e.ParameterMessage, typeof(string), url);
            BaseParser.CheckAttribute(item, e.ParameterCreationDate, typeof(string), url);
            BaseParser.CheckAttribute(item, e.ParameterCreationTimestamp, typeof(long), url);

            // The cast to the enum does not validate: a status number with no matching member
            // still yields that numeric value.
            HelpdeskMessage.StatusEnum status = (HelpdeskMessage.StatusEnum)((long)item[e.ParameterStatus]);

            // Culture-invariant exact parse with dateFormat; a mismatch throws FormatException,
            // which the calling parser's catch reports as a parse error.
            System.DateTime creationDate = System.DateTime.ParseExact(Convert.ToString(item[e.ParameterCreationDate]),
                HelpdeskManager.dateFormat, System.Globalization.CultureInfo.InvariantCulture);

            HelpdeskMessage result = new HelpdeskMessage((long)item[e.ParameterHelpdeskMessageId],
                status, Convert.ToString(item[e.ParameterMessage]), creationDate, (long)item[e.ParameterCreationTimestamp]);

            if (BaseParser.HasOptionalAttribute(item, e.ParameterUsername, typeof(string), url))
            {
                result.Username = Convert.ToString(item[e.ParameterUsername]);
            }

            return result;
        }

        /// <summary>
        /// Same item handling as ParseAddMessageCompleted, plus a UserInfo built from the dialog id
        /// and display name; on any parse failure both messages and user are cleared to null.
        /// </summary>
        private Core.BL.Managers.HelpdeskManager.ListMessagesCompletedEventArgs ParseListMessages(Core.DL.ApiCallCompletedEventArgs args)
        {
            Dictionary<long, HelpdeskMessage> messages = null;
            UserInfo user = null;
            
            bool ok = false;
            String errorInfo = "";

            if (args.Error == null)
            {
                try
                {
                    ParseCommonAttributes(args, out ok, out errorInfo);

                    BaseParser.CheckAttribute(args.Reply, e.ParameterDialogId, typeof(long), e.Url);
                    // Only the dialog id is type-checked; the display name is turned into text by
                    // Convert.ToString, and the third constructor argument is fixed at -1.
                    user = new UserInfo((long)args.Reply[e.ParameterDialogId],
                        Convert.ToString(args.Reply[e.ParameterDisplayName]), -1);
                    
                    messages = new Dictionary<long, HelpdeskMessage>();

                    if (BaseParser.HasOptionalAttribute(args.Reply, e.ParameterItems, typeof(Dictionary<String, Object>), e.Url))
                    {
                        foreach (var entry in (args.Reply[e.ParameterItems] as Dictionary<String, Object>))
                        {
                            String entryUrl = String.Format(e.UrlItem, entry.Key);

                            long key;
                            if (!long.TryParse(entry.Key, out key))
                            {
                                throw new Exception(e.ErrorParsingResponse + entry.Key);
                            }

                            if (!(entry.Value is Dictionary<String, Object>))
                            {
                                throw new Exception(String.Format(e.MessageItemMustBeOfKindDictionaryFoundInstead, entry.Key, entry.Value.GetType()));
                            }

                            messages.Add(key, ParseHelpdeskMessage(entry.Value as Dictionary<String, Object>, entryUrl));
                        }

                        messages = messages.Values.OrderBy(a => a.CreationTimestamp).ThenBy(a => a.Id).ToDictionary(a => a.Id);
                    }
                }
                catch (Exception ex)
                {
                    Logging.Error(ex.Message);
                    args.Error = new CallError(CallError.ErrorTypes.Parse, (long)ParseErrorCodes.MessageStructureError, args.Url, ex.Message);
                    messages = null;
                    user = null;
                }
            }

            return new Core.BL.Managers.HelpdeskManager.ListMessagesCompletedEventArgs(messages, user, ok, errorInfo, args.Error);
        }

        /// <summary>
        /// Parses the authorization reply. The need-report flag goes to needReport and the error
        /// text to text, while ok comes from the required authorized flag; dialog id, user id and
        /// group are required longs.
        /// </summary>
        private Core.BL.Managers.HelpdeskManager.AuthorizeCompletedEventArgs Authorize(Core.DL.ApiCallCompletedEventArgs args)
        {
            bool ok = false;
            long parentId = -1;
            long uid = -1;
            long group = -1;
            Dictionary<long, HelpdeskMessage> messages = null;
            bool needReport = false;
            string text = "";

            if (args.Error == null)
            {
                try
                {
                    ParseCommonAttributes(args, out needReport, out text);

                    BaseParser.CheckAttribute(args.Reply, e.ParameterAuthorized, typeof(bool), e.Url);
                    BaseParser.CheckAttribute(args.Reply, e.ParameterDialogId, typeof(long), e.Url);
                    BaseParser.CheckAttribute(args.Reply, e.ParameterUserId, typeof(long), e.Url);
                    BaseParser.CheckAttribute(args.Reply, e.ParameterGroup, typeof(long), e.Url);

                    ok = (bool)args.Reply[e.ParameterAuthorized];
                    uid = (long)args.Reply[e.ParameterDialogId];
                    parentId = (long)args.Reply[e.ParameterUserId];
                    group = (long)args.Reply[e.ParameterGroup];

                    // Unlike the other message parsers, messages stays null when items are absent,
                    // and after filling it is neither reordered nor rekeyed by message Id, so its
                    // keys are the parsed reply keys.
                    if (BaseParser.HasOptionalAttribute(args.Reply, e.ParameterItems, typeof(Dictionary<String, Object>), e.Url)) {
                        messages = new Dictionary<long, HelpdeskMessage>();

                        foreach (var entry in (args.Reply[e.ParameterItems] as Dictionary<String, Object>))
                        {
                            String entryUrl = String.Format(e.UrlItem, entry.Key);

                            long key;
                            if (!long.TryParse(entry.Key, out key))
                            {
                                throw new Exception(e.ErrorParsingResponse + entry.Key);
                            }

                            if (!(entry.Value is Dictionary<String, Object>))
                            {
                                throw new Exception(String.Format(e.MessageItemMustBeOfKindDictionaryFoundInstead, entry.Key, entry.Value.GetType()));
                            }

                            messages.Add(key, ParseHelpdeskMessage(entry.Value as Dictionary<String, Object>, entryUrl));
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logging.Error(ex.Message);
                    args.Error = new CallError(CallError.ErrorTypes.Parse, (long)ParseErrorCodes.MessageStructureError, args.Url, ex.Message);
                    // Only ok and uid are reset on failure; parentId, group and any messages
                    // already collected are returned as they stood, together with the parse error.
                    ok = false;
                    uid = -1;
                }
            }
            return new Core.BL.Managers.HelpdeskManager.AuthorizeCompletedEventArgs(ok, uid, parentId, group, messages, needReport, text, args.Error);
        }

        /// <summary>
        /// Reads the two optional fields the replies share: the need-report flag into ok and the
        /// error text into errorInfo. Both outputs are assigned first, so callers get false and
        /// empty when the fields are missing.
        /// </summary>
        private void ParseCommonAttributes(Core.DL.ApiCallCompletedEventArgs args, out bool ok, out String errorInfo)
        {
            ok = false;
            errorInfo = "";

            if (BaseParser.HasOptionalAttribute(args.Reply, e.ParameterNeedReport, typeof(bool), e.Url))
            {
                ok = (bool)(args.Reply[e.ParameterNeedReport]);
            }

            if (BaseParser.HasOptionalAttribute(args.Reply, e.ParameterErrorInfo, typeof(String), e.Url))
            {
                errorInfo = Convert.ToString(args.Reply[e.ParameterErrorInfo]);
            }
        }

        /// <summary>
        /// Parses the call-operators reply: the ok flag is required, the group list optional.
        /// Groups stays null when absent, and also when ParseHelpdeskMessageGroupList fails,
        /// because that helper handles its own errors and returns null without setting args.Error.
        /// </summary>
        private Core.BL.Managers.HelpdeskManager.CallOperatorsCompletedEventArgs CallOperators(Core.DL.ApiCallCompletedEventArgs args)
        {
            bool ok = false;
            String errorInfo = "";
            bool needReport = false;

            List<HelpdeskMessageGroup> groups = null;
            
            if (args.Error == null)
            {
                try
                {
                    ParseCommonAttributes(args, out needReport, out errorInfo);

                    BaseParser.CheckAttribute(args.Reply, e.ParameterOk, typeof(bool), e.Url);
                    ok = (bool)args.Reply[e.ParameterOk];

                    if (BaseParser.HasOptionalAttribute(args.Reply, e.ParameterGroups, typeof(List<Object>), e.Url))
                    {
                        groups = ParseHelpdeskMessageGroupList(args.Reply[e.ParameterGroups] as List<Object>);
                    }
                }
                catch (Exception ex)
                {
                    Logging.Error(ex.Message);
                    // needReport is not reset here, so a flag read before the failure is still
                    // returned.
                    ok = false;
                    errorInfo = "";
                    args.Error = new CallError(CallError.ErrorTypes.Parse, (long)ParseErrorCodes.MessageStructureError, args.Url, ex.Message);
                }
            }

            // Groups is set through an object initializer because the constructor does not take
            // it.
            return new Core.BL.Managers.HelpdeskManager.CallOperatorsCompletedEventArgs(ok, needReport, errorInfo, args.Error)
            {
                Groups = groups
            };
        }

        /// <summary>
        /// Each list element must be a dictionary holding numeric id and order and a name; any cast
        /// failure or missing key is logged, and the whole list becomes null rather than a partial
        /// list.
        /// </summary>
        private List<HelpdeskMessageGroup> ParseHelpdeskMessageGroupList(List<Object> list)
        {
            try
            {
                List<HelpdeskMessageGroup> result = new List<HelpdeskMessageGroup>();
                foreach (Object item in list)
                {
                    result.Add(new HelpdeskMessageGroup((long)(item as Dictionary<string, object>)[e.ParameterId],
                        (long)(item as Dictionary<string, object>)[e.ParameterOrder],
                        Convert.ToString((item as Dictionary<string, object>)[e.ParameterName])));
                }

                // Stable sort by Order: elements with orders 3, 1, 3 come out as 1, 3, 3, the two
                // 3s keeping their reply order.
                return result.OrderBy(a => a.Order).ToList();
            }
            catch (Exception ex)
            {
                Logging.Error(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// The exists flag is required and checked first, while ok and info are optional. The
        /// common attributes are read last, so a failure before them leaves needReport false.
        /// </summary>
        private Core.BL.Managers.HelpdeskManager.SendMailCompletedEventArgs SendMail(Core.DL.ApiCallCompletedEventArgs args)
        {
            bool ok = false, exists = false, needReport = false;
            string info = "", errorInfo = "";

            if (args.Error == null)
            {
                try
                {
                    BaseParser.CheckAttribute(args.Reply, e.ParameterExists, typeof(bool), e.Url);
                    if (BaseParser.HasOptionalAttribute(args.Reply, e.ParameterOk, typeof(bool), e.Url))
                    {
                        ok = (bool)(args.Reply[e.ParameterOk]);
                    }

                    if (BaseParser.HasOptionalAttribute(args.Reply, e.ParameterInfo, typeof(String), e.Url))
                    {
                        info = Convert.ToString(args.Reply[e.ParameterInfo]);
                    }

                    exists = (bool)(args.Reply[e.ParameterExists]);
                    ParseCommonAttributes(args, out needReport, out errorInfo);
                }
                catch (Exception ex)
                {
                    Logging.Error(ex.Message);
                    // needReport and info are not reset, so either may still hold values read
                    // before the failure.
                    errorInfo = "";
                    exists = false;
                    ok = false;
                    args.Error = new CallError(CallError.ErrorTypes.Parse, (long)ParseErrorCodes.MessageStructureError, args.Url, ex.Message);
                }
            }

            return new Core.BL.Managers.HelpdeskManager.SendMailCompletedEventArgs(exists, ok, info, needReport, errorInfo, args.Error);
        }

        /// <summary>
        /// Only forwards the transport or call error; the reply body is not read.
        /// </summary>
        private Core.BL.Managers.HelpdeskManager.CloseDialogCompletedEventArgs CloseDialog(Core.DL.ApiCallCompletedEventArgs args)
        {
            return new Core.BL.Managers.HelpdeskManager.CloseDialogCompletedEventArgs(args.Error);
        }

        /// <summary>
        /// Reads only the common attributes: ok holds the need-report flag and errorInfo the
        /// optional text.
        /// </summary>
        private Core.BL.Managers.HelpdeskManager.HistoryRequestCompletedEventArgs HistoryRequest(Core.DL.ApiCallCompletedEventArgs args)
        {
            String errorInfo = "";
            bool ok = false;

            if (args.Error == null)
            {
                try
                {
                    ParseCommonAttributes(args, out ok, out errorInfo);
                }
                catch (Exception ex)
                {
                    Logging.Error(ex.Message);
                    args.Error = new CallError(CallError.ErrorTypes.Parse, (long)ParseErrorCodes.MessageStructureError, args.Url, ex.Message);
                }
            }

            return new Core.BL.Managers.HelpdeskManager.HistoryRequestCompletedEventArgs(ok, errorInfo, args.Error);
        }

        /// <summary>
        /// Each public entry point pairs one source call with its parser: it awaits the source
        /// task, then parses synchronously on the shared instance. The token is passed to the
        /// source only, so cancellation cannot interrupt parsing.
        /// </summary>
        public static async Task<Core.BL.Managers.HelpdeskManager.AddMessageCompletedEventArgs> AddMessageTaskAsync(CancellationToken token, long id,
            long accessToken, string message, long timestamp, String deviceId, String LangIso3)
        {
            var response = await instance.source.AddMessageTask(token, id, accessToken, message, timestamp, deviceId, LangIso3);
            return instance.ParseAddMessageCompleted(response);
        }

        public static async Task<Core.BL.Managers.HelpdeskManager.ListMessagesCompletedEventArgs> ListMessagesTaskAsync(CancellationToken token, long id,
            long accessToken, long md, String deviceId, String langIso3)
        {
            var response = await instance.source.ListMessagesTask(token, id, accessToken, md, deviceId, langIso3);
            return instance.ParseListMessages(response);
        }
        #endregion

        /// <summary>
        /// uid is nullable and passed to the source unchanged.
        /// </summary>
        public static async Task<Core.BL.Managers.HelpdeskManager.AuthorizeCompletedEventArgs> AuthorizeTask(
            CancellationToken token, String login, Nullable<long> uid, long group, String message, String deviceId, String langIso3)
        {
            var response = await instance.source.AuthorizeTask(token, login, uid, group, message, deviceId, langIso3);
            return instance.Authorize(response);
        }

        /// <summary>
        /// Needs no dialog id or access token, only the device id and language.
        /// </summary>
        public static async Task<Core.BL.Managers.HelpdeskManager.CallOperatorsCompletedEventArgs> CallOperatorsTask(
            CancellationToken token, String deviceId, String langIso3)
        {
            var response = await instance.source.CallOperatorsTask(token, deviceId, langIso3);
            return instance.CallOperators(response);
        }

        /// <summary>
        /// Both group and the nullable uid are passed to the source unchanged.
        /// </summary>
        public static async Task<Core.BL.Managers.HelpdeskManager.SendMailCompletedEventArgs> SendMailTask(
            CancellationToken token, String message, String email, String username, long group, Nullable<long> uid, String deviceId, String langIso3)
        {
            var response = await instance.source.SendMailTask(token, message, email, username, group, uid, deviceId, langIso3);
            return instance.SendMail(response);
        }

        /// <summary>
        /// The result is built from the error alone, so a null error is the only sign of success.
        /// </summary>
        public static async Task<Core.BL.Managers.HelpdeskManager.CloseDialogCompletedEventArgs> CloseDialogTaskAsync(CancellationToken token,
            long id, long accessToken, String deviceId, String LangIso3)
        {
            var response = await instance.source.CloseDialogTask(token, id, accessToken, deviceId, LangIso3);
            return instance.CloseDialog(response);
        }

        /// <summary>
        /// The email is passed to the source; the reply is read only for the common attributes.
        /// </summary>
        public static async Task<Core.BL.Managers.HelpdeskManager.HistoryRequestCompletedEventArgs> HistoryRequestTaskAsync(
            CancellationToken token, long id, long accessToken, String email, String deviceId, String LangIso3)
        {
            var response = await instance.source.HistoryRequestTask(token, id, accessToken, email, deviceId, LangIso3);
            return instance.HistoryRequest(response);
        }
    }
}
