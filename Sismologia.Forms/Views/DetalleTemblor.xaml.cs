/*
 * Shows the detail of one earthquake as a tabbed page with a Mapsui map of earthquake points and
 * geolocated comments, a comment list and an ad banner. The constructor builds the XAML and starts
 * ad loading and a location permission check. It then takes the view model from BindingContext and
 * wires the map to it. Changes to the view model's two collections are merged and debounced, and
 * Refrescar turns them into point features, with one memory provider and layer per collection,
 * created on first data and refilled afterwards. Setting an earthquake in the view model centers
 * and locks the map, and tapping the map runs the view model's map command.
 */
using Mapsui;
using Mapsui.Layers;
using Mapsui.Projection;
using Mapsui.Providers;
using Mapsui.Styles;
using Mapsui.UI.Forms;
using Mapsui.Utilities;
using Sismologia.Forms.Controls;
using Sismologia.Forms.Models;
using Sismologia.Forms.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Color = Mapsui.Styles.Color;
using Brush = Mapsui.Styles.Brush;
using Font = Mapsui.Styles.Font;
using Permissions = Xamarin.Essentials.Permissions;
using PermissionStatus = Xamarin.Essentials.PermissionStatus;
using AppCenterAnalytics = Microsoft.AppCenter.Analytics.Analytics;

