using System;
using System.Threading;
using System.Threading.Tasks;
using Mapsui.Projection;
using Sismologia.Forms.Models;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Sismologia.Forms.Views
{
    /// <summary>
    /// Page to display detail temblor info.
    /// </summary>
    public partial class DetalleTemblor : TabbedPage
    {
        private async void Inicializar()
        {
            // InitializeComponent must run first so LocalMap exists when it is used below.
            InitializeComponent();
            if (ad == null)
            {
                if (!DetalleTemblor.AdsInitialized)
                {
                    cancel = new CancellationTokenSource();
                    Task.Run(async () =>
                    {
                        // Task.Delay throws if cancel is triggered during the 2000 ms wait, so
                        // LoadAds is then never called.
                        await Task.Delay(2000, cancel.Token);
                        // LoadAds runs on the main thread because the delay continues on a pool
                        // thread.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            LoadAds();
                        });
                    });
                }
                else
                {
                    LoadAds();
                }
            }

            // This only checks the permission and never requests it, so the user's position shows
            // only when access was already granted.
            var status = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();
            if (status == PermissionStatus.Granted)
            {
                LocalMap.MyLocationEnabled = true;
            }
        }

        private static global::Mapsui.Providers.Feature CrearFeatureTemblor(Temblor temblor)
        {
            var feature = new global::Mapsui.Providers.Feature
            {
                // FromLonLat takes longitude before latitude.
                Geometry = SphericalMercator.FromLonLat(temblor.Location.lng, temblor.Location.lat),
                Styles = new Mapsui.Styles.IStyle[]
                {
                    new global::Mapsui.Styles.SymbolStyle { SymbolScale = 0.85, Fill = new Mapsui.Styles.Brush(DetalleTemblor.ColorTemblor(temblor)), Outline = new Mapsui.Styles.Pen(new Mapsui.Styles.Color(140, 50, 100, 210), 1) },
                    new global::Mapsui.Styles.LabelStyle { BackColor = new Mapsui.Styles.Brush { Color = global::Mapsui.Styles.Color.Transparent }, ForeColor = new Mapsui.Styles.Color(50, 50, 50, 255), LabelColumn = LabelColumn, Font = new Mapsui.Styles.Font { FontFamily = "Cambria", Size = 14 } }
                }
            };
            // The LabelStyle above draws this value, read through LabelColumn.
            feature[LabelColumn] = temblor.Magnitud.ToString();
            feature["Temblor"] = temblor;
            return feature;
        }

        private static global::Mapsui.Providers.Feature CrearFeatureComentario(Comentario comentario)
        {
            var feature = new global::Mapsui.Providers.Feature()
            {
                // Longitud and Latitud must both have values, or Value throws.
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
    }
}
