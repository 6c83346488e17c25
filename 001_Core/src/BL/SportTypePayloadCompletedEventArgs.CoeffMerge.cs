/*
 * Merges incoming main and extra coefficient groups, keyed by event id, into the events of the
 * sport types in NewOrModifiedItems. Coefficients for events not in that set are filtered by
 * PrepareGroups and kept in UnknownCoeffsBufferDictionary, where later batches for the same id are
 * merged into the stored entry. If either merge throws, socket state is reset, HttpModifyDate is
 * cleared to zero and a full update is requested.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.BL.Managers;
using Core.DAL;

namespace Core.BL
{
    public partial class SportTypePayloadCompletedEventArgs : BasePayloadCompletedEventArgs<SportType>
    {
        private void MergeMainsDictionary(Dictionary<long, Dictionary<long, SportEvent.GroupsContainer>> coeffs)
        {
            try
            {
                // Flattens sport types to championships to events. ToDictionary throws on a
                // duplicate event id, and the catch block then forces a full update.
                var events =
                    NewOrModifiedItems.Values.SelectMany(s => s.Championships.Values).SelectMany(c => c.Events.Values).ToDictionary(e => e.Id);
                foreach (var c in coeffs)
                {
                    if (events.ContainsKey(c.Key))
                    {
                        var newCoeffs = events[c.Key].MainCoefficients;
                        // Merges the incoming groups into the event's existing main coefficients.
                        UpdateCoeffGroupCounters(newCoeffs, c.Value);
                    }
                    else
                    {
                        // Filters out invalid coefficients before buffering, so only usable groups
                        // wait until their event arrives.
                        PrepareGroups(coeffs[c.Key]);
                        var buffer = new UnknownCoeffsBuffer(coeffs[c.Key], null);
                        AddToValuesBuffer(c.Key, buffer);
                    }
                }
            }
            catch (Exception)
            {
                // Discards incremental progress so the next exchange starts from scratch.
                ResetSocketState();
                HttpModifyDate = 0L;
                RequestFullUpdate();
            }
        }

        private void MergeExtrasDictionary(Dictionary<long, Dictionary<long, SportEvent.GroupsContainer>> coeffs)
        {
            try
            {
                var events =
                    NewOrModifiedItems.Values.SelectMany(s => s.Championships.Values).SelectMany(c => c.Events.Values).ToDictionary(e => e.Id);
                foreach (var c in coeffs)
                {
                    if (events.ContainsKey(c.Key))
                    {
                        var newCoeffs = events[c.Key].ExtraCoefficients;
                        UpdateCoeffGroupCounters(newCoeffs, c.Value);
                        // Keeps ExtrasCount equal to the merged extras dictionary's size.
                        events[c.Key].ExtrasCount = events[c.Key].ExtraCoefficients.Count;
                    }
                    else
                    {
                        PrepareGroups(coeffs[c.Key]);
                        // Mains is null here, so the entry holds extras only.
                        var buffer = new UnknownCoeffsBuffer(null, coeffs[c.Key]);
                        AddToValuesBuffer(c.Key, buffer);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
                ResetSocketState();
                HttpModifyDate = 0L;
                RequestFullUpdate();
            }
        }

        private void PrepareGroups(Dictionary<long, SportEvent.GroupsContainer> groupsContainers)
        {
            if (groupsContainers != null)
            {
                foreach (var item in groupsContainers.Values)
                {
                    foreach (var ci in item.Rows.Values)
                    {
                        foreach (var b in ci.Groups.Values)
                        {
                            // Keeps only odds above 1. For example, 1.00 is dropped and 1.85 kept.
                            // The result is rekeyed by Name.
                            b.Coefficients =
                                b.Coefficients.Values.Where(coeff => coeff.Value > 1).ToDictionary(i => i.Name);
                        }
                        // Drops groups left empty by the odds filter, then rows left without
                        // groups.
                        ci.Groups = ci.Groups.Values.Where(group => group.Coefficients.Count > 0).ToDictionary(i => i.Name);
                    }
                    item.Rows = item.Rows.Values.Where(row => row.Groups.Count > 0).ToDictionary(i => i.Name);
                }
                groupsContainers = groupsContainers.Values.Where(container => container.Rows.Count > 0).ToDictionary(i => i.Id);
            }
        }

        private void AddToValuesBuffer(long key, UnknownCoeffsBuffer coeffs)
        {
            // A repeated id merges both halves into the stored entry, so batches accumulate
            // instead of replacing one another.
            if (UnknownCoeffsBufferDictionary.ContainsKey(key))
            {
                var bufferItem = UnknownCoeffsBufferDictionary[key];
                UpdateCoeffGroupCounters(bufferItem.Mains, coeffs.Mains);
                UpdateCoeffGroupCounters(bufferItem.Extras, coeffs.Extras);
            }
            else
            {
                UnknownCoeffsBufferDictionary.Add(key, coeffs);
            }
        }
    }
}
