// Stand-in for Microsoft.WindowsCE.Forms.InputPanel, the device's soft keyboard. There is no soft
// keyboard here: Enabled is only remembered.
namespace Microsoft.WindowsCE.Forms
{
	public class InputPanel
	{
		private bool enabled = false;

		public bool Enabled
		{
			get { return enabled; }
			set { enabled = value; }
		}
	}
}
