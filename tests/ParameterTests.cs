/*
 * Tests the ParameterView and the controller's XML, each inside a fresh Session. Edits are made
 * the way a user makes them: a control is found through reflection, given the focus and given a
 * value. The result is then read back from the ECG's parameters, its properties and the
 * controller's groups. The XML test links ECGs through a seeded gateway sync, then serializes,
 * clears and reloads. The file test drives the import and export menu entries, with Modal
 * answering the file dialogs.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using BRATAZO.Dalie64PlugIn;
using BRATAZO.Dalie64PlugIn.Parameter;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The parameter view, and the controller's own XML.
    /// </summary>
    public class ParameterTests
    {
        [Fact]
        public void TabPagesEditAnEcgAndItsGroupFollowsTheParameters()
        {
            using (var session = new Session())
            {
                // Show hosts the view in a form of its own and calls ViewDidAppear, so the tree
                // and the tabs exist before their private fields are read.
                var view = session.Show(new ParameterView());
                ETSECG ecg = session.Controller.ECGs[0];
                TreeView tree = Session.Field<TreeView>(view, "treeViewGroups");
                tree.SelectedNode = tree.Nodes[0].Nodes[1];
                // The group comes in from outside the view (an import, a sync).
                Session.Param(ecg, "GroupAssign").Value = 5;

                TabControl tabs = Session.Field<TabControl>(view, "tabControlParameters");
                // Tag is typed object, so == compares references: the box found is the one whose
                // Tag is the same object that Param returns.
                ComboBox type = tabs.TabPages.Cast<TabPage>().SelectMany(p => Modal.All(p)).OfType<ComboBox>()
                                    .First(c => c.Tag == Session.Param(ecg, "ECG Type"));
                // As a user picks it: the combobox holds the focus.
                Assert.True(type.Focus());
                type.SelectedItem = "Converter";

                // Choosing Converter sets the parameter to 1, which Type and ConverterType then
                // follow. The ECG also lands in group 5 from the GroupAssign set earlier.
                Assert.Equal(1, Session.Param(ecg, "ECG Type").Value);
                Assert.Equal(1, ecg.Type);
                Assert.Equal(1, ecg.ConverterType);
                Assert.Contains(ecg, session.Controller.Groups[5].ECGs);
                // The converter's own parameter is now shown, and its edit rebuilds the tree too.
                ComboBox converterType = tabs.TabPages.Cast<TabPage>().SelectMany(p => Modal.All(p)).OfType<ComboBox>()
                                             .First(c => c.Tag == Session.Param(ecg, "EMConvTyp"));
                Assert.True(converterType.Focus());
                converterType.SelectedItem = "Type 2";
                Assert.Equal(2, ecg.ConverterType);
            }
        }

        [Fact]
        public void TheControllerXmlKeepsTheDeviceLinks()
        {
            using (var session = new Session())
            {
                // One entry: address 1 gets type byte 0x00 and group byte 16, written to bytes 2
                // and 3 of the 128-byte table. Every other byte stays 0xff.
                session.SeedSync(1, 0x00, 16);
                using (DeviceConnection connection = session.Connect())
                {
                    session.Controller.Synchronize(connection, session);
                }
                session.Controller.Groups[3].DevDescription = "Shop";
                XmlDocument xml = session.Controller.Serialize();

                // ClearForReload drops the device links, as the next assertion checks, so any link
                // seen afterwards can only come from the XML.
                session.Controller.ClearForReload();
                Assert.Null(session.Controller.ECGs[1].DeviceECG);
                session.Controller.Initialize(xml.DocumentElement);

                Assert.Same(session.Controller.DeviceECGs[1], session.Controller.ECGs[1].DeviceECG);
                Assert.Same(session.Controller.ECGs[1], session.Controller.DeviceECGs[1].ETSECG);
                Assert.Equal(ETSECG.CommisioningFlag.Assigned, session.Controller.ECGs[1].Flag);
                Assert.Null(session.Controller.ECGs[2].DeviceECG);
                Assert.Equal("Shop", session.Controller.Groups[3].DevDescription);
            }
        }

        [Fact]
        public void TheImportAndExportMenuEntriesWriteAndReadFiles()
        {
            using (var session = new Session())
            {
                var view = session.Show(new ParameterView());
                ToolStripItem[] file = view.ToolStripMenuItems[ContentView.MENUKEY_FILE];
                var import = (ToolStripMenuItem)file.First(i => i.Name == "importToolStripMenuItem");
                var export = (ToolStripMenuItem)file.First(i => i.Name == "exportToolStripMenuItem");
                string path = Path.Combine(Path.GetTempPath(), "parameters-all.xml");
                File.Delete(path);
                ETSECG ecg = session.Controller.ECGs[2];
                ecg.Description = "Porch";

                // Modal types the path into the file dialog and clicks its accept button; leaving
                // the using block stops its timer.
                using (new Modal(fileName: path))
                {
                    export.DropDownItems[0].PerformClick();
                }
                ecg.Description = "";
                using (new Modal(fileName: path))
                {
                    import.DropDownItems[0].PerformClick();
                }

                // The description of the ECG at index 2 is read back through its parameter named
                // ECG3.
                Assert.Equal("Porch", Session.Param(ecg, "ECG3").Value);

                // A damaged file is reported and leaves everything as it was.
                File.WriteAllText(path, "<Dalie64");
                // The truncated XML makes the import fail. Modal answers the message box with its
                // default Yes and records the box's title and text.
                using (var modal = new Modal(fileName: path))
                {
                    import.DropDownItems[0].PerformClick();
                    Assert.Contains(modal.Seen, s => s.StartsWith("Import: "));
                }
                Assert.Equal("Porch", Session.Param(ecg, "ECG3").Value);
            }
        }
    }
}
