/*
 * A SOAP client proxy for two web methods, each of which sends one encrypted string and returns
 * the string result the service sends back. Each method carries its own header property:
 * AnDeviceHeader goes with Get_PassbookPrintInfo, and DeviceHeaderValue goes with
 * Initiate_PinPad_Transactions. Both methods set static ServicePointManager state before calling
 * Invoke, so every call changes TLS and certificate settings for the whole process. Only
 * Initiate_PinPad_Transactions turns a matching service fault into a return code.
 */
namespace Passbookprinting_STUB {

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="WS_PassbookPrinter", Namespace="http://Dalterex.com/Minolin")]
    public class WS_PassbookPrinter : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <summary>
        /// Backing store for the header of Get_PassbookPrintInfo; the framework fills it from the
        /// response or fault message.
        /// </summary>
        private AnDeviceHeader anDeviceHeaderValueField;

        /// <summary>
        /// Backing store for the header of Initiate_PinPad_Transactions, used the same way.
        /// </summary>
        private PDASync.WSClient.DeviceHeader deviceHeaderValueField;

        public AnDeviceHeader AnDeviceHeader {
            get {
                return this.anDeviceHeaderValueField;
            }
            set {
                this.anDeviceHeaderValueField = value;
            }
        }
        
        public PDASync.WSClient.DeviceHeader DeviceHeaderValue {
            get {
                return this.deviceHeaderValueField;
            }
            set {
                this.deviceHeaderValueField = value;
            }
        }
        
        public WS_PassbookPrinter(string ServiceURL) {
            this.Url = ServiceURL;
            // The value is in milliseconds, so 600000 lets a call run for ten minutes before the
            // request gives up.
            this.Timeout = 600000;
            // This policy is static and applies to every HTTPS connection in the process, not only
            // to this proxy.
            System.Net.ServicePointManager.CertificatePolicy = new PDASync.WSClient.SecureCertificate();
        }
        
        /// <summary>
        /// The string must match the property name. With In, Out and Fault, the header is sent with
        /// the request and then replaced by the header in the response or fault.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AnDeviceHeader", Direction=System.Web.Services.Protocols.SoapHeaderDirection.In | System.Web.Services.Protocols.SoapHeaderDirection.Out | System.Web.Services.Protocols.SoapHeaderDirection.Fault)]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://Dalterex.com/Minolin/Get_PassbookPrintInfo", RequestNamespace="http://Dalterex.com/Minolin", ResponseNamespace="http://Dalterex.com/Minolin", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string Get_PassbookPrintInfo([System.Xml.Serialization.XmlElementAttribute(DataType="string")] string sInputEncryptedData) {
            // Later connections in the process can only use TLS 1.2, because this assignment
            // replaces the whole protocol set.
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
            // Each call installs a new callback, replacing whatever callback was set before,
            // including one set by other code.
            System.Net.ServicePointManager.ServerCertificateValidationCallback
            = delegate(object param0, System.Security.Cryptography.X509Certificates.X509Certificate param1, System.Security.Cryptography.X509Certificates.X509Chain param2, System.Net.Security.SslPolicyErrors param3)
            {
                // A certificate is accepted only when the chain and host name checks report no
                // errors.
                return param3 == System.Net.Security.SslPolicyErrors.None;
            };
            object[] results = this.Invoke("Get_PassbookPrintInfo", new object[] {
                        sInputEncryptedData});
            // Invoke returns the return value first, followed by any out values, so index 0 holds
            // the service's string.
            return ((string)(results[0]));

        }

        /// <summary>
        /// The header is bound to DeviceHeaderValue, so callers must set that property, not
        /// AnDeviceHeader, before calling this method.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("DeviceHeaderValue", Direction=System.Web.Services.Protocols.SoapHeaderDirection.In | System.Web.Services.Protocols.SoapHeaderDirection.Out | System.Web.Services.Protocols.SoapHeaderDirection.Fault)]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://Dalterex.com/Minolin/Initiate_PinPad_Transactions", RequestNamespace="http://Dalterex.com/Minolin", ResponseNamespace="http://Dalterex.com/Minolin", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string Initiate_PinPad_Transactions([System.Xml.Serialization.XmlElementAttribute(DataType="string")] string sInputEncryptedData) {
            try
            {
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
                System.Net.ServicePointManager.ServerCertificateValidationCallback
                = delegate(object param0, System.Security.Cryptography.X509Certificates.X509Certificate param1, System.Security.Cryptography.X509Certificates.X509Chain param2, System.Net.Security.SslPolicyErrors param3)
                {
                    return param3 == System.Net.Security.SslPolicyErrors.None;
                };
                object[] results = this.Invoke("Initiate_PinPad_Transactions", new object[] {
                        sInputEncryptedData});
                return ((string)(results[0]));
            }
            catch (System.Web.Services.Protocols.SoapException se)
            {
                // Only a SoapException, which is a fault sent back by the service, whose message
                // contains this exact text is turned into a return code. Any other SOAP fault is
                // rethrown.
                if (se.Message.Contains("The operation has timed out"))
                {
                    // Callers get this code in place of an exception and must check for it
                    // alongside normal results.
                    return "21";
                }
                else
                {
                    throw;
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }
    }
}
