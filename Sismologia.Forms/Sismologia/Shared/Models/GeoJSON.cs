/*
 * Lower-case property names match the feed's JSON keys, so a deserializer can fill them by name.
 */
using System.Collections.Generic;

namespace Sismologia.Shared.Models
{
    /// <summary>
    /// The parts of the USGS GeoJSON summary feed that are read.
    /// </summary>
    public class GeoJSON
    {
        public List<Feature> features { get; set; }

        public class Feature
        {
            public string id { get; set; }
            public Properties properties { get; set; }
            public Geometry geometry { get; set; }
        }

        public class Properties
        {
            /// <summary>
            /// Nullable because a feature can come without a magnitude.
            /// </summary>
            public double? mag { get; set; }
            public string title { get; set; }
            public double time { get; set; }
            public string url { get; set; }
        }

        public class Geometry
        {
            /// <summary>
            /// In GeoJSON order, longitude comes before latitude.
            /// </summary>
            public List<double> coordinates { get; set; }
        }
    }
}
