using System.Linq;
using System.Windows.Forms;
using BRATAZO.Dalie64PlugIn;
using BRATAZO.Dalie64PlugIn.Effects;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The effects view: a step's value and time, chosen in the grid, downloaded to the gateway.
    /// </summary>
    public class EffectsTests
    {
        /// <summary>
        /// Picks an entry of the first step's combo cell through the grid's editing control.
        /// </summary>
        private static void Choose(DataGridView grid, int column, string text)
        {
            grid.Focus();
            grid.CurrentCell = grid.Rows[0].Cells[column];
            grid.BeginEdit(true);
            var combo = (ComboBox)grid.EditingControl;
            combo.SelectedIndex = combo.Items.Cast<object>().Select(combo.GetItemText).ToList().IndexOf(text);
        }

        [Fact]
        public void AStepsValueAndTimeChosenInTheGridAreDownloaded()
        {
            using (var session = new Session(true))
            {
                session.Controller.Efx[0].Steps.Add(new EffectStep { Item = session.Controller.Groups[2] });
                var view = session.Show(new EffectsView());
                DataGridView grid = Session.Field<DataGridView>(view, "dataGridView");

                Choose(grid, 1, "80 %");
                Choose(grid, 2, "20 s");
                Assert.Equal(ItemValueEnum.Percent80, session.Controller.Efx[0].Steps[0].ItemValue);
                Assert.Equal(TimeSpanEnum.TimeSpan20, session.Controller.Efx[0].Steps[0].TimeSpan);

                Session.Field<Button>(view, "buttonDownload").PerformClick();
                session.Controller.Efx[0].Steps.Clear();
                using (DeviceConnection connection = session.Connect())
                {
                    session.Controller.ReadAll(connection, session);
                }

                EffectStep step = session.Controller.Efx[0].Steps[0];
                Assert.Equal(ItemValueEnum.Percent80, step.ItemValue);
                Assert.Equal(TimeSpanEnum.TimeSpan20, step.TimeSpan);
            }
        }
    }
}
