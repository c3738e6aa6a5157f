/*
 * Three unchecked string properties, device ID, user ID and a value, ride on a call as one
 * SoapHeader element; any of them left null is omitted when serialized.
 */
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using Passbookprinting_STUB;

namespace Passbookprinting_STUB
{
    /// <summary>
    /// Custom SOAP Header
    /// </summary>
    public class AnDeviceHeader : SoapHeader
    {
        private string _DeviceID;
        private string _UserID;
        private string _Value;

        public string DeviceID
        {
            get { return _DeviceID; }
            set
            {
                _DeviceID = value;
            }
        }
        /// <summary>
        /// Unlike DeviceHeader's integer UserID, UserID here is a string and is passed through
        /// untouched.
        /// </summary>
        public string UserID
        {
            get { return _UserID; }
            set
            {
                _UserID = value;
            }
        }
        public string Value
        {
            get { return _Value; }
            set
            {
                _Value = value;
            }
        }
    }
}
