/*
 * Builds market containers from a bet payload and renumbers their order. AfterConfirmBet turns
 * each keyed entry of the parameter map into a GroupsContainer, stores it by id in the caller's
 * dictionary, and fills it through AddBetElement: once from its own si block, or once per entry of
 * a grId block. A failing entry is reported against the call's Url, and the loop moves on to the
 * next entry. FutureLiveEventsNotificationHandler pairs parsed future live events with the call's
 * error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core.BL;
using static Core.BL.SportEvent;
using Core.DL;
using static Core.BL.Managers.BetsManager;


namespace Core.DAL
{
    public partial class BetsManager
    {

#region 子函数
        private async Task AfterConfirmBet(BaseApiCallCompletedEventArgs e, Dictionary<string, object> parameter, string errorString, SportEvent ev, Dictionary<long, GroupsContainer> dictionary)
        {
            // StartNew with an async delegate returns a Task of Task, so the outer await yields
            // the inner task and the second await waits for the whole parse to finish.
            await await Task.Factory.StartNew(async delegate
            {
                foreach (var pair in parameter)
                {
                    //检查新添加的组合彩
                    string groupsErrorString = string.Format("EventType:{0}/{1}", errorString, pair.Key);

                    GroupsContainer groups = null;

                    try
                    {
                        BaseParser.CheckAttribute(pair.Value, "name", typeof(string), groupsErrorString);
                        long subTypeId = 0;
                        // A market without subtype keeps subtype id 0.
                        if (BaseParser.HasOptionalAttribute(pair.Value, "subtype", typeof(long), groupsErrorString))
                            subTypeId = (long)(pair.Value as Dictionary<string, object>)["subtype"];

                        // A non-numeric key makes long.Parse throw before the container exists, so
                        // that entry is only reported and never added.
                        long groupsId = long.Parse(pair.Key);
                        groups = new GroupsContainer(groupsId, Convert.ToString((pair.Value as Dictionary<string, object>)["name"]), subTypeId, ev);

                        if (BaseParser.HasOptionalAttribute(pair.Value, "evId", typeof(long), groupsErrorString))
                            groups.SubEvId = (long)(pair.Value as Dictionary<string, object>)["evId"];

                        // Add throws on a repeated id and that entry is skipped. The container is
                        // added before its rows are parsed, so a later failure leaves it in the
                        // dictionary partly filled.
                        dictionary.Add(groups.Id, groups);

                        //获取组合彩
                        if (BaseParser.HasOptionalAttribute(pair.Value, "grId", typeof(Dictionary<string, object>), groupsErrorString))
                        {
                            BaseParser.CheckAttribute(pair.Value, "gpId", typeof(long), groupsErrorString);
                            long groupsSportId = (long)(pair.Value as Dictionary<string, object>)["gpId"];

                            // A grId block makes the market tabular: every entry of it becomes
                            // rows read through the gpId template, with the entry key passed as
                            // the row key.
                            groups.IsTabular = true;

                            var groupBetselements = (pair.Value as Dictionary<string, object>)["grId"] as Dictionary<string, object>;

                            //检查添加的彩票项
                            foreach (var pairBetElement in groupBetselements)
                            {
                                string betElementErrorString = string.Format("{0}/{1}", groupsErrorString, pairBetElement.Key);
                                string odId = null;
                                long? odTypeId = null;

                                BaseParser.CheckAttribute(pairBetElement.Value, "si", typeof(Dictionary<string, object>), betElementErrorString);

                                if (BaseParser.HasOptionalAttribute(pairBetElement.Value, "name", typeof(string), groupsErrorString))
                                    odId = Convert.ToString((pairBetElement.Value as Dictionary<string, object>)["name"]);

                                if (BaseParser.HasOptionalAttribute(pairBetElement.Value, "otId", typeof(long), groupsErrorString))
                                    odTypeId = (long)(pairBetElement.Value as Dictionary<string, object>)["otId"];

                                await AddBetElement(groups, groupsSportId, pairBetElement.Key, odId, odTypeId, (pairBetElement.Value as Dictionary<string, object>)["si"] as Dictionary<string, object>, groupsErrorString);
                            }
                        }
                        else
                        {
                            BaseParser.CheckAttribute(pair.Value, "si", typeof(Dictionary<string, object>), groupsErrorString);

                            // Without grId, the market's own id serves as its template id, and
                            // key, name and type are all null.
                            await AddBetElement(groups, groups.Id, null, null, null, (pair.Value as Dictionary<string, object>)["si"] as Dictionary<string, object>, groupsErrorString);

                        }
                    }
                    catch (Exception ex)
                    {
                        // Reporting here instead of rethrowing lets the remaining entries still be
                        // parsed.
                        Core.DL.CallError.ProcessNotification(e.Url, ex.Message);
                    }

                }

                //此时组合已经创建完毕，等待创建彩票项...
                //下面对各组 按 LocalOrder排序

                dictionary = dictionary.Values.OrderBy(val => val.LocalOrder).ThenBy(val => val.LocalOrder2).ToDictionary(val => val.Id);
                // Sorting by LocalOrder, then LocalOrder2, and renumbering gives consecutive
                // positions; values (5,2), (5,1), (9,0) become 1, 0, 2. The sorted dictionary only
                // replaces the parameter, but the new numbers are written to the same container
                // objects the caller holds.
                int localOrder = 0;
                foreach (var existsGroups in dictionary.Values)
                {
                    existsGroups.LocalOrder = localOrder;

                    ++localOrder;
                }
            });
        }

        /// <summary>
        /// Fills one market from an si block: each entry of si is a row, read through the template
        /// whose id is groupsSportId (see PopulateDataFromGetBetsData). The market keeps
        /// groupsSportId as its SportId. Its rows, their groups and their coefficients are then
        /// keyed by name, as the payload merges (UpdateCoeffGroupCounters) key them; a repeated or
        /// missing name throws, and AfterConfirmBet reports the market.
        /// </summary>
        private async Task AddBetElement(GroupsContainer groups, long groupsSportId, string key, string name, long? typeId, Dictionary<string, object> si, string errorString)
        {
            groups.SportId = groupsSportId;
            await PopulateDataFromGetBetsData(si, errorString, name, typeId, key, groupsSportId, groups);
            // For a tabular market this runs once per grId entry, so rows from earlier calls are
            // re-keyed again, still by name.
            foreach (var row in groups.Rows.Values)
            {
                foreach (var betsGroup in row.Groups.Values)
                    betsGroup.Coefficients = betsGroup.Coefficients.Values.ToDictionary(coefficient => coefficient.Name);
                row.Groups = row.Groups.Values.ToDictionary(betsGroup => betsGroup.Name);
            }
            groups.Rows = groups.Rows.Values.ToDictionary(row => row.Name);
        }
#endregion

#region GetFutureLiveEventsCompletedEventHandler

        /// <summary>
        /// The parsed dictionary and e.Error are returned together, so the receiver gets both the
        /// results and any failure of the call.
        /// </summary>
        private async Task<GetFutureLiveEventsCompletedEventArgs> FutureLiveEventsNotificationHandler(ApiCallCompletedEventArgs e)
        {
            var futureLiveEventsDictionary = await ParseFutureLiveEvents(e);

            return new GetFutureLiveEventsCompletedEventArgs(futureLiveEventsDictionary, e.Error);
        }
        #endregion
    }
}
