/*
 * Deserializes literal XML documents through XmlSerializer into CaptureModel.PidData and
 * DeviceInfoModel.DeviceInfo. It then checks that attributes, element text and nested elements
 * land on the expected properties.
 */
using System.IO;
using System.Xml.Serialization;
using SyvoVel;
using Xunit;

namespace Tests
{
    public class DeviceModelTests
    {
        /// <summary>
        /// Builds a fresh XmlSerializer for T on each call. A document whose root or shape T does
        /// not accept makes Deserialize throw InvalidOperationException, which fails the test.
        /// </summary>
        private static T read<T>(string sXml)
        {
            return (T)new XmlSerializer(typeof(T)).Deserialize(new StringReader(sXml));
        }

        [Fact]
        public void ReadsPidDataReply()
        {
            CaptureModel.PidData objPid = read<CaptureModel.PidData>(
                "<PidData><Resp errCode=\"0\" errInfo=\"Capture Success\" fCount=\"1\" fType=\"2\" iCount=\"0\" pCount=\"0\" nmPoints=\"38\" qScore=\"81\" />" +
                "<DeviceInfo dpId=\"DP.TEST\" rdsId=\"RDS.TEST\" rdsVer=\"1.0.4\" mi=\"FP100\" />" +
                "<Skey ci=\"20301231\">c2Vzc2lvbmtleQ==</Skey><Hmac>aG1hYw==</Hmac><Data type=\"X\">cGlkYmxvY2s=</Data></PidData>");
            Assert.Equal("0", objPid.Resp.ErrCode);
            Assert.Equal("Capture Success", objPid.Resp.ErrInfo);
            Assert.Equal("38", objPid.Resp.NmPoints);
            Assert.Equal("81", objPid.Resp.QScore);
            // The Resp element carries no iType attribute, so IType is expected to stay null
            // rather than become an empty string.
            Assert.Null(objPid.Resp.IType);
            Assert.Equal("RDS.TEST", objPid.DeviceInfo.RdsId);
            Assert.Equal("20301231", objPid.Skey.Ci);
            // Skey's element text maps to Text while its ci attribute maps to Ci; the base64 value
            // is kept and compared as a plain string.
            Assert.Equal("c2Vzc2lvbmtleQ==", objPid.Skey.Text);
            Assert.Equal("aG1hYw==", objPid.Hmac);
            Assert.Equal("X", objPid.Data.Type);
            Assert.Equal("cGlkYmxvY2s=", objPid.Data.Text);
        }

        [Fact]
        public void ReadsDeviceInfoWithAdditionalInfo()
        {
            DeviceInfoModel.DeviceInfo objInfo = read<DeviceInfoModel.DeviceInfo>(
                "<DeviceInfo dpId=\"DP.TEST\" rdsId=\"RDS.TEST\" rdsVer=\"1.0.4\" dc=\"6f1c\" mi=\"FP100\" mc=\"Y2VydA==\">" +
                "<Additional_Info><Info name=\"srno\" value=\"4410021\" /></Additional_Info></DeviceInfo>");
            Assert.Equal("FP100", objInfo.Mi);
            Assert.Equal("Y2VydA==", objInfo.Mc);
            // Additional_Info holds one Info child, reached through objInfo, whose name and value
            // attributes map to lower-case properties.
            Assert.Equal("srno", objInfo.objAdditional_Info.objInfo.name);
            Assert.Equal("4410021", objInfo.objAdditional_Info.objInfo.value);
        }
    }
}
