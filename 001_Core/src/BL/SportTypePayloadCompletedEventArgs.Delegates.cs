/*
 * Declares three delegate types nested in the event-args class: for date collection changes, for
 * requesting changes after a modify date, and for synchronised names.
 */
using System.Collections.Generic;

namespace Core.BL
{
    public partial class SportTypePayloadCompletedEventArgs : BasePayloadCompletedEventArgs<SportType>
    {
        public delegate void DateCollectionChangedEventHandler(object sender, DatesCollectionChangedEventArgs args);

        public delegate void GetChangesNeededEventHandler(long ModifyDate);

        public delegate void NamesSynchronisedEventHandler(Dictionary<long, SportType> args, object sender);
    }
}
