using System.Linq;
using System.Windows.Forms;
using BRATAZO.Dalie64PlugIn;
using BRATAZO.Dalie64PlugIn.Effects;
using BRATAZO.Dalie64PlugIn.Scenes;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The scenes and effects views: values and times chosen in their grids, downloaded to the
    /// gateway.
    /// </summary>
    public class ScenesAndEffectsTests
    {
        /// <summary>
        /// Picks an entry of a combo cell through the grid's editing control.
        /// </summary>
        private static void Choose(DataGridView grid, int row, int column, string text)
        {
            grid.Focus();
            grid.CurrentCell = grid.Rows[row].Cells[column];
            grid.BeginEdit(true);
            var combo = (ComboBox)grid.EditingControl;
            combo.SelectedIndex = combo.Items.Cast<object>().Select(combo.GetItemText).ToList().IndexOf(text);
        }

        [Fact]
        public void ItemValuesChosenInTheScenesGridAreDownloaded()
        {
            using (var session = new Session())
            {
                session.Controller.Scenes[0].Items.Add(new SceneItem { Item = session.Controller.Groups[0] });
                session.Controller.Scenes[0].Items.Add(new SceneItem { Item = session.Controller.Groups[2] });
                var view = session.Show(new ScenesView());
                DataGridView grid = Session.Field<DataGridView>(view, "dataGridView");

                Choose(grid, 0, 1, "80 %");
                Choose(grid, 1, 1, "50 %");
                Session.Field<Button>(view, "buttonDownload").PerformClick();

                // Scene 1's group levels: 80 % of 255 for group 1, 50 % for group 3.
                Assert.Equal(new byte[] { 204, 0, 127 }, session.Gateway.Table(214).Take(3));
            }
        }

        [Fact]
        public void AStepsValueAndTimeChosenInTheEffectsGridAreDownloaded()
        {
            using (var session = new Session())
            {
                session.Controller.Efx[0].Steps.Add(new EffectStep { Item = session.Controller.Groups[2] });
                var view = session.Show(new EffectsView());
                DataGridView grid = Session.Field<DataGridView>(view, "dataGridView");

                Choose(grid, 0, 1, "80 %");
                Choose(grid, 0, 2, "20 s");
                Session.Field<Button>(view, "buttonDownload").PerformClick();

                // Effect 1's first step: group 3 at 80 % for 20 s (sent in tens).
                Assert.Equal(new byte[] { 0, 2, 204, 2 }, session.Gateway.Table(216).Take(4));

                // A typed description alone is a change too: it is kept when the view is left.
                TextBox description = Session.Field<TextBox>(view, "textBoxDescription");
                Assert.True(description.Focus());
                description.Text = "Chase";
                Assert.True(Session.Field<Button>(view, "buttonDownload").Enabled);
                view.ViewDidDisappear();
                Assert.Contains("Chase", System.Text.Encoding.Unicode.GetString(ETSParameter.Data));
            }
        }
    }
}
