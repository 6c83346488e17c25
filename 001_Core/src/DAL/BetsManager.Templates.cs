/*
 * Fetches template data from the API and turns the reply into Template objects, and also wraps
 * parsed sport types into completion event arguments. LoadTemplates builds a language-specific
 * URL, awaits the request and, only when it reports no error, hands the reply to ParseTemplates
 * and stores the result and its cache key on the shared BetsManager instance. ParseTemplates reads
 * two template sections and an optional visual-group section on a background task, and it also
 * updates static state on Template (ntime and VisualGroupsData). A bad entry is reported through
 * CallError and skipped, while a failure of the whole parse is logged and yields an empty
 * dictionary.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Core.DL;
using Core.BL;
using GetSportsCompletedEventArgs = Core.BL.Managers.BetsManager.GetSportsCompletedEventArgs;

namespace Core.DAL
{
    public partial class BetsManager 
    {
        private async Task<GetSportsCompletedEventArgs> CreateSportsCompletedArgs(ApiCallCompletedEventArgs args)
        {
            // The call's Error is passed through even though the sports were still parsed from the
            // same args, so a consumer sees both the data and any error.
            Dictionary<long, SportType> sports = await this.GetSportTypesAsync(args);
            return new GetSportsCompletedEventArgs(sports, args.Error);
        }

        private static async Task<Dictionary<long, Template>> ParseTemplates(ApiCallCompletedEventArgs args)
        {
            try
            {
                Dictionary<long, Template> templates = new Dictionary<long, Template>();
                // The lambda runs on a pool thread, and an exception thrown inside it resurfaces
                // at this await and lands in the outer catch.
                await Task.Factory.StartNew(() =>
                {
                    Dictionary<string, object> reply = args.Reply;
                    if (BaseParser.HasOptionalAttribute(reply, global::e.a(36677), typeof(long), global::e.a(36693)))
                    {
                        // Static and shared by all templates, it is only overwritten when the
                        // reply carries the value, so otherwise the previous value stays.
                        Template.ntime = (long)reply[global::e.a(36677)];
                    }
                    // This section is required. An exception from this check escapes every
                    // per-entry handler and makes the whole call return an empty dictionary.
                    BaseParser.CheckAttribute(reply, global::e.a(36197), typeof(Dictionary<string, object>), global::e.a(36693));
                    foreach (KeyValuePair<string, object> entry in (reply[global::e.a(36197)] as Dictionary<string, object>))
                    {
                        try
                        {
                            string context = string.Format(global::e.a(36223), entry.Key);
                            // An entry without the list attribute is skipped silently, with no
                            // notification.
                            if (BaseParser.HasOptionalAttribute(entry.Value, global::e.a(36170), typeof(List<object>), context))
                            {
                                Dictionary<string, object> firstData = null;
                                Dictionary<string, object> secondData = null;
                                if (BaseParser.HasOptionalAttribute(entry.Value, global::e.a(36160), typeof(Dictionary<string, object>), context))
                                {
                                    firstData = ((entry.Value as Dictionary<string, object>)[global::e.a(36160)] as Dictionary<string, object>);
                                }
                                if (BaseParser.HasOptionalAttribute(entry.Value, global::e.a(36185), typeof(Dictionary<string, object>), context))
                                {
                                    secondData = ((entry.Value as Dictionary<string, object>)[global::e.a(36185)] as Dictionary<string, object>);
                                }
                                // A non-numeric key such as "abc" makes long.Parse throw, so the
                                // entry is reported below and skipped.
                                Template template = new Template(long.Parse(entry.Key), (entry.Value as Dictionary<string, object>)[global::e.a(36170)] as List<object>, firstData, secondData);
                                // Dictionary.Add throws on a duplicate Id, and the catch below
                                // reports it and keeps the first template.
                                templates.Add(template.Id, template);
                            }
                        }
                        catch (Exception ex)
                        {
                            CallError.ProcessNotification(args.Url, ex.Message);
                        }
                    }
                    if (BaseParser.HasOptionalAttribute(reply, global::e.a(36183), typeof(Dictionary<string, object>), global::e.a(36693)))
                    {
                        foreach (KeyValuePair<string, object> entry in (reply[global::e.a(36183)] as Dictionary<string, object>))
                        {
                            try
                            {
                                string context = string.Format(global::e.a(36223), entry.Key);
                                if (BaseParser.HasOptionalAttribute(entry.Value, global::e.a(36185), typeof(Dictionary<string, object>), context))
                                {
                                    // Templates from this section carry only the second-data
                                    // dictionary. Their list and first data are null, and an id
                                    // already added from the first section is rejected by Add and
                                    // reported.
                                    Template template = new Template(long.Parse(entry.Key), null, null, (entry.Value as Dictionary<string, object>)[global::e.a(36185)] as Dictionary<string, object>);
                                    templates.Add(template.Id, template);
                                }
                            }
                            catch (Exception ex)
                            {
                                CallError.ProcessNotification(args.Url, ex.Message);
                            }
                        }
                    }
                    if (BaseParser.HasOptionalAttribute(reply, global::e.a(36131), typeof(Dictionary<string, object>), global::e.a(36693)))
                    {
                        // The clear only happens when the section is present. If the reply lacks
                        // it, the groups from an earlier load remain.
                        Template.VisualGroupsData.Clear();
                        foreach (KeyValuePair<string, object> entry in (reply[global::e.a(36131)] as Dictionary<string, object>))
                        {
                            try
                            {
                                string context = string.Format(global::e.a(36145), entry.Key);
                                BaseParser.CheckAttribute(entry.Value, global::e.a(35752), typeof(string), context);
                                BaseParser.CheckAttribute(entry.Value, global::e.a(33978), typeof(long), context);
                                long groupId = long.Parse(entry.Key);
                                string name = Convert.ToString((entry.Value as Dictionary<string, object>)[global::e.a(35752)]);
                                // Unboxing with a direct cast succeeds only if the stored object
                                // is a boxed long. Any other numeric type throws
                                // InvalidCastException, which is reported and skips the group.
                                long num = (long)(entry.Value as Dictionary<string, object>)[global::e.a(33978)];
                                Template.VisualGroupsData.Add(groupId, new VisualGroup(groupId, name, num));
                            }
                            catch (Exception ex)
                            {
                                CallError.ProcessNotification(args.Url, ex.Message);
                            }
                        }
                    }
                });
                return templates;
            }
            catch (Exception ex)
            {
                Logging.Error(ex.Message);
                return new Dictionary<long, Template>();
            }
            finally
            {
                // This runs after the awaited parse has finished or failed, so the reply
                // dictionary is released in both cases and args.Reply is null for any later
                // reader.
                args.Reply = null;
            }
        }

        private static async Task LoadTemplates(string cacheKey)
        {
            string url = global::e.a(36096) + BetsManager._me.src.GetLangUrlParam(LanguageMapper.CurrentLanguage, true);
            ApiCallCompletedEventArgs result = await BetsManager._me.src.GetApiRequestTask(url, CancellationToken.None, null, null, 0, false);
            // On an error, the stored templates and key keep their previous values.
            if (result.Error == null)
            {
                // ParseTemplates never throws and returns an empty dictionary on failure, so a
                // failed parse still replaces the templates and records the key.
                BetsManager._me.templates = await BetsManager.ParseTemplates(result);
                BetsManager._me.templatesKey = cacheKey;
            }
        }
    }
}
