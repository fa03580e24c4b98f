// Stand-in for the CarouselView.FormsPlugin CarouselViewControl: a ContentView whose StackLayout has
// one view per item of ItemsSource built from ItemTemplate. Each item view carries a TapGestureRecognizer: a tap
// shows its item, which sets Position (a swipe or an arrow on the phone does the same).
using System;
using System.Collections;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace CarouselView.FormsPlugin.Abstractions
{
    public enum CarouselViewOrientation
    {
        Horizontal,
        Vertical
    }

    public class CarouselViewControl : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(CarouselViewControl), propertyChanged: OnItemsSourceChanged);

        public static readonly BindableProperty PositionProperty =
            BindableProperty.Create(nameof(Position), typeof(int), typeof(CarouselViewControl), 0, BindingMode.TwoWay);

        private readonly StackLayout _Items = new StackLayout { Orientation = StackOrientation.Horizontal };
        private DataTemplate _ItemTemplate;

        public CarouselViewControl()
        {
            Content = _Items;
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

        public int Position
        {
            get => (int)GetValue(PositionProperty);
            set => SetValue(PositionProperty, value);
        }

        public CarouselViewOrientation Orientation
        {
            get => _Items.Orientation == StackOrientation.Horizontal ? CarouselViewOrientation.Horizontal : CarouselViewOrientation.Vertical;
            set => _Items.Orientation = value == CarouselViewOrientation.Horizontal ? StackOrientation.Horizontal : StackOrientation.Vertical;
        }

        /// <summary>
        /// Only stored: this stub draws no arrows, unlike the plugin's control, which shows arrows
        /// when this is true.
        /// </summary>
        public bool ShowArrows { get; set; }

        private static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var carousel = (CarouselViewControl)bindable;
            if (oldValue is INotifyCollectionChanged oldCollection)
                oldCollection.CollectionChanged -= carousel.OnCollectionChanged;
            if (newValue is INotifyCollectionChanged newCollection)
                newCollection.CollectionChanged += carousel.OnCollectionChanged;
            carousel.Build();
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => Build();

        private void Build()
        {
            _Items.Children.Clear();
            if (ItemsSource == null || ItemTemplate == null)
                return;
            // Every item view sits in the layout at once, while the plugin's control shows a
            // single item at a time, the one at Position.
            foreach (var item in ItemsSource)
            {
                var view = (View)ItemTemplate.CreateContent();
                view.BindingContext = item;
                var index = _Items.Children.Count;
                var tap = new TapGestureRecognizer();
                tap.Tapped += (sender, e) => Position = index;
                view.GestureRecognizers.Add(tap);
                _Items.Children.Add(view);
            }
            // The shown item stays while there is one at its position.
            if (Position >= _Items.Children.Count)
                Position = Math.Max(0, _Items.Children.Count - 1);
        }
    }
}
