// Stand-in for Syncfusion's SfListView (Syncfusion.SfListView.XForms): a StackLayout holding the
// header, one view per item of ItemsSource built from ItemTemplate (a selector picks per item) and
// the footer. Each item view carries a TapGestureRecognizer: a tap selects its item and raises
// SelectionChanged. The views are rebuilt when the source, its contents or a template change.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace Syncfusion.ListView.XForms
{
    public enum AutoFitMode
    {
        None,
        Height,
        DynamicHeight
    }

    public class ItemSelectionChangedEventArgs : EventArgs
    {
    }

    /// <summary>
    /// The items in the order the list shows them.
    /// </summary>
    public class DataSource
    {
        public List<object> DisplayItems { get; } = new List<object>();
    }

    /// <summary>
    /// Scrolling of the rows. The device shows every row, so a scroll only moves the first row.
    /// </summary>
    public class LayoutBase
    {
        private readonly SfListView _ListView;

        internal LayoutBase(SfListView listView) => _ListView = listView;

        /// <summary>
        /// The row last scrolled to, clamped to the rows there are; 0 until a scroll.
        /// </summary>
        public int ScrollRowIndex { get; private set; }

        public void ScrollToRowIndex(int rowIndex, bool disableAnimation)
        {
            // A sticky header stays outside the rows.
            var rows = _ListView.Children.Count - (_ListView.HeaderTemplate != null && _ListView.IsStickyHeader ? 1 : 0);
            ScrollRowIndex = Math.Max(0, Math.Min(rowIndex, rows - 1));
        }
    }

    public class SfListView : StackLayout
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SfListView), propertyChanged: OnItemsSourceChanged);

        private DataTemplate _ItemTemplate;
        private DataTemplate _HeaderTemplate;
        private DataTemplate _FooterTemplate;

        public event EventHandler<ItemSelectionChangedEventArgs> SelectionChanged;

        public SfListView()
        {
            LayoutManager = new LayoutBase(this);
        }

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => _ItemTemplate;
            set { _ItemTemplate = value; Build(); }
        }

        public DataTemplate HeaderTemplate
        {
            get => _HeaderTemplate;
            set { _HeaderTemplate = value; Build(); }
        }

        public DataTemplate FooterTemplate
        {
            get => _FooterTemplate;
            set { _FooterTemplate = value; Build(); }
        }

        public object SelectedItem { get; set; }

        public AutoFitMode AutoFitMode { get; set; }

        public Color SelectionBackgroundColor { get; set; }

        public bool IsStickyHeader { get; set; }

        public DataSource DataSource { get; } = new DataSource();

        public LayoutBase LayoutManager { get; }

        private static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var list = (SfListView)bindable;
            if (oldValue is INotifyCollectionChanged oldCollection)
                oldCollection.CollectionChanged -= list.OnCollectionChanged;
            if (newValue is INotifyCollectionChanged newCollection)
                newCollection.CollectionChanged += list.OnCollectionChanged;
            list.Build();
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => Build();

        private void Build()
        {
            Children.Clear();
            DataSource.DisplayItems.Clear();
            // Header and footer keep the list's BindingContext.
            if (HeaderTemplate != null)
                Children.Add(CreateView(HeaderTemplate));
            if (ItemsSource != null && ItemTemplate != null)
            {
                foreach (var item in ItemsSource)
                {
                    var template = ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, this) : ItemTemplate;
                    var view = CreateView(template);
                    view.BindingContext = item;
                    var tap = new TapGestureRecognizer();
                    tap.Tapped += (sender, e) => Select(item);
                    view.GestureRecognizers.Add(tap);
                    DataSource.DisplayItems.Add(item);
                    Children.Add(view);
                }
            }
            if (FooterTemplate != null)
                Children.Add(CreateView(FooterTemplate));
            if (!DataSource.DisplayItems.Contains(SelectedItem))
                SelectedItem = null;
        }

        private static View CreateView(DataTemplate template)
        {
            var content = template.CreateContent();
            return content as View ?? ((ViewCell)content).View;
        }

        /// <summary>
        /// Selects the tapped item; tapping the selected item again changes nothing.
        /// </summary>
        private void Select(object item)
        {
            if (Equals(SelectedItem, item))
                return;
            SelectedItem = item;
            SelectionChanged?.Invoke(this, new ItemSelectionChangedEventArgs());
        }
    }
}
