/*
 * Code-behind for the about view; its constructor only loads the XAML layout.
 */
using System.Runtime.CompilerServices;
using System.Windows.Controls;

namespace CyviLin.Views;

public partial class AboutUserControl : UserControl
{
	[MethodImpl(MethodImplOptions.NoInlining)]
	public AboutUserControl()
	{
		InitializeComponent();
	}
}
