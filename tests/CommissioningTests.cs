using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BRATAZO.Dalie64PlugIn;
using BRATAZO.Dalie64PlugIn.Commisioning;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The commissioning view: installation, switching, the work list and its drag and drop.
    /// </summary>
    public class CommissioningTests
    {
        /// <summary>
        /// The work list is the view's private field "dataGridView"; tests reach it by reflection
        /// because the view does not expose it.
        /// </summary>
        private static DataGridView Grid(CommisioningView view)
        {
            return Field<DataGridView>(view, "dataGridView");
        }

        private static T Field<T>(CommisioningView view, string name)
        {
            return Session.Field<T>(view, name);
        }

        /// <summary>
        /// Drops data onto a point of a control as the mouse would, through the view's handler.
        /// </summary>
        private static void Drop(CommisioningView view, string handler, Control target, Point point, object data)
        {
            // DragEventArgs carries screen coordinates, as in a real drop, so the point is
            // converted from the target's client coordinates first; a handler that maps it back
            // lands on the given point.
            Point screen = target.PointToScreen(point);
            // The payload is wrapped in a DataObject as a real drag would carry it, with Move as
            // both the allowed and the chosen effect and no keys held.
            var e = new DragEventArgs(new DataObject(data), 0, screen.X, screen.Y, DragDropEffects.Move, DragDropEffects.Move);
            Session.Call(view, handler, target, e);
        }

        private static Point RowPoint(DataGridView grid, int row)
        {
            // Aims at the centre of column 3 of the row; if the row is not displayed,
            // GetCellDisplayRectangle gives an empty rectangle and the point becomes the grid's
            // corner.
            Rectangle cell = grid.GetCellDisplayRectangle(3, row, false);
            return new Point(cell.X + cell.Width / 2, cell.Y + cell.Height / 2);
        }

        private static int RowOf(DataGridView grid, ETSECG ecg)
        {
            // Looks the row up by its bound ECG rather than by index, because the grid may order
            // rows differently from the controller's array; First throws if the ECG is not shown.
            return grid.Rows.Cast<DataGridViewRow>().First(r => r.DataBoundItem == ecg).Index;
        }

        [Fact]
        public void NewAndPostInstallationFindTheEcgsAndShowProgress()
        {
            using (var session = new Session(true))
            {
                // Seeds device ECGs at addresses 3 and 4; the assertions below expect the one at 4
                // to come back with Type 1 after the new installation.
                session.SeedSync(3, 0x00, 16, 4, 0x01, 2);
                var view = session.Show(new CommisioningView());

                Session.Call(view, "NewInstallation");

                // Table 218 is compared whole with the command bytes that the installation should
                // leave on the gateway.
                Assert.Equal(new byte[] { 0xff, 2, 2 }, session.Gateway.Table(218));
                Assert.Equal(1, session.Controller.DeviceECGs[4].Type);
                // Synchronize plans the converter found at address 4; the installation drops plans.
                Assert.Null(session.Controller.ECGs[4].TargetDeviceECG);

                // Clears the progress recorded during the new installation, so that only
                // PostInstallation's own values are compared below.
                session.Progress.Clear();
                Session.Call(view, "PostInstallation");

                // Post installation's own progress: the search outlasts the first poll, so the
                // bar moves on before the synchronization.
                Assert.Equal(new[] { 10, 0, 2 }, session.Progress.Take(3));
            }
        }

        [Fact]
        public void SwitchingAndResetSendTheirCommands()
        {
            using (var session = new Session(true))
            {
                session.SeedSync(5, 0x00, 0);
                var view = session.Show(new CommisioningView());
                // Synchronize must succeed first, so that DeviceECGs[5] is linked before it is
                // switched.
                Assert.True(view.Synchronize());
                DeviceECG device = session.Controller.DeviceECGs[5];

                // SwitchECG is given a device ECG, an ETS ECG and a group in turn, and each kind
                // must leave its own command bytes in table 218.
                Session.Call(view, "SwitchECG", device, 1);
                Assert.Equal(new byte[] { 0x0b, 5, 0xff }, session.Gateway.Table(218));
                Session.Call(view, "SwitchECG", session.Controller.ECGs[5], 2);
                Assert.Equal(new byte[] { 0x04, 0x45, 0 }, session.Gateway.Table(218));
                Session.Call(view, "SwitchECG", session.Controller.Groups[2], 0);
                Assert.Equal(new byte[] { 0x08, 2, 0 }, session.Gateway.Table(218));
                Session.Call(view, "ContextBroadcastON_Click", null, EventArgs.Empty);
                Assert.Equal(new byte[] { 0x0a, 0xff, 0 }, session.Gateway.Table(218));

                // ResetECG asks for confirmation, which the Modal scope answers with Yes.
                using (new Modal(DialogResult.Yes))
                {
                    Session.Call(view, "ResetECG", device);
                }
                Assert.Equal(new byte[] { 0x1c, 5, 0 }, session.Gateway.Table(218));
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ResetIsRefusedByOlderFirmware(bool ip)
        {
            using (var session = new Session(ip))
            {
                // Firmware 1.2.0, over IP and as the bus reports it.
                session.Gateway.Write(65, 1, 1, new byte[] { 1, 2, 0 });
                session.Gateway.Write(25, 1, 1, new byte[] { 0x08, 0x80 });
                session.SeedSync(5, 0x00, 0);
                var view = session.Show(new CommisioningView());
                // A switch is sent first so that table 218 holds a known command; the assertion
                // after the reset finds it unchanged, which shows the refused reset sent nothing.
                Session.Call(view, "SwitchECG", session.Controller.DeviceECGs[5], 0);

                using (var modal = new Modal(DialogResult.Yes))
                {
                    Session.Call(view, "ResetECG", session.Controller.DeviceECGs[5]);
                    Assert.Contains(modal.Seen, s => s.Contains("does not support"));
                }
                Assert.Equal(new byte[] { 0x0b, 5, 0 }, session.Gateway.Table(218));
            }
        }

        [Fact]
        public void TheWorkListFlagsEcgsAndPlansADroppedDeviceEcg()
        {
            using (var session = new Session())
            {
                // Address 0 waits for its group, 1 matches, 9 is a new device (32).
                session.SeedSync(0, 0x00, 0, 1, 0x00, 1, 9, 0x00, 32);
                // ETS ECG 1 is put into group 1 so that it matches the device ECG seeded at
                // address 1, leaving address 0 as the one still waiting for its group.
                session.Controller.ECGs[1].GroupIndex = 1;
                var view = session.Show(new CommisioningView());
                view.Synchronize();
                DataGridView grid = Grid(view);
                ETSECG[] ecgs = session.Controller.ECGs;

                // The hint asks for commissioning because address 0 still differs from its plan.
                Assert.Equal("Please do Commisioning", Field<Label>(view, "labelHint").Text);
                TreeView devices = Field<TreeView>(view, "treeViewDeviceECGs");
                // The device tree lists only device ECG 9 under its first node, because it is the
                // only one not linked to an ETS ECG.
                Assert.Equal(new[] { session.Controller.DeviceECGs[9] }, devices.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Tag));

                // Dropping device ECG 9 onto row 4 plans it for ECG index 4; once it is planned,
                // the device tree becomes empty.
                Drop(view, "DataGridView_DragDrop", grid, RowPoint(grid, 4), session.Controller.DeviceECGs[9]);

                Assert.Equal(9, ecgs[4].TargetDeviceECG.Index);
                Assert.Equal(ETSECG.CommisioningFlag.Planned, ecgs[4].Flag);
                Assert.Empty(devices.Nodes);
            }
        }

        [Fact]
        public void DraggingAnEcgOntoAGroupMovesItThere()
        {
            using (var session = new Session())
            {
                // Device ECG 2 and ETS ECG 2 both start in group 1, so the ECG is linked and group
                // 1 holds it before the drag.
                session.SeedSync(2, 0x00, 1);
                session.Controller.ECGs[2].GroupIndex = 1;
                var view = session.Show(new CommisioningView());
                view.Synchronize();
                TreeView groups = Field<TreeView>(view, "treeViewGroups");
                ETSECG ecg = session.Controller.ECGs[2];

                // Node 0 under the root is "Not Assigned", then the groups.
                Drop(view, "TreeViewGroups_DragDrop", groups, groups.Nodes[0].Nodes[1 + 3].Bounds.Location + new Size(5, 5), ecg);

                // One drop must update all four places together: the group, the GroupAssign
                // parameter, the target's group index and the emptied old group.
                Assert.Same(session.Controller.Groups[3], ecg.Group);
                Assert.Equal(3, Session.Param(ecg, "GroupAssign").Value);
                Assert.Equal(3, ecg.TargetDeviceECG.GroupIndex);
                Assert.Empty(session.Controller.Groups[1].ECGs);

                // Node 0 is "Not Assigned", so dropping there clears the group and stores
                // GroupAssign.unused.
                Drop(view, "TreeViewGroups_DragDrop", groups, groups.Nodes[0].Nodes[0].Bounds.Location + new Size(5, 5), ecg);

                Assert.Null(ecg.Group);
                Assert.Equal((int)GroupAssign.unused, Session.Param(ecg, "GroupAssign").Value);

                // A left drag over the grid while no row is current starts nothing.
                DataGridView grid = Grid(view);
                grid.CurrentCell = null;
                Session.Call(view, "DataGridView_MouseMove", grid, new MouseEventArgs(MouseButtons.Left, 0, 5, 5, 0));
                Assert.Null(grid.CurrentRow);
            }
        }

        [Fact]
        public void ADummyEcgIsPlannedAndCommissionedAsDummy()
        {
            using (var session = new Session())
            {
                var view = session.Show(new CommisioningView());
                view.Synchronize();
                // Adding a dummy creates device ECG 0, whose Type of 0xff marks it as a dummy.
                Session.Call(view, "ButtonAddDummy_Click", null, EventArgs.Empty);
                DeviceECG dummy = session.Controller.DeviceECGs[0];
                Assert.Equal(0xff, dummy.Type);
                DataGridView grid = Grid(view);

                // Row 6 is ECG index 6. Each address has a two-byte entry, so its entry starts at
                // offset 2 × 6 = 12 of table 224. In table 202 the second byte of the same entry,
                // at offset 13, must equal 0x80 | 0x10 = 0x90.
                Drop(view, "DataGridView_DragDrop", grid, RowPoint(grid, 6), dummy);
                using (DeviceConnection connection = session.Connect())
                {
                    session.Controller.Commissioning(connection, session);
                }

                // The group byte carries the dummy bit; the gateway accepts the empty address.
                Assert.Equal(new byte[] { 0, 0x80 | 0x10 }, session.Gateway.Table(224).Skip(12).Take(2));
                Assert.Equal(0x90, session.Gateway.Table(202)[13]);
            }
        }

        [Fact]
        public void TheWorkListSortsByColumn()
        {
            using (var session = new Session())
            {
                var view = session.Show(new CommisioningView());
                DataGridView grid = Grid(view);

                // Column 3 sorts by number, so descending order puts ECG 64 first and ECG 1 in row
                // 63, the last of the 64 rows.
                grid.Sort(grid.Columns[3], ListSortDirection.Descending);

                Assert.Equal(64, ((ETSECG)grid.Rows[0].DataBoundItem).Number);
                Assert.Equal(1, ((ETSECG)grid.Rows[63].DataBoundItem).Number);
            }
        }

        [Fact]
        public void DescriptionsEditedInTheGridOrOnAGroupReachTheEtsParameters()
        {
            using (var session = new Session())
            {
                var view = session.Show(new CommisioningView());
                DataGridView grid = Grid(view);
                ETSECG ecg = session.Controller.ECGs[0];

                // Cell 4 is the description. Editing it for ECG index 0 must reach the ETS
                // parameter "ECG1", since the parameter names count from 1.
                grid.CurrentCell = grid.Rows[RowOf(grid, ecg)].Cells[4];
                grid.BeginEdit(true);
                grid.EditingControl.Text = "Window";
                grid.EndEdit();
                Assert.Equal("Window", Session.Param(ecg, "ECG1").Value);

                TreeView groups = Field<TreeView>(view, "treeViewGroups");
                // Node 1 + 4 is group index 4, the fifth group, whose text parameter is named
                // GRP5.
                groups.SelectedNode = groups.Nodes[0].Nodes[1 + 4];
                using (new Modal(text: "Stairs"))
                {
                    Session.Call(view, "treeViewGroups_DoubleClick", null, EventArgs.Empty);
                }
                Assert.Equal("Stairs", session.Device.Parameters.First(p => p.Name == "GRP5").Value);
                groups.SelectedNode = groups.Nodes[0].Nodes[1 + 4];
                // When the dialog is cancelled, its text "Oops" must be discarded and the stored
                // "Stairs" kept.
                using (new Modal(DialogResult.Cancel, text: "Oops"))
                {
                    Session.Call(view, "treeViewGroups_DoubleClick", null, EventArgs.Empty);
                }
                Assert.Equal("Stairs", session.Device.Parameters.First(p => p.Name == "GRP5").Value);
            }
        }

        [Fact]
        public void ADescriptionIsCopiedAndPastedWithCtrlCAndCtrlV()
        {
            using (var session = new Session())
            {
                var view = session.Show(new CommisioningView());
                DataGridView grid = Grid(view);
                // OnKeyDown is protected on Control, so it is invoked by reflection to deliver
                // Ctrl+C and Ctrl+V to the editing box without a real keyboard.
                var onKeyDown = typeof(Control).GetMethod("OnKeyDown", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);

                grid.CurrentCell = grid.Rows[0].Cells[4];
                grid.BeginEdit(true);
                grid.EditingControl.Text = "Lamp A";
                onKeyDown.Invoke(grid.EditingControl, new object[] { new KeyEventArgs(Keys.Control | Keys.C) });
                grid.EndEdit();
                grid.CurrentCell = grid.Rows[1].Cells[4];
                grid.BeginEdit(true);
                onKeyDown.Invoke(grid.EditingControl, new object[] { new KeyEventArgs(Keys.Control | Keys.V) });
                grid.EndEdit();

                Assert.Equal("Lamp A", ((ETSECG)grid.Rows[1].DataBoundItem).Description);
            }
        }

        [Fact]
        public void TheImportAndExportMenuEntriesWriteAndReadTheControllerXml()
        {
            using (var session = new Session())
            {
                var view = session.Show(new CommisioningView());
                // The view hands its File menu entries over by MENUKEY_FILE; the tests click them
                // by item name.
                ToolStripItem[] file = view.ToolStripMenuItems[ContentView.MENUKEY_FILE];
                string path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "controller.xml");
                // File.Delete does not throw when the file is absent, so the export always starts
                // from no file.
                System.IO.File.Delete(path);
                session.Controller.Groups[6].DevDescription = "Garage";

                using (new Modal(fileName: path))
                {
                    file.First(i => i.Name == "exportToolStripMenuItem").PerformClick();
                }
                // The description is blanked after the export, so only the import can bring
                // "Garage" back.
                session.Controller.Groups[6].DevDescription = "";
                using (new Modal(fileName: path))
                {
                    file.First(i => i.Name == "importToolStripMenuItem").PerformClick();
                }

                Assert.Equal("Garage", session.Controller.Groups[6].DevDescription);

                // A damaged file is reported and leaves everything as it was.
                System.IO.File.WriteAllText(path, "<Dalie64");
                using (var modal = new Modal(fileName: path))
                {
                    file.First(i => i.Name == "importToolStripMenuItem").PerformClick();
                    Assert.Contains(modal.Seen, s => s.StartsWith("Import: "));
                }
                Assert.Equal("Garage", session.Controller.Groups[6].DevDescription);
            }
        }
    }
}
