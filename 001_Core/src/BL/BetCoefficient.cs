/*
 * Holds one betting coefficient of a BetsGroup: its key, display name, position, numeric value and
 * modify date, plus optional linked and label values. Setting Key also derives ColName from the
 * text after the key-filter postfix in BetsManager, so the key chooses the database column the
 * coefficient maps to.
 */
using System;
using Core.BL.Managers;

namespace Core.BL
{
    [Serializable]
    public class BetCoefficient
    {
        public string Key
        {
            get
            {
                return key;
            }
            set
            {
                key = value;
                //Если задано значение ключа, пробуем определить этим ключом имя колонки БД
                //Т.е. перед именем колонки должен быль разделитель. 
                if (!string.IsNullOrEmpty(value))
                    if (value.Contains(BetsManager.BET_KEY_FILTER_POSTFIX))
                    {
                        // The +1 skips one character after the first match: for a one-character
                        // postfix at index 3 of a 6-character key, ind is 4 and ColName is the
                        // last 2 characters.
                        var ind = value.IndexOf(BetsManager.BET_KEY_FILTER_POSTFIX) + 1;
                        ColName = value.Substring(ind, value.Length - ind);
                    }
            }
        }
        private string key;
        public string ColName { get; set; }
        public long Position { get; set; }
        public long? IdBet { get; set; }
        public string Name { get; set; }
        public double Value { get; set; }
        public double? LabelValue { get; set; }
        public ValueType CoefficientType { get; set; }
        /// <summary>
        /// Set to None by the constructor; Up or Down marks the direction of a value change.
        /// </summary>
        public ChangeDirection IsChanged { get; set; }
        public BetsGroup Parent { get; set; }
        public double? LinkedValue1{ get; set; }
        public double? LinkedValue2{ get; set; }
        public double? LinkedValue { get; set; }
        public long ModifyDate { get; set; }
        public bool IsDeleted { get; set; }
        public long? NumPer { get; set; }
        public DateTime HighlightTimestamp { get; set; }
        public int Order { get; set; }

        public enum ValueType
        {
            Common = -1,
            Fora = 0,
            Total = 1,
            Team = 2
        }

        public enum ChangeDirection
        {
            Down = -1,
            None = 0,
            Up = 1
        }

        public BetCoefficient(string key, string name, long pos, double value, long modifyDate)
        {
            // Assigned through the property rather than the field, so ColName is derived as soon
            // as the object is built.
            this.Key = key;
            this.Name = name;
            this.Position = pos;
            this.Value = value;
            this.LabelValue = null;
            this.Order = 0;
            // Common is the only type BetsGroup.IsDeleted counts, so new coefficients keep their
            // group alive until marked deleted.
            this.CoefficientType = BetCoefficient.ValueType.Common;
            this.ModifyDate = modifyDate;
            this.IsChanged = ChangeDirection.None;
        }
    }
}
