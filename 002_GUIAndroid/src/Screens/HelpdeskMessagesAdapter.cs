using System.Collections.ObjectModel;
using Android.App;
using Android.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Core.BL;

namespace GUIAndroid.Screens
{
    /// <summary>
    /// The helpdesk chat for a RecyclerView: one row per message of the collection it is given,
    /// in its order, with who wrote it, when, and the text. It reads the collection itself, so
    /// messages added to it show after NotifyDataSetChanged.
    /// </summary>
    public class HelpdeskMessagesAdapter : RecyclerView.Adapter
    {
        private readonly ObservableCollection<HelpdeskMessage> messages;

        public HelpdeskMessagesAdapter(ObservableCollection<HelpdeskMessage> messages)
        {
            this.messages = messages ?? new ObservableCollection<HelpdeskMessage>();
        }

        public override int ItemCount
        {
            get { return messages.Count; }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            LayoutInflater inflater = (LayoutInflater)Application.Context.GetSystemService(Context.LayoutInflaterService);
            View itemView = inflater.Inflate(Resource.Layout.HelpdeskMessageItem, parent, false);
            return new MessageViewHolder(itemView);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            HelpdeskMessage message = messages[position];
            MessageViewHolder messageHolder = (MessageViewHolder)holder;

            // The user's own messages carry no name; an operator's or the system's carry theirs
            // when the service gives one.
            messageHolder.Author.Text = message.Username ?? "";
            messageHolder.Author.Visibility = string.IsNullOrWhiteSpace(message.Username) ? ViewStates.Gone : ViewStates.Visible;
            messageHolder.Date.Text = message.CreationDate.ToString("g");
            messageHolder.Message.Text = message.Message;
            // A message of the user is marked, so the layout can set it apart from the replies.
            messageHolder.ItemView.Selected = message.Status == HelpdeskMessage.StatusEnum.FromUser;
        }

        private class MessageViewHolder : RecyclerView.ViewHolder
        {
            public MessageViewHolder(View itemView)
                : base(itemView)
            {
                Author = itemView.FindViewById<TextView>(Resource.Id.tvName);
                Date = itemView.FindViewById<TextView>(Resource.Id.tvDate);
                Message = itemView.FindViewById<TextView>(Resource.Id.tvMessage);
            }

            public TextView Author { get; private set; }

            public TextView Date { get; private set; }

            public TextView Message { get; private set; }
        }
    }
}
