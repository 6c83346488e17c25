// Host machinery of the Android stand-in (no Android type here): the screen as text. It shows the
// current activity (title, options menu, the visible view tree with list rows built from the
// adapters), the dialog on top of it and a toast still on show.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Android.App;
using Android.Views;
using Android.Widget;

namespace AndroidStandIn
{
    internal static class ScreenDump
    {
        internal static string Render()
        {
            StringBuilder text = new StringBuilder();
            Activity activity = Device.Navigator.Current;
            if (activity == null)
            {
                text.AppendLine("(no activity: the app has closed)");
            }
            else
            {
                text.Append("Activity ").Append(activity.GetType().FullName);
                if (!string.IsNullOrEmpty(activity.Title))
                {
                    text.Append(" \"").Append(Escape(activity.Title)).Append('"');
                }
                if ((activity.Window.Flags & WindowManagerFlags.KeepScreenOn) != 0)
                {
                    text.Append(" [keep screen on]");
                }
                text.AppendLine();
                Menu menu = activity.optionsMenu as Menu;
                if (menu != null)
                {
                    List<string> items = new List<string>();
                    MenuItems(menu, items);
                    text.AppendLine("Menu: " + (items.Count == 0 ? "(empty)" : string.Join(" | ", items)));
                }
                foreach (View child in activity.Decor.children)
                {
                    Write(text, child, 0);
                }
            }
            Dialog dialog = Device.TopDialog(activity);
            if (dialog != null)
            {
                text.Append("Dialog ").Append(dialog.GetType().FullName);
                text.AppendLine(dialog.cancelable ? "" : " [not cancelable]");
                if (dialog.Content != null)
                {
                    Write(text, dialog.Content, 1);
                }
            }
            if (Device.LastToast != null && DateTime.UtcNow < Device.LastToastUntil)
            {
                text.Append("Toast \"").Append(Escape(Device.LastToast)).AppendLine("\"");
            }
            return text.ToString();
        }

        private static void MenuItems(Menu menu, List<string> items)
        {
            foreach (MenuItem item in menu.items.Where(i => i.IsVisible))
            {
                string line = "#" + IdName(item.ItemId) + " \"" + Escape(item.Title) + "\"";
                if (!item.IsEnabled)
                {
                    line += " [disabled]";
                }
                if (item.ActionView != null)
                {
                    line += " [action view]";
                }
                items.Add(line);
                if (item.subMenu != null)
                {
                    MenuItems(item.subMenu, items);
                }
            }
        }

        internal static string IdName(int id)
        {
            string name = Device.Table.NameOf("Id", id);
            return name ?? Device.Table.Describe(id);
        }

        private static void Write(StringBuilder text, View view, int depth)
        {
            if (view.Visibility != ViewStates.Visible)
            {
                return;
            }
            text.Append(' ', depth * 2);
            if (view.standInName != null)
            {
                text.Append('[').Append(view.standInName).Append("] ");
            }
            text.Append(view.GetType().Name);
            if (view.Id != View.NoId)
            {
                text.Append(" #").Append(IdName(view.Id));
            }
            TextView textView = view as TextView;
            if (textView != null)
            {
                text.Append(" \"").Append(Escape(textView.Text)).Append('"');
            }
            text.Append(Details(view));
            text.AppendLine();
            Android.Support.V4.Widget.DrawerLayout drawer = view as Android.Support.V4.Widget.DrawerLayout;
            ViewGroup group = view as ViewGroup;
            if (group != null)
            {
                foreach (View child in group.children)
                {
                    if (drawer != null && child == drawer.Drawer)
                    {
                        text.Append(' ', depth * 2 + 2).AppendLine(drawer.IsOpen ? "(drawer, open)" : "(drawer, closed)");
                    }
                    Write(text, child, depth + 1);
                }
            }
            IList<ListRow> rows = view.Rows();
            if (rows != null)
            {
                foreach (ListRow row in rows)
                {
                    text.Append(' ', depth * 2 + 2).Append('[').Append(row.Label).AppendLine("]");
                    Write(text, row.View, depth + 2);
                }
            }
        }

        private static string Details(View view)
        {
            List<string> flags = new List<string>();
            if (!view.Enabled)
            {
                flags.Add("disabled");
            }
            if (view.Selected)
            {
                flags.Add("selected");
            }
            if (view.Alpha < 1f)
            {
                flags.Add("alpha " + view.Alpha.ToString("0.##", CultureInfo.InvariantCulture));
            }
            CompoundButton button = view as CompoundButton;
            if (button != null && button.Checked)
            {
                flags.Add("checked");
            }
            AbsListView list = view as AbsListView;
            if (list != null && list.checkedPositions.Count > 0)
            {
                flags.Add("checked rows " + string.Join(",", list.checkedPositions.OrderBy(p => p)));
            }
            ImageView image = view as ImageView;
            if (image != null && image.ImageResource != 0)
            {
                flags.Add("image " + Device.Table.Describe(image.ImageResource));
            }
            ProgressBar progress = view as ProgressBar;
            if (progress != null)
            {
                flags.Add(progress.Indeterminate ? "indeterminate" : "progress " + progress.Progress + "/" + progress.Max);
            }
            Android.Support.V4.Widget.SwipeRefreshLayout refresh = view as Android.Support.V4.Widget.SwipeRefreshLayout;
            if (refresh != null && refresh.Refreshing)
            {
                flags.Add("refreshing");
            }
            NumberPicker picker = view as NumberPicker;
            if (picker != null)
            {
                string shown = picker.DisplayedValue;
                flags.Add("value " + picker.Value + (shown != null ? " \"" + Escape(shown) + "\"" : "") + " of " + picker.MinValue + ".." + picker.MaxValue);
            }
            MonoDroid.TimesSquare.CalendarPickerView calendar = view as MonoDroid.TimesSquare.CalendarPickerView;
            if (calendar != null)
            {
                flags.Add("dates " + Day(calendar.minDate) + ".." + Day(calendar.maxDate) + ", month " + calendar.ActiveMonth.ToString("yyyy-MM", CultureInfo.InvariantCulture)
                    + ", selected " + (calendar.selectedDate.HasValue ? Day(calendar.selectedDate.Value) : "none"));
            }
            Android.Webkit.WebView web = view as Android.Webkit.WebView;
            if (web != null)
            {
                flags.Add(web.Data == null ? "empty" : "page " + web.Data.Length + " chars: \"" + Escape(Excerpt(web.Data)) + "\"");
            }
            return flags.Count == 0 ? "" : " [" + string.Join(", ", flags) + "]";
        }

        private static string Day(DateTime date)
        {
            return date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        private static string Excerpt(string html)
        {
            string plain = Regex.Replace(Regex.Replace(html, @"<(script|style)[^>]*>.*?</\1>", " ", RegexOptions.Singleline | RegexOptions.IgnoreCase), @"<[^>]*>", " ");
            plain = Regex.Replace(System.Net.WebUtility.HtmlDecode(plain), @"\s+", " ").Trim();
            return plain.Length > 200 ? plain.Substring(0, 200) + "..." : plain;
        }

        private static string Escape(string value)
        {
            return (value ?? "").Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n").Replace("\r", "");
        }
    }
}
