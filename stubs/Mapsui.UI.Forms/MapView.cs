// Stand-in for Mapsui.UI.Forms (not served here): MapView holds a Mapsui Map and its navigator,
// raises MapClicked and Info, and - since nothing can be drawn or touched here - offers the host
// program methods that stand in for a tap and a text description of the map.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using Mapsui.Layers;
using Mapsui.Projection;
using Mapsui.Providers;
using Mapsui.UI;
using Xamarin.Forms;
using MapPoint = Mapsui.Geometries.Point;

namespace Mapsui.UI.Forms
{
    public class Navigator
    {
        public MapPoint Center { get; private set; } = new MapPoint(0, 0);
        public double Resolution { get; private set; } = 156543.03392804097;

        public void NavigateTo(MapPoint center, double resolution)
        {
            Center = new MapPoint(center.X, center.Y);
            Resolution = resolution;
        }
    }

    public class MapClickedEventArgs : EventArgs
    {
        public MapClickedEventArgs(MapPoint point) => Point = point;
        /// <summary>The clicked point in map (spherical mercator) coordinates.</summary>
        public MapPoint Point { get; }
        public bool Handled { get; set; }
    }

    public class MapView : View
    {
        public static readonly BindableProperty IsMyLocationButtonVisibleProperty = BoolProperty(nameof(IsMyLocationButtonVisible));
        public static readonly BindableProperty IsNorthingButtonVisibleProperty = BoolProperty(nameof(IsNorthingButtonVisible));
        public static readonly BindableProperty IsZoomButtonVisibleProperty = BoolProperty(nameof(IsZoomButtonVisible));

        private static BindableProperty BoolProperty(string name) => BindableProperty.Create(name, typeof(bool), typeof(MapView), true);

        public Map Map { get; set; } = new Map();
        public Navigator Navigator { get; } = new Navigator();
        public bool IsMyLocationButtonVisible { get => (bool)GetValue(IsMyLocationButtonVisibleProperty); set => SetValue(IsMyLocationButtonVisibleProperty, value); }
        public bool IsNorthingButtonVisible { get => (bool)GetValue(IsNorthingButtonVisibleProperty); set => SetValue(IsNorthingButtonVisibleProperty, value); }
        public bool IsZoomButtonVisible { get => (bool)GetValue(IsZoomButtonVisibleProperty); set => SetValue(IsZoomButtonVisibleProperty, value); }
        public bool PanLock { get; set; }
        public bool RotationLock { get; set; }
        public bool ZoomLock { get; set; }
        public bool MyLocationEnabled { get; set; }

        public event EventHandler<MapClickedEventArgs> MapClicked;
        public event EventHandler<MapInfoEventArgs> Info;

        /// <summary>Host: stands in for a tap on the map at its current center.</summary>
        public MapClickedEventArgs SimulateClick()
        {
            var args = new MapClickedEventArgs(Navigator.Center);
            MapClicked?.Invoke(this, args);
            return args;
        }

        /// <summary>Host: stands in for a tap on a feature; the layer is the map's layer that holds it.</summary>
        public MapInfoEventArgs SimulateInfo(IFeature feature)
        {
            var layer = Map?.Layers.FirstOrDefault(l => l.DataSource?.GetFeatures().Contains(feature) == true);
            var args = new MapInfoEventArgs { MapInfo = new MapInfo { Feature = feature, Layer = layer } };
            Info?.Invoke(this, args);
            return args;
        }

        /// <summary>Host: taps the first feature of a map-info layer that matches; null when none does.</summary>
        public MapInfoEventArgs SimulateInfo(Func<IFeature, bool> match)
        {
            var feature = Map?.Layers.Where(l => l.IsMapInfoLayer && l.DataSource != null)
                .SelectMany(l => l.DataSource.GetFeatures()).FirstOrDefault(match);
            return feature == null ? null : SimulateInfo(feature);
        }

        /// <summary>The map as text: center in lon/lat, resolution, layers and their feature counts.</summary>
        public string Describe()
        {
            var lonLat = SphericalMercator.ToLonLat(Navigator.Center.X, Navigator.Center.Y);
            var text = new StringBuilder(string.Format(CultureInfo.InvariantCulture,
                "Map center lon {0:F4}, lat {1:F4}, resolution {2:F2}; {3} layer(s)",
                lonLat.X, lonLat.Y, Navigator.Resolution, Map?.Layers.Count ?? 0));
            foreach (var layer in Map?.Layers ?? Enumerable.Empty<ILayer>())
                text.Append($"; {layer.Name}: {layer.DataSource?.GetFeatures().Count() ?? 0} feature(s)");
            return text.ToString();
        }

        public override string ToString() => Describe();
    }
}
