/*
 * Code-behind for the application header view; its constructor only loads the XAML-defined layout.
 */
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using CyviLin.ViewModels;

namespace CyviLin.Views;

public partial class ApplicationHeaderUserControl : UserControl
{
	[MethodImpl(MethodImplOptions.NoInlining)]
	public ApplicationHeaderUserControl()
	{
		InitializeComponent();
	}
}
