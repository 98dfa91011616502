// Stand-in for Sharpnado.Tabs (not served here): TabHostView lays its tabs out in a row, builds
// them from ItemsSource + ItemTemplate (or takes Tabs), and selects a tab when it is tapped.
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://sharpnado.com", "Sharpnado.Tabs")]

namespace Sharpnado.Tabs
{
    public class TabHostView : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(
            nameof(ItemsSource), typeof(IEnumerable), typeof(TabHostView), null, propertyChanged: OnItemsSourceChanged);
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(
            nameof(ItemTemplate), typeof(DataTemplate), typeof(TabHostView), null, propertyChanged: (b, o, n) => ((TabHostView)b).Rebuild());
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(
            nameof(SelectedIndex), typeof(int), typeof(TabHostView), 0, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((TabHostView)b).UpdateSelection());

        private readonly Grid _row = new Grid { ColumnSpacing = 0 };

        public TabHostView()
        {
            Content = _row;
            Tabs.CollectionChanged += (s, e) => Rebuild();
        }

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }

        /// <summary>Tabs given directly (used when there is no ItemsSource).</summary>
        public ObservableCollection<TabItem> Tabs { get; } = new ObservableCollection<TabItem>();

        private static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var host = (TabHostView)bindable;
            if (oldValue is INotifyCollectionChanged oldCollection)
                oldCollection.CollectionChanged -= host.OnItemsChanged;
            if (newValue is INotifyCollectionChanged newCollection)
                newCollection.CollectionChanged += host.OnItemsChanged;
            host.Rebuild();
        }

        private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e) => Rebuild();

        private void Rebuild()
        {
            _row.Children.Clear();
            _row.ColumnDefinitions.Clear();
            if (ItemsSource != null && ItemTemplate != null)
            {
                foreach (var item in ItemsSource)
                {
                    var template = ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, this) : ItemTemplate;
                    var content = template.CreateContent() as View;
                    var tab = content as TabItem ?? new TabItem { Content = content };
                    tab.BindingContext = item;
                    AddTab(tab);
                }
            }
            else
            {
                foreach (var tab in Tabs)
                    AddTab(tab);
            }
            UpdateSelection();
        }

        private void AddTab(TabItem tab)
        {
            int index = _row.ColumnDefinitions.Count;
            // Each tab gets an equal star column, so the tabs always share the width as in
            // Sharpnado's fixed tab type; the scrollable tab type is not offered here.
            _row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            tab.GestureRecognizers.Clear();
            tab.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => SelectedIndex = index) });
            Grid.SetColumn(tab, index);
            _row.Children.Add(tab);
        }

        private void UpdateSelection()
        {
            for (int i = 0; i < _row.Children.Count; i++)
                ((TabItem)_row.Children[i]).IsSelected = i == SelectedIndex;
        }
    }
}
