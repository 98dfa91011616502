// Stand-in for PanCardView (not served here): CardsView shows the selected item's view, built from
// ItemTemplate (one cached view per item), with its Children overlaid, and runs ItemAppearedCommand
// whenever an item's view appears. CarouselView is the same view taking a CarouselProcessor.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using PanCardView.Controls;
using PanCardView.Processors;
using Xamarin.Forms;

namespace PanCardView
{
    public class ItemAppearedEventArgs : System.EventArgs
    {
        public ItemAppearedEventArgs(object item, int index) { Item = item; Index = index; }
        public object Item { get; }
        public int Index { get; }
    }

    [ContentProperty(nameof(Children))]
    public class CardsView : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(
            nameof(ItemsSource), typeof(IEnumerable), typeof(CardsView), null, propertyChanged: OnItemsSourceChanged);
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(
            nameof(SelectedIndex), typeof(int), typeof(CardsView), 0, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((CardsView)b).Rebuild());
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(
            nameof(SelectedItem), typeof(object), typeof(CardsView), null, BindingMode.TwoWay, propertyChanged: OnSelectedItemChanged);
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(
            nameof(ItemTemplate), typeof(DataTemplate), typeof(CardsView), null, propertyChanged: (b, o, n) => ((CardsView)b).ClearCacheAndRebuild());
        public static readonly BindableProperty ItemAppearedCommandProperty = BindableProperty.Create(
            nameof(ItemAppearedCommand), typeof(ICommand), typeof(CardsView), null, propertyChanged: (b, o, n) => ((CardsView)b).Rebuild());
        /// <summary>
        /// IsVerticalSwipeEnabled and MoveThresholdDistance are stored, but nothing in this stub
        /// reads them and no pan gesture is handled. The card changes only when SelectedIndex or
        /// SelectedItem is set. In PanCardView the user swipes between cards, and these settings
        /// shape that swipe.
        /// </summary>
        public static readonly BindableProperty IsVerticalSwipeEnabledProperty = BindableProperty.Create(
            nameof(IsVerticalSwipeEnabled), typeof(bool), typeof(CardsView), true);
        public static readonly BindableProperty MoveThresholdDistanceProperty = BindableProperty.Create(
            nameof(MoveThresholdDistance), typeof(double), typeof(CardsView), 0d);

        private readonly Grid _layer = new Grid();
        private readonly Dictionary<object, View> _views = new Dictionary<object, View>(ReferenceEqualityComparer.Instance);
        private object _shownItem;

        public CardsView()
        {
            Content = _layer;
            var children = new ObservableCollection<View>();
            children.CollectionChanged += (s, e) => Rebuild();
            Children = children;
        }

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public ICommand ItemAppearedCommand { get => (ICommand)GetValue(ItemAppearedCommandProperty); set => SetValue(ItemAppearedCommandProperty, value); }
        public bool IsVerticalSwipeEnabled { get => (bool)GetValue(IsVerticalSwipeEnabledProperty); set => SetValue(IsVerticalSwipeEnabledProperty, value); }
        public double MoveThresholdDistance { get => (double)GetValue(MoveThresholdDistanceProperty); set => SetValue(MoveThresholdDistanceProperty, value); }

        /// <summary>Views laid over the current card (for example an IndicatorsControl).</summary>
        public IList<View> Children { get; }

        /// <summary>The items of ItemsSource, as a list.</summary>
        public IReadOnlyList<object> Items => ItemsSource?.Cast<object>().ToList() ?? new List<object>();

        /// <summary>The view of the card now shown, or null.</summary>
        public View CurrentView { get; private set; }

        private static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (CardsView)bindable;
            if (oldValue is INotifyCollectionChanged oldCollection)
                oldCollection.CollectionChanged -= view.OnItemsChanged;
            if (newValue is INotifyCollectionChanged newCollection)
                newCollection.CollectionChanged += view.OnItemsChanged;
            view.ClearCacheAndRebuild();
        }

        private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e) => Rebuild();

        private static void OnSelectedItemChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (CardsView)bindable;
            var index = view.Items.ToList().IndexOf(newValue);
            if (index >= 0)
                view.SelectedIndex = index;
        }

        private void ClearCacheAndRebuild()
        {
            _views.Clear();
            Rebuild();
        }

        private void Rebuild()
        {
            var items = Items;
            int index = SelectedIndex;
            object item = index >= 0 && index < items.Count ? items[index] : null;
            CurrentView = item == null ? null : GetView(item);

            // Each rebuild swaps the shown view and the overlaid Children at once, with no
            // transition. PanCardView animates the move from one card to the next.
            _layer.Children.Clear();
            if (CurrentView != null)
                _layer.Children.Add(CurrentView);
            foreach (var child in Children)
            {
                _layer.Children.Add(child);
                (child as IndicatorsControl)?.Update(items.Count, index);
            }

            if (item != null && !ReferenceEquals(item, SelectedItem))
                SelectedItem = item;
            if (CurrentView == null)
                _shownItem = null;
            else if (!ReferenceEquals(item, _shownItem) && ItemAppearedCommand != null)
            {
                // Counted as shown only once the command is there, so a command bound after the
                // first card was built still hears about it.
                _shownItem = item;
                var args = new ItemAppearedEventArgs(item, index);
                if (ItemAppearedCommand.CanExecute(args))
                    ItemAppearedCommand.Execute(args);
            }
        }

        private View GetView(object item)
        {
            if (!_views.TryGetValue(item, out var view) && ItemTemplate != null)
            {
                var template = ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, this) : ItemTemplate;
                view = template.CreateContent() as View;
                if (view != null)
                {
                    view.BindingContext = item;
                    _views[item] = view;
                }
            }
            return view;
        }
    }

    public class CarouselView : CardsView
    {
        public CarouselView() : this(new CarouselProcessor()) { }

        public CarouselView(CarouselProcessor processor) { Processor = processor; }

        public CarouselProcessor Processor { get; }
    }
}

namespace PanCardView.Processors
{
    /// <summary>Swipe animation settings; nothing is animated here.</summary>
    public class CarouselProcessor
    {
        public double ScaleFactor { get; set; } = 1;
        public double OpacityFactor { get; set; } = 1;
        public double RotationFactor { get; set; }
    }
}

namespace PanCardView.Droid
{
    public static class CardsViewRenderer
    {
        /// <summary>Keeps the renderer from being linked away on Android; nothing to do here.</summary>
        public static void Preserve() { }
    }
}
