/*
 * Shows an OpenStreetMap map with two point layers built from the view model: earthquakes coloured
 * by grade and labelled with their magnitude, and geolocated comments drawn as triangles coloured
 * by reported intensity. Change events from both view model collections are merged, throttled and
 * moved to the UI context, and each burst triggers one Refrescar. Refrescar creates each layer on
 * its first data and afterwards replaces the features in that layer's provider. Tapping an
 * earthquake runs the view model's selection command, and a change of selection zooms the map to
 * that point.
 */
using Mapsui;
using Mapsui.Geometries;
using Mapsui.Layers;
using Mapsui.Projection;
using Mapsui.Providers;
using Mapsui.Styles;
using Mapsui.UI;
using Mapsui.Utilities;
using Sismologia.Forms.Controls;
using Sismologia.Forms.Models;
using Sismologia.Forms.Resources;
using Sismologia.Forms.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Brush = Mapsui.Styles.Brush;
using Color = Mapsui.Styles.Color;
using Font = Mapsui.Styles.Font;

namespace Sismologia.Forms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Mapa : ContentPage
    {
        /// <summary>
        /// The cast requires that the BindingContext is a MapaViewModel once InitializeComponent
        /// has run, or the constructor throws.
        /// </summary>
        private readonly MapaViewModel _vm;
        private IDisposable _collectionChangedSubscription;
        private CancellationTokenSource cancel;
        private AdControlView ad;
        /// <summary>
        /// Key under which each earthquake feature stores its magnitude text, and which the label
        /// style reads back.
        /// </summary>
        private const string LabelColumn = "Label";
        /// <summary>
        /// Each provider and its layer stay null until their collection first has items, and
        /// Refrescar creates them together.
        /// </summary>
        MemoryProvider provider;
        MemoryProvider comprovider;
        ILayer layer;
        ILayer comlayer;
        /// <summary>
        /// Static, so once any Mapa instance has loaded an ad, later instances load theirs at once,
        /// without the two-second wait.
        /// </summary>
        public static bool AdsInitialized = false;

        public Mapa()
        {
            InitializeComponent();

            _vm = (MapaViewModel)BindingContext;

            LocalMap.Map = CreateMap();

            _vm.PropertyChanged += _vm_PropertyChanged;

            LocalMap.Info += LocalMap_Info;

            // The subscription is bound to the collection instances present at construction.
            // Throttle turns a burst of changes into a single refresh half a second after the last
            // one. ObserveOn uses the context captured here, so Refrescar changes the map on the
            // UI thread.
            _collectionChangedSubscription = Observable.FromEventPattern(_vm.TembloresMapa, "CollectionChanged")
                .Merge(Observable.FromEventPattern(_vm.Comentarios, "CollectionChanged"))
                .Throttle(TimeSpan.FromSeconds(0.5))
                .ObserveOn(SynchronizationContext.Current)
                .Subscribe((e) => Refrescar());
        }

        /// <summary>
        /// Only earthquake features carry a "Temblor" entry, so a tap on a comment triangle gets
        /// null from the cast and is left unhandled.
        /// </summary>
        private void LocalMap_Info(object sender, MapInfoEventArgs e)
        {
            var f = e.MapInfo.Feature;
            if(f is not null)
            {
                var temblor = f["Temblor"] as Temblor;
                if(temblor is not null)
                {
                    _vm.SeleccionarTemblorCommand.Execute(temblor);
                    e.Handled = true;
                }
            }
      
        }

        private void _vm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if(e.PropertyName == nameof(_vm.TemblorSeleccionado))
            {
                if (_vm.TemblorSeleccionado is not null)
                {
                    // FromLonLat takes longitude first and turns degrees into EPSG:3857 metres,
                    // the map's CRS.
                    var p = SphericalMercator.FromLonLat(_vm.TemblorSeleccionado.Location.lng, _vm.TemblorSeleccionado.Location.lat);
                    // Index 7 picks the eighth resolution of the map, so the list must have at
                    // least eight entries.
                    LocalMap.Navigator.NavigateTo(p, LocalMap.Map.Resolutions[7]);
                }

            }
        }

        public Map CreateMap()
        {
            // EPSG:3857 matches the projection of the OpenStreetMap tiles added below, so the
            // points from SphericalMercator line up with the tiles.
            var map = new Map
            {
                CRS = "EPSG:3857",
                Transformation = new MinimalTransformation()
            };
            map.Layers.Add(OpenStreetMap.CreateTileLayer());
            return map;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // The ad is null only until this page instance first loads it, so showing the page
            // again adds no second banner.
            if (ad is null)
            {
                if (AdsInitialized is false)
                {
                    // Wait in background for text layout ready
                    cancel = new CancellationTokenSource();
                    _ = Task.Run(async () =>
                    {
                        await Task.Delay(2000, cancel.Token); // Magic number wait for the banner being well layouted

                        // Adding the view to Container has to happen on the UI thread, not on the
                        // pool thread that Task.Run uses. Only the first wait to finish adds it.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            if (ad is null) LoadAds();
                        });
                    });
                }
                else
                {
                    // An earlier page already loaded an ad, so the layout wait is skipped.
                    LoadAds();
                }
            }


