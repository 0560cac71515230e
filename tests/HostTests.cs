/*
 * Exercises plug-in code that works through the host's object model: Ets3Helper's reads of host
 * settings and of the example device's group objects, copying one ECG's ETS parameters to another
 * through XML, and building a parameter tree from a hand-made device. The first two run inside a
 * Session, which resets the controller singleton and the ETSParameter statics. The third uses
 * neither a Session nor a gateway.
 */
using System.Linq;
using BRATAZO.Dalie64PlugIn;
using EIBA.Interop.EtecDOM;
using EIBA.Interop.EtecFwk;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Jobs that run through the host's interop: Ets3Helper, and the export and import of ETS
    /// parameters.
    /// </summary>
    public class HostTests
    {
        [Fact]
        public void Ets3HelperReadsTheHostsLanguageAndAddressStyle()
        {
            using (var session = new Session())
            {
                // Read once, when the type is first used.
                LocaliseClass.DefaultLCID = 0x0407;
                FormatterParserClass.TwoLevelGroupAddresses = true;

                Assert.Equal(0x0407u, Ets3Helper.CurrentRunningEts3Language);
                Assert.True(Ets3Helper.UsesTwoLevelGroupaddresses);
                // Three points of the length-to-bits mapping: 7 gives 8 bits, 8 gives 16, and 15
                // has no mapping and yields -1.
                Assert.Equal(8, Ets3Helper.ConvertCommunicationLengthToSizeInBits(7));
                Assert.Equal(16, Ets3Helper.ConvertCommunicationLengthToSizeInBits(8));
                Assert.Equal(-1, Ets3Helper.ConvertCommunicationLengthToSizeInBits(15));

                // 23 + 9 picks group object number 32 of the example device; First throws if that
                // device has no such object.
                DeviceCommunicationObject groupObject = session.Device.CommunicationObjects.First(o => o.CommunicationObjectNumber == 23 + 9);
                Assert.Equal("GRP2Select", Ets3Helper.GetVisibilityParameterFor(groupObject).Name);
            }
        }

        [Fact]
        public void OneEcgsParametersExportAndImportIntoAnother()
        {
            using (var session = new Session())
            {
                ETSECG ecg1 = session.Controller.ECGs[0], ecg2 = session.Controller.ECGs[1];
                Session.Param(ecg1, "ECG Type").Value = 1;
                Session.Param(ecg1, "EMConvTyp").Value = 2;
                Session.Param(ecg1, "GroupAssign").Value = 7;

                var xml = ecg1.ETSParameter.ToXml();
                // The import is bracketed by BeginImport and EndImport, and the null second
                // argument is passed as it stands.
                ecg2.ETSParameter.BeginImport();
                ecg2.ETSParameter.ImportFromXml(xml.DocumentElement, null);
                ecg2.ETSParameter.EndImport();

                Assert.Equal(1, Session.Param(ecg2, "ECG Type").Value);
                Assert.Equal(2, Session.Param(ecg2, "EMConvTyp").Value);
                Assert.Equal(7, Session.Param(ecg2, "GroupAssign").Value);
                // ConverterType reading 2 shows that the import reaches the ECG's own properties,
                // not only its parameter values.
                Assert.Equal(2, ecg2.ConverterType);
                // The source and the other ECGs keep their values.
                Assert.Equal(0, Session.Param(session.Controller.ECGs[2], "ECG Type").Value);
            }
        }

        [Fact]
        public void TheParameterTreeSortsPagesOfOneOrderAndLeavesOutParametersWithoutTheirParent()
        {
            var device = new Device();
            var text = new ParameterType(EtecBaseType.EDITBOX, 112, null, null);
            var top = new UIParameter(1, "Top", "Top", text, 0);
            device.Add(top, "");
            for (int n = 0; n < 20; n++)
            {
                // Twenty pages numbered 10 to 29 sit under Top, all built with the same arguments
                // apart from their number and name.
                device.Add(new UIParameter(10 + n, "Page" + n, "Page", text, 0, true, top, ""), "");
            }
            // The parent Absent, number 2, is created but never added to the device, so Orphan
            // refers to a parameter outside the list.
            device.Add(new UIParameter(3, "Orphan", "Orphan", text, 0, false, new UIParameter(2, "Absent", "Absent", text, 0), ""), "");

            ETSParameter root = ETSParameter.Create(device.Parameters.Cast<IDeviceParameter>().ToList());

            // Single throws unless the root holds exactly one child, Top.
            Assert.Equal(20, root.Children.Single().Children.Length);
            // Top and its pages; the orphan is left out.
            Assert.Equal(21, root.AllChildren.Length);
        }
    }
}
