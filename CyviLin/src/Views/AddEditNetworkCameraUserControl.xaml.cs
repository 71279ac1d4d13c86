/*
 * Code-behind for the network camera add/edit view; it only loads its XAML layout.
 */
using System.Runtime.CompilerServices;
using System.Windows.Controls;

namespace CyviLin.Views;

public partial class AddEditNetworkCameraUserControl : UserControl
{
	[MethodImpl(MethodImplOptions.NoInlining)]
	public AddEditNetworkCameraUserControl()
	{
		InitializeComponent();
	}
}
