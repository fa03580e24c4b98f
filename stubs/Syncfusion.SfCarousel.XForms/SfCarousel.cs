// Stand-in for Syncfusion's SfCarousel (Syncfusion.SfCarousel.XForms): a horizontal StackLayout with
// one view per item of ItemsSource built from ItemTemplate. Each item view carries a
// TapGestureRecognizer: a tap brings its item to the front, which sets SelectedIndex (a swipe on the
// phone does the same).
using System;
using System.Collections;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace Syncfusion.SfCarousel.XForms
{
    public class SfCarousel : StackLayout
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SfCarousel), propertyChanged: OnItemsSourceChanged);

        public static readonly BindableProperty SelectedIndexProperty =
            BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(SfCarousel), 0, BindingMode.TwoWay);

        private DataTemplate _ItemTemplate;

        public SfCarousel()
        {
            Orientation = StackOrientation.Horizontal;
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

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        /// <summary>
        /// ItemHeight, ItemWidth and the scale, angle, offset and duration settings below are only
        /// stored, since this stub lays the items side by side with no sizing, scaling, rotation or
        /// animation, unlike Syncfusion's SfCarousel, which arranges the items around the selected
        /// one.
        /// </summary>
        public int ItemHeight { get; set; }

        public int ItemWidth { get; set; }

        public float ScaleOffset { get; set; }

        public int RotationAngle { get; set; }

        public int SelectedItemOffset { get; set; }

        public int Offset { get; set; }

        public int Duration { get; set; }

        private static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var carousel = (SfCarousel)bindable;
            if (oldValue is INotifyCollectionChanged oldCollection)
                oldCollection.CollectionChanged -= carousel.OnCollectionChanged;
            if (newValue is INotifyCollectionChanged newCollection)
                newCollection.CollectionChanged += carousel.OnCollectionChanged;
            carousel.Build();
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => Build();

        private void Build()
        {
            Children.Clear();
            if (ItemsSource == null || ItemTemplate == null)
                return;
            foreach (var item in ItemsSource)
            {
                var view = (View)ItemTemplate.CreateContent();
                view.BindingContext = item;
                var index = Children.Count;
                var tap = new TapGestureRecognizer();
                tap.Tapped += (sender, e) => SelectedIndex = index;
                view.GestureRecognizers.Add(tap);
                Children.Add(view);
            }
            // The selected item stays selected while there is one at its index.
            if (SelectedIndex >= Children.Count)
                SelectedIndex = Math.Max(0, Children.Count - 1);
        }
    }
}
