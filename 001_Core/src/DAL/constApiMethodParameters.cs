namespace Core.DAL
{
    /// <summary>
    /// Attribute names of the toto replies (draws list, user's bets and winning tables), and the
    /// labels their parse errors name.
    /// </summary>
    public static class constApiMethodParameters
    {
        /// <summary>
        /// Each value must match the reply's attribute spelling exactly, lower case with
        /// underscores; a changed value stops the parser finding it.
        /// </summary>
        public const string Bet = "bet";
        public const string BetsCount = "bets_count";
        public const string Coloring = "coloring";
        public const string Date = "date";
        public const string Datedraw = "datedraw";
        public const string Id = "id";
        public const string Index = "index";
        /// <summary>
        /// A format string: string.Format(Index_For_Template, 3) gives "index_3".
        /// </summary>
        public const string Index_For_Template = "index_{0}";
        public const string Item = "item";
        public const string Items = "items";
        public const string Jackpot = "jackpot";
        public const string Mark = "mark";
        public const string No_Attribute = "no_attribute";
        /// <summary>
        /// The Percent and Win names cover only 9 to 14 and J; any other number needs its own
        /// constant.
        /// </summary>
        public const string Percent9 = "percent9";
        public const string Percent10 = "percent10";
        public const string Percent11 = "percent11";
        public const string Percent12 = "percent12";
        public const string Percent13 = "percent13";
        public const string Percent14 = "percent14";
        public const string PercentJ = "percentj";
        public const string Point = "point";
        public const string Price = "price";
        public const string PurchaseAmount = "purchase_amount";
        public const string State = "state";
        public const string Sum = "sum";
        public const string TemplateId = "template_id";
        public const string Tiragecount = "tiragecount";
        public const string Tirages = "tirages";
        public const string Title = "title";
        public const string ToPay = "to_pay";
        public const string Value = "value";
        public const string Values = "values";
        public const string Watches = "watches";
        public const string Win9 = "win9";
        public const string Win10 = "win10";
        public const string Win11 = "win11";
        public const string Win12 = "win12";
        public const string Win13 = "win13";
        public const string Win14 = "win14";
        public const string WinJ = "winj";
    }
}
