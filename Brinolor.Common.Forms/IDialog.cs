/*
 * Contracts for dialogs and the panels that show them; both raise property change notifications,
 * and dialogs report closing through evClose.
 */
using System.ComponentModel;

namespace BRINOLOR
{
	public enum en_DialogResult
	{
		Yes		= 0, 
		No			= 1, 
		Cancel	= 2 
	};

	public interface IDialog
		: INotifyPropertyChanged
	{
		string Title { get; }
		event CDialogCloseEventArgs.DialogCloseEventHandler evClose;
	}

	public interface INavigationPanel
		: INotifyPropertyChanged
	{
		bool ShowDialog( IDialog t_Dialog );
		string Title { get; }
	}
}
