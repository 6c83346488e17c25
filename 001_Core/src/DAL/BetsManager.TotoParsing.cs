/*
 * Turns API replies that are already decoded into nested dictionaries and lists into toto bet
 * entries and toto draw entries. Each async method returns at once with empty results if the call
 * already carries an error. Otherwise it parses on a background task whose lambda fills locals
 * captured from the method, then wraps them in completion event args together with `e.Error`. An
 * entry that fails to parse is reported through `CallError.ProcessNotification` and skipped, so
 * the rest still come through. An exception outside the per-entry loop instead sets a parse error
 * on `e.Error` and nulls the result.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Core.BL;
using Core.BL.Managers;
using Core.DL;
using GetTotoBetsCompletedEventArgs = Core.BL.Managers.BetsManager.GetTotoBetsCompletedEventArgs;
using GetTotoListCompletedEventArgs = Core.BL.Managers.BetsManager.GetTotoListCompletedEventArgs;

namespace Core.DAL
{
    public partial class BetsManager
    {
        /// <summary>
        /// Builds the bet list plus the reply's `Item` and `Items` numbers. Each bet's cells are
        /// flagged against the reply's optional coloring table.
        /// </summary>
        public async Task<GetTotoBetsCompletedEventArgs> GetTotoBetsAsync(ApiCallCompletedEventArgs e)
        {
            // A failed call is passed through without parsing, with both numbers at zero and a
            // null list.
            if (e.Error != null) return new GetTotoBetsCompletedEventArgs(0L, 0L, null, e.Error);

            List<GetTotoBetsCompletedEventArgs.TotoBet> values = null;

            long idBets = 0L;
            long count = 0L;

            // The lambda writes `values`, `idBets` and `count`, and awaiting it ensures they are
            // set before the result is built.
            await Task.Factory.StartNew(() => 
            {
                values = new List<GetTotoBetsCompletedEventArgs.TotoBet>();

                try
                {
                    // `Item` and `Items` are optional, so each stays 0 when the reply lacks it.
                    if (BaseParser.HasOptionalAttribute(e.Reply, constApiMethodParameters.Item, typeof(long), constApiMethodParameters.No_Attribute))
                    {
                        idBets = (long)(e.Reply[constApiMethodParameters.Item]);
                    }

                    if (BaseParser.HasOptionalAttribute(e.Reply, constApiMethodParameters.Items, typeof(long), constApiMethodParameters.No_Attribute))
                    {
                        count = (long)(e.Reply[constApiMethodParameters.Items]);
                    }

                    object coloring = null;
                    if (BaseParser.HasOptionalAttribute(e.Reply, constApiMethodParameters.Coloring, typeof(Dictionary<string, object>), constApiMethodParameters.No_Attribute))
                    {
                        coloring = e.Reply[constApiMethodParameters.Coloring];
                    }

                    // Maps a row index to the value that counts as a win in that row. A duplicate
                    // `Index` makes `Add` throw, which reaches the outer catch and fails the whole
                    // reply.
                    Dictionary<long, string> colors = new Dictionary<long, string>();
                    if (BaseParser.HasOptionalAttribute(coloring, constApiMethodParameters.Point, typeof(List<object>), constApiMethodParameters.No_Attribute))
                    {
                        foreach (var item in (coloring as Dictionary<string, object>)[constApiMethodParameters.Point] as List<object>)
                        {
                            colors.Add((long)(item as Dictionary<string, object>)[constApiMethodParameters.Index], Convert.ToString((item as Dictionary<string, object>)[constApiMethodParameters.Value]));
                        }

                    }

                    if (BaseParser.HasOptionalAttribute(e.Reply, constApiMethodParameters.Values, typeof(List<object>), constApiMethodParameters.No_Attribute))
                    {
                        // Counts every entry, including ones that fail, so the label in
                        // `errorString` matches the entry's position in the reply.
                        int bIndex = 0;
                        CultureInfo culture = CultureInfo.InvariantCulture;
                        // Dates must be exactly four-digit year, month and day joined by hyphens,
                        // a space, then 24-hour time with seconds, read with the invariant
                        // culture.
                        string format = "yyyy'-'MM'-'dd' 'HH':'mm':'ss";

                        foreach (var item in e.Reply[constApiMethodParameters.Values] as List<object>)
                        {
                            try
                            {
                                var bet = new GetTotoBetsCompletedEventArgs.TotoBet();

                                var errorString = string.Format(constApiMethodParameters.Index_For_Template, bIndex);
                                bIndex++;

                                BaseParser.CheckAttribute(item, constApiMethodParameters.Mark, typeof(string), errorString);
                                bet.Mark = Convert.ToString((item as Dictionary<string, object>)[constApiMethodParameters.Mark]);

                                BaseParser.CheckAttribute(item, constApiMethodParameters.Date, typeof(string), errorString);
                                // `ParseExact` throws on any other layout; the inner catch then
                                // skips only this bet.
                                bet.Date = DateTime.ParseExact(Convert.ToString((item as Dictionary<string, object>)[constApiMethodParameters.Date]), format, culture);

                                BaseParser.CheckAttribute(item, constApiMethodParameters.Sum, typeof(double), errorString);
                                bet.Sum = Convert.ToDouble((item as Dictionary<string, object>)[constApiMethodParameters.Sum]);

                                BaseParser.CheckAttribute(item, constApiMethodParameters.Id, typeof(long), errorString);
                                // The entry's `Id` field is stored as the bet's currency id.
                                bet.IdCurrency = (long)(item as Dictionary<string, object>)[constApiMethodParameters.Id];

                                BaseParser.CheckAttribute(item, constApiMethodParameters.Bet, typeof(List<object>), errorString);

                                List<GetTotoBetsCompletedEventArgs.BetItemData> data = new List<GetTotoBetsCompletedEventArgs.BetItemData>();

                                // `Bet` is a list of rows, each itself a list of values; each row
                                // becomes one `BetItemData`.
                                foreach (var dItem in (item as Dictionary<string, object>)[constApiMethodParameters.Bet] as List<object>)
                                {
                                    List<GetTotoBetsCompletedEventArgs.BetItemElement> lbie = new List<GetTotoBetsCompletedEventArgs.BetItemElement>();

                                    foreach (var bItem in dItem as List<object>)
                                    {
                                        var elementValue = Convert.ToString(bItem);
                                        bool? iswin = null;

                                        // With no coloring, `iswin` stays null, meaning "unknown"
                                        // rather than "lost".
                                        if (colors.Count > 0)
                                        {
                                            // `data.Count` is the index of the row being built,
                                            // since rows are added only after their elements. With
                                            // colors {0:"1", 1:"X"}, row 0 with "1","2" gives
                                            // true,false, and row 2 has no key so gives false.
                                            iswin = colors.ContainsKey(data.Count) && (colors[data.Count] == elementValue);
                                        }

                                        lbie.Add(new GetTotoBetsCompletedEventArgs.BetItemElement(elementValue, iswin));
                                    }

                                    data.Add(new GetTotoBetsCompletedEventArgs.BetItemData(lbie));
                                }

                                bet.Bet = data;

                                values.Add(bet);
                            }
                            catch (Exception exc)
                            {
                                // Only this bet is dropped; bets already added stay in `values`.
                                CallError.ProcessNotification(e.Url, exc.Message);
                            }
                        }
                    }
                }
                catch (Exception exc)
                {
                    Logging.Error(exc.Message);
                    // Storing the error on `e` lets the returned args carry it, and `values` is
                    // nulled so callers don't get a partial list.
                    e.Error = new CallError(CallError.ErrorTypes.Parse, (long)ParseErrorCodes.MessageStructureError, e.Url, exc.Message, null, null);
                    values = null;
                }
            });

            return new GetTotoBetsCompletedEventArgs(idBets, count, values, e.Error);
        }

        /// <summary>
        /// Builds the draws keyed by their id, together with the reply's `Items` number.
        /// </summary>
        public async Task<GetTotoListCompletedEventArgs> GetTotoListAsync(ApiCallCompletedEventArgs e)
        {
            if (e.Error != null) return new GetTotoListCompletedEventArgs(null, 0L, e.Error);

            Dictionary<long, TotoItem> values = null;
            long count = 0L;

            await Task.Factory.StartNew(() =>
            {
                // Stays empty with `count` 0 when the reply has no `Tirages` list.
                values = new Dictionary<long, TotoItem>();

                try
                {
                    if (BaseParser.HasOptionalAttribute(e.Reply, constApiMethodParameters.Tirages, typeof(List<object>), constApiMethodParameters.No_Attribute))
                    {
                        foreach (var item in e.Reply[constApiMethodParameters.Tirages] as List<object>)
                        {
                            try
                            {
                                BaseParser.CheckAttribute(item, constApiMethodParameters.Id, typeof(long), "Tirages");
                                var totoItem = new TotoItem((long)(item as Dictionary<string, object>)[constApiMethodParameters.Id]);

                                // `Items` is read once per draw rather than once per reply, so
                                // `count` is only set when at least one draw gets this far.
                                BaseParser.CheckAttribute(e.Reply, constApiMethodParameters.Items, typeof(long), constApiMethodParameters.No_Attribute);
                                count = (long)(e.Reply[constApiMethodParameters.Items]);

                                // Labels failures in this draw's later fields by its id.
                                var errorString = string.Format("Tirages/({0})", totoItem.Id);

                                BaseParser.CheckAttribute(item, constApiMethodParameters.Datedraw, typeof(string), errorString);

                                var culture = System.Globalization.CultureInfo.InvariantCulture;
                                var format = "yyyy'-'MM'-'dd' 'HH':'mm':'ss";

                                totoItem.Date = DateTime.ParseExact(Convert.ToString((item as Dictionary<string, object>)[constApiMethodParameters.Datedraw]), format, culture);

                                BaseParser.CheckAttribute(item, constApiMethodParameters.Title, typeof(string), errorString);

                                var ssct = Convert.ToString((item as Dictionary<string, object>)[constApiMethodParameters.Title]);

                                // The name is the title with its first word dropped: "Toto 15
                                // games" gives "15 games". A title with no space, a leading space
                                // (`indexOf` 0), or a space as its last character is kept whole.
                                var indexOf = ssct.IndexOf(' ');
                                string name = ssct;
                                if (indexOf > 0) name = ssct.Length > indexOf + 1 ? ssct.Substring(indexOf + 1) : ssct;
                                totoItem.Name = name;

                                BaseParser.CheckAttribute(item, constApiMethodParameters.Jackpot, typeof(double), errorString);
                                // The reply's `Jackpot` value fills `Pool`, and its `Price` value
                                // fills `Jackpot` on the next line.
                                totoItem.Pool = Convert.ToDouble((item as Dictionary<string, object>)[constApiMethodParameters.Jackpot]);

                                BaseParser.CheckAttribute(item, constApiMethodParameters.Price, typeof(double), errorString);
                                totoItem.Jackpot = Convert.ToDouble((item as Dictionary<string, object>)[constApiMethodParameters.Price]);

                                BaseParser.CheckAttribute(item, constApiMethodParameters.Tiragecount, typeof(long), errorString);
                                // `Tiragecount` fills `BetsCount` and `Watches` fills
                                // `VariantsCount`.
                                totoItem.BetsCount = (long)(item as Dictionary<string, object>)[constApiMethodParameters.Tiragecount];

                                BaseParser.CheckAttribute(item, constApiMethodParameters.Watches, typeof(long), errorString);
                                totoItem.VariantsCount = (long)(item as Dictionary<string, object>)[constApiMethodParameters.Watches];

                                BaseParser.CheckAttribute(item, constApiMethodParameters.State, typeof(long), errorString);
                                // The boxed value is a long, so it must be unboxed as long before
                                // narrowing to int and then the enum; casting the boxed object
                                // straight to int would throw `InvalidCastException`. Numbers
                                // outside the enum's defined members are still accepted as they
                                // are.
                                totoItem.Status = (Core.BL.TotoItem.TotoStatus)(int)(long)(item as Dictionary<string, object>)[constApiMethodParameters.State];

                                BaseParser.CheckAttribute(item, constApiMethodParameters.PurchaseAmount, typeof(long), errorString);
                                // `PurchaseAmount` is mapped to the draw type and `TemplateId` to
                                // the jackpot type, both with the same double cast.
                                totoItem.Type = (Core.BL.TotoItem.TotoType)(int)(long)(item as Dictionary<string, object>)[constApiMethodParameters.PurchaseAmount];

                                BaseParser.CheckAttribute(item, constApiMethodParameters.TemplateId, typeof(long), errorString);
                                totoItem.JackpotType = (Core.BL.TotoItem.JackpotTypeEnum)(int)(long)(item as Dictionary<string, object>)[constApiMethodParameters.TemplateId];

                                // A repeated draw id makes `Add` throw; the inner catch reports
                                // it, so the first draw with that id is kept.
                                values.Add(totoItem.Id, totoItem);
                            }
                            catch (Exception exc)
                            {
                                CallError.ProcessNotification(e.Url, exc.Message);
                            }
                        }
                    }
                }
                catch (Exception exc)
                {
                    Logging.Error(exc.Message);
                    // Records the failure for the caller and nulls `values`, as in
                    // `GetTotoBetsAsync`.
                    e.Error = new CallError(CallError.ErrorTypes.Parse, (long)ParseErrorCodes.MessageStructureError, e.Url, exc.Message, null, null);
                    values = null;
                }
            });

            // `count` keeps the last value read even if the outer catch later nulled `values`.
            return new GetTotoListCompletedEventArgs(values, count, e.Error);
        }
    }
}
