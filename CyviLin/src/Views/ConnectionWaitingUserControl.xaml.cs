/*
 * Code-behind for the connection waiting view; it loads its XAML layout and runs the view model's
 * UnLoadedCommand when the view unloads.
 */
using CyviLin.ViewModels;
using System.Runtime.CompilerServices;
using System.Windows.Controls;

namespace CyviLin.Views;

public partial class ConnectionWaitingUserControl : UserControl
{
	[MethodImpl(MethodImplOptions.NoInlining)]
	public ConnectionWaitingUserControl()
	{
		InitializeComponent();
		Unloaded += (s, e) => (DataContext as ConnectionWaitingUserControlViewModel)?.UnLoadedCommand.Execute(null);
	}
}
