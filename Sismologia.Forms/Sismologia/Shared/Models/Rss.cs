/*
 * XmlSerializer classes for an RSS feed. The rss root holds one channel, the channel holds a list
 * of items, and each item carries its title, description, link and geo coordinates as text.
 */
using System;
using System.Xml.Serialization;

namespace Sismologia.Shared.Models
{
    [XmlRoot(ElementName = "item")]
    public class Item
    {
        [XmlElement(ElementName = "title")]
        public string Title { get; set; }

        [XmlElement(ElementName = "description")]
        public string Description { get; set; }

        [XmlElement(ElementName = "link")]
        public string Link { get; set; }

        /// <summary>
        /// Latitude and longitude stay strings here. The Mexico loader parses them with the
        /// invariant culture, so a malformed value fails during that parse and not while
        /// deserializing.
        /// </summary>
        [XmlElement(ElementName = "lat", Namespace = "http://www.w3.org/2003/01/geo/wgs84_pos#")]
        public string Lat { get; set; }

        [XmlElement(ElementName = "long", Namespace = "http://www.w3.org/2003/01/geo/wgs84_pos#")]
        public string Long { get; set; }
    }

    [XmlRoot(ElementName = "rss")]
    public class Rss
    {
        [XmlElement(ElementName = "channel")]
        public Channel Channel { get; set; }

        [XmlAttribute(AttributeName = "geo", Namespace ="http://www.w3.org/2000/xmlns/")]
        public string Geo { get; set; }

        [XmlAttribute(AttributeName = "version")]
        public string Version { get; set; }
    }
}

namespace Sismologia.Shared.Models
{
    using System.Collections.Generic;

    /// <summary>
    /// The feed's channel; only its items are read.
    /// </summary>
    [XmlRoot(ElementName = "channel")]
    public class Channel
    {
        [XmlElement(ElementName = "item")]
        public List<Item> Item { get; set; }
    }
}
