/*
 * Opens the plug-in the way the host does and drives its main dialog. Open starts a WinForms
 * timer, sets the host's language and address style, creates the DeviceParameterDialog and blocks
 * in ShowModal. Once the dialog is visible and its Load has finished, the timer runs the test's
 * action on the UI thread and then closes the dialog. Any failure is rethrown after ShowModal
 * returns. Menus and private controls are reached through Session.Field, and Modal answers the
 * boxes the menus open.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BRATAZO.Dalie64PlugIn;
using BRATAZO.Dalie64PlugIn.Commisioning;
using BRATAZO.Dalie64PlugIn.Parameter;
using EIBA.Interop.EtecDOM;
using EIBA.Interop.EtecFwk;
using EtsStandIn;
using MELVARIA.DaliControl;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The plug-in opened as the host opens it, and its main dialog.
    /// </summary>
    public class StartTests
    {
        /// <summary>
        /// This is the plug-in assembly's folder, where the tests look for the trace file, the
        /// options file and the Lng texts.
        /// </summary>
        private static readonly string Folder = Path.GetDirectoryName(typeof(MainDialog).Assembly.Location);

        /// <summary>
        /// Opens the plug-in for the device as the host does, runs act once the main dialog shows,
        /// then closes it.
        /// </summary>
        private static void Open(Device device, Action<MainDialog> act)
        {
            // act runs inside the modal loop, so its exception is kept here and rethrown on the
            // test's own call once ShowModal returns.
            Exception failure = null;
            using (var timer = new System.Windows.Forms.Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    // The timer also ticks inside the dialog's Load, where the parameter tree is
                    // built with DoEvents; act waits until Load is done.
                    MainDialog dialog = Application.OpenForms.OfType<MainDialog>().FirstOrDefault();
                    if (dialog == null || !dialog.Visible || Environment.StackTrace.Contains("MainDialog_Load")) return;
                    // The timer is stopped before act, so a message pump inside act, such as a
                    // Modal or DoEvents, cannot start act a second time.
                    timer.Stop();
                    try
                    {
                        act(dialog);
                    }
                    catch (Exception exception)
                    {
                        failure = exception;
                    }
                    // The dialog is closed even when act failed, so ShowModal returns and the test
                    // does not hang.
                    dialog.Close();
                };
                timer.Start();
                // The host's language (German) and group-address style; Ets3Helper reads them
                // once per process, and HostTests sets the same.
                LocaliseClass.DefaultLCID = 0x0407;
                FormatterParserClass.TwoLevelGroupAddresses = true;
                // SetObjects hands over the one device, then ShowModal blocks with no owner window
                // until the dialog closes.
                IDeviceParameterDialogCorrected plugIn = new DeviceParameterDialog();
                plugIn.SetObjects(1, new object[] { device });
                plugIn.ShowModal(IntPtr.Zero);
            }
            if (failure != null) throw new TargetInvocationException(failure);
        }

        private static ToolStripMenuItem Menu(MainDialog dialog, string name)
        {
            // GetField returns null for an unknown name, so a misspelt field name fails with a
            // NullReferenceException inside Field.
            return Session.Field<ToolStripMenuItem>(dialog, name);
        }

        private static string[] Names(ToolStripMenuItem menu)
        {
            // Only menu items are kept, so separators and other strip items drop out. Their order
            // is kept for the sequence checks below.
            return menu.DropDownItems.OfType<ToolStripMenuItem>().Select(i => i.Name).ToArray();
        }

        [Fact]
        public void OpeningRestoresTheLastSessionAndSavesOnCloseWhileTracing()
        {
            Device device = HostExample.Program.CreateDevice();
            string traceFile = Path.Combine(Folder, "Bratazo.Dalie64Plugin.trc");
            // The file is deleted first, so the marker found below comes from this run.
            File.Delete(traceFile);
            Open(device, dialog =>
            {
                Dalie64Controller.Instance.Groups[1].DevDescription = "Office";
                Dalie64Controller.Instance.Efx[0].Steps.Add(new EffectStep { Item = Dalie64Controller.Instance.Groups[2] });
                // Polls up to 200 times at 50 ms, about 10 seconds in all, until the file exists
                // and holds the Initialize marker.
                for (int i = 0; i < 200 && !(File.Exists(traceFile) && File.ReadAllText(traceFile).Contains("[Dalie64Controller.Initialize]")); i++)
                {
                    Thread.Sleep(50);
                }
                Assert.Contains("[Dalie64Controller.Initialize]", File.ReadAllText(traceFile));
            });
            // Closing the dialog has written into the device's ExtData. The second Open of the
            // same device checks that both changes come back.
            Assert.True(device.ExtData.ContainsKey("AName"));

            Open(device, dialog =>
            {
                Assert.Equal("Office", Dalie64Controller.Instance.Groups[1].DevDescription);
                // The order is effects, scenes, then effects again, so the effects grid is shown
                // anew after switching away.
                Menu(dialog, "effectsViewToolStripMenuItem").PerformClick();
                Menu(dialog, "scenesViewToolStripMenuItem").PerformClick();
                Menu(dialog, "effectsViewToolStripMenuItem").PerformClick();
                DataGridView grid = Session.Field<DataGridView>(dialog.ContentView, "dataGridView");
                // Same checks that the one step's item is the controller's own group object, not
                // an equal copy.
                Assert.Same(Dalie64Controller.Instance.Groups[2], ((EffectStep)grid.Rows.Cast<DataGridViewRow>().Single().DataBoundItem).Item);
            });
        }

        [Fact]
        public void TheDeviceAddressReachesTheParametersAndPicksIpOrTheBus()
        {
            Device device = HostExample.Program.CreateDevice();
            using (var gateway = new Gateway(null))
            {
                // The gateway starts on port 0, and the real port is read back from gateway.Port
                // for the parameters and the assertions.
                gateway.Start(0);
                // One sync entry in table 202, laid out as SeedSync writes it: address 0 gets type
                // byte 0x00 and group byte 2. That 2 is what ECG 0's GroupAssign shows after the
                // sync below.
                gateway.Write(202, 1, 1, new byte[] { 0x00, 2 });
                device.Parameters.First(p => p.Name == "CURRENT_IP").Value = "127.0.0.1";
                device.Parameters.First(p => p.Name == "CURRENT_PORT").Value = gateway.Port;
                Open(device, dialog =>
                {
                    var address = Session.Field<ToolStripDeviceAddress>(dialog, "toolStripDeviceAddress");
                    Assert.Equal(IPAddress.Loopback, address.IPAddress);
                    Assert.Equal(gateway.Port, address.Port);

                    address.Port = 4242;
                    // The port parameter holds a decimal, so it is compared with 4242m rather than
                    // the int 4242.
                    Assert.Equal(4242m, device.Parameters.First(p => p.Name == "CURRENT_PORT").Value);
                    // An octet retyped as a user types it is not rewritten meanwhile; a change from
                    // elsewhere still reaches the box.
                    TextBox octet = Session.Field<TextBox>(Modal.All(address.Control).OfType<IPEndpointControl>().Single(), "textBoxByte4");
                    Assert.True(octet.Focus());
                    octet.SelectAll();
                    // After SelectAll, the three SelectedText writes turn the octet into empty,
                    // then 4, then 42, the same steps as typing 42 over it.
                    foreach (string typed in new[] { "", "4", "2" })
                    {
                        octet.SelectedText = typed;
                    }
                    Assert.Equal(IPAddress.Parse("127.0.0.42"), Dalie64Controller.Instance.IP);
                    // Null from the controller empties the address box. Setting Loopback
                    // afterwards brings octet 4 back from 42 to 1.
                    Dalie64Controller.Instance.IP = null;
                    Assert.Null(address.IPAddress);
                    Dalie64Controller.Instance.IP = IPAddress.Loopback;
                    Assert.Equal("1", octet.Text);
                    address.Port = (ushort)gateway.Port;
                    address.IPEnabled = true;
                    ((ParameterView)dialog.ContentView).Synchronize();
                    Assert.Equal(2, Session.Param(Dalie64Controller.Instance.ECGs[0], "GroupAssign").Value);

                    // The device has no bus access here.
                    address.IPEnabled = false;
                    using (var modal = new Modal())
                    {
                        ((ParameterView)dialog.ContentView).Synchronize();
                        // Modal joins title and text with a colon: exactly one box was shown,
                        // titled Sync Error, with the text check phy. address.
                        Assert.Equal(new[] { "Sync Error: check phy. address" }, modal.Seen);
                    }
                });
            }
        }

        [Fact]
        public void TheViewsSwitchWithTheirMenus()
        {
            Open(HostExample.Program.CreateDevice(), dialog =>
            {
                Assert.IsType<ParameterView>(dialog.ContentView);
                // This is the parameter view's File menu in order, with backup and restore among
                // its entries.
                Assert.Equal(new[] { "importToolStripMenuItem", "exportToolStripMenuItem", "backupToolStripMenuItem", "restoreToolStripMenuItem", "exitToolStripMenuItem" },
                             Names(Menu(dialog, "fileToolStripMenuItem")));
                Assert.Equal(new[] { "readDescriptionToolStripMenuItem", "optionsToolStripMenuItem" }, Names(Menu(dialog, "toolsToolStripMenuItem")));

                Menu(dialog, "commisioningViewToolStripMenuItem").PerformClick();

                Assert.IsType<CommisioningView>(dialog.ContentView);
                Assert.False(Session.Field<ParameterView>(dialog, "parameterView").Visible);
                Assert.Equal(new[] { "importToolStripMenuItem", "exportToolStripMenuItem", "exitToolStripMenuItem" }, Names(Menu(dialog, "fileToolStripMenuItem")));
                Assert.Contains("postCommsioningToolStripMenuItem", Names(Menu(dialog, "toolsToolStripMenuItem")));

                Menu(dialog, "effectsViewToolStripMenuItem").PerformClick();
                Assert.Equal(new[] { "exitToolStripMenuItem" }, Names(Menu(dialog, "fileToolStripMenuItem")));
            });
        }

        [Fact]
        public void OptionsAreWrittenAndReadAtTheNextStart()
        {
            // The options file is written next to the plug-in. The finally block deletes it and
            // resets HideECG, so later tests start without it.
            string configFile = Path.Combine(Folder, "BRATAZO.Dalie64PlugIn.config.xml");
            try
            {
                Open(HostExample.Program.CreateDevice(), dialog =>
                {
                    // other receives the plug-in's modal form that is not the MainDialog, here the
                    // options dialog that the menu opens.
                    using (new Modal(other: options =>
                    {
                        Session.Field<CheckBox>(options, "checkBoxhideECG").Checked = true;
                        Session.Field<Button>(options, "buttonOK").PerformClick();
                    }))
                    {
                        Menu(dialog, "optionsToolStripMenuItem").PerformClick();
                    }
                });
                Assert.Contains("<hideECG value=\"True\" />", File.ReadAllText(configFile));

                // HideECG is reset in memory, so the next start can only get True back by reading
                // the file.
                Configuration.Instance.HideECG = false;
                Device device = HostExample.Program.CreateDevice();
                // ECG 1 is in Group 1; ECGs 2 to 4 have neither a group nor a description.
                device.Parameters.First(p => p.Name == "GroupAssign").Value = 0;
                Open(device, dialog =>
                {
                    Assert.True(Configuration.Instance.HideECG);
                    TreeView tree = Session.Field<TreeView>(dialog.ContentView, "treeViewGroups");
                    // ECG nodes are those whose context menu is tagged with an ETSECG. With
                    // HideECG on, only ECG 1, the one with a group, is listed.
                    Assert.Equal(new[] { "ECG 1" }, tree.Nodes[0].Nodes.Cast<TreeNode>().Where(n => n.ContextMenuStrip != null && n.ContextMenuStrip.Tag is ETSECG).Select(n => n.Text));
                });
            }
            finally
            {
                Configuration.Instance.HideECG = false;
                File.Delete(configFile);
            }
        }

        [Fact]
        public void AboutShowsTheAssemblysTitleVersionCompanyAndCopyright()
        {
            // The texts are filled inside the callback and compared after Open returns, once the
            // dialog has closed.
            string[] texts = null;
            Open(HostExample.Program.CreateDevice(), dialog =>
            {
                using (new Modal(other: about =>
                {
                    texts = new[] { "labelName", "labelVersion", "labelCompany", "labelCopyRight" }.Select(n => Session.Field<Label>(about, n).Text).ToArray();
                    about.Close();
                }))
                {
                    Menu(dialog, "aboutToolStripMenuItem").PerformClick();
                }
            });
            Assert.Equal(new[] { "DALI Control e64 PlugIn", "Version: 1.0.0.0", "BRATAZO", "Copyright: © BRATAZO" }, texts);
        }

        [Fact]
        public void TheDialogTakesTheHostsLanguage()
        {
            Directory.CreateDirectory(Path.Combine(Folder, "Lng"));
            // The file is written before the dialog opens and is left in place. XML reads &amp; as
            // &, the WinForms mnemonic marker, hence the expected &Ansicht.
            File.WriteAllText(Path.Combine(Folder, "Lng", "LocalizedText_DE.xml"),
                "<texts lang=\"de\"><text id=\"MENU_VIEW\">&amp;Ansicht</text></texts>");

            Open(HostExample.Program.CreateDevice(), dialog => Assert.Equal("&Ansicht", Menu(dialog, "viewToolStripMenuItem").Text));
        }
    }
}
