/*
 * Builds a container's market rows from parsed bet data, and passes a toto checkout result
 * through. For each game entry, PopulateDataFromGetBetsData checks the attributes it needs and
 * works out a row id, name, priority and sort number. It fills the row's groups from the region's
 * template in the shared _me.templates map and adds the row to the container only if it got
 * groups. It then reorders the container's rows and numbers them. The work runs on a Task.Factory
 * task, so the caller's await ends once the container is built or an entry throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Core.BL;
using Core.DL;
using Core.BL.Managers;

namespace Core.DAL
{
    public partial class BetsManager
    {
        private async Task PopulateDataFromGetBetsData(Dictionary<string, object> keyValuePairs, string parameter, string marketName, System.Nullable<long> displaypriority, string rowNumber, long regionid, Core.BL.SportEvent.GroupsContainer container)
        {
            await Task.Factory.StartNew(() => {
                foreach (var item in keyValuePairs)
                {
                    // location prefixes every error for this entry; for parameter P and key "57"
                    // it reads "P, Key 57".
                    var location = string.Format("{0}, Key {1}", parameter, item.Key);
                    try
                    {
                        // GameData must be a dictionary, because it is read later without another
                        // check when the region has a template.
                        BaseParser.CheckAttribute(item.Value, "GameData", typeof(Dictionary<string, object>), location);

                        var groupid = 0L;
                        // Id is optional, so groupid stays 0 when it is missing.
                        if (BaseParser.HasOptionalAttribute(item.Value, "Id", typeof(long), location))
                            groupid = (long)(item.Value as Dictionary<string, object>)["Id"];

                        // An item without Name or DisplayPriority takes the market's own
                        // marketName and displaypriority.
                        var itemName = marketName;
                        var itemPriority = displaypriority;
                        if (BaseParser.HasOptionalAttribute(item.Value, "Name", typeof(string), location))
                            itemName = Convert.ToString((item.Value as Dictionary<string, object>)["Name"]);

                        if(BaseParser.HasOptionalAttribute(item.Value, "DisplayPriority", typeof(long), location))
                            itemPriority = (long)((item.Value as Dictionary<string,object>)["DisplayPriority"]);

                        long gameIdKey;
                        // A key that does not parse as long aborts the whole loop through the
                        // outer catch.
                        if (!long.TryParse(item.Key, out gameIdKey))
                            throw new Exception("could not convert gameid to long");
                       
                        var totalnumber = 0L;

                        // totalnumber, the first sort key, comes from rowNumber when one is given,
                        // else from the game id when regionid is -1, else from regionid; for an
                        // empty rowNumber, regionid -1 and key "57" it is 57.
                        if(!string.IsNullOrEmpty(rowNumber))
                        {
                            totalnumber = long.Parse(rowNumber);
                        }
                        else if(regionid == -1L)
                        {
                            totalnumber = gameIdKey;
                        }
                        else
                        {
                            totalnumber = regionid;
                        }
                                                    
                        // The row id is the game id alone, or rowNumber joined to it, e.g. "3_57"
                        // for rowNumber "3" and key "57".
                        var r = new Core.BL.SportEvent.GroupsRow(string.IsNullOrEmpty(rowNumber) ? gameIdKey.ToString() : rowNumber + "_" + gameIdKey.ToString(), itemName, groupid, totalnumber, itemPriority, null);

                        if (_me.templates.ContainsKey(regionid))
                        {
                            // FillByData builds this game's groups from the region's template.
                            var allGroups = _me.templates[regionid].FillByData(gameIdKey, (item.Value as Dictionary<string, object>)["GameData"] as Dictionary<string,object>);
                            try
                            {
                                // The list keyed by the container's great-grandparent id is used
                                // when it is non-empty, otherwise the one keyed 0; any exception
                                // here, such as no template for container.Id or no key 0, falls
                                // back to a list holding 8.
                                if (_me.templates[container.Id].VisualGroupsDictionary.ContainsKey(container.Parent.Parent.Parent.Id) && _me.templates[container.Id].VisualGroupsDictionary[container.Parent.Parent.Parent.Id].Count > 0)
                                {
                                    container.VisualGroupIdsList = _me.templates[container.Id].VisualGroupsDictionary[container.Parent.Parent.Parent.Id];
                                }
                                else
                                {
                                    container.VisualGroupIdsList = _me.templates[container.Id].VisualGroupsDictionary[0];
                                }
                            }
                            catch(Exception)
                            {
                                container.VisualGroupIdsList = new List<long> { 8 };
                            }
                            foreach (var x in allGroups)
                            {
                                // In region 69 group names rename the container, with the last
                                // non-empty name winning; elsewhere a group name only fills in a
                                // blank row name.
                                if (regionid == 69L)
                                {
                                    if (!string.IsNullOrEmpty(x.Name))
                                        container.Name = x.Name;
                                }
                                else if (string.IsNullOrWhiteSpace(itemName) && !string.IsNullOrEmpty(x.Name))
                                {
                                    r.Name = x.Name;
                                }
                                x.Parent = r;
                                // Groups.Add throws on a repeated key, and that becomes this
                                // entry's error through the outer catch.
                                r.Groups.Add(x.Key, x);
                            }

                        }
                        // Rows with no groups are dropped, so regions missing from templates never
                        // produce rows.
                        if (r.Groups.Count > 0)
                        {
                            r.Parent = container;
                            container.Rows.Add(r.Id, r);
                        }
                    }
                    
                    catch (Exception ex)
                    {
                        // Only the location and the inner message survive; the inner exception's
                        // type and stack trace are not carried on.
                        throw new Exception(string.Format("{0}, Error {1} ", location, ex.Message));
                    }                    
                }           
                
                if (container.Rows.Values.Count(e => e.Name != null) + container.Rows.Values.Count(e => e.Name == null) < 1)
                    container.Rows = container.Rows.Values.OrderBy(e => e.TotalNumber).ThenBy(e => e.DisplayPriority).ThenBy(e => e.Name).ToDictionary(e => e.Id);
                else
                    container.Rows = container.Rows.Values.OrderBy(e => e.TotalNumber).ThenBy(e=> e.Name).ToDictionary( e => e.Id);

                var i = 0;
                // LocalOrder numbers rows from 0 in the order the rebuilt dictionary enumerates
                // them.
                foreach(var x in container.Rows.Values)
                {
                    x.LocalOrder = i;
                    ++i;
                }
                    
            });
        }

        /// <summary>
        /// Awaits TotoSaleCheckoutHandlerAsync and returns its result unchanged.
        /// </summary>
        public async Task<Core.BL.Managers.BetsManager.TotoCheckoutCompletedEventArgs> TotoCheckout(ApiCallCompletedEventArgs args)
        {
            // The sale result is read by TotoSaleCheckoutHandlerAsync, which passes the error of
            // the call on next to the status and message.
            return await TotoSaleCheckoutHandlerAsync(args);
        }
    }
}
