using System.Windows.Controls;

namespace CyviLin.Views
{
    /// <summary>
    /// One recorded event in detail; its view model is ResultViewViewModel, made from the event's report
    /// </summary>
    public partial class ResultView : UserControl
    {
        public ResultView()
        {
            InitializeComponent();
        }
    }
}
