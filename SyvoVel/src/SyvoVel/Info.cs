/*
 * Holds one name/value pair that XmlSerializer maps to the "name" and "value" XML attributes.
 */
using System.Xml;

namespace SyvoVel
{
    public class Info
    {
        [System.Xml.Serialization.XmlAttribute(AttributeName = "name")]
        public string name { get; set; }
        [System.Xml.Serialization.XmlAttribute(AttributeName = "value")]
        public string value { get; set; }
    }
}
