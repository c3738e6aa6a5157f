/*
 * Maps a DeviceInfo XML element with six string attributes and an Additional_Info child, the same
 * attributes as CaptureModel.DeviceInfo plus that child; the outer class only groups it.
 */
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
    public class DeviceInfoModel
    {
        public DeviceInfoModel()
        { }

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
            [XmlElement(ElementName = "Additional_Info")]
            public Additional_Info objAdditional_Info { get; set; }

            /// <summary>
            /// Creating Additional_Info here, which in turn creates an Info, keeps the chain
            /// non-null even when the XML has no Additional_Info element; when the element is
            /// present, the serializer assigns the object it reads in its place.
            /// </summary>
            public DeviceInfo()
            {
                objAdditional_Info = new Additional_Info();
            }
        }
    }
}
