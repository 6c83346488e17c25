namespace Core.DAL
{
    /// <summary>
    /// Attribute names of the toto replies (draws list and user's bets), and the labels their
    /// parse errors name.
    /// </summary>
    public static class constApiMethodParameters
    {
        public const string Bet = "bet";
        public const string Coloring = "coloring";
        public const string Date = "date";
        public const string Datedraw = "datedraw";
        public const string Id = "id";
        public const string Index = "index";
        public const string Index_For_Template = "index_{0}";
        public const string Item = "item";
        public const string Items = "items";
        public const string Jackpot = "jackpot";
        public const string Mark = "mark";
        public const string No_Attribute = "no_attribute";
        public const string Point = "point";
        public const string Price = "price";
        public const string PurchaseAmount = "purchase_amount";
        public const string State = "state";
        public const string Sum = "sum";
        public const string TemplateId = "template_id";
        public const string Tiragecount = "tiragecount";
        public const string Tirages = "tirages";
        public const string Title = "title";
        public const string Value = "value";
        public const string Values = "values";
        public const string Watches = "watches";
    }
}
