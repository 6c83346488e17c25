/*
 * Merges freshly parsed coefficient containers into an existing set and then prunes and reorders
 * the result. It works on a three-level tree: containers hold rows, rows hold groups, and groups
 * hold coefficients. Input entries overwrite or extend the receiver level by level. Every
 * container in the merged set is then cleaned bottom-up: coefficients, then groups, then rows,
 * then containers. Each level is rebuilt into a new ordered dictionary so enumeration follows the
 * chosen sort. LocalOrder values on rows and containers are renumbered from zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Core.BL
{
    public partial class SportTypePayloadCompletedEventArgs : BasePayloadCompletedEventArgs<SportType>
    {
        #region Utility methods

        /// <summary>
        /// Merging happens only where both sides share keys. A key missing from the receiver at any
        /// level gets the input's own object, so the receiver and input then share that instance.
        /// </summary>
        private void UpdateCoeffGroupCounters(Dictionary<long, SportEvent.GroupsContainer> receiverDictionary,
                                              Dictionary<long, SportEvent.GroupsContainer> containersListInput)
        {
            // Any exception anywhere in the merge or cleanup ends the method. Changes made before
            // the failure stay in place.
            try
            {
                // A null input skips the cleanup too, so the receiver is left exactly as it was.
                if (containersListInput == null) { return; }

                if (receiverDictionary == null)
                {
                    // With no receiver, the input dictionary itself becomes the working set and is
                    // pruned in place by the loops below.
                    receiverDictionary = containersListInput;
                }
                else
                {
                    // The input is copied with ToDictionary before iterating, so the loop walks a
                    // snapshot rather than the live collection.
                    foreach (var container in containersListInput.ToDictionary(k => k.Key, v => v.Value))
                    {
                        if (receiverDictionary.ContainsKey(container.Key) == true) // containers with the same keys
                        {
                            // Rows are matched by their dictionary key. A row whose key is already
                            // present is merged group by group, not replaced.
                            foreach (var row in container.Value.Rows.ToDictionary(k => k.Key, v => v.Value))
                            {
                                // line event concatenation
                                if (receiverDictionary[container.Key].Rows.ContainsKey(row.Key) == true)
                                {
                                    foreach (var group in row.Value.Groups.ToDictionary(k => k.Key, v => v.Value))
                                    {
                                        // For a matching group, each input coefficient either
                                        // overwrites the receiver's value under the same key or is
                                        // added. Receiver coefficients absent from the input are
                                        // kept.
                                        if (receiverDictionary[container.Key].Rows[row.Key].Groups.ContainsKey(group.Key) == true)
                                        {
                                            foreach (var coefficient in group.Value.Coefficients.ToDictionary(k => k.Key, v => v.Value))
                                            {
                                                if (receiverDictionary[container.Key].Rows[row.Key].Groups[group.Key].Coefficients.ContainsKey(coefficient.Key) == true)
                                                {
                                                    receiverDictionary[container.Key].Rows[row.Key].Groups[group.Key].Coefficients[coefficient.Key] = coefficient.Value;
                                                }
                                                else
                                                {
                                                    receiverDictionary[container.Key].Rows[row.Key].Groups[group.Key].Coefficients.Add(coefficient.Key, coefficient.Value);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // The whole input group object is inserted, including
                                            // all of its coefficients.
                                            receiverDictionary[container.Key].Rows[row.Key].Groups.Add(group.Key, group.Value);
                                        }
                                    }
                                }
                                else
                                {
                                    // The whole input row object is inserted, including all of its
                                    // groups.
                                    receiverDictionary[container.Key].Rows.Add(row.Key, row.Value);
                                }
                            }
                        }
                        else // inserting not equal keys
                        {
                            // The whole input container object is inserted.
                            receiverDictionary.Add(container.Key, container.Value);
                        }
                    }
                }

                // removing excess coefficients
                foreach (var containerLocal in receiverDictionary.Values.ToList())
                {
                    // ToList snapshots the values at each level, so the entries can be replaced or
                    // removed while their parents are being walked.
                    foreach (var rowLocal in containerLocal.Rows.Values.ToList())
                    {
                        foreach (var groupLocal in rowLocal.Groups.Values.ToList())
                        {
                            if (groupLocal.Coefficients.Count > 0)
                            {
                                // A coefficient survives only if its Name contains at least one of
                                // "1", "X" or "2". For example, "1X" stays, while a name with none
                                // of those characters is removed.
                                var coefficientsIdsToRemove = groupLocal.Coefficients.Values.Where(_ => _.Name.Contains("1") == false && _.Name.Contains("X") == false && _.Name.Contains("2") == false)
                                                                        .Select(_ => _.Name)
                                                                        .ToList();
                                foreach (var id in coefficientsIdsToRemove)
                                {
                                    // Removal uses the coefficient's Name as the key. The
                                    // ContainsKey check skips any coefficient stored under a
                                    // different key.
                                    if (groupLocal.Coefficients.ContainsKey(id))
                                    {
                                        groupLocal.Coefficients.Remove(id);
                                    }
                                }
                                // Rebuilding sorts by Order and re-keys by Name. ToDictionary
                                // throws on two coefficients with the same Name, and that
                                // exception ends up in the catch below.
                                groupLocal.Coefficients = groupLocal.Coefficients.Values.OrderBy(_ => _.Order).ToDictionary(_ => _.Name, _ => _);
                            }
                        }
                        if (rowLocal.Groups.Count > 0)
                        {
                            // Groups whose Name contains any of these marker substrings are
                            // dropped before the groups are reordered.
                            var keysToRemove = rowLocal.Groups.Values.Where(_ => _.Name.Contains("В) ДРУГОЙ ИСХОД ИЛИ РАЗМЕН") ||
                                                                                 _.Name.Contains("C) ДРАМАТИЧЕСКИЙ ИСХОД") ||
                                                                                 _.Name.Contains("СМОТРИ НИЖЕ ДЛЯ КОНКРЕТНОГО СЧЕТА") ||
                                                                                 _.Name.Contains("★3") ||
                                                                                 _.Name.Contains("★2") ||
                                                                                 _.Name.Contains("★1") ||
                                                                                 _.Name.Contains("ПОКАЗАТЬ ЕЩЕ"))
                                                                    .Select(_ => _.Name)
                                                                    .ToList();
                            foreach (var key in keysToRemove)
                            {
                                if (rowLocal.Groups.ContainsKey(key)) { rowLocal.Groups.Remove(key); }
                            }
                            // Groups are rebuilt in Created order and keyed by Name, so the
                            // removal above relies on that keying.
                            rowLocal.Groups = rowLocal.Groups.Values.OrderBy(_ => _.Created).ToDictionary(_ => _.Name, _ => _);
                        }
                    }
                    if (containerLocal.Rows.Count > 0)
                    {
                        // Rows with a null or empty Name are collected for removal, and Name is
                        // again used as the dictionary key.
                        var rowIdsToRemove = containerLocal.Rows.Values.Where(_ => string.IsNullOrEmpty(_.Name))
                                                                        .Select(_ => _.Name)
                                                                        .ToList();
                        foreach (var id in rowIdsToRemove)
                        {
                            if (containerLocal.Rows.ContainsKey(id))
                            {
                                containerLocal.Rows.Remove(id);
                            }
                        }
                    }

                    // The two counts add up to the total number of rows. The sort in the first
                    // branch therefore runs only when the container has no rows left; otherwise
                    // the else branch orders by Created and then by Name.
                    int rowsWithoutGroupsCount = containerLocal.Rows.Values.Count(_ => _.Groups.Count == 0);
                    if (rowsWithoutGroupsCount + containerLocal.Rows.Values.Count(_ => _.Groups.Count > 0) < 1)
                    {
                        if (containerLocal.IsTabular == true)
                        {
                            // Tabular containers add Created as the leading sort key ahead of
                            // P1Odd and P2Odd.
                            containerLocal.Rows = containerLocal.Rows.Values.OrderBy(_ => _.Created)
                                                                        .ThenBy(_ => _.P1Odd)
                                                                        .ThenBy(_ => _.P2Odd)
                                                                        .ToDictionary(_ => _.Name, _ => _);
                        }
                        else
                        {
                            containerLocal.Rows = containerLocal.Rows.Values.OrderBy(_ => _.P1Odd)
                                                                        .ThenBy(_ => _.P2Odd)
                                                                        .ToDictionary(_ => _.Name, _ => _);
                        }
                    }
                    else
                    {
                        // Rows are re-keyed by Name here, so row keys after this point equal row
                        // names.
                        containerLocal.Rows = containerLocal.Rows.Values.OrderBy(_ => _.Created)
                                                                    .ThenBy(_ => _.Name)
                                                                    .ToDictionary(_ => _.Name, _ => _);
                    }

                    // Rows are numbered in their new dictionary order. For example, three rows
                    // receive LocalOrder 0, 1 and 2.
                    int counttt = 0;
                    foreach (var row in containerLocal.Rows.Values)
                    {
                        row.LocalOrder = counttt;
                        counttt++;
                    }
                }

                if (receiverDictionary.Count > 0)
                {
                    // Containers left without rows are removed. They are looked up by SportId,
                    // which matches the key used when the dictionary is rebuilt below.
                    var containersIdsToRemove = receiverDictionary.Values.Where(_ => _.Rows.Count < 1)
                                                                        .Select(_ => _.SportId)
                                                                        .ToList();
                    foreach (var id in containersIdsToRemove)
                    {
                        if (receiverDictionary.ContainsKey(id))
                        {
                            receiverDictionary.Remove(id);
                        }
                    }
                    // Containers are sorted by their previous LocalOrder and re-keyed by SportId.
                    // Duplicate SportIds would throw here.
                    receiverDictionary = receiverDictionary.Values.OrderBy(_ => _.LocalOrder).ToDictionary(_ => _.SportId, _ => _);
                    // LocalOrder is renumbered into a gap-free sequence. For example, surviving
                    // orders 0, 2 and 5 become 0, 1 and 2.
                    int counter = 0;
                    foreach (var item in receiverDictionary.Values)
                    {
                        item.LocalOrder = counter;
                        counter++;
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the stack trace is written to the console. The exception is not rethrown,
                // so callers cannot tell that the update stopped partway.
                Console.WriteLine(ex.StackTrace);
            }
        }

        #endregion
    }
}
