using System.Windows.Controls;

namespace NCheckTray.Views
{
    /// <summary>
    /// Interaction logic for MessageWindow.xaml
    /// </summary>
    public partial class MessageWindow : UserControl
    {
        public MessageWindow()
        {
            InitializeComponent();
        }
    }
}
