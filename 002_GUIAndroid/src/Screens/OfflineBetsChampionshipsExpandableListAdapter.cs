/*
 * An expandable list of championships and their sport events, with text search over event names.
 * The nested filter takes a lazy snapshot of the adapter's championships into initialList and
 * keeps the championships that have at least one matching event. It hands them back as Java
 * objects, and PublishResults turns them into a dictionary keyed by Id and refreshes the list.
 * GetChildView fills one event row with its time, date, teams, extra info, a label flag and an
 * extras count.
 */
using System.Linq;
using Android.Views;
using Android.Widget;
using Core.BL;
using Java.Lang;
using System.Collections.Generic;

namespace GUIAndroid.Screens
{
    public class OfflineBetsChampionshipsExpandableListAdapter : ChampionshipsExpandableListAdapter , Android.Widget.IFilterable
    {
        /// <summary>
        /// Unfiltered championships, null until the first filtering pass copies the current
        /// dictionary here; every later query searches this copy rather than the already narrowed
        /// list.
        /// </summary>
        private Dictionary<long, Championship> initialList;

        public OfflineBetsChampionshipsExpandableListAdapter(Android.Content.Context context, Dictionary<long, Championship> championships)
            : base(context, championships)
        {
            // Exposed through IFilterable so search input can drive PerformFiltering and
            // PublishResults.
            Filter = new SearchBetsChampionshipsExpandableListAdapterFilter(this);
        }

        public Filter Filter { get; private set; }

        private class SearchBetsChampionshipsExpandableListAdapterFilter : Filter
        {
            private readonly OfflineBetsChampionshipsExpandableListAdapter _adapter;

            public SearchBetsChampionshipsExpandableListAdapterFilter(OfflineBetsChampionshipsExpandableListAdapter a)
            {
                _adapter = a;
            }

            protected override Filter.FilterResults PerformFiltering(ICharSequence constraint)
            {
                var results = new Filter.FilterResults();

                var filtered = new List<Championship>();

                // The snapshot is taken before the null check, so even a cleared query leaves a
                // full list that PublishResults can restore.
                if (_adapter.initialList == null)
                    _adapter.initialList = _adapter.championships;

                // Returning here leaves results.Values null, which PublishResults treats as a
                // request to show the full initialList again.
                if (constraint == null)
                    return results;

                // A championship matches when any event Name contains the query, ignoring case;
                // "cup" matches "World Cup Final". The whole championship is kept with all of its
                // events, not only the matching ones.
                if (_adapter.initialList != null && _adapter.initialList.Any())
                    filtered.AddRange(
                        _adapter.initialList.Values.Where(a => a.Events.Values.Where(b => b.Name.ToLower().Contains(constraint.ToString().ToLower())).Count() > 0));

                results.Count = filtered.Count();
                results.Values = Java.Lang.Object.FromArray(filtered.Select(a => ObjectExtensions.ToJavaObject(a)).ToArray());
                constraint.Dispose();
                return results;
            }

            protected override void PublishResults(ICharSequence constraint, Filter.FilterResults results)
            {
                if (results.Values != null)
                {
                    // The Java array is converted back and keyed by championship Id, so duplicate
                    // Ids would make ToDictionary throw.
                    using (var values = results.Values)
                        _adapter.championships = values.ToArray<Java.Lang.Object>().Select(v => ObjectExtensions.ToNetObject<Championship>(v)).ToDictionary(c => c.Id);
                }
                else
                    _adapter.championships = _adapter.initialList;

                _adapter.NotifyDataSetChanged();

                constraint?.Dispose();
                results.Dispose();
            }
        }



        public override Android.Views.View GetChildView(int groupPosition, int childPosition, bool isLastChild, Android.Views.View convertView, Android.Views.ViewGroup parent)
        {
            // Group and child positions index the dictionaries in their enumeration order, and
            // ElementAt walks that order on each call.
            var champ = championships.ElementAt(groupPosition);
            var evKvp = champ.Value.Events.ElementAt(childPosition);

            SportEvent item = evKvp.Value;

            // A recycled row is reused as is, so every field below must be set or hidden
            // explicitly.
            if (null == convertView)
            {
                convertView = ((Android.Views.LayoutInflater)context.GetSystemService(Android.Content.Context.LayoutInflaterService)).Inflate(Resource.Layout.list_item_offline_event, null);
            }

            TextView eventTimeView = convertView.FindViewById<TextView>(Resource.Id.eventTime);

            // Hour and minute are zero-padded, so 9:05 renders as "09:05".
            eventTimeView.Text = string.Format("{0}:{1}", item.BeginTime.Hour.ToString("D2"), item.BeginTime.Minute.ToString("D2"));

            TextView eventDateView = convertView.FindViewById<TextView>(Resource.Id.eventDate);

            // Only day and month are shown, zero-padded, so 7 March renders as "07.03".
            eventDateView.Text = string.Format("{0}.{1}", item.BeginTime.Day.ToString("D2"), item.BeginTime.Month.ToString("D2"), item.BeginTime.ToString("HH:mm"));

            TextView firstTeamView = convertView.FindViewById<TextView>(Resource.Id.firstTeam);
            // When Home is blank the event Name stands in, which suits events without two sides.
            firstTeamView.Text = string.IsNullOrWhiteSpace(item.Home) ? item.Name : item.Home;

            TextView secondTeamView = convertView.FindViewById<TextView>(Resource.Id.secondTeam);
            if (string.IsNullOrWhiteSpace(item.Away))
            {
                secondTeamView.Visibility = ViewStates.Gone;
            }
            else
            {
                secondTeamView.Text = item.Away;
                secondTeamView.Visibility = ViewStates.Visible;
            }

            string eventDescr = null;

            // Comment and TV channel are joined with ", ", skipping blank ones; if both are blank
            // the result is empty and the view is hidden.
            List<string> tempList = new List<string>();
            tempList.Add(item.Comment);
            tempList.Add(item.TvChannel);
            eventDescr = string.Join(", ", tempList.Where(a => !string.IsNullOrWhiteSpace(a)));

            TextView additionalInfoView = convertView.FindViewById<TextView>(Resource.Id.additionalInfo);

            additionalInfoView.Text = eventDescr;

            if (!string.IsNullOrWhiteSpace(eventDescr))
            {
                additionalInfoView.Visibility = Android.Views.ViewStates.Visible;
            }
            else
                additionalInfoView.Visibility = Android.Views.ViewStates.Gone;

            TextView ordinarLabelView = convertView.FindViewById<TextView>(Resource.Id.ordinarLabel);
            ordinarLabelView.Visibility = item.IsOdinarsOnly ? ViewStates.Visible : ViewStates.Gone;

            // Even and odd children alternate backgrounds; both branches set one because a
            // recycled view keeps its old background.
            if (childPosition%2 == 0)
            {
                convertView.SetBackgroundResource(Resource.Drawable.tblListItemExpandableChildColor);
            }
            else
            {
                convertView.SetBackgroundResource(Resource.Drawable.tblListItemExpandableChildColor2);
            }

            TextView extrasCountView = convertView.FindViewById<TextView>(Resource.Id.extrasCount);

            // A zero or negative extras count hides the badge instead of showing it.
            if (item.ExtrasCount > 0)
            {
                extrasCountView.Text = "Б. " + item.ExtrasCount;
                extrasCountView.Visibility = Android.Views.ViewStates.Visible;
            }
            else
                extrasCountView.Visibility = Android.Views.ViewStates.Gone;

            return convertView;
        }
    }
}
