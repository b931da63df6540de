using System;

namespace BRINOLOR
{
	/// <summary>
	/// Arguments of IDialog.evClose: the result the dialog closed with.
	/// </summary>
	public class CDialogCloseEventArgs : EventArgs
	{
		public delegate void DialogCloseEventHandler( object sender, CDialogCloseEventArgs e );

		public CDialogCloseEventArgs( en_DialogResult t_Result )
		{
			Result = t_Result;
		}

		public en_DialogResult Result { get; private set; }
	}
}
