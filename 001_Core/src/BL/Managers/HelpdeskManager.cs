/*
 * Keeps one helpdesk chat session in static state and wraps the data-access helpdesk calls with
 * it. AuthorizeTaskAsync stores the user id and token that AddMessageTaskAsync,
 * ListMessagesTaskAsync, CloseDialogTaskAsync and HistoryRequestTaskAsync then send, and these
 * four return an AuthorizationRequired error without calling the server until that has happened.
 * Messages returned by the server are merged into the shared Messages collection, and the newest
 * creation timestamp seen is kept so it can be passed back on later calls. Most results also
 * report a ban state, which ProcessBoundOperation copies into static fields, raising an event when
 * it changes. CloseDialogTaskAsync resets the session through Clear.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

using Core.DL;
using System.Linq;
using System.Collections.ObjectModel;
using Core.DAL;

namespace Core.BL.Managers
{
    public static class HelpdeskManager
    {
        const bool fakeOperatorsGroups = false;

        #region data

        #region user information

        /// <summary>
        /// Session token from the last successful authorization; Clear sets it to 0, and it is sent
        /// along with the user id on every authorized call.
        /// </summary>
        static long token;
        /// <summary>
        /// Current user; Clear replaces it with an Id of -1, which makes IsAuthorized return false
        /// until AuthorizeTaskAsync succeeds.
        /// </summary>
        static UserInfo userinfo;

        #endregion

        #region restriction information

        /// <summary>
        /// Last ban state reported by a successful call; it changes only inside
        /// ProcessBoundOperation.
        /// </summary>
        static bool isBanned;
        static string bannedMessage;

        public delegate void BannedStateChangedHandler(bool isBanned, string bannedMessage);

        /// <summary>
        /// Starts with an empty delegate, so ProcessBoundOperation can raise it with no null check
        /// even when nothing has subscribed.
        /// </summary>
        public static event BannedStateChangedHandler BannedStateChangedChanged = delegate { };

        #endregion

        /// <summary>
        /// Highest CreationTimestamp among the messages received so far, and the value passed to
        /// the server when adding or listing. For example, at 100, a reply holding timestamps 90,
        /// 150 and 120 leaves it at 150.
        /// </summary>
        static long lastMessageTimeStamp;
        /// <summary>
        /// Sent with every data-access call in this class; nothing here assigns it, so callers set
        /// it before making calls.
        /// </summary>
        public static string deviceId;

        static ObservableCollection<HelpdeskMessage> messages;

        public delegate void MessagesChangedHandler();

        /// <summary>
        /// Raised only by ListMessagesTaskAsync, and only when the server returned at least one
        /// message. Adding a message or authorizing does not raise it.
        /// </summary>
        public static event MessagesChangedHandler MessagesChanged = delegate { };

        public static ObservableCollection<HelpdeskMessage> Messages
        {
            get { return HelpdeskManager.messages; }
            // The setter swaps the whole collection, so code holding the previous instance will
            // not see later additions.
            set { HelpdeskManager.messages = value; }
        }

        #region operator groups

        static List<HelpdeskMessageGroup> groups;

        /// <summary>
        /// Filled by CallOperatorsTaskAsync with the groups from its result.
        /// </summary>
        public static List<HelpdeskMessageGroup> Groups
        {
            get { return HelpdeskManager.groups; }
            set { HelpdeskManager.groups = value; }
        }

        #endregion

        #endregion

        public static UserInfo UserInfo
        {
            get { return HelpdeskManager.userinfo; }
        }

        /// <summary>
        /// Resets the user, token, timestamp high-water mark and message list together. It is
        /// called by the static constructor and by CloseDialogTaskAsync, and it leaves the ban
        /// state as it is.
        /// </summary>
        static void Clear() // call it only prior to login. Do not call it afterwards as local messages will be removed!
        {
            userinfo = new UserInfo(-1, "", -1);
            token = 0;
            lastMessageTimeStamp = 0;
            Messages = new ObservableCollection<HelpdeskMessage>();
        }

        #region initialization

        /// <summary>
        /// Runs once before the first use of the class, so the state starts signed out with an
        /// empty message list and no ban.
        /// </summary>
        static HelpdeskManager()
        {
            Clear();
            isBanned = false;
            bannedMessage = "";
        }

        public static bool IsAuthorized()
        {
            // Id is -1 after Clear, so this is false until AuthorizeTaskAsync stores the id the
            // server returned.
            return HelpdeskManager.userinfo.Id > 1;
        }

        public static bool IsBanned()
        {
            return isBanned;
        }

        public static string BannedMessage()
        {
            return bannedMessage;            
        }

        /// <summary>
        /// Copies the ban flag and message from a result, but only when the call had no error and
        /// the flag differs from the stored one. If the flag is unchanged, a new message is ignored
        /// and no event fires. A failed call never clears a ban.
        /// </summary>
        static void ProcessBoundOperation(CommonHelpdeskOperationCompletedEventArgs e)
        {
            if (e.Error == null)
            {
                if (isBanned != e.IsUserBanned)
                {
                    isBanned = e.IsUserBanned;
                    bannedMessage = e.BannedMessage;
                    BannedStateChangedChanged(isBanned, bannedMessage);
                }
            }            
        }

        #endregion

        #region operations

        /// <summary>
        /// Base result for calls whose reply reports the ban state, so ProcessBoundOperation can
        /// read any of them.
        /// </summary>
        public class CommonHelpdeskOperationCompletedEventArgs : BaseApiCallCompletedEventArgs
        {
            public string BannedMessage;
            public bool IsUserBanned;

            public CommonHelpdeskOperationCompletedEventArgs(bool banned, string message, CallError error)
                : base(error)
            {
                this.BannedMessage = message;
                this.IsUserBanned = banned;
            }
        }

        #region containing messages operations

        public class MessagesContainingCompletedEventArgs : CommonHelpdeskOperationCompletedEventArgs
        {
            /// <summary>
            /// Messages keyed by a long; callers in this class read only the values.
            /// </summary>
            public Dictionary<long, HelpdeskMessage> Messages;

            public MessagesContainingCompletedEventArgs(
                Dictionary<long, HelpdeskMessage> messages,
                bool banned,
                string message,
                CallError error
            )
                : base(banned, message, error)
            {
                this.Messages = messages;
            }
        }

        /// <summary>
        /// Guarded by IsAuthorized. On success, each returned message moves the timestamp
        /// high-water mark forward and is appended to Messages in dictionary order. Unlike
        /// ListMessagesTaskAsync, it checks no ids and raises no MessagesChanged. The ban state is
        /// processed whether or not the call failed, although ProcessBoundOperation ignores results
        /// that carry errors.
        /// </summary>
        public static async Task<AddMessageCompletedEventArgs> AddMessageTaskAsync(CancellationToken token, string message, string LangIso3)
        {
            if (IsAuthorized())
            {
                AddMessageCompletedEventArgs e =
                    await DAL.HelpdeskManager.AddMessageTaskAsync(
                        token,
                        HelpdeskManager.userinfo.Id,
                        HelpdeskManager.token,
                        message,
                        lastMessageTimeStamp,
                        deviceId,
                        LangIso3
                    );
                if (e.Error == null)
                {
                    // e.Messages is read without a null check, so a successful result must carry a
                    // dictionary, even an empty one.
                    foreach (var o in e.Messages.Values)
                    {
                        if (o.CreationTimestamp > lastMessageTimeStamp) lastMessageTimeStamp = o.CreationTimestamp;
                        Messages.Add(o);
                    }
                }
                ProcessBoundOperation(e);
                return e;
            }
            else
            {
                // Local failure result with no messages, not banned and an AuthorizationRequired
                // business-layer error; the server is not contacted.
                return
                    new AddMessageCompletedEventArgs(
                        null,
                        false,
                        "",
                        new CallError(CallError.ErrorTypes.BL, (long)BLErrorCodes.AuthorizationRequired, null, null, null, null)
                    );
            }
        }

        public class AddMessageCompletedEventArgs : MessagesContainingCompletedEventArgs
        {
            public AddMessageCompletedEventArgs(
                Dictionary<long, HelpdeskMessage> messages,
                bool banned,
                string message,
                CallError error
            )
                : base (messages, banned, message, error)
            {
            }
        }

        /// <summary>
        /// Sends the current high-water mark, then merges the reply into Messages. A message whose
        /// Id is already present is skipped, and the mark still advances for it.
        /// </summary>
        public static async Task<ListMessagesCompletedEventArgs> ListMessagesTaskAsync(CancellationToken token, string LangIso3)
        {
            if (IsAuthorized())
            {
                ListMessagesCompletedEventArgs e =
                    await DAL.HelpdeskManager.ListMessagesTaskAsync(
                        token,
                        HelpdeskManager.userinfo.Id,
                        HelpdeskManager.token,
                        HelpdeskManager.lastMessageTimeStamp,
                        deviceId,
                        LangIso3
                    );
                if (e.Error == null)
                {
                    foreach (var o in e.Messages.Values)
                    {
                        if (o.CreationTimestamp > lastMessageTimeStamp)
                            lastMessageTimeStamp = o.CreationTimestamp;

                        // Linear scan of the collection for each incoming message, so merging n
                        // new messages into m existing ones costs about n times m comparisons.
                        if (Messages.Where(a => a.Id == o.Id).FirstOrDefault() == null)
                            Messages.Add(o);
                    }
                    // Counts every returned message, not only the ones added, so the event fires
                    // even when all of them were duplicates.
                    if (e.Messages.Count > 0)
                        MessagesChanged();
                }
                
                ProcessBoundOperation(e);
                
                return e;
            }
            else
            {
                // Same AuthorizationRequired result as in AddMessageTaskAsync, with both messages
                // and user info null.
                return
                    new ListMessagesCompletedEventArgs(
                        null,
                        null,
                        false,
                        "",
                        new CallError(CallError.ErrorTypes.BL, (long)BLErrorCodes.AuthorizationRequired, null, null, null, null)
                    );
            }
        }

        public class ListMessagesCompletedEventArgs : MessagesContainingCompletedEventArgs
        {
            public UserInfo Userinfo;

            public ListMessagesCompletedEventArgs(
                Dictionary<long, HelpdeskMessage> messages,
                UserInfo userinfo,
                bool banned,
                string message,
                CallError error
            )
                : base(messages, banned, message, error)
            {
                this.Userinfo = userinfo;
            }
        }

        #endregion

        #region authorization

        /// <summary>
        /// Not guarded by IsAuthorized, because it is the call that establishes the session. On
        /// success it stores the returned id, the given login and the returned state, replaces the
        /// token, and merges messages with the same Id check as listing. Existing messages and the
        /// high-water mark are kept, not cleared. On failure nothing is stored.
        /// </summary>
        public static async Task<AuthorizeCompletedEventArgs> AuthorizeTaskAsync(
            CancellationToken token, 
            string login, 
            long? uid,
            long group,
            string message,
            string LangIso3
        )
        {
            AuthorizeCompletedEventArgs e =
                await DAL.HelpdeskManager.AuthorizeTask(
                    token,
                    login,
                    uid,
                    group,
                    message,
                    deviceId,
                    LangIso3
                );
            if (e.Error == null)
            {
                HelpdeskManager.userinfo = new UserInfo(e.Id, login, e.State);
                HelpdeskManager.token = e.Token;
                foreach (var o in e.Messages.Values)
                {
                    if (o.CreationTimestamp > lastMessageTimeStamp) lastMessageTimeStamp = o.CreationTimestamp;
                    if (Messages.Where(a => a.Id == o.Id).FirstOrDefault() == null)
                        Messages.Add(o);
                }
                // Unlike the other operations, the ban state is processed only inside the success
                // branch here.
                ProcessBoundOperation(e);
            }
            return e;
        }

        public class AuthorizeCompletedEventArgs : MessagesContainingCompletedEventArgs
        {
            public bool IsAuthorized;
            /// <summary>
            /// Id and Token become the session values used by later authorized calls; State goes
            /// into the new UserInfo.
            /// </summary>
            public long Id, Token, State;

            public AuthorizeCompletedEventArgs(
                bool isAuthorized,
                long id,
                long token, 
                long state, 
                Dictionary<long, HelpdeskMessage> messages,
                bool banned,
                string message, 
                CallError error
            )
                : base(messages, banned, message, error)
            {
                this.IsAuthorized = isAuthorized;
                this.Id = id;
                this.Token = token;
                this.State = state;
            }
        }
        
        #endregion

        #region close dialog

        /// <summary>
        /// The id and token are copied before Clear resets them, because the server call still
        /// needs them. Clear runs before the await, so the local session is gone even if the server
        /// call fails or is cancelled, and any later authorized call needs a new
        /// AuthorizeTaskAsync.
        /// </summary>
        public static async Task<CloseDialogCompletedEventArgs> CloseDialogTaskAsync(CancellationToken token, string LangIso3)
        {
            if (IsAuthorized())
            {
                long id = HelpdeskManager.userinfo.Id;
                long t = HelpdeskManager.token;
                HelpdeskManager.Clear();
                return
                    await DAL.HelpdeskManager.CloseDialogTaskAsync(token, id, t, deviceId, LangIso3);
            }
            else
            {
                return new CloseDialogCompletedEventArgs(
                        new CallError(CallError.ErrorTypes.BL, (long)BLErrorCodes.AuthorizationRequired, null, null, null, null)
                    );
            }
        }

        /// <summary>
        /// Carries only an error and has no ban fields, so this result never goes through
        /// ProcessBoundOperation.
        /// </summary>
        public class CloseDialogCompletedEventArgs : BaseApiCallCompletedEventArgs
        {
            public CloseDialogCompletedEventArgs(CallError error)
                : base(error)
            {
            }
        }

        #endregion

        #region history request

        /// <summary>
        /// Passes the email and session credentials to the server and only updates the ban state
        /// from the reply; nothing local changes.
        /// </summary>
        public static async Task<HistoryRequestCompletedEventArgs> HistoryRequestTaskAsync(
            CancellationToken token, 
            string email,
            string LangIso3
        )
        {
            if (IsAuthorized())
            {
                HistoryRequestCompletedEventArgs e =
                    await DAL.HelpdeskManager.HistoryRequestTaskAsync(
                        token,
                        HelpdeskManager.userinfo.Id,
                        HelpdeskManager.token,
                        email,
                        deviceId,
                        LangIso3
                    );
                ProcessBoundOperation(e);
                return e;
            }
            else
            {
                return new HistoryRequestCompletedEventArgs(
                        false,
                        "",
                        new CallError(CallError.ErrorTypes.BL, (long)BLErrorCodes.AuthorizationRequired, null, null, null, null)
                    );
            }
        }

        public class HistoryRequestCompletedEventArgs : CommonHelpdeskOperationCompletedEventArgs
        {
            public HistoryRequestCompletedEventArgs(bool banned, string message, CallError error) 
                : base(banned, message, error)
            {
            }
        }

        #endregion

        #region call operators

        /// <summary>
        /// Needs no session, only deviceId. Groups is replaced with the result's groups every time,
        /// including when the call failed.
        /// </summary>
        public static async Task<CallOperatorsCompletedEventArgs> CallOperatorsTaskAsync(
            CancellationToken token,
            string LangIso3
        )
        {
            CallOperatorsCompletedEventArgs e = await DAL.HelpdeskManager.CallOperatorsTask(token, deviceId, LangIso3);
            HelpdeskManager.groups = e.Groups;

            ProcessBoundOperation(e);
            return e;
        }

        public class CallOperatorsCompletedEventArgs : CommonHelpdeskOperationCompletedEventArgs
        {
            /// <summary>
            /// Set through the constructor. Groups is not a constructor parameter, so it must be
            /// set on the object after construction.
            /// </summary>
            public bool IsOperatorsAvailable;
            public List<HelpdeskMessageGroup> Groups;

            public CallOperatorsCompletedEventArgs(
                bool isOperatorsAvailable,
                bool banned,
                string message,
                CallError error
            )
                : base(banned, message, error)
            {
                this.IsOperatorsAvailable = isOperatorsAvailable;
            }
        }

        #endregion

        #region email send

        /// <summary>
        /// Needs no session: the sender's name, email, group and optional uid are passed directly.
        /// Apart from the ban state, no local state is touched.
        /// </summary>
        public static async Task<SendMailCompletedEventArgs> SendMailTaskAsync(
            CancellationToken token,
            string message, 
            string email, 
            string username, 
            long group,
            long? uid,
            string LangIso3
        )
        {
            SendMailCompletedEventArgs e =
                await DAL.HelpdeskManager.SendMailTask(
                    token,
                    message,
                    email,
                    username,
                    group,
                    uid,
                    deviceId,
                    LangIso3
                );
            
            ProcessBoundOperation(e);
            
            return e;
        }

        public class SendMailCompletedEventArgs : CommonHelpdeskOperationCompletedEventArgs
        {
            /// <summary>
            /// IsSent and SendError describe the mail delivery itself, separate from the CallError
            /// of the API call.
            /// </summary>
            public bool IsSent;
            public string SendError;
            public bool IsOperatorsAvailable;           

            public SendMailCompletedEventArgs(
                bool isSent,
                bool isOperatorsAvailable,
                string sendError,
                bool banned,
                string message,
                CallError error
            )
                : base (banned, message, error)
            {
                this.IsSent = isSent;
                this.SendError = sendError;
                this.IsOperatorsAvailable = isOperatorsAvailable;
            }
        }

        #endregion

        #endregion
    }
}
