/*
 * Wraps one Info object for XML serialization as an Info child element; the constructor creates
 * it, so objInfo is not null right after construction.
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
    public class Additional_Info
    {
        // Parameters 
        [XmlElement(ElementName = "Info")]
        public Info objInfo { get; set; }
        public Additional_Info()
        {
            objInfo = new Info();
        }
    }
}
