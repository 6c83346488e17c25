using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Core.BL;
using XamDroid.ExpandableRecyclerView;

namespace GUIAndroid.Screens
{
    /// <summary>
    /// The markets of an event and their odds for a RecyclerView: one row per market
    /// (CommonBetsEventValuesWrapper.GroupsContainerWrapper) and, while the market is expanded,
    /// one row per line of odds (SportEvent.GroupsRow) under it. A tap on a market opens or
    /// closes it; a tap on an odd goes to CoefficientClicked. Markets stay open or closed by their
    /// id across SetData.
    /// </summary>
    public class CoefficientsExpandableAdapter : RecyclerView.Adapter
    {
        private const int VIEW_TYPE_PARENT = 0;
        private const int VIEW_TYPE_CHILD = 1;

        private readonly Context context;
        private List<IParentObject> parents;
        private readonly HashSet<long> expandedIds = new HashSet<long>();

        public event EventHandler<BetCoefficient> CoefficientClicked;

        public CoefficientsExpandableAdapter(Context context, List<IParentObject> parents)
        {
            this.context = context;
            this.parents = parents ?? new List<IParentObject>();
        }

        /// <summary>
        /// The adapter keeps the list itself, not a copy; NotifyDataSetChanged shows it.
        /// </summary>
        public void SetData(List<IParentObject> parents)
        {
            this.parents = parents ?? new List<IParentObject>();
        }

        public void ExpandAllParents()
        {
            foreach (IParentObject parent in parents)
                expandedIds.Add(Container(parent).Id);
            NotifyDataSetChanged();
        }

        /// <summary>
        /// The rows on show: every market, and the lines of the open ones.
        /// </summary>
        public override int ItemCount
        {
            get { return VisibleItems().Count; }
        }

        public override int GetItemViewType(int position)
        {
            return VisibleItems()[position] is IParentObject ? VIEW_TYPE_PARENT : VIEW_TYPE_CHILD;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            LayoutInflater inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);

            if (viewType == VIEW_TYPE_PARENT)
            {
                ParentViewHolder holder = new ParentViewHolder(inflater.Inflate(Resource.Layout.BetsCoefficientsGroup, parent, false));
                holder.ItemView.Click += (sender, e) => ToggleParent(holder.Parent);
                return holder;
            }

            return new ChildViewHolder(inflater.Inflate(Resource.Layout.BetsRow, parent, false));
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            object item = VisibleItems()[position];

            ParentViewHolder parentHolder = holder as ParentViewHolder;
            if (parentHolder != null)
            {
                parentHolder.Parent = (IParentObject)item;
                parentHolder.Name.Text = Container(parentHolder.Parent).Name;
                parentHolder.ItemView.Selected = expandedIds.Contains(Container(parentHolder.Parent).Id);
                return;
            }

            BindRow((ChildViewHolder)holder, (SportEvent.GroupsRow)item);
        }

        /// <summary>
        /// The line's name (hidden when empty) and one cell per odd, in the order of the market's
        /// template; cells of a reused row are removed first.
        /// </summary>
        private void BindRow(ChildViewHolder holder, SportEvent.GroupsRow row)
        {
            holder.Name.Text = row.Name;
            holder.Name.Visibility = string.IsNullOrWhiteSpace(row.Name) ? ViewStates.Gone : ViewStates.Visible;

            holder.Coefficients.RemoveAllViews();
            LayoutInflater inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);

            IEnumerable<BetCoefficient> coefficients = row.Groups.Values.OrderBy(g => g.Order)
                .SelectMany(g => g.Coefficients.Values.OrderBy(c => c.Order));

            foreach (BetCoefficient coefficient in coefficients)
            {
                View cell = inflater.Inflate(Resource.Layout.BetsCoefficientItem, holder.Coefficients, false);
                cell.FindViewById<TextView>(Resource.Id.tvCoefficientName).Text = coefficient.Name;

                // Only a live odd is shown with its value and can be tapped; labels and withdrawn
                // odds show their name alone.
                TextView value = cell.FindViewById<TextView>(Resource.Id.tvCoefficientValue);
                if (coefficient.CoefficientType == BetCoefficient.ValueType.Common && !coefficient.IsDeleted)
                {
                    value.Text = coefficient.Value.ToString("0.00");
                    BetCoefficient tapped = coefficient;
                    cell.Click += (sender, e) => OnCoefficientClicked(tapped);
                }
                else
                {
                    value.Text = "";
                    cell.Enabled = !coefficient.IsDeleted;
                }

                holder.Coefficients.AddView(cell);
            }
        }

        private void OnCoefficientClicked(BetCoefficient coefficient)
        {
            EventHandler<BetCoefficient> handler = CoefficientClicked;
            if (handler != null)
                handler(this, coefficient);
        }

        private void ToggleParent(IParentObject parent)
        {
            if (parent == null)
                return;

            long id = Container(parent).Id;
            if (!expandedIds.Remove(id))
                expandedIds.Add(id);
            NotifyDataSetChanged();
        }

        private List<object> VisibleItems()
        {
            List<object> items = new List<object>();
            foreach (IParentObject parent in parents)
            {
                items.Add(parent);
                if (expandedIds.Contains(Container(parent).Id))
                    items.AddRange(parent.ChildObjectList);
            }
            return items;
        }

        private static SportEvent.GroupsContainer Container(IParentObject parent)
        {
            return ((CommonBetsEventValuesWrapper.GroupsContainerWrapper)parent).obj;
        }

        private class ParentViewHolder : RecyclerView.ViewHolder
        {
            public ParentViewHolder(View itemView)
                : base(itemView)
            {
                Name = itemView.FindViewById<TextView>(Resource.Id.tvContainerName);
            }

            public TextView Name { get; private set; }

            public IParentObject Parent { get; set; }
        }

        private class ChildViewHolder : RecyclerView.ViewHolder
        {
            public ChildViewHolder(View itemView)
                : base(itemView)
            {
                Name = itemView.FindViewById<TextView>(Resource.Id.tvName);
                Coefficients = itemView.FindViewById<LinearLayout>(Resource.Id.llCoefficientsLayout);
            }

            public TextView Name { get; private set; }

            public LinearLayout Coefficients { get; private set; }
        }
    }
}
