// Stand-in for Mapsui 2.x (not served here; only Mapsui 5 is, with another API): the map model,
// its layer collection and the standard web-mercator zoom resolutions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Mapsui.Geometries;
using Mapsui.Layers;
using Mapsui.Projection;

namespace Mapsui
{
    public class Map
    {
        /// <summary>
        /// Always zoom levels 0 to 19, each half the one before, e.g. 156543.034 at level 0 and
        /// 156543.034 / 2^19 ≈ 0.2986 at level 19; in Mapsui 2 the Map takes its resolutions from
        /// its layers, but here adding layers changes nothing.
        /// </summary>
        private static readonly IReadOnlyList<double> StandardResolutions =
            Enumerable.Range(0, 20).Select(z => 156543.03392804097 / Math.Pow(2, z)).ToArray();

        public string CRS { get; set; }
        public ITransformation Transformation { get; set; }
        public LayerCollection Layers { get; } = new LayerCollection();
        public IReadOnlyList<double> Resolutions => StandardResolutions;
    }

    public class LayerCollection : IEnumerable<ILayer>
    {
        private readonly List<ILayer> _layers = new List<ILayer>();

        public int Count => _layers.Count;
        public ILayer this[int index] => _layers[index];
        public void Add(ILayer layer) => _layers.Add(layer ?? throw new ArgumentNullException(nameof(layer)));
        public IEnumerator<ILayer> GetEnumerator() => _layers.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>A point in map coordinates (Mapsui's later point type).</summary>
    public class MPoint : Point
    {
        public MPoint(double x, double y) : base(x, y) { }
    }

    public static class PointExtensions
    {
        public static MPoint ToMPoint(this Point point) => new MPoint(point.X, point.Y);
    }
}

namespace Mapsui.Geometries
{
    public interface IGeometry { }

    public abstract class Geometry : IGeometry { }

    public class Point : Geometry
    {
        public Point() { }
        public Point(double x, double y) { X = x; Y = y; }
        public double X { get; set; }
        public double Y { get; set; }
        public override string ToString() => FormattableString.Invariant($"({X}, {Y})");
    }
}

namespace Mapsui.Projection
{
    public interface ITransformation
    {
        Point Transform(string fromCRS, string toCRS, Point point);
    }

    /// <summary>Converts between EPSG:4326 (lon/lat) and EPSG:3857 (spherical mercator).</summary>
    public class MinimalTransformation : ITransformation
    {
        public Point Transform(string fromCRS, string toCRS, Point point)
        {
            if (fromCRS == "EPSG:4326" && toCRS == "EPSG:3857") return SphericalMercator.FromLonLat(point.X, point.Y);
            if (fromCRS == "EPSG:3857" && toCRS == "EPSG:4326") return SphericalMercator.ToLonLat(point.X, point.Y);
            if (fromCRS == toCRS) return new Point(point.X, point.Y);
            throw new NotSupportedException($"{fromCRS} -> {toCRS}");
        }
    }

    public static class SphericalMercator
    {
        private const double Radius = 6378137;
        private const double D2R = Math.PI / 180;

        public static Point FromLonLat(double lon, double lat) =>
            new Point(Radius * lon * D2R, Radius * Math.Log(Math.Tan(Math.PI / 4 + lat * D2R / 2)));

        public static Point ToLonLat(double x, double y) =>
            new Point(x / Radius / D2R, (2 * Math.Atan(Math.Exp(y / Radius)) - Math.PI / 2) / D2R);
    }
}
