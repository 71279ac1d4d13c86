/*
 * An empty Prism bindable view model with no properties, commands or constructor logic.
 */
using Prism.Mvvm;

namespace CyviLin.ViewModels
{
	public class PausedUserControlViewModel : BindableBase
	{
		public PausedUserControlViewModel()
		{
		}
	}
}
