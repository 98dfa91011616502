/*
 * Builds the main page in code: a tab strip whose items bind to each source's TabTitle and
 * TabIcon, and a switcher whose cards each wrap a CollectionView in a RefreshView inside a
 * TaskLoaderView, all driven by that source's RefrescarCommand and its Notifier. The constructor
 * assigns both templates after InitializeComponent has created TabHost and Switcher. On appearance
 * a banner is added once per page instance, after a 2-second wait when the shared static
 * AdsInitialized flag is still false and at once otherwise. Resources are looked up in the page
 * first, then in the application.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Lottie.Forms;
using Sharpnado.Tabs;
using Sharpnado.TaskLoaderView;
using Sismologia.Forms.Controls;
using Sismologia.Forms.Models;
using Sismologia.Forms.Resources;
using Sismologia.Forms.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Sismologia.Forms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// Taken from the BindingContext in the constructor, so the page expects a
        /// MainPageViewModel there; any other type makes the cast throw.
        /// </summary>
        private readonly MainPageViewModel _vm;
        private AdControlView ad;
        /// <summary>
        /// Static, so it is shared by every MainPage instance; once LoadAds has run, later pages
        /// add their banner without the 2-second wait.
        /// </summary>
        public static bool AdsInitialized;

        /// <summary>
        /// A new source is created on each appearance made before ads are initialized, replacing
        /// the previous one in this field.
        /// </summary>
        private CancellationTokenSource cancel;

        public MainPage()
        {
            InitializeComponent();
            // Each tab and each card are built in code, one per source of the view model.
            TabHost.ItemTemplate = LoadTabItemTemplate();
            Switcher.ItemTemplate = CrearTembloresTemplate();
            // Read after InitializeComponent, so a BindingContext set in the XAML is already in
            // place when it is cast.
            _vm = (MainPageViewModel)BindingContext;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // A non-null ad means this instance already shows its banner, so reappearing only
            // reaches AskForReview below.
            if (ad == null)
            {
                if (!AdsInitialized)
                {
                    cancel = new CancellationTokenSource();
                    Task.Run(
                        async () =>
                        {
                            await Task.Delay(2000, cancel.Token);

                            // Adding to Container touches the view tree, so LoadAds must run on
                            // the UI thread, not the pool thread. A second appearance within the
                            // delay has its own wait, so only the first to finish adds the banner.
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                if (ad == null) LoadAds();
                            });
                        });
                }
                else LoadAds();
            }
            // Runs on every appearance; the delayed banner task is not awaited, so this call does
            // not wait for the 2 seconds.
            await _vm.AskForReview();
        }

        /// <summary>
        /// Places the banner in row 2 of Container, with visibility bound to AdsService.AdsVisible
        /// on the page's binding context; the flag is set even when Container is null and nothing
        /// is added.
        /// </summary>
        private void LoadAds()
        {
            ad = new AdControlView
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
            };

            if (ad != null) Grid.SetRow(ad, 2);
            ad?.SetBinding(IsVisibleProperty, "AdsService.AdsVisible");
            if (Container != null && ad != null) Container.Children.Add(ad);
            AdsInitialized = true;
        }

        /// <summary>
        /// Each tab item binds to TabTitle and TabIcon of its source; the spacing of -5 draws the
        /// label closer to the left icon.
        /// </summary>
        internal DataTemplate LoadTabItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var tabItem = new IconUnderlinedTabItem
                {
                    IconSize = 35,
                    BackgroundColor = Color.White,
                    IconOptions = Sharpnado.Tabs.IconOptions.LeftIcon,
                    IconTextSpacing = -5,
                    UnselectedLabelColor = Color.Gray,
                    SelectedTabColor = Color.Black,
                    LabelMargin = new Thickness{Left= 0, Top = 0, Right= 0, Bottom= 5},
                };

                tabItem.SetBinding(TabTextItem.LabelProperty, "TabTitle");
                tabItem.SetBinding(IconUnderlinedTabItem.IconImageSourceProperty, "TabIcon");

                return tabItem;
            });
        }

        /// <summary>
        /// One card per source: the TaskLoaderView bound to RefrescarCommand.Notifier shows
        /// vistaError when loading failed and refresco with the list otherwise.
        /// </summary>
        private DataTemplate CrearTembloresTemplate()
        {
            return new DataTemplate(() =>
            {
                var animacionError = new AnimationView
                {
                    HeightRequest = 100,
                    WidthRequest = 100,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                // The same Notifier.Error value feeds both this animation and the message label
                // below, each through its own converter.
                animacionError.SetBinding(AnimationView.AnimationProperty,
                    new Binding("RefrescarCommand.Notifier.Error",
                        converter: (IValueConverter)BuscarRecurso("ExceptionToLottieConverter")));
                // AutoPlay with Reverse repeat mode keeps the error animation playing back and
                // forth while the error view is shown.
                animacionError.SetValue(AnimationView.AutoPlayProperty, true);
                animacionError.SetValue(AnimationView.RepeatModeProperty, RepeatMode.Reverse);

                var mensajeError = new Label
                {
                    Margin = new Thickness(40, 0),
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    Style = (Style)BuscarRecurso("Textos")
                };
                mensajeError.SetBinding(Label.TextProperty,
                    new Binding("RefrescarCommand.Notifier.Error",
                        converter: (IValueConverter)BuscarRecurso("ExceptionToErrorMessageConverter")));

                var reintentar = new Button
                {
                    Margin = new Thickness(0, 20, 0, 0),
                    Padding = new Thickness(20, 0),
                    BackgroundColor = Color.FromHex("#FF5504"),
                    HorizontalOptions = LayoutOptions.Center,
                    Text = AppResources.Retry,
                    TextColor = Color.White
                };
                reintentar.SetBinding(Button.CommandProperty, "RefrescarCommand");

                var vistaError = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                // Proportional position (0.5, 0.4) centres the error view horizontally and sets it
                // 40% of the way down; width and height of -1 let it size to its content when the
                // parent lays it out as an AbsoluteLayout.
                AbsoluteLayout.SetLayoutBounds(vistaError, new Rectangle(0.5, 0.4, -1, -1));
                AbsoluteLayout.SetLayoutFlags(vistaError, AbsoluteLayoutFlags.PositionProportional);
                vistaError.Children.Add(animacionError);
                vistaError.Children.Add(mensajeError);
                vistaError.Children.Add(reintentar);

                // With RemainingItemsThreshold of 1, scrolling to within one item of the end runs
                // RefrescarCommand with no parameter, unlike the pull in refresco, which passes
                // false.
                var lista = new CollectionView
                {
                    StyleId = "MyCollectionView",
                    Margin = new Thickness(5),
                    ItemTemplate = (DataTemplate)BuscarRecurso("TemblorTemplate"),
                    RemainingItemsThreshold = 1,
                    VerticalScrollBarVisibility = ScrollBarVisibility.Default,
                    SelectionMode = SelectionMode.Single
                };
                lista.SetBinding(ItemsView.ItemsSourceProperty, "Items");
                // TwoWay, so a tapped item is written back to TemblorSeleccionado, which is then
                // passed to MostrarTemblor as its parameter.
                lista.SetBinding(SelectableItemsView.SelectedItemProperty, "TemblorSeleccionado", BindingMode.TwoWay);
                lista.SetBinding(SelectableItemsView.SelectionChangedCommandProperty, "MostrarTemblor");
                lista.SetBinding(SelectableItemsView.SelectionChangedCommandParameterProperty, "TemblorSeleccionado");
                lista.SetBinding(ItemsView.RemainingItemsThresholdReachedCommandProperty, "RefrescarCommand");

                var refresco = new RefreshView();
                refresco.SetBinding(RefreshView.CommandProperty, "RefrescarCommand");
                // Pulling reloads the newest quakes, as the toolbar's refresh does.
                refresco.CommandParameter = false;
                // The spinner follows ShowRefresher, so it stops when the notifier says so, not
                // when the pull gesture ends.
                refresco.SetBinding(RefreshView.IsRefreshingProperty, "RefrescarCommand.Notifier.ShowRefresher");
                refresco.Content = lista;

                var cargador = new TaskLoaderView();
                cargador.SetBinding(TaskLoaderView.TaskLoaderNotifierProperty, "RefrescarCommand.Notifier");
                cargador.SetValue(TaskLoaderView.ErrorViewProperty, vistaError);
                cargador.SetValue(TaskLoaderView.ResultViewProperty, refresco);

                return cargador;
            });
        }

        /// <summary>
        /// Tries the page's own dictionary first; the application fallback uses the indexer rather
        /// than TryGetValue, so a key missing from both throws instead of returning null.
        /// </summary>
        private object BuscarRecurso(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out object valor))
                return valor;
            return Application.Current.Resources[key];
        }
    }
}
