/*
 * Code-behind for the serial scanner add/edit view; it only loads its XAML layout.
 */
using System.Runtime.CompilerServices;
using System.Windows.Controls;

namespace CyviLin.Views;

public partial class AddEditSerialScannerUserControl : UserControl
{
	[MethodImpl(MethodImplOptions.NoInlining)]
	public AddEditSerialScannerUserControl()
	{
		InitializeComponent();
	}
}
