/*
 * Code-behind for the initializing view; its constructor only loads the XAML layout.
 */
using System.Runtime.CompilerServices;
using System.Windows.Controls;

namespace CyviLin.Views;

public partial class InitializingUserControl : UserControl
{
	[MethodImpl(MethodImplOptions.NoInlining)]
	public InitializingUserControl()
	{
		InitializeComponent();
	}
}
