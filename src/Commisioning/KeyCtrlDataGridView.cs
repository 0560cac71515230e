using System.Windows.Forms;

namespace BRATAZO.Dalie64PlugIn.Comissioning
{
	/// <summary>
	/// DataGridView that hands the key presses of its cell editor to EditingControlKeyDown, so the
	/// view can copy and paste a cell's text with Ctrl+C and Ctrl+V.
	/// </summary>
	public class KeyCtrlDataGridView : DataGridView
	{
		public event KeyEventHandler EditingControlKeyDown;

		protected override void OnEditingControlShowing(DataGridViewEditingControlShowingEventArgs e)
		{
			// The grid reuses its editor, so the handler is removed before it is added again.
			e.Control.KeyDown -= EditingControl_KeyDown;
			e.Control.KeyDown += EditingControl_KeyDown;
			base.OnEditingControlShowing(e);
		}

		private void EditingControl_KeyDown(object sender, KeyEventArgs e)
		{
			if (EditingControlKeyDown != null)
			{
				EditingControlKeyDown(sender, e);
			}
		}
	}
}
