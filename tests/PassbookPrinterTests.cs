/*
 * Exercises the WS_PassbookPrinter SOAP client against local HttpListener endpoints on free
 * loopback ports. The expected replies from MinolinServer.start are the sent header's DeviceID, a
 * pipe and the argument, so each test shows which header a method sent. A second helper serves one
 * SOAP fault, to check how Initiate_PinPad_Transactions turns faults into results or exceptions.
 * The class joins the "hosts" collection, so xUnit runs it one class at a time with the others
 * there and shares their fixture.
 */
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Web.Services.Protocols;
using MinolinWS;
using Passbookprinting_STUB;
using PDASync.WSClient;
using Xunit;

namespace Tests
{
    [Collection("hosts")]
    public class PassbookPrinterTests
    {
        /// <summary>
        /// Port 0 makes the OS pick a free port, which is read back and released by Stop so the
        /// HttpListener can bind the same number. The trailing slash is required because
        /// HttpListener prefixes must end in '/'.
        /// </summary>
        private static string freePrefix()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int iPort = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return "http://127.0.0.1:" + iPort + "/Minolin/";
        }

        [Fact]
        public void GetPassbookPrintInfoSendsAnDeviceHeader()
        {
            string sUrl = freePrefix();
            HttpListener listener = MinolinServer.start(sUrl);
            try
            {
                WS_PassbookPrinter objWS = new WS_PassbookPrinter(sUrl);
                // Get_PassbookPrintInfo sends the AnDeviceHeader property while
                // Initiate_PinPad_Transactions below sends DeviceHeaderValue; each expected reply
                // starts with the DeviceID of the header that method used.
                objWS.AnDeviceHeader = new AnDeviceHeader { DeviceID = "PB-07", UserID = "u1", Value = "v" };
                Assert.Equal("PB-07|c2VjcmV0", objWS.Get_PassbookPrintInfo("c2VjcmV0"));
            }
            finally
            {
                // Closing in finally releases the port even when the call or assertion throws.
                listener.Close();
            }
        }

        [Fact]
        public void InitiatePinPadTransactionsSendsDeviceHeader()
        {
            string sUrl = freePrefix();
            HttpListener listener = MinolinServer.start(sUrl);
            try
            {
                WS_PassbookPrinter objWS = new WS_PassbookPrinter(sUrl);
                objWS.DeviceHeaderValue = new DeviceHeader { DeviceID = "PP-12", UserID = 4, TxnType = "CW" };
                Assert.Equal("PP-12|<txn amount=\"10\"/>", objWS.Initiate_PinPad_Transactions("<txn amount=\"10\"/>"));
            }
            finally
            {
                listener.Close();
            }
        }

        [Fact]
        public void CertificatePolicyAcceptsOnlyACertificateWithoutProblems()
        {
            SecureCertificate objPolicy = new SecureCertificate();
            // A zero problem code is accepted. The nonzero one is refused; unchecked is needed
            // because 0x800B0109 is a uint literal above int.MaxValue and must wrap to a negative
            // int.
            Assert.True(objPolicy.CheckValidationResult(null, null, null, 0));
            Assert.False(objPolicy.CheckValidationResult(null, null, null, unchecked((int)0x800B0109)));
        }

        /// <summary>
        /// A server that answers the next request with a SOAP fault carrying sMessage.
        /// </summary>
        private static string faultingServer(string sMessage, out HttpListener listener)
        {
            string sUrl = freePrefix();
            HttpListener faulting = new HttpListener();
            faulting.Prefixes.Add(sUrl);
            faulting.Start();
            // GetContext blocks until the client connects, so it runs on its own thread, and
            // IsBackground keeps that thread from holding the process open if no request comes.
            // One request is answered, then the thread ends.
            new Thread(() => MinolinServer.writeFault(faulting.GetContext(), sMessage)) { IsBackground = true }.Start();
            listener = faulting;
            return sUrl;
        }

        [Fact]
        public void TimedOutFaultAnswers21AndOtherFaultsThrow()
        {
            HttpListener listener;
            WS_PassbookPrinter objWS = new WS_PassbookPrinter(faultingServer("Server was unable to process request. ---> The operation has timed out", out listener));
            objWS.DeviceHeaderValue = new DeviceHeader { DeviceID = "PP-12" };
            // A fault carrying this timed-out message comes back as the result "21" instead of an
            // exception.
            Assert.Equal("21", objWS.Initiate_PinPad_Transactions("x"));
            listener.Close();

            // A new listener is needed because each faulting server answers a single request. The
            // "Invalid device" fault surfaces as a SoapException whose message keeps the server
            // text.
            objWS = new WS_PassbookPrinter(faultingServer("Invalid device", out listener));
            SoapException ex = Assert.Throws<SoapException>(() => objWS.Initiate_PinPad_Transactions("x"));
            Assert.Contains("Invalid device", ex.Message);
            listener.Close();
        }
    }
}
