using MaterialDesignThemes.Wpf;
using NCheckDatabase.DataAccess;
using NCheck.Core.Static;
using NCheckStandalone.ViewModels;
using Prism.Regions;
using System.Data.SQLite;
using System.Windows.Controls;

using NCheck.Core.Base;

namespace NCheckStandalone.Views {
    public partial class StandaloneControlPanel : UserControl {
        public StandaloneControlPanel() {
            InitializeComponent();
        }
    }
}
