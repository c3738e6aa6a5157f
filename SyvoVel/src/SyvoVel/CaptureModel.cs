/*
 * Describes the XML a capture device returns as PidData, with one Resp, DeviceInfo, Skey, Hmac and
 * Data element each, so XmlSerializer can read it into objects and write it back. The outer
 * CaptureModel only groups the nested classes and holds no data. Every attribute and text value is
 * kept as a string, so counts and scores are not parsed or range checked here, and a missing
 * attribute or element leaves its property null.
 */
using System;
using System.Web;
using System.Xml;
using System.Xml.Serialization;
using System.Net.Cache;
using System.Security.Cryptography;
using System.Drawing.Imaging;
using System.Management;
using System.Web.UI;
using System.Web.UI.WebControls;
using SyvoVel;

namespace SyvoVel
{
    public class CaptureModel
    {
        public CaptureModel()
        { }
        /// <summary>
        /// XmlRoot names the element only when Resp is serialized on its own; inside PidData, the
        /// XmlElement name on the property decides it.
        /// </summary>
        [XmlRoot(ElementName = "Resp")]
        public class Resp
        {
            [XmlAttribute(AttributeName = "errCode")]
            public string ErrCode { get; set; }
            [XmlAttribute(AttributeName = "errInfo")]
            public string ErrInfo { get; set; }
            [XmlAttribute(AttributeName = "fCount")]
            public string FCount { get; set; }
            [XmlAttribute(AttributeName = "fType")]
            public string FType { get; set; }
            [XmlAttribute(AttributeName = "iCount")]
            public string ICount { get; set; }
            [XmlAttribute(AttributeName = "iType")]
            public string IType { get; set; }
            [XmlAttribute(AttributeName = "pCount")]
            public string PCount { get; set; }
            [XmlAttribute(AttributeName = "pType")]
            public string PType { get; set; }
            [XmlAttribute(AttributeName = "nmPoints")]
            public string NmPoints { get; set; }
            [XmlAttribute(AttributeName = "qScore")]
            public string QScore { get; set; }
        }
        [XmlRoot(ElementName = "DeviceInfo")]
        public class DeviceInfo
        {
            [XmlAttribute(AttributeName = "dpId")]
            public string DpId { get; set; }
            [XmlAttribute(AttributeName = "rdsId")]
            public string RdsId { get; set; }
            [XmlAttribute(AttributeName = "rdsVer")]
            public string RdsVer { get; set; }
            [XmlAttribute(AttributeName = "dc")]
            public string Dc { get; set; }
            [XmlAttribute(AttributeName = "mi")]
            public string Mi { get; set; }
            [XmlAttribute(AttributeName = "mc")]
            public string Mc { get; set; }
        }
        [XmlRoot(ElementName = "Skey")]
        public class Skey
        {
            [XmlAttribute(AttributeName = "ci")]
            public string Ci { get; set; }
            /// <summary>
            /// XmlText maps this property to the element's inner text, while Ci comes from the
            /// attribute; for example, &lt;Skey ci="x"&gt;abc&lt;/Skey&gt; gives Ci "x" and Text
            /// "abc".
            /// </summary>
            [XmlText]
            public string Text { get; set; }
        }
        [XmlRoot(ElementName = "Data")]
        public class Data
        {
            /// <summary>
            /// Type comes from the element's type attribute, and Text below holds its content, read
            /// the same way as Skey.
            /// </summary>
            [XmlAttribute(AttributeName = "type")]
            public string Type { get; set; }
            [XmlText]
            public string Text { get; set; }
        }

        [XmlRoot(ElementName = "PidData")]
        public class PidData
        {
            [XmlElement(ElementName = "Resp")]
            public Resp Resp { get; set; }
            [XmlElement(ElementName = "DeviceInfo")]
            public DeviceInfo DeviceInfo { get; set; }
            [XmlElement(ElementName = "Skey")]
            public Skey Skey { get; set; }
            /// <summary>
            /// Hmac is a bare string element with no attributes, so only its text is kept.
            /// </summary>
            [XmlElement(ElementName = "Hmac")]
            public string Hmac { get; set; }
            [XmlElement(ElementName = "Data")]
            public Data Data { get; set; }

        }
    }
}
