/*
 * Compares old and new snapshots of nested coefficient maps and marks each coefficient that rose
 * or fell, stamping it with the local time. It also defines the event-argument objects that carry
 * toto replies: lists, placed bets, winning tables and checkout results. Each of these argument
 * classes derives from BaseApiCallCompletedEventArgs and hands the call error to the base
 * constructor. Most are filled straight from constructor arguments, but the winning-table
 * arguments can also parse a JSON dictionary themselves. That parsing keeps the rows that read
 * cleanly and reports the rest one by one.
 */
using System;

namespace Core.BL.Managers
{
    using System.Collections.Generic;
    using static Core.BL.SportEvent;
    using e = global::e;
    using constApiMethodParameters = Core.DAL.constApiMethodParameters;

    public static partial class BetsManager
    {
        #region Methods


        /// <summary>
        /// Marks coefficients that went up or down compared to the previous values
        /// </summary>
        public static void DetermineChanges(Dictionary<long, GroupsContainer> oldValues, Dictionary<long, GroupsContainer> newValues)
        {
            // The walk is driven by newValues, four levels deep: container, row, group,
            // coefficient. A container, row or group with no match in oldValues is skipped whole,
            // so its coefficients keep whatever IsChanged and HighlightTimestamp they already had.
            // At the innermost level an unmatched coefficient is marked Up. An equal value is left
            // untouched rather than reset, so an earlier mark survives.
            foreach (var coefficientChange in newValues)
            {
                GroupsContainer oldCoefficient;
                // Both key checks and the indexer read oldValues, which this method never
                // modifies; only objects reached through newValues are written.
                if (!oldValues.ContainsKey(coefficientChange.Key))
                    continue;
                oldCoefficient = oldValues[coefficientChange.Key];
                //compare rows
                foreach (var row in coefficientChange.Value.Rows)
                {
                    GroupsRow oldrow;
                    if (!oldCoefficient.Rows.ContainsKey(row.Key))
                        continue;
                    oldrow = oldCoefficient.Rows[row.Key];
                    //group
                    foreach (var bet in row.Value.Groups)
                    {
                        BetsGroup oldbet;
                        if (!oldrow.Groups.ContainsKey(bet.Key))
                            continue;
                        oldbet = oldrow.Groups[bet.Key];
                        //coefficient
                        foreach (var coefficient in bet.Value.Coefficients)
                        {
                            BetCoefficient oldcoefficient;
                            // A coefficient that is new to an otherwise matching group counts as a
                            // rise, using the same Up direction as a higher value.
                            if (!oldbet.Coefficients.ContainsKey(coefficient.Key))
                            {
                                coefficient.Value.IsChanged = BetCoefficient.ChangeDirection.Up;
                                coefficient.Value.HighlightTimestamp = DateTime.Now;
                                continue;
                            }
                            oldcoefficient = oldbet.Coefficients[coefficient.Key];

                            // Worked case: old 1.85 and new 1.90 gives Up, old 1.85 and new 1.80
                            // gives Down, and old 1.85 and new 1.85 changes nothing.
                            if (oldcoefficient.Value > coefficient.Value.Value)
                            {
                                coefficient.Value.IsChanged = BetCoefficient.ChangeDirection.Down;
                                coefficient.Value.HighlightTimestamp = DateTime.Now;
                            }
                            else
                                if (oldcoefficient.Value < coefficient.Value.Value)
                                {
                                    coefficient.Value.IsChanged = BetCoefficient.ChangeDirection.Up;
                                    coefficient.Value.HighlightTimestamp = DateTime.Now;
                                }
                        }
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Result of a toto list call: items keyed by long id, plus a total count and an optional
        /// minimum bet.
        /// </summary>
        public class GetTotoListCompletedEventArgs : BaseApiCallCompletedEventArgs
        {
            public Dictionary<Int64, TotoItem> Reply;
            public double MinBet;
            public Int64 TotalItemsCount;

            /// <summary>
            /// This overload never assigns MinBet, so it keeps the double default of 0.
            /// </summary>
            public GetTotoListCompletedEventArgs(Dictionary<Int64, TotoItem> Reply, Int64 TotalItemsCount, DL.CallError error)
                : base(error)
            {
                this.Reply = Reply;
                this.TotalItemsCount = TotalItemsCount;
            }
            /// <summary>
            /// TotalItemsCount arrives as an int here and is widened to Int64 on assignment.
            /// </summary>
            public GetTotoListCompletedEventArgs(Dictionary<Int64, TotoItem> Reply, double MinBet, int TotalItemsCount, DL.CallError error)
                : base(error)
            {
                this.MinBet = MinBet;
                this.Reply = Reply;
                this.TotalItemsCount = TotalItemsCount;
            }
        }
        public class GetTotoBetsCompletedEventArgs : BaseApiCallCompletedEventArgs
        {
            /// <summary>
            /// One symbol of a bet, together with a nullable flag; null is stored as given and
            /// stays distinct from false.
            /// </summary>
            public class BetItemElement
            {
                private string _symbol;
                public String Symbol
                {
                    get { return _symbol; }
                    set { _symbol = value; }
                }
                private bool? _is_right;
                public Boolean? IsRight
                {
                    get { return _is_right; }
                    set { _is_right = value; }
                }

                public BetItemElement(String Symbol, Boolean? IsRight)
                {
                    this.Symbol = Symbol;
                    this.IsRight = IsRight;
                }
            }

            /// <summary>
            /// The ordered symbols that make up one entry of a bet, rendered as a single string by
            /// ToString.
            /// </summary>
            public class BetItemData
            {

                #region BetData
                private List<BetItemElement> _bet_data;
                public List<BetItemElement> BetData
                {
                    get { return _bet_data; }
                    set { _bet_data = value; }
                }
                public BetItemData(List<BetItemElement> BetData)
                {
                    this.BetData = BetData;
                }
                public override string ToString()
                {
                    // A null or empty BetData yields null rather than an empty string, so callers
                    // must expect null.
                    if (BetData != null && BetData.Count > 0)
                    {
                        string result = "";
                        // The separator is appended after every symbol except one equal to this
                        // last symbol. For symbols "1", "X", "2" that gives "1", separator, "X",
                        // separator, "2", with nothing after the final "2".
                        string last_item = BetData[BetData.Count - 1].Symbol;


                        foreach (BetItemElement bet_item in BetData)
                        {
                            result += ((bet_item.Symbol == last_item) ? bet_item.Symbol : bet_item.Symbol + e.a(32843));
                        }

                        return result;
                    }
                    return null;
                }
                #endregion
            }

            /// <summary>
            /// Holds one placed toto bet: its entries, mark, currency id, date, toto id and sum,
            /// all set through properties.
            /// </summary>
            public class TotoBet
            {
                private List<BetItemData> _bet;
                /// <summary>
                /// Each BetItemData in this list produces its own string through
                /// BetItemData.ToString.
                /// </summary>
                public List<BetItemData> Bet
                {
                    get { return _bet; }
                    set { _bet = value; }
                }
                private string _mark;
                public String Mark
                {
                    get { return _mark; }
                    set { _mark = value; }
                }
                private Int64 _id_currency;
                public Int64 IdCurrency
                {
                    get { return _id_currency; }
                    set { _id_currency = value; }
                }
                private DateTime _date;
                public DateTime Date
                {
                    get { return _date; }
                    set { _date = value; }
                }
                private Int64 _id_toto;
                public Int64 IdToto
                {
                    get { return _id_toto; }
                    set { _id_toto = value; }
                }
                private double _sum;
                public double Sum
                {
                    get { return _sum; }
                    set { _sum = value; }
                }
            }
            #region PagesCount
            private Int64 _pages_count;
            public Int64 PagesCount
            {
                get { return _pages_count; }
                set { _pages_count = value; }
            }
            #endregion
            #region BetsCount
            private Int64 _bets_count;
            public Int64 BetsCount
            {
                get { return _bets_count; }
                set { _bets_count = value; }
            }
            #endregion
            #region WinCount
            private Int64 _win_count;
            public Int64 WinCount
            {
                get { return _win_count; }
                set { _win_count = value; }
            }
            #endregion
            #region BetsList
            private List<TotoBet> _bets_list;
            public List<TotoBet> BetsList
            {
                get { return _bets_list; }
                set { _bets_list = value; }
            }
            #endregion
            /// <summary>
            /// WinCount is not among the constructor arguments, so it stays 0 unless it is assigned
            /// afterwards.
            /// </summary>
            public GetTotoBetsCompletedEventArgs(Int64 BetsCount, Int64 PagesCount, List<TotoBet> BetsList, DL.CallError error)
                : base(error)
            {
                this.BetsCount = BetsCount; this.PagesCount = PagesCount; this.BetsList = BetsList;
            }
        }

        /// <summary>
        /// Result of a call for winning tables: ItemsCount rows in WinBetsList.
        /// </summary>
        public class GetTotoWinBetsCompletedEventArgs : BaseApiCallCompletedEventArgs
        {
            /// <summary>
            /// Holds one row of the winning table: mark, sum and bet count, then a count and a
            /// percentage for each of 9 to 14 and J, and a ToPay amount. In the JSON constructor
            /// every one of these attributes is required.
            /// </summary>
            public class TotoWinBet
            {

                #region Mark
                private string _mark;
                public String Mark
                {
                    get { return _mark; }
                    set { _mark = value; }
                }
                #endregion
                #region Sum
                private double _sum;
                public double Sum
                {
                    get { return _sum; }
                    set { _sum = value; }
                }
                #endregion
                #region BetsCount
                private Int64 _bets_count;
                public Int64 BetsCount
                {
                    get { return _bets_count; }
                    set { _bets_count = value; }
                }
                #endregion
                #region Win9
                private Int64 _win9;
                public Int64 Win9
                {
                    get { return _win9; }
                    set { _win9 = value; }
                }
                #endregion
                #region Win10
                private Int64 _win10;
                public Int64 Win10
                {
                    get { return _win10; }
                    set { _win10 = value; }
                }
                #endregion
                #region Win11
                private Int64 _win11;
                public Int64 Win11
                {
                    get { return _win11; }
                    set { _win11 = value; }
                }
                #endregion
                #region Win12
                private Int64 _win12;
                public Int64 Win12
                {
                    get { return _win12; }
                    set { _win12 = value; }
                }
                #endregion
                #region Win13
                private Int64 _win13;
                public Int64 Win13
                {
                    get { return _win13; }
                    set { _win13 = value; }
                }
                #endregion
                #region Win14
                private Int64 _win14;
                public Int64 Win14
                {
                    get { return _win14; }
                    set { _win14 = value; }
                }
                #endregion
                #region WinJ
                private Int64 _winJ;
                public Int64 WinJ
                {
                    get { return _winJ; }
                    set { _winJ = value; }
                }
                #endregion
                #region Percent9
                private double _percent9;
                public double Percent9
                {
                    get { return _percent9; }
                    set { _percent9 = value; }
                }
                #endregion
                #region Percent10
                private double _percent10;
                public double Percent10
                {
                    get { return _percent10; }
                    set { _percent10 = value; }
                }
                #endregion
                #region Precent11
                private double _precent11;
                /// <summary>
                /// Percent11 is backed by the field _precent11; the property name is the one that
                /// is read and written.
                /// </summary>
                public double Percent11
                {
                    get { return _precent11; }
                    set { _precent11 = value; }
                }
                #endregion
                #region Percent12
                private double _percent12;
                public double Percent12
                {
                    get { return _percent12; }
                    set { _percent12 = value; }
                }
                #endregion
                #region Percent13
                private double _percent13;
                public double Percent13
                {
                    get { return _percent13; }
                    set { _percent13 = value; }
                }
                #endregion
                #region Percent14
                private double _percent14;
                public double Percent14
                {
                    get { return _percent14; }
                    set { _percent14 = value; }
                }
                #endregion
                #region PercentJ
                private double _percentJ;
                public double PercentJ
                {
                    get { return _percentJ; }
                    set { _percentJ = value; }
                }
                #endregion
                #region ToPay
                private double _to_pay;
                public double ToPay
                {
                    get { return _to_pay; }
                    set { _to_pay = value; }
                }
                #endregion
            }
            #region RowsCount
            private Int64 _rows_count;
            /// <summary>
            /// ItemsCount is backed by _rows_count and receives the RowsCount constructor argument.
            /// </summary>
            public Int64 ItemsCount
            {
                get { return _rows_count; }
                set { _rows_count = value; }
            }
            #endregion
            #region WinBetsList
            private List<TotoWinBet> _win_bets_list;
            public List<TotoWinBet> WinBetsList
            {
                get { return _win_bets_list; }
                set { _win_bets_list = value; }
            }
            #endregion
            /// <summary>
            /// Takes already built rows, with no parsing and no checks.
            /// </summary>
            public GetTotoWinBetsCompletedEventArgs(Int64 RowsCount, List<TotoWinBet> WinBetsList, DL.CallError error)
                : base(error)
            {
                this.ItemsCount = RowsCount; this.WinBetsList = WinBetsList;
            }
            /// <summary>
            /// Reads the winning table of the reply, which stays in Reply. A failed call is passed
            /// on with nothing parsed. A row that fails a check is reported and skipped, and the
            /// rest are kept; a failure outside any row sets a parse error and leaves no rows.
            /// </summary>
            public GetTotoWinBetsCompletedEventArgs(Dictionary<string, object> json, DL.CallError error)
                : base(error)
            {
                // The raw dictionary is kept even when the error check below ends construction or
                // parsing later fails.
                this.Reply = json;
                // With an error passed in, nothing is parsed: ItemsCount stays 0 and WinBetsList
                // stays null.
                if (error != null) return;

                try
                {
                    // The Items count is optional; when it is absent ItemsCount stays 0. Nothing
                    // here checks it against the number of parsed rows.
                    if (BaseParser.HasOptionalAttribute(json, constApiMethodParameters.Items, typeof(long), constApiMethodParameters.No_Attribute))
                        this.ItemsCount = (long)json[constApiMethodParameters.Items];

                    // The list is created before the Values check, so a reply with no Values
                    // yields an empty list, not null.
                    this.WinBetsList = new List<TotoWinBet>();
                    // Values must be a List<object> to be read; otherwise the table is treated as
                    // empty.
                    if (BaseParser.HasOptionalAttribute(json, constApiMethodParameters.Values, typeof(List<object>), constApiMethodParameters.No_Attribute))
                    {
                        // bIndex counts every row, including rows that fail, so the index in a
                        // report matches the row's position in Values.
                        int bIndex = 0;
                        foreach (var item in json[constApiMethodParameters.Values] as List<object>)
                        {
                            // The row index is formatted into the path string passed to each
                            // attribute check, which identifies the failing row.
                            var errorString = string.Format(constApiMethodParameters.Index_For_Template, bIndex++);
                            try
                            {
                                // If any attribute read, cast or conversion throws, the whole row
                                // is dropped and nothing partial is added.
                                this.WinBetsList.Add(new TotoWinBet
                                {
                                    Mark = Convert.ToString(Attribute(item, constApiMethodParameters.Mark, typeof(string), errorString)),
                                    Sum = Convert.ToDouble(Attribute(item, constApiMethodParameters.Sum, typeof(double), errorString)),
                                    BetsCount = (long)Attribute(item, constApiMethodParameters.BetsCount, typeof(long), errorString),
                                    Win9 = (long)Attribute(item, constApiMethodParameters.Win9, typeof(long), errorString),
                                    Win10 = (long)Attribute(item, constApiMethodParameters.Win10, typeof(long), errorString),
                                    Win11 = (long)Attribute(item, constApiMethodParameters.Win11, typeof(long), errorString),
                                    Win12 = (long)Attribute(item, constApiMethodParameters.Win12, typeof(long), errorString),
                                    Win13 = (long)Attribute(item, constApiMethodParameters.Win13, typeof(long), errorString),
                                    Win14 = (long)Attribute(item, constApiMethodParameters.Win14, typeof(long), errorString),
                                    WinJ = (long)Attribute(item, constApiMethodParameters.WinJ, typeof(long), errorString),
                                    Percent9 = Convert.ToDouble(Attribute(item, constApiMethodParameters.Percent9, typeof(double), errorString)),
                                    Percent10 = Convert.ToDouble(Attribute(item, constApiMethodParameters.Percent10, typeof(double), errorString)),
                                    Percent11 = Convert.ToDouble(Attribute(item, constApiMethodParameters.Percent11, typeof(double), errorString)),
                                    Percent12 = Convert.ToDouble(Attribute(item, constApiMethodParameters.Percent12, typeof(double), errorString)),
                                    Percent13 = Convert.ToDouble(Attribute(item, constApiMethodParameters.Percent13, typeof(double), errorString)),
                                    Percent14 = Convert.ToDouble(Attribute(item, constApiMethodParameters.Percent14, typeof(double), errorString)),
                                    PercentJ = Convert.ToDouble(Attribute(item, constApiMethodParameters.PercentJ, typeof(double), errorString)),
                                    ToPay = Convert.ToDouble(Attribute(item, constApiMethodParameters.ToPay, typeof(double), errorString))
                                });
                            }
                            catch (Exception exc)
                            {
                                // A failed row is reported through ProcessNotification and the
                                // loop goes on with the next row, so one bad row does not cost the
                                // rest.
                                DL.CallError.ProcessNotification(null, exc.Message);
                            }
                        }
                    }
                }
                catch (Exception exc)
                {
                    // Reached only for failures outside the per-row try, such as reading Items or
                    // casting Values.
                    Logging.Error(exc.Message);
                    // The call is turned into a parse error with the message-structure code and
                    // the exception text, replacing the error passed in, which was null.
                    this.Error = new DL.CallError(DL.CallError.ErrorTypes.Parse, (long)ParseErrorCodes.MessageStructureError, null, exc.Message, null, null);
                    // Any rows parsed so far are discarded: the count goes back to 0 and the list
                    // to null, unlike the empty list of a reply without Values.
                    this.ItemsCount = 0L;
                    this.WinBetsList = null;
                }
            }

            /// <summary>
            /// The value of a row's attribute, once it is checked to be there with the type asked.
            /// </summary>
            static object Attribute(object row, string name, Type type, string path)
            {
                // The check runs before the lookup, so the path string can report which row and
                // attribute failed.
                BaseParser.CheckAttribute(row, name, type, path);
                // The row must be a Dictionary<string, object>; any other object makes this cast
                // throw, and the row's catch then drops it.
                return ((Dictionary<string, object>)row)[name];
            }
        }

        public class TotoCheckoutCompletedEventArgs : BaseApiCallCompletedEventArgs
        {
            /// <summary>
            /// Checkout result codes as int values: -1 for a general error, 0 for success, 1 to 7
            /// for specific refusals, and 21 on its own after a gap.
            /// </summary>
            public enum Status : int
            {
                GeneralError = -1,
                OK = 0,
                TechnicalError = 1,
                BalanceExeeded = 2,
                BettingStoped = 3,
                BetsCountLessThan14 = 4,
                SumUnderflow = 5,
                GuestAccount = 6,
                BelCurrencyIsNotAvailable = 7,
                BetsAreUnawailable = 21

            }
            #region TotoStatus
            Status _toto_status;
            public Status TotoStatus
            {
                get { return _toto_status; }
                set { _toto_status = value; }
            }
            #endregion
            #region Hash
            string _hash;
            public string Hash
            {
                get { return _hash; }
                set { _hash = value; }
            }
            #endregion
            /// <summary>
            /// Stores the status and hash as given, alongside the base call error.
            /// </summary>
            public TotoCheckoutCompletedEventArgs(Status Status, string Hash, DL.CallError error)
                : base(error)
            {
                this.TotoStatus = Status; this.Hash = Hash;
            }
        }

        public partial class WebSocketMessageReceivedEventArgs : BaseApiCallCompletedEventArgs
        {
            /// <summary>
            /// The raw data received from the WebSocket.
            /// </summary>
            private Core.DL.WebSocketMessageRawDataReceivedEventArgs _data_replay;
            /// <summary>
            /// Nested maps keyed by long ids whose inner values are GroupsContainer, the same shape
            /// that DetermineChanges compares at its top level.
            /// </summary>
            private Dictionary<long, Dictionary<long, GroupsContainer>> _coefficient_change;
            private Dictionary<long, Dictionary<long, GroupsContainer>> _markets_change;
            /// <summary>
            /// Sport types keyed by long id.
            /// </summary>
            private Dictionary<long, SportType> _sports_info;
        }
    }
}
