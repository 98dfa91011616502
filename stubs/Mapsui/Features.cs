// Stand-in for Mapsui 2.x (not served here): features, the in-memory data providers and layers.
using System;
using System.Collections.Generic;
using System.Linq;
using Mapsui.Geometries;
using Mapsui.Styles;

namespace Mapsui.Providers
{
    public interface IFeature
    {
        IGeometry Geometry { get; set; }
        ICollection<IStyle> Styles { get; set; }
        object this[string key] { get; set; }
        IEnumerable<string> Fields { get; }
    }

    public class Feature : IFeature
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public IGeometry Geometry { get; set; }
        public ICollection<IStyle> Styles { get; set; } = new List<IStyle>();
        public object this[string key]
        {
            get => _values.TryGetValue(key, out var value) ? value : null;
            set => _values[key] = value;
        }
        public IEnumerable<string> Fields => _values.Keys;
    }

    public interface IProvider
    {
        /// <summary>All features this provider holds (there is no viewport here).</summary>
        IEnumerable<IFeature> GetFeatures();
    }

    public class MemoryProvider : IProvider
    {
        public MemoryProvider(IEnumerable<IFeature> features) => ReplaceFeatures(features);

        public IReadOnlyList<IFeature> Features { get; private set; }

        public void ReplaceFeatures(IEnumerable<IFeature> features) =>
            Features = (features ?? Enumerable.Empty<IFeature>()).ToList();

        public IEnumerable<IFeature> GetFeatures() => Features;
    }

    /// <summary>Gives the features of another provider, to be drawn with one label style.</summary>
    public class StackedLabelProvider : IProvider
    {
        public StackedLabelProvider(IProvider provider, LabelStyle labelStyle)
        {
            Provider = provider;
            LabelStyle = labelStyle;
        }

        public IProvider Provider { get; }
        public LabelStyle LabelStyle { get; }
        /// <summary>
        /// Hands back the inner provider's features unchanged, or none when that provider is null,
        /// and never reads LabelStyle; Mapsui's StackedLabelProvider instead groups nearby features
        /// into label features with stacked text in that style.
        /// </summary>
        public IEnumerable<IFeature> GetFeatures() => Provider?.GetFeatures() ?? Enumerable.Empty<IFeature>();
    }
}

namespace Mapsui.Layers
{
    using Mapsui.Providers;

    public interface ILayer
    {
        string Name { get; set; }
        bool IsMapInfoLayer { get; set; }
        IProvider DataSource { get; }
        /// <summary>Counts the DataHasChanged calls.</summary>
        int DataVersion { get; }
        event EventHandler DataChanged;
        void DataHasChanged();
    }

    public abstract class BaseLayer : ILayer
    {
        public string Name { get; set; }
        public bool IsMapInfoLayer { get; set; }
        public IProvider DataSource { get; set; }
        public IStyle Style { get; set; }
        public int DataVersion { get; private set; }
        public event EventHandler DataChanged;

        public void DataHasChanged()
        {
            DataVersion++;
            DataChanged?.Invoke(this, EventArgs.Empty);
        }

        public override string ToString() => Name;
    }

    public class Layer : BaseLayer
    {
        public Layer() { }
        public Layer(string name) => Name = name;
    }

    public class MemoryLayer : BaseLayer { }
}

namespace Mapsui.Utilities
{
    using Mapsui.Layers;

    public static class OpenStreetMap
    {
        /// <summary>The background tile layer; no tiles are fetched here.</summary>
        public static ILayer CreateTileLayer(string userAgent = null) => new Layer("OpenStreetMap");
    }
}

namespace Mapsui.UI
{
    using Mapsui.Layers;
    using Mapsui.Providers;

    public class MapInfo
    {
        public IFeature Feature { get; set; }
        public ILayer Layer { get; set; }
    }

    public class MapInfoEventArgs : EventArgs
    {
        public MapInfo MapInfo { get; set; }
        public bool Handled { get; set; }
    }
}