// This only checks the permission and never asks for it, so the location marker stays off until it
// has been granted elsewhere.
if (await Xamarin.Essentials.Permissions.CheckStatusAsync<Xamarin.Essentials.Permissions.LocationWhenInUse>() == Xamarin.Essentials.PermissionStatus.Granted)
            {
                LocalMap.MyLocationEnabled = true;
            }
        }

        /// <summary>
        /// A null or empty collection skips its block, so a layer whose collection becomes empty
        /// keeps showing its previous features.
        /// </summary>
        private void Refrescar()
        {
            if(_vm.TembloresMapa?.Count > 0)
            {
                // The lock only excludes other code that locks the same collection object.
                lock (_vm.TembloresMapa)
                {
                    var features = CreateFeatures(_vm.TembloresMapa);
                    if (provider is null)
                    {
                        provider = new MemoryProvider(features);

                        layer = CreateLayer(provider);
                        // Layers are added after the tile layer, so points draw above the tiles;
                        // the two point layers stack in the order their data first arrives.
                        LocalMap.Map.Layers.Add(layer);
                    }
                    else
                    {
                        provider.ReplaceFeatures(features);
                        layer.DataHasChanged();
                    }
                }
            }

            if (_vm.Comentarios?.Count > 0)
            {
                lock (_vm.Comentarios)
                {
                    var features = CreateFeaturesComentarios(_vm.Comentarios);
                    if (comprovider is null)
                    {
                        comprovider = new MemoryProvider(features);

                        comlayer = CreateLayer(comprovider);
                        LocalMap.Map.Layers.Add(comlayer);
                        
                    }
                    else
                    {
                        comprovider.ReplaceFeatures(features);
                        comlayer.DataHasChanged();
                    }
                }
            }
        }

        /// <summary>
        /// Each earthquake becomes a point with a fill taken from its grade, a magnitude label, and
        /// the Temblor object stored for LocalMap_Info to read.
        /// </summary>
        private static IEnumerable<IFeature> CreateFeatures(IEnumerable<Temblor> temblores)
        {
            return temblores.Select(p =>
            {
                var f = new Feature();
                f.Geometry = SphericalMercator.FromLonLat(p.Location.lng, p.Location.lat);
                f.Styles = new IStyle[]
                {
                    new SymbolStyle{ SymbolScale = 0.85, Fill = new Brush(ColorTemblor(p)), Outline = new Pen(new(140, 50, 100, 210), 1) },
                    new LabelStyle { BackColor = new Brush(Color.Transparent), ForeColor = new(50, 50, 50, 255), LabelColumn = LabelColumn, Font = new Font{ FontFamily = "Cambria", Size = 14} },
                };
                f[LabelColumn] = p.Magnitud.ToString();
                f["Temblor"] = p;

                return f;
            });
        }

        private static IEnumerable<IFeature> CreateFeaturesComentarios(IEnumerable<Comentario> comentarios)
        {
            // Comments that lack either coordinate are dropped and get no triangle.
            return comentarios.Where(p => p.Longitud.HasValue && p.Latitud.HasValue).Select(p =>
            {
                var f = new Feature();
                f.Geometry = SphericalMercator.FromLonLat(p.Longitud.Value, p.Latitud.Value);
                f.Styles = new IStyle[]
                {
                    new SymbolStyle{ SymbolScale = 0.85, SymbolType = SymbolType.Triangle, Fill = new Brush(LoSentiTemblor(p)), Line = null, Outline =null }
                };
                // Stored on the feature, but LocalMap_Info only reads the "Temblor" entry.
                f["Comentario"] = p;


                return f;
            });
        }

        /// <summary>
        /// Indexed directly by Grado from 0 to 9; entry 0, white, is also the fallback for
        /// out-of-range grades.
        /// </summary>
        private static readonly Color[] colores = new Color[]
        {
                new Color { R = 255, G = 255, B = 255, A = 255 },
                new Color { R = 255, G = 210, B = 22, A = 255 },
                new Color { R = 255, G = 187, B = 20, A = 255 },
                new Color { R = 255, G = 163, B = 19, A = 255 },
                new Color { R = 255, G = 139, B = 18, A = 255 },
                new Color { R = 255, G = 114, B = 17, A = 255 },
                new Color { R = 255, G = 90, B = 16, A = 255  },
                new Color { R = 255, G = 65, B = 15, A = 255 },
                new Color { R = 255, G = 37, B = 13, A = 255 },
                new Color { R = 255, G = 0, B = 13, A = 255 }
        };
        /// <summary>
        /// Twelve colours for intensities 1 to 12, read at intensity minus one.
        /// </summary>
        private static readonly Color[] coloresMercalli = new Color[]
        {
                new Color { R = 255, G = 255, B = 255, A = 255 },
                new Color { R = 191, G = 204, B = 255, A = 255 },
                new Color { R = 153, G = 153, B = 255, A = 255 },
                new Color { R = 136, G = 255, B = 255, A = 255 },
                new Color { R = 125, G = 248, B = 148, A = 255 },
                new Color { R = 255, G = 255, B = 0, A = 255 },
                new Color { R = 255, G = 221, B = 0, A = 255  },
                new Color { R = 255, G = 145, B = 0, A = 255 },
                new Color { R = 255, G = 0, B = 0, A = 255 },
                new Color { R = 221, G = 0, B = 13, A = 255 },
                new Color { R = 136, G = 0, B = 13, A = 255 },
                new Color { R = 68, G = 0, B = 13, A = 255 },
        };

        /// <summary>
        /// For example, Grado 4 gives colores[4], an orange of (255,139,18); Grado 12 or -1 falls
        /// outside 0 to 9 and gives white.
        /// </summary>
        private static Color ColorTemblor(Temblor p)
        {
            return p.Grado >= 0 && p.Grado <= 9 ? colores[p.Grado] : colores[0];
        }

        private static Color LoSentiTemblor(Comentario p)
        {
            // A comment from someone who did not feel the quake is gray, and one who felt it but
            // gave no intensity is red.
            if (!p.ComentarioLoSenti)
                return Color.Gray;
            if (!p.Magnitud.HasValue)
                return Color.Red;
            // The value is clamped to 1 to 12 before subtracting one: 0 gives index 0 (white), 5
            // gives index 4 (125,248,148), 15 gives index 11 (68,0,13).
            return coloresMercalli[Math.Min(Math.Max(1, p.Magnitud.Value), 12) - 1];
        }

        /// <summary>
        /// Wraps the provider in a StackedLabelProvider with one label style, a half-transparent
        /// light background read from labelColumn, and sets no layer style of its own.
        /// </summary>
        private static ILayer CreateStackedLabelLayer(IProvider provider, string labelColumn)
        {
            return new MemoryLayer
            {
                Name = "StackedLabelLayer",
                Style = null,
                DataSource = new StackedLabelProvider(provider,
                    new LabelStyle { BackColor = new Brush { Color = new Color(240, 240, 240, 128) }, ForeColor = new Color(50, 50, 50, 255), LabelColumn = labelColumn, Font = new Font { FontFamily = "Cambria", Size = 14 } })
            };
        }

        /// <summary>
        /// IsMapInfoLayer makes features of this layer reach the Info event, and both point layers
        /// are created here.
        /// </summary>
        private static ILayer CreateLayer(IProvider dataSource)
        {
            return new Layer("Point Layer")
            {
                DataSource = dataSource,
                IsMapInfoLayer = true
            };
        }


        /// <summary>
        /// Puts the banner in row 1 of Container and binds its visibility to the
        /// AdsService.AdsVisible path of the page's binding context, then sets the static flag so
        /// other pages skip the delay.
        /// </summary>
        void LoadAds()
        {
            ad = new AdControlView()
            {
                AdSize = AdSize.Adaptative,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            ad?.SetValue(Grid.RowProperty, 1);
            ad?.SetBinding(IsVisibleProperty, "AdsService.AdsVisible");
            Container?.Children?.Add(ad);
            AdsInitialized = true;
        }
    }
}
