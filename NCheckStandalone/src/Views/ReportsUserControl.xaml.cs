/*
 * Code-behind for a reports view. It forwards the control's Loaded and Unloaded events to the view
 * model's commands. It also sets display formats on the DataGrid columns that the grid generates
 * for DateTime properties.
 */
using NCheckStandalone.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Microsoft.Win32;
using MigraDoc.DocumentObjectModel;
using MigraDoc.DocumentObjectModel.Shapes;
using MigraDoc.Rendering;
using NCheck.Core;
using NCheck.Core.Resources;
using Common.UI;
using Prism.Regions;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace NCheckStandalone.Views
{
    /// <summary>
    /// Interaction logic for ReportsUserControl.xaml
    /// </summary>
    public partial class ReportsUserControl : UserControl
    {               
        public ReportsUserControl()
        {
            InitializeComponent();
            // The DataContext is read when the event fires, so a view model assigned after
            // construction is still reached. If the DataContext is another type or the command is
            // null, nothing runs.
            Loaded += (s, e) => (DataContext as ReportsUserControlViewModel)?.LoadedCommand?.Execute(null);
            Unloaded += (s, e) => (DataContext as ReportsUserControlViewModel)?.UnLoadedCommand?.Execute(null);
        }

        private void ReportUserControl_OnInitialized(object sender, EventArgs e)
        {
            
        }

        private void ReportGrid_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            if (e.PropertyType == typeof(System.DateTime))
            {
                DataGridTextColumn textColumn = e.Column as DataGridTextColumn;
                if (textColumn != null)
                {
                    // Headers are compared with localized resource strings, so a DateTime column
                    // with any other header keeps the binding's default format.
                    if (textColumn.Header.Equals(Resource.Time_Str))
                        textColumn.Binding.StringFormat = "yyyy-MM-dd HH:mm:ss";

                    if (textColumn.Header.Equals(Resource.Date_Str))
                        textColumn.Binding.StringFormat = "yyyy-MM-dd";
                }
            }
        }
    }
}
