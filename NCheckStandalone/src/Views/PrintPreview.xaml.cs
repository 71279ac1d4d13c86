using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using NCheck.Core.Model;

namespace NCheckStandalone.Views
{
    /// <summary>
    /// Print preview of a report grid: shows the report's name and header rows and prints the grid.
    /// </summary>
    public partial class PrintPreview : Window
    {
        private readonly DataGrid _dataGrid;
        private readonly string _reportName;

        public PrintPreview(DataGrid dataGrid, string applicationName, string reportName, List<string> headerRows, ReportType reportType)
        {
            InitializeComponent();
            _dataGrid = dataGrid;
            _reportName = reportName;
            Title = applicationName + " - " + reportName;
            ReportNameText.Text = reportName;
            HeaderRowsList.ItemsSource = headerRows;
        }

        private void Print_Click(object sender, RoutedEventArgs e)
        {
            var printDialog = new PrintDialog();
            if (printDialog.ShowDialog() == true)
            {
                printDialog.PrintVisual(_dataGrid, _reportName);
            }
        }
    }
}
