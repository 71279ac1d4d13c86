/*
 * Code-behind for the connection waiting view; its constructor only loads its XAML layout.
 */
using System.Runtime.CompilerServices;
using System.Windows.Controls;

namespace CyviLin.Views;

public partial class ConnectionWaitingUserControl : UserControl
{
	[MethodImpl(MethodImplOptions.NoInlining)]
	public ConnectionWaitingUserControl()
	{
		InitializeComponent();
	}
}
