/*
 * Renders each championship's events as the child rows of an expandable list, with two per-event
 * switches kept in this adapter: show extra scores, and let the name and score wrap. GetChildView
 * fills a fresh or recycled row and stores the event id in the Tag of the expander image and of
 * the data layout. The click handlers read that id back, toggle it in the matching list and call
 * NotifyDataSetChanged, so the list redraws its rows with the new state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;

namespace GUIAndroid.Screens
{
	public class OfflineChampionshipsExpandableListAdapter : ChampionshipsExpandableListAdapter
	{
		/// <summary>
		/// An id is present at most once, since a click removes it when present and adds it
		/// otherwise.
		/// </summary>
		private List<long> expandedChampionships; //id событий, дополнительные счета которых развернуты
		private List<long> unlimitedLines; //id событий с неограниченным количеством строк наименования

		public OfflineChampionshipsExpandableListAdapter (
			Context context,
			Dictionary<long, Core.BL.Championship> championships
			)
			: base (context, championships)
		{
			expandedChampionships = new List<long> ();
			unlimitedLines = new List<long> ();
		}

		/// <summary>
		/// Both branches set every property, so a recycled view never keeps the previous event's
		/// wrapping mode.
		/// </summary>
		private void SetLines(TextView textView, bool unlimited)
		{
			if (unlimited) {
				textView.SetMaxLines (-1);
				textView.SetSingleLine (false);
				textView.Ellipsize = null;
			} else {
				textView.SetMaxLines (1);
				textView.SetSingleLine (true);
				textView.Ellipsize = TextUtils.TruncateAt.End;
			}
		}

		/// <summary>
		/// Both positions are resolved with ElementAt, so row order follows the dictionaries'
		/// enumeration order.
		/// </summary>
		public override Android.Views.View GetChildView (int groupPosition, int childPosition, bool isLastChild, Android.Views.View convertView, Android.Views.ViewGroup parent)
		{
			var championshipSource = championships.ElementAt (groupPosition); //чемпионат, запросивший view

			var eventSource = championshipSource.Value.Events.ElementAt (childPosition);
			var sportEvent = eventSource.Value;

			var expanderImageView = (ImageView)null;
			var dataRelativeLayout = (RelativeLayout)null;

			// Handlers are attached only on first inflation, so a recycled view is not subscribed
			// twice; they read the id from Tag at click time, so they still act on the right event
			// after reuse.
			if (convertView == null) {
				convertView = ((LayoutInflater)context.GetSystemService (Context.LayoutInflaterService)).Inflate (Resource.Layout.ChampionshipsChildItem, null);
				expanderImageView = convertView.FindViewById<ImageView> (Resource.Id.event_expander_image_view);
				dataRelativeLayout = convertView.FindViewById<RelativeLayout> (Resource.Id.event_data);
				expanderImageView.Click += ExpanderImageViewClick;
				dataRelativeLayout.Click += DataRelativeLayoutClick;
			} else {
				expanderImageView = convertView.FindViewById<ImageView> (Resource.Id.event_expander_image_view);
				dataRelativeLayout = convertView.FindViewById<RelativeLayout> (Resource.Id.event_data);
			}

			//установить идентификатор события для элементов view
			expanderImageView.Tag = sportEvent.Id;
			dataRelativeLayout.Tag = sportEvent.Id;

			using (var eventBeginTime = convertView.FindViewById<TextView> (Resource.Id.event_begin_time)) {
				// Fields are zero-padded, e.g. 9:05 becomes "09:05"; the date below gives day then
				// month, e.g. 3 March becomes "03.03".
				eventBeginTime.Text = string.Format ("{0}:{1}", sportEvent.BeginTime.Hour.ToString ("00"), sportEvent.BeginTime.Minute.ToString ("00"));
			}

			using (var eventBeginDate = convertView.FindViewById<TextView> (Resource.Id.event_begin_date)) {
				eventBeginDate.Text = string.Format ("{0}.{1}", sportEvent.BeginTime.Day.ToString ("00"), sportEvent.BeginTime.Month.ToString("00"));
			}

			using (var eventName = convertView.FindViewById<TextView> (Resource.Id.event_name)) {
				SetLines (eventName, unlimitedLines.Contains (sportEvent.Id));
				eventName.Text = sportEvent.Name;
			}

			using (var eventScore = convertView.FindViewById<TextView> (Resource.Id.event_score)) {
				// Built as HTML: the score in bold, then the intermediate scores in italics and
				// the comment in parentheses, each only when not null, e.g. score 2:1 with comment
				// OT gives "<b>2:1</b> (OT)".
				var scoreText = string.Format ("<b>{0}</b>", sportEvent.Score);
				if (sportEvent.IntermediateScores != null)
				{
					scoreText += string.Format (" <i>{0}</i>", sportEvent.IntermediateScores);
				}
				if (sportEvent.Comment != null)
				{
					scoreText += string.Format (" ({0})", sportEvent.Comment);
				}

				eventScore.TextFormatted = Html.FromHtml (scoreText);
				SetLines (eventScore, unlimitedLines.Contains (sportEvent.Id));
			}

			using (var extraScoreText = convertView.FindViewById<TextView> (Resource.Id.event_extra_score)) {
				// The expander shows only when extra scores exist, and the text is filled only
				// when the event id is in expandedChampionships.
				if (sportEvent.ExtraScores.Count > 0) {
					expanderImageView.Visibility = ViewStates.Visible;

					if (expandedChampionships.Contains (sportEvent.Id)) {
						extraScoreText.Visibility = ViewStates.Visible;

						var builder = new StringBuilder ();
						var addComma = false;

						// Each entry ends with "<br>" (4 characters) and addComma marks it
						// pending; the pending break is cut before a group and after its last
						// value. Example: single A=1, then group G with x=2, gives "A: 1<b>G</b>:
						// x 2".
						foreach (var extraScore in sportEvent.ExtraScores) {
							if (extraScore is Core.BL.ExtraScoreSingle) {
								builder.AppendFormat ("{0}: ", extraScore.Name);
								builder.Append (((Core.BL.ExtraScoreSingle)extraScore).Value);
								builder.Append ("<br>");
								addComma = true;
								continue;
							}

							if (addComma) {
								builder.Remove (builder.Length - 4, 4); //убрать лишний разделитель
								addComma = false;
							}

							builder.Append (string.Format ("<b>{0}</b>: ", extraScore.Name));
							foreach (var extraScoreInGroup in ((Core.BL.ExtraScoreGroup)extraScore).Values) {
								// A null or empty value shows the name alone in bold.
								if (extraScoreInGroup.Value != null && extraScoreInGroup.Value != "") {
									builder.AppendFormat ("{0} ", extraScoreInGroup.Name);
									builder.Append (extraScoreInGroup.Value);
								} else {
									builder.AppendFormat ("<b>{0}</b>", extraScoreInGroup.Name);
								}
								builder.Append ("<br>");
								addComma = true;
							}

							if (addComma) {
								builder.Remove (builder.Length - 4, 4); //убрать лишний разделитель
								addComma = false;
							}
						}

						// Only a trailing single value can leave a pending break here, since every
						// group clears its own.
						if (addComma) {
							builder.Remove (builder.Length - 4, 4); //убрать лишний разделитель
							addComma = false;
						}

						extraScoreText.TextFormatted = Html.FromHtml (builder.ToString ());
					} else {
						extraScoreText.TextFormatted.Dispose ();
						extraScoreText.Visibility = ViewStates.Gone;
					}
				} else {
					expanderImageView.Visibility = ViewStates.Gone;
					extraScoreText.Visibility = ViewStates.Gone;
				}
			}

			// Positions 0, 2, 4 get the even drawable and the others the odd one; both the row and
			// the data layout are set, so a recycled row takes the right shade.
			if (childPosition % 2 == 0) {
				dataRelativeLayout.SetBackgroundResource (Resource.Drawable.ItemLayoutEven);
				convertView.SetBackgroundResource (Resource.Drawable.ItemLayoutEven);
			} else {
				dataRelativeLayout.SetBackgroundResource (Resource.Drawable.ItemLayoutOdd);
				convertView.SetBackgroundResource (Resource.Drawable.ItemLayoutOdd);
			}

			// This releases the managed wrappers from FindViewById; the views stay inside the
			// returned convertView.
			expanderImageView.Dispose ();
			dataRelativeLayout.Dispose ();

			return convertView;
		}

		/// <summary>
		/// Toggles the event's extra scores, then redraws so GetChildView rebuilds rows with the
		/// new state.
		/// </summary>
		void ExpanderImageViewClick (object sender, EventArgs e)
		{
			var id = (long)((ImageView)sender).Tag;
			if (expandedChampionships.Contains (id))
				expandedChampionships.Remove (id);
			else
				expandedChampionships.Add (id);
			NotifyDataSetChanged ();
		}

		/// <summary>
		/// The same toggle applied to wrapping, which SetLines reads in GetChildView for the name
		/// and the score.
		/// </summary>
		void DataRelativeLayoutClick (object sender, EventArgs e)
		{
			var id = (long)((RelativeLayout)sender).Tag;
			if (unlimitedLines.Contains (id))
				unlimitedLines.Remove (id);
			else
				unlimitedLines.Add (id);
			NotifyDataSetChanged ();
		}
	}
}
