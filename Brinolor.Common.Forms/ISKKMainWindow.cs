/*
 * Main-window contract for adding and removing progress bars and opening panels by type.
 */
using System;

namespace BRINOLOR
{

	public interface ISKKMainWindow
	{
		void AddProgressBar( CProgressBar t_Bar );
		void RemoveProgressBar( CProgressBar t_Bar );
		INavigationPanel OpenPanel( Type t_Type, string t_lp_Title = null );
	}
}