namespace Sismologia.Forms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DetalleTemblor : TabbedPage
    {
        /// <summary>
        /// Read once from BindingContext in the constructor; every handler below reaches the
        /// collections and properties through it.
        /// </summary>
        private readonly DetalleTemblorViewModel _vm;
        /// <summary>
        /// Keeps the Rx subscription that drives Refrescar; disposing it stops map refreshes.
        /// </summary>
        private IDisposable _collectionChangedSubscription;
        /// <summary>
        /// Token source for the delayed ad load; Inicializar and OnAppearing each assign a new one.
        /// </summary>
        private CancellationTokenSource cancel;
        private AdControlView ad;


        /// <summary>
        /// Attribute key that label styles read their text from.
        /// </summary>
        private const string LabelColumn = "Label";
        /// <summary>
        /// These stay null until Refrescar first sees data in the matching collection, and from
        /// then on they are reused rather than rebuilt.
        /// </summary>
        private MemoryProvider provider;
        private MemoryProvider comprovider;
        private ILayer layer;
        private ILayer comlayer;

        public DetalleTemblor()
        {
            Inicializar();
            // Inicializar runs synchronously up to its first await, so InitializeComponent has
            // already finished; a BindingContext of another type makes this cast throw
            // InvalidCastException.
            _vm = (DetalleTemblorViewModel)BindingContext;
            InicializaMapa();
            // Each comment row comes from a new ComentarioTemplate whose parent list holds just
            // this page.
            ListaComentarios.ItemTemplate = new DataTemplate(() => new ComentarioTemplate { parentValues = new object[] { this } }.LoadDataTemplate());
        }

        public DetalleTemblor(INavigationService navigationService) : this()
        {
            // Chains to the parameterless constructor, so the page is fully built before the event
            // is tracked.
            AppCenterAnalytics.TrackEvent($"Entró al View: {GetType().Name}");

        }

        private void InicializaMapa()
        {
            // The built-in location, north and zoom buttons are hidden, leaving the map as a fixed
            // preview.
            LocalMap.Map = CreateMap();
            LocalMap.IsMyLocationButtonVisible = false;
            LocalMap.IsNorthingButtonVisible = false;
            LocalMap.IsZoomButtonVisible = false;

            LocalMap.MapClicked += LocalMap_MapClicked;
            _vm.PropertyChanged += _vm_PropertyChanged;

            // Both collections are observed by event name, and the two streams are merged so a
            // change in either schedules the same refresh.
            IObservable<EventPattern<System.Collections.Specialized.NotifyCollectionChangedEventArgs>> cambiosTemblores = Observable.FromEventPattern<System.Collections.Specialized.NotifyCollectionChangedEventArgs>(_vm.TembloresMapa, "CollectionChanged");
            IObservable<EventPattern<System.Collections.Specialized.NotifyCollectionChangedEventArgs>> cambiosComentarios = Observable.FromEventPattern<System.Collections.Specialized.NotifyCollectionChangedEventArgs>(_vm.TodosComentarios, "CollectionChanged");
            IObservable<EventPattern<System.Collections.Specialized.NotifyCollectionChangedEventArgs>> cambios = Observable.Merge(cambiosTemblores, cambiosComentarios);

            // Throttle waits until 0.5 s pass with no further change, so a burst of additions
            // causes a single Refrescar. It fires on a timer thread, so ObserveOn posts back to
            // the context captured at subscription, which is the UI thread when the page is built
            // there.
            _collectionChangedSubscription = cambios.Throttle(TimeSpan.FromSeconds(0.5)).ObserveOn(SynchronizationContext.Current).Subscribe((e) =>
                {
                    Refrescar();
                });
        }

        private void LocalMap_MapClicked(object sender, MapClickedEventArgs e)
        {
            _vm.MostrarMapaCommand.Execute(null);
        }

        private void _vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other property changes are ignored, and a null Temblor leaves the map where it is.
            if (e.PropertyName == nameof(DetalleTemblorViewModel.Temblor))
            {
                if (_vm.Temblor != null)
                {
                    var sphericalMercatorCoordinate = SphericalMercator.FromLonLat(_vm.Temblor.Location.lng, _vm.Temblor.Location.lat);
                    // Navigation happens before the locks are set, so the user can no longer pan,
                    // rotate or zoom away from the earthquake; taps still raise MapClicked.
                    LocalMap.Navigator.NavigateTo(sphericalMercatorCoordinate, LocalMap.Map.Resolutions[9]);

                    LocalMap.PanLock = true;
                    LocalMap.RotationLock = true;
                    LocalMap.ZoomLock = true;
                }
            }
        }

        public Map CreateMap()
        {
            // EPSG:3857 matches the SphericalMercator.FromLonLat conversion used for every
            // feature, so points line up with the OpenStreetMap tiles.
            var map = new Map
            {
                CRS = "EPSG:3857",
                Transformation = new MinimalTransformation()
            };

            map.Layers.Add(OpenStreetMap.CreateTileLayer(null));
            return map;
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // A fresh source on each appearance replaces the one created in Inicializar.
            cancel = new CancellationTokenSource();
            AppCenterAnalytics.TrackEvent($"Entró al View: {GetType().Name} y el temblor {Title} ");

            // OnAppearing is async void, so the page does not wait for Activado and any exception
            // it throws is not returned to a caller.
            await _vm.Activado();
        }

        private void LoadAds()
        {
            ad = new AdControlView
            {
                AdSize = AdSize.LargeBanner,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            if (ad != null)
            {
                // The path is resolved against the banner's inherited binding context, the view
                // model.
                ad.SetBinding(AdControlView.IsVisibleProperty, "AdsService.AdsVisible");
            }

            if (AdContainer != null && ad != null)
            {
                AdContainer.Children.Add(ad);
            }

            // Static flag: once any instance has loaded ads, later pages load them at once instead
            // of after the delay.
            AdsInitialized = true;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        private void Refrescar()
        {
            // A null or empty collection skips its block and leaves the features its layer already
            // shows.
            if (_vm.TembloresMapa?.Count > 0)
            {
                // The collection is locked while its features are built, so the view model can
                // guard its own changes with the same object.
                lock (_vm.TembloresMapa)
                {
                    IEnumerable<IFeature> features = CreateFeatures(_vm.TembloresMapa);

                    // The first call with data creates the provider and layer and adds them to the
                    // map; later calls swap the features and tell the layer to redraw.
                    if (provider == null)
                    {
                        provider = new MemoryProvider(features);
                        layer = CreateLayer(provider);

                        LocalMap.Map.Layers.Add(layer);
                    }
                    else
                    {
                        provider.ReplaceFeatures(features);
                        layer.DataHasChanged();
                    }
                }
            }

            if (_vm.TodosComentarios?.Count > 0)
            {
                lock (_vm.TodosComentarios)
                {
                    IEnumerable<IFeature> featurescom = CreateFeaturesComentarios(_vm.TodosComentarios);

                    if (comprovider == null)
                    {
                        comprovider = new MemoryProvider(featurescom);
                        comlayer = CreateLayer(comprovider);

                        LocalMap.Map.Layers.Add(comlayer);
                        // Returning after the first creation ends the method; this block is last,
                        // so the result equals falling through.
                        return;
                    }

                    comprovider.ReplaceFeatures(featurescom);
                    comlayer.DataHasChanged();
                }
            }
        }

        private static IEnumerable<IFeature> CreateFeatures(IEnumerable<Temblor> temblores)
        {
            // Each earthquake becomes a point feature with a color attribute taken from its grade.
            return temblores.Select(p => new Feature { Geometry = SphericalMercator.FromLonLat(p.Location.lng, p.Location.lat).ToMPoint(), ["color"] = ColorTemblor(p) });
        }

        private static IEnumerable<IFeature> CreateFeaturesComentarios(IEnumerable<Comentario> comentarios)
        {
            // Comments without both coordinates are dropped; the rest are labeled by whether they
            // were felt and colored by LoSentiTemblor.
            return comentarios.Where(p => p.Longitud.HasValue && p.Latitud.HasValue).Select(p =>
            {
                return new Feature { Geometry = SphericalMercator.FromLonLat(p.Longitud.Value, p.Latitud.Value).ToMPoint(), [LabelColumn] = $"{(p.ComentarioLoSenti ? "Sentido" : "Reporta")}", ["color"] = LoSentiTemblor(p) };
            });
        }

        private static Color ColorTemblor(Temblor p)
        {
            if (p.Grado > 0 && p.Grado < colores.Length)
            {
                // Grades 1 to 9 index colores directly; a grade of 0, a negative grade or a grade
                // above 9 falls back to colores[0].
                return colores[p.Grado];
            }
            return colores[0];
        }

        private static Color LoSentiTemblor(Comentario p)
        {
            // Comments that were not felt are gray, and felt ones with no intensity are red.
            if (!p.ComentarioLoSenti)
            {
                return Color.Gray;
            }

            if (!p.Magnitud.HasValue)
            {
                return Color.Red;
            }

            // The intensity is clamped to 1..12 and shifted to a zero-based index: 0 gives index
            // 0, 5 gives index 4, and 15 gives index 11.
            return coloresMercalli[Math.Min(Math.Max(1, p.Magnitud.Value), 12) - 1];
        }

        private static ILayer CreateStackedLabelLayer(IProvider provider, string labelColumn)
        {
            // Null style makes the layer draw nothing of its own; every label comes from the
            // StackedLabelProvider wrapping the given provider.
            var layer = new MemoryLayer
            {
                Name = "StackedLabelLayer",
                Style = null,
                DataSource = new StackedLabelProvider(provider, new LabelStyle
                {
                    BackColor = new Brush { Color = new Color(240, 240, 240, 128) },
                    ForeColor = new Color(50, 50, 50, 255),
                    LabelColumn = labelColumn,
                    Font = new Font { FontFamily = "Cambria", Size = 14 }
                })
            };

            return layer;
        }
        private static ILayer CreateLayer(IProvider dataSource)
        {
            // Both the earthquake and the comment layers use this plain layer, which has no style
            // of its own.
            return new Layer("Point Layer")
            {
                DataSource = dataSource
            };
        }

        /// <summary>
        /// Static, so it is shared by all instances for the life of the process.
        /// </summary>
        public static bool AdsInitialized = false;

        /// <summary>
        /// Ten entries: index 0 is the fallback, and indexes 1..9 match grades.
        /// </summary>
        private static readonly Mapsui.Styles.Color[] colores = new Mapsui.Styles.Color[] { new Mapsui.Styles.Color(255, 255, 255, 255),
            new Mapsui.Styles.Color(255, 210, 22, 255), new Mapsui.Styles.Color(255, 187, 20, 255), new Mapsui.Styles.Color(255, 163, 19, 255),
            new Mapsui.Styles.Color(255, 139, 18, 255), new Mapsui.Styles.Color(255, 114, 17, 255), new Mapsui.Styles.Color(255, 90, 16, 255),
            new Mapsui.Styles.Color( 255, 65, 15, 255), new Mapsui.Styles.Color(255, 37, 13, 255), new Mapsui.Styles.Color(255, 0, 13, 255) };

        /// <summary>
        /// Twelve entries, one per intensity from 1 to 12, stored at intensity minus one.
        /// </summary>
        private static readonly Mapsui.Styles.Color[] coloresMercalli = new Mapsui.Styles.Color[] { new Mapsui.Styles.Color(255, 255, 255, 255),
            new Mapsui.Styles.Color(191, 204, 255, 255),new Mapsui.Styles.Color(153, 153, 255, 255),new Mapsui.Styles.Color(136, 255, 255, 255),
            new Mapsui.Styles.Color(125, 248, 148, 255),new Mapsui.Styles.Color(255, 255, 0, 255),new Mapsui.Styles.Color(255, 221, 0, 255),
            new Mapsui.Styles.Color(255, 145, 0, 255),new Mapsui.Styles.Color(255, 0, 0, 255),new Mapsui.Styles.Color(221, 0, 13, 255),
            new Mapsui.Styles.Color(136, 0, 13, 255),new Mapsui.Styles.Color(68, 0, 13, 255) };

        async Task LoadAdsAfterDelay()
        {
                // Cancelling the token makes Task.Delay throw TaskCanceledException, and LoadAds
                // never runs.
                await Task.Delay(2000, cancel.Token);
                // LoadAds touches UI elements, so it is posted to the main thread instead of
                // running on the Task.Run thread.
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                {
                    LoadAds();
                });

        }

        private async void Inicializar()
        {
            // Must run first so that LocalMap, AdContainer and ListaComentarios exist before
            // anything uses them.
            InitializeComponent();
            if (ad == null)
            {
                // Only the first page shown waits two seconds before loading its banner; later
                // pages load it immediately.
                if (!DetalleTemblor.AdsInitialized)
                {
                    cancel = new CancellationTokenSource();
                    Task.Run(LoadAdsAfterDelay);
                }
                else
                {
                    LoadAds();
                }
            }

            // The constructor resumes at this await, so the user location is enabled only later,
            // and only if permission was already granted.
            var status = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();
            if (status == PermissionStatus.Granted)
            {
                LocalMap.MyLocationEnabled = true;
            }
        }

        /// <summary>
        /// Builds a self-styled feature: a symbol filled with the grade color and a label showing
        /// the magnitude, with the earthquake kept under the key Temblor.
        /// </summary>
        private static global::Mapsui.Providers.Feature CrearFeatureTemblor(Temblor temblor)
        {
            var feature = new global::Mapsui.Providers.Feature
            {
                Geometry = SphericalMercator.FromLonLat(temblor.Location.lng, temblor.Location.lat),
                Styles = new Mapsui.Styles.IStyle[]
                {
                    new global::Mapsui.Styles.SymbolStyle { SymbolScale = 0.85, Fill = new Mapsui.Styles.Brush(DetalleTemblor.ColorTemblor(temblor)), Outline = new Mapsui.Styles.Pen(new Mapsui.Styles.Color(140, 50, 100, 210), 1) },
                    new global::Mapsui.Styles.LabelStyle { BackColor = new Mapsui.Styles.Brush { Color = global::Mapsui.Styles.Color.Transparent }, ForeColor = new Mapsui.Styles.Color(50, 50, 50, 255), LabelColumn = LabelColumn, Font = new Mapsui.Styles.Font { FontFamily = "Cambria", Size = 14 } }
                }
            };
            feature[LabelColumn] = temblor.Magnitud.ToString();
            feature["Temblor"] = temblor;
            return feature;
        }

        private static global::Mapsui.Providers.Feature CrearFeatureComentario(Comentario comentario)
        {
            var feature = new global::Mapsui.Providers.Feature()
            {
                // Longitud and Latitud must both have values here; .Value throws
                // InvalidOperationException otherwise.
                Geometry = SphericalMercator.FromLonLat(comentario.Longitud.Value, comentario.Latitud.Value),
                Styles = new Mapsui.Styles.IStyle[]
                {
                    new global::Mapsui.Styles.SymbolStyle
                    {
                        SymbolScale = 0.85,
                        SymbolType = Mapsui.Styles.SymbolType.Triangle,
                        Fill = new Mapsui.Styles.Brush(DetalleTemblor.LoSentiTemblor(comentario)),
                        Outline = new Mapsui.Styles.Pen(Mapsui.Styles.Color.Black, 1)
                    }
                }
            };

            feature["Comentario"] = comentario;
            return feature;
        }

        /// <summary>
        /// The comment rows are built by ComentarioTemplate, which looks its resources up in these
        /// parents before the application's.
        /// </summary>
        private sealed partial class ComentarioTemplate
        {
            /// <summary>
            /// The page constructor sets this to an array holding only this page.
            /// </summary>
            internal object[] parentValues;
        }
    }
}
