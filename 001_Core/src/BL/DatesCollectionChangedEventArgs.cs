using System;
using System.Collections.Generic;

namespace Core.BL
{
    /// <summary>
    /// Аргументы события, наступающего после того, как перезагружен словарь, содержащий
    /// границы дат, для которых доступны данные. Вызывается, когда Timezone которая соответствует дате, пришедшей 
    /// с сервера, отличается от той, которая записана в словарь. Т.е. эта обёртка нужна только для события изменения словаря
    /// </summary>
    public class DatesCollectionChangedEventArgs
    {

        /// <summary>
        /// Коллекция с не более чем двумя датами: начальная и конечная, между которыми существуют доступные для работы приложения матчи, результаты и подгруппы
        /// </summary>
        private List<DateTime> datesCollection;

        /// <summary>
        /// Коллекция с не более чем двумя датами: начальная и конечная, между которыми существуют доступные для работы приложения матчи, результаты и подгруппы
        /// </summary>
        public List<DateTime> DatesCollection
        {
            // May be null, since the constructor stores whatever it receives. The "at most two
            // dates" rule is not checked in this class.
            get { return datesCollection; }
            protected set { datesCollection = value; }
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public DatesCollectionChangedEventArgs(List<DateTime> DatesCollection)
        {
            // The list is kept as given, not copied, so the caller and this object share it.
            this.DatesCollection = DatesCollection;
        }
    }
}
