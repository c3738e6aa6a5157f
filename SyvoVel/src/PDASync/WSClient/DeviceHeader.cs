/*
 * Carries per-call device, user, sync and key fields as a SOAP header. Because it derives from
 * SoapHeader, a web service proxy can attach an instance to a request, and the XmlSerializer
 * writes it as one header element in the namespace given by the XmlType and XmlRoot attributes.
 * Every property is a plain store over its own field with no checks, so whatever the caller sets
 * is sent as is. Four string fields start with fixed defaults, so they go out with a value even
 * when the caller never sets them.
 */
using System.Web;
using System.Web.Services;
using System.Xml.Serialization;


namespace PDASync.WSClient {
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://Dalterex.com/Minolin")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://Dalterex.com/Minolin", IsNullable = false)]
    public class DeviceHeader : System.Web.Services.Protocols.SoapHeader
    {

        private string deviceIDField;

        private string txnTypeField;

        /// <summary>
        /// These are value types, so when no value is set, UserID and SyncID go out as 0 rather
        /// than being left out, unlike unset string fields, which stay null and are omitted.
        /// </summary>
        private int userIDField;

        private int syncIDField;

        private string customerId;

        private string processType;

        private string AadhaarNumberField;

        private string _sHashValue;

        private string _RegKey;

        private string _SaltValue;

        private string _Key;

        private System.Xml.XmlAttribute[] anyAttrField;

        /// <summary>
        /// These four defaults are what is sent when the caller does not set the matching property;
        /// setting one to null drops it from the serialized header.
        /// </summary>
        private string _DeviceType = "N/A";

        private string _ClientVersionNumber = "1.0.0.0";

        private string _PinPadSINo = "N/A";

        private string _Mics = "N/A";

        /// <remarks/>
        public string DeviceID {
            get {
                return this.deviceIDField;
            }
            set {
                this.deviceIDField = value;
            }
        }

        /// <remarks/>
        public string TxnType {
            get {
                return this.txnTypeField;
            }
            set {
                this.txnTypeField = value;
            }
        }

        /// <remarks/>
        public int UserID {
            get {
                return this.userIDField;
            }
            set {
                this.userIDField = value;
            }
        }

        /// <remarks/>
        public int SyncID {
            get {
                return this.syncIDField;
            }
            set {
                this.syncIDField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAnyAttributeAttribute()]
        public System.Xml.XmlAttribute[] AnyAttr {
            // XmlAnyAttribute makes the serializer collect every attribute of the header element
            // that maps to no other member into this array when reading, and write the array's
            // attributes back when writing; null means there are none.
            get {
                return this.anyAttrField;
            }
            set {
                this.anyAttrField = value;
            }
        }

        /// <remarks/>
        public string CustomerId {
            get {
                return this.customerId;
            }
            set {
                this.customerId = value;
            }
        }
        /// <remarks/>
        public string ProcessType {
            get {
                return this.processType;
            }
            set {
                this.processType = value;
            }
        }
        /// <remarks/>
        public string HashValue {
            get {
                return this._sHashValue;
            }
            set {
                this._sHashValue = value;
            }
        }

        /// <summary>
        /// Properties without XmlElement attributes serialize as elements named after the property,
        /// not the backing field, so renaming one changes the header the service receives.
        /// </summary>
        public string DeviceRegisterKey
        {
            get
            {
                return this._RegKey;
            }
            set
            {
                this._RegKey = value;
            }
        }
        public string SaltValue
        {
            get
            {
                return this._SaltValue;
            }
            set
            {
                this._SaltValue = value;
            }
        }
        public string DeviceType
        {
            get
            {
                return this._DeviceType;
            }
            set
            {
                this._DeviceType = value;
            }
        }

        public string Key
        {
            get
            {
                return this._Key;
            }
            set
            {
                this._Key = value;
            }
        }

        public string ClientVersionNumber
        {
            get
            {
                return this._ClientVersionNumber;
            }
            set
            {
                this._ClientVersionNumber = value;
            }
        }

        public string PinPadSINo
        {
            get
            {
                return this._PinPadSINo;
            }
            set
            {
                this._PinPadSINo = value;
            }
        }
        public string Mics
        {
            get
            {
                return this._Mics;
            }
            set
            {
                this._Mics = value;
            }
        }
        /// <summary>
        /// This is stored and sent as a plain string; no format or length is checked here.
        /// </summary>
        public string AadhaarNumber
        {
            get {
                return this.AadhaarNumberField;
            }
            set {
                this.AadhaarNumberField = value;
            }
        }

    }
}
