// Stand-in for the Minolin SOAP web service (namespace http://Dalterex.com/Minolin) that
// Passbookprinting_STUB.WS_PassbookPrinter calls. It answers the two SOAP 1.1 document/literal
// operations with the DeviceID of the header that came with the request, "|", then the
// sInputEncryptedData received; any other request gets a SOAP fault. See README.md.
using System;
using System.Collections.Generic;
using System.Net;
using System.Security;
using System.Text;
using System.Threading;
using System.Xml;

namespace MinolinWS
{
    public class MinolinServer
    {
        private const string sNamespace = "http://Dalterex.com/Minolin";

        // Each operation and the SOAP header that comes with it.
        private static readonly Dictionary<string, string> operations = new Dictionary<string, string>
        {
            { "Get_PassbookPrintInfo", "AnDeviceHeader" },
            { "Initiate_PinPad_Transactions", "DeviceHeader" }
        };

        /// <summary>
        /// Usage: MinolinWS.exe http://127.0.0.1:8085/Minolin/
        /// </summary>
        static void Main(string[] args)
        {
            start(args[0]);
            Console.WriteLine("Minolin stand-in listening on " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Listens on the URL prefix and answers each request on a background thread.
        /// </summary>
        public static HttpListener start(string sPrefix)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(sPrefix);
            listener.Start();
            Thread thread = new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext ctx;
                    try
                    {
                        ctx = listener.GetContext();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    answer(ctx);
                }
            });
            thread.IsBackground = true;
            thread.Start();
            return listener;
        }

        private static void answer(HttpListenerContext ctx)
        {
            string sAction = (ctx.Request.Headers["SOAPAction"] ?? "").Trim('"');
            XmlDocument doc = new XmlDocument();
            try
            {
                doc.Load(ctx.Request.InputStream);
            }
            catch (XmlException ex)
            {
                writeFault(ctx, "Bad request: " + ex.Message);
                return;
            }
            XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
            ns.AddNamespace("soap", "http://schemas.xmlsoap.org/soap/envelope/");
            XmlElement request = doc.SelectSingleNode("/soap:Envelope/soap:Body/*", ns) as XmlElement;
            if (request == null || request.NamespaceURI != sNamespace || !operations.ContainsKey(request.LocalName) || sAction != sNamespace + "/" + request.LocalName)
            {
                writeFault(ctx, "Unknown operation: " + sAction);
                return;
            }
            string sOperation = request.LocalName;
            XmlNode deviceId = doc.SelectSingleNode("/soap:Envelope/soap:Header/*[local-name()='" + operations[sOperation] + "']/*[local-name()='DeviceID']", ns);
            XmlNode input = request.SelectSingleNode("*[local-name()='sInputEncryptedData']");
            string sResult = (deviceId == null ? "" : deviceId.InnerText) + "|" + (input == null ? "" : input.InnerText);
            write(ctx, 200, "<" + sOperation + "Response xmlns=\"" + sNamespace + "\"><" + sOperation + "Result>" + SecurityElement.Escape(sResult) + "</" + sOperation + "Result></" + sOperation + "Response>");
        }

        /// <summary>
        /// Answers with a SOAP 1.1 fault whose faultstring is sMessage.
        /// </summary>
        public static void writeFault(HttpListenerContext ctx, string sMessage)
        {
            write(ctx, 500, "<soap:Fault><faultcode>soap:Server</faultcode><faultstring>" + SecurityElement.Escape(sMessage) + "</faultstring><detail /></soap:Fault>");
        }

        private static void write(HttpListenerContext ctx, int iStatus, string sBody)
        {
            byte[] reply = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>" + sBody + "</soap:Body></soap:Envelope>");
            ctx.Response.StatusCode = iStatus;
            ctx.Response.ContentType = "text/xml; charset=utf-8";
            ctx.Response.ContentLength64 = reply.Length;
            ctx.Response.OutputStream.Write(reply, 0, reply.Length);
            ctx.Response.Close();
        }
    }
}
