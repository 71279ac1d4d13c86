/*
 * Holds the main window's title text; nothing reads it.
 */
namespace PeripheralTest.ViewModels
{
    public class MainWindowViewModel
    {
        #region Properties

        private string _title = "NCheck Peripheral Test";

        #endregion
    }
}
