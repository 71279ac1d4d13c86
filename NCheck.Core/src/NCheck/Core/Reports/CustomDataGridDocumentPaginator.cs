/*
 * Turns the rows of a WPF DataGrid, or a ListView with a GridView, into fixed-size printable pages
 * for any DocumentPaginator consumer. The constructor copies the columns, metadata and styles. It
 * then measures the title block, footer, column header and every row against the printable area to
 * decide where each page starts. GetPage flattens the item view, walking up to two levels of
 * groups, and rebuilds the column header grid. It adds one grid row per item in that page's range,
 * wraps the grid with a new title block and footer, and measures and arranges the whole page. The
 * header builder fills the shared table_columns list that row measuring clones from, so it must
 * run before any row is measured.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using NCheck.Core.Model;

namespace NCheck.Core.Reports
{
    /// <summary>
    /// Pagination is done eagerly: all page breaks are fixed in the constructor, which is why
    /// IsPageCountValid is always true and PageCount does not change afterwards.
    /// </summary>
    public class CustomDataGridDocumentPaginator : DocumentPaginator
    {
        #region Variables
        /// <summary>
        /// Item collection taken from the source control; it is enumerated to measure rows and also
        /// used as the view whose groups GetPage flattens.
        /// </summary>
        private ICollectionView itemsSource;
        /// <summary>
        /// Measured height of each item, in enumeration order; its current count is the index
        /// recorded when a new page begins.
        /// </summary>
        private List<double> allRowHeights;
        /// <summary>
        /// Index of the first row on each page; it always starts with 0, so a page's rows run from
        /// its entry up to the next entry, or to the end of the list for the last page.
        /// </summary>
        private List<int> pageIndexes;
        /// <summary>
        /// Held as DependencyObject because DataGridColumn and GridViewColumn share no closer base
        /// with width and visibility; every use checks the concrete type.
        /// </summary>
        private List<DependencyObject> Columns;
        /// <summary>
        /// Column definitions collected by Header_AddColumnContainer and cloned into each measured
        /// row grid, so measured rows get the same star widths as the header.
        /// </summary>
        private Collection<ColumnDefinition> table_columns = new Collection<ColumnDefinition>();
        /// <summary>
        /// Height left for table rows after the title block, footer, column header and top and
        /// bottom margins are taken from the page height.
        /// </summary>
        private double pageHeight;
        /// <summary>
        /// Stays 0 when there are no rows or page data was never prepared.
        /// </summary>
        private int pageCount;
        private ReportType m_report_type;

        //Styles
        public Style AlternatingRowBorderStyle{ get; private set; }
        /// <summary>
        /// Style properties are filled from the resource dictionary by LoadResources and stay null
        /// when no dictionary is given; a null AlternatingRowBorderStyle also turns off group-row
        /// shading in GetPage.
        /// </summary>
        public Style GroupRowBorderStyle { get; private set; }
        public Style DocumentHeaderTextStyle { get; private set; }
        public Style DocumentSubtitleStyle { get; private set; }
        public Style DocumentDetailStyle { get; private set; }
        public Style DocumentFooterTextStyle { get; private set; }
        public Style TableCellTextStyle { get; private set; }
        public Style TableHeaderTextStyle { get; private set; }
        public Style TableHeaderBorderStyle { get; private set; }
        public Style GridContainerStyle { get; private set; }
        #endregion
        /// <summary>
        /// Document Meta Data
        /// </summary>
        public string DocumentTitle { get; private set; }
        /// <summary>
        /// Extra lines printed below the subtitle, one grid row each; it is enumerated every time
        /// the title block is built.
        /// </summary>
        public List<string> DocumentTitleData { get; private set; }
        public string DocumentSubTitle { get; private set; }
        /// <summary>
        /// Margins are subtracted from PageSize to get the printable area used for every measure
        /// and for arranging the page.
        /// </summary>
        public Thickness PageMargin { get; private set; }
        /// <summary>
        /// Copied from the source control and applied to the title, detail and footer text.
        /// </summary>
        public FlowDirection PageDirection { get; private set; }
        public override Size PageSize { get; set; }
        /// <summary>
        /// True from construction on, because pagination is finished inside the constructor.
        /// </summary>
        public override bool IsPageCountValid => true;
        public override int PageCount => pageCount;
        /// <summary>
        /// Returns null: no document source object owns this paginator.
        /// </summary>
        public override IDocumentPaginatorSource Source => null;
        /// <summary>
        /// Chooses between wrapping and character-ellipsis trimming for every text block, which
        /// changes measured row heights and therefore the page breaks.
        /// </summary>
        public bool WrapText { get; private set; } = false;
        #region Constructor
        /// <summary>
        /// Constructor for a Document with a DataGrid as its input.
        /// </summary>
        /// <param name="documentSource"></param>
        /// <param name="documentTitle"></param>
        /// <param name="documentSubTitle"></param>
        /// <param name="additionalTitleData"></param>
        public CustomDataGridDocumentPaginator(DataGrid documentSource, string documentTitle,
            string documentSubTitle, List<string> additionalTitleData, Size pageSize, Thickness pageMargin, bool wrap_text, ResourceDictionary resources, ReportType reportType)
        {
            //Data Source
            itemsSource = documentSource.Items;

            //Get List of Visible Columns
            Columns = documentSource.Columns.Select(c => (DependencyObject)c).ToList();
            this.m_report_type = reportType;
            //Document Meta Data
            DocumentTitle = documentTitle;
            DocumentSubTitle = documentSubTitle;
            DocumentTitleData = additionalTitleData;
            PageSize = pageSize;
            PageMargin = pageMargin;
            // The printed layout follows the source grid's flow direction.
            PageDirection = documentSource.FlowDirection;
            WrapText = wrap_text;
            // Styles must be loaded before PrepareDocumentData, because fonts, padding and margins
            // set by the styles change every measured height.
            LoadResources(resources);

            // With no item collection nothing is measured and the page count stays 0.
            if (itemsSource != null)
            {
                PrepareDocumentData();
            }
        }

        /// <summary>
        /// Constructor for a Document with a ListView as its input.
        /// </summary>
        /// <param name="documentSource"></param>
        /// <param name="documentTitle"></param>
        /// <param name="documentSubTitle"></param>
        public CustomDataGridDocumentPaginator(ListView documentSource, string documentTitle,
            string documentSubTitle, List<string> additionalTitleData, Size pageSize, Thickness pageMargin, bool wrap_text, ResourceDictionary resources, ReportType reportType)
        {
            //Data Source
            itemsSource = documentSource.Items;

            //Get List of Visible Columns
            GridView gridView = documentSource.View as GridView;
            // Only a GridView view supplies columns; with any other view Columns stays null.
            if (gridView != null)
            {
                this.Columns = gridView.Columns.Select(c => (DependencyObject)c).ToList();
            }
            this.m_report_type = reportType;

            //Document Meta Data
            DocumentTitle = documentTitle;
            DocumentSubTitle = documentSubTitle;
            DocumentTitleData = additionalTitleData;
            PageSize = pageSize;
            PageMargin = pageMargin;
            PageDirection = documentSource.FlowDirection;
            WrapText = wrap_text;
            LoadResources(resources);
            // Page data is prepared only when a GridView was found, so other views leave PageCount
            // at 0.
            if (gridView != null)
            {
                PrepareDocumentData();
            }
        }


        /// <summary>
        /// Reads each style by a fixed key; when resources is null every style property stays null
        /// and the elements keep their default look.
        /// </summary>
        private void LoadResources(ResourceDictionary resources)
        {
            if (resources != null)
            {
                DocumentHeaderTextStyle = (Style)resources["DocumentHeaderTextStyle"];
                // The subtitle style is looked up under the DocumentSubTitleTextStyle key, not
                // under the property's own name.
                DocumentSubtitleStyle = (Style)resources["DocumentSubTitleTextStyle"];
                DocumentDetailStyle = (Style)resources["DocumentDetailStyle"];
                AlternatingRowBorderStyle = (Style)resources["AlternatingRowBorderStyle"];
                GroupRowBorderStyle = (Style)resources["GroupRowBorderStyle"];

                DocumentFooterTextStyle = (Style)resources["DocumentFooterTextStyle"];
                TableCellTextStyle = (Style)resources["TableCellTextStyle"];
                TableHeaderTextStyle = (Style)resources["TableHeaderTextStyle"];
                TableHeaderBorderStyle = (Style)resources["TableHeaderBorderStyle"];
                GridContainerStyle = (Style)resources["GridContainerStyle"];
            }
        }
        #endregion
        /// <summary>
        /// Starts true; GetPage sets it to false when the view reports no groups.
        /// </summary>
        private bool m_is_group = true;
        #region Methods
        #region PrepareDocumentData
        /// <summary>
        /// Executes any calculations necessary to formatting and assigns them to their respective properties.
        /// In this case it determines the list of items to use for each page and places the indexes in the pageIndexes List.
        /// </summary>
        private void PrepareDocumentData()
        {
            // Reserved space is measured from throwaway copies of the same title block, footer and
            // column header that GetPage draws, so the row area matches what will be printed.
            var reservedspace_top_header = 0.0;

            //include title height
            var contentControl_title = new ContentControl();
            contentControl_title.Content = Load_TitleFooter();
            reservedspace_top_header = Calculate_DesiredHeight(contentControl_title);

            var contentControl_pagenumber = new ContentControl();
            // Page number 0 is passed only to obtain the footer's height; this footer text is
            // never shown.
            contentControl_pagenumber.Content = Build_PageNumberBar(0);
            reservedspace_top_header += Calculate_DesiredHeight(contentControl_pagenumber);

            var contentControl_tableheader = new ContentControl();
            // Building the header here also fills table_columns, which Build_TableRow needs before
            // any row can be measured.
            contentControl_tableheader.Content = Handle_TableHeader();
            reservedspace_top_header += Calculate_DesiredHeight(contentControl_tableheader);

            //include margin height
            reservedspace_top_header += PageMargin.Bottom + PageMargin.Top;

            //compute our pageHeight
            pageHeight = PageSize.Height - reservedspace_top_header;

            //Create a list of each rows's heights.
            //Create a list to hold our row index that starts each page.
            allRowHeights = new List<double>();
            pageIndexes = new List<int>();
            // The first page always starts at row 0.
            pageIndexes.Add(0);
            double pageHeightSum = 0.0;
            // Example: with pageHeight 600 and rows 250 high, the first two rows sum to 500; the
            // third would reach 750, so a new page starts at index 2 and the running sum restarts
            // at 250, giving pageIndexes [0, 2] and two pages.
            foreach (var item in itemsSource)
            {
                var row_height = Calculate_DesiredHeight(Build_TableRow(item));
                // The test uses >=, so a row that exactly fills the remaining space moves to the
                // next page.
                if (allRowHeights.Count > 0 && pageHeightSum + row_height >= pageHeight)
                {
                    // The row that breaks the page opens the new one, so the running sum restarts
                    // at its height rather than at 0.
                    pageHeightSum = row_height;
                    pageIndexes.Add(allRowHeights.Count);
                }
                else
                {
                    pageHeightSum += row_height;
                }
                allRowHeights.Add(row_height);
            }

            // pageCount is set only when at least one row exists; otherwise it keeps its default
            // of 0.
            if (allRowHeights.Count > 0)
            {
                pageCount = pageIndexes.Count;
            }
        }
        #endregion
        #region RenderPage
        /// <summary>
        /// Returns a specific Page by its page number.
        /// </summary>
        /// <param name="pageNumber"></param>
        /// <returns></returns>
        public override DocumentPage GetPage(int pageNumber)
        {
            // Stays null when no table grid could be built for the page.
            DocumentPage page = null;
            // Flat list of everything to print, in order: group headers followed by their rows, or
            // just the rows when the view is ungrouped.
            ArrayList newList = new ArrayList();

            if (itemsSource != null)
            {
                // The default view of the item collection exposes any grouping applied on screen.
                ICollectionView itemssource_ungrouped = CollectionViewSource.GetDefaultView(itemsSource);
                if (itemssource_ungrouped != null)
                {

                    // Flattens up to two levels: each top-level group, then each sub-group
                    // followed by its items, or the plain items that sit directly under a
                    // top-level group.
                    if (itemssource_ungrouped.Groups != null && itemssource_ungrouped.Groups.Count > 0)
                    {
                        foreach (var group_item in itemssource_ungrouped.Groups)
                        {
                            var main_group = group_item as CollectionViewGroup;
                            if (main_group != null)
                            {
                                newList.Add(main_group);
                                foreach (var item in main_group.Items)
                                {
                                    var sub_group = item as CollectionViewGroup;
                                    if (sub_group != null)
                                    {
                                        newList.Add(sub_group);
                                        foreach (var item_row in sub_group.Items)
                                        {
                                            newList.Add(item_row);
                                        }
                                    }
                                    else
                                    {
                                        newList.Add(item);
                                    }

                                }
                            }
                        }
                    }
                    else
                    {
                        m_is_group = false;

                        // Without groups the view itself is enumerated, so items come in the
                        // same sorted and filtered order that was measured.
                        var enumerator = itemsSource.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            newList.Add(enumerator.Current);
                        }

                    }
                }

            }
            if (newList != null)
            {
                int pageCounter = 1;
                // pageNumber is zero-based and indexes pageIndexes directly.
                int pageStart = ToListIndex(newList, pageIndexes[pageNumber]);
                // The last page runs to the end of the flattened list.
                int pageEnd = pageIndexes.Count > pageNumber + 1 ? ToListIndex(newList, pageIndexes[pageNumber + 1]) : newList.Count;

                //Build the DataGrid rows for the current page
                Grid CellsGrid = Handle_TableHeader() as Grid;

                // Row 0 of the header grid holds the column header cells, which were placed
                // without a row index.
                AddContainerRowDefinition(CellsGrid, GridLength.Auto);


                // Example: for a page starting at index 40, item 40 goes in grid row 1, item 41 in
                // row 2, and so on; pageCounter serves both as the grid row and as the shading
                // counter.
                for (int i = pageStart; (i < pageEnd && i < newList.Count); i++)
                {

                    // One auto-height row is added per item so each item sits in the grid row
                    // matching pageCounter.
                    AddContainerRowDefinition(CellsGrid, GridLength.Auto);
                    if (pageCounter > 0)
                    {
                        var item = newList[i];
                        int col = 0;
                        int actual_col = col;

                        if (m_is_group)
                        {
                            actual_col = 0;
                        }
                        // Group headers show their name in the first column and get the group
                        // background instead of alternating shading.
                        var is_group_item = item is CollectionViewGroup;
                        if (is_group_item)
                        {
                            col = 0;
                        }
                        // Build_Row returns false for hidden or unsupported columns, so col and
                        // actual_col advance only for placed cells, keeping cells in consecutive
                        // grid columns.
                        foreach (DependencyObject cell in Columns)
                        {
                            if (Build_Row(CellsGrid, cell, item, actual_col, col, pageCounter, is_group_item))
                            {
                                col++;
                                actual_col++;
                            }

                        }

                        // Both group and alternating backgrounds are added only when the
                        // alternating style exists.
                        if (AlternatingRowBorderStyle != null)
                        {
                            if (is_group_item)
                            {
                                // The group background spans every placed column and sits at
                                // ZIndex -1, behind the cell text.
                                var groupBorder = new Border();
                                groupBorder.Style = GroupRowBorderStyle;
                                groupBorder.SetValue(Grid.RowProperty, pageCounter);
                                groupBorder.SetValue(Grid.ColumnSpanProperty, col);
                                groupBorder.SetValue(Panel.ZIndexProperty, -1);
                                CellsGrid.Children.Add(groupBorder);
                            }
                            else
                            {
                                // Even pageCounter values are shaded, so the second, fourth and
                                // later rows of each page get the background; the count restarts
                                // on every page.
                                if ((pageCounter % 2) == 0)
                                {
                                    Border alternatingBorder = new Border();
                                    alternatingBorder.Style = AlternatingRowBorderStyle;
                                    alternatingBorder.SetValue(Grid.RowProperty, pageCounter);
                                    alternatingBorder.SetValue(Grid.ColumnSpanProperty, col);
                                    alternatingBorder.SetValue(Panel.ZIndexProperty, -1);
                                    CellsGrid.Children.Add(alternatingBorder);
                                }
                            }
                        }
                    }
                    pageCounter++;
                }

                //Render the document page
                page = CreateDocumentPage(CellsGrid, pageNumber);

            }
            return page;
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// Generates a Page Header displaying the banner image, DocumentTitle/SubTitle and the additional title data.
        /// </summary>
        /// <returns></returns>
        private object Load_TitleFooter()
        {
            // Layout: two auto-width columns, with the banner image on the left and the title on
            // the right in row 0, the subtitle in row 1, and each extra detail line in its own row
            // from row 2 on.
            Grid container = new Grid();
            // This 10-unit top spacing is part of the height reserved during pagination.
            container.Margin = new Thickness(0, 10, 0, 0);

            ColumnDefinition leftBorder = new ColumnDefinition();
            leftBorder.Width = GridLength.Auto;
            container.ColumnDefinitions.Add(leftBorder);

            ColumnDefinition rightBorder = new ColumnDefinition();
            rightBorder.Width = GridLength.Auto;
            container.ColumnDefinitions.Add(rightBorder);

            RowDefinition logo_row = new RowDefinition();
            logo_row.Height = GridLength.Auto;
            container.RowDefinitions.Add(logo_row);

            RowDefinition title_row = new RowDefinition();
            title_row.Height = GridLength.Auto;
            container.RowDefinitions.Add(title_row);

            // One extra auto row per detail line, matching the rows assigned further down.
            foreach (var item in DocumentTitleData)
            {
                RowDefinition reporttitledata_row = new RowDefinition();
                reporttitledata_row.Height = GridLength.Auto;
                container.RowDefinitions.Add(reporttitledata_row);
            }

            Image image = null;
            // The banner is loaded from a pack URI in another assembly's resources; any failure is
            // swallowed so the page still prints without it.
            try
            {
                BitmapImage src = new BitmapImage();

                image = new Image();
                src.BeginInit();
                src.UriSource = new Uri("pack://application:,,,/Module.Utility;component/Images/CustomerBanner.png");
                src.EndInit();
                // Fill stretches the banner to its cell's size without keeping the aspect ratio.
                image.Stretch = Stretch.Fill;
                image.Source = src;
                container.Children.Add(image);
            }
            catch (Exception)
            {
            }

            //Border for DocumentTitle
            Border documentTitle = new Border();

            TextBlock documentTitleTextBlock = new TextBlock();
            documentTitleTextBlock.Style = this.DocumentHeaderTextStyle;

            // Wrapping lets a long title grow taller; otherwise it is cut with an ellipsis and
            // stays on one line.
            if (this.WrapText)
                documentTitleTextBlock.TextWrapping = TextWrapping.Wrap;
            else
                documentTitleTextBlock.TextTrimming = TextTrimming.CharacterEllipsis;

            documentTitleTextBlock.Text = DocumentTitle;
            documentTitleTextBlock.HorizontalAlignment = HorizontalAlignment.Center;
            documentTitleTextBlock.TextAlignment = TextAlignment.Center;

            documentTitle.Child = documentTitleTextBlock;
            documentTitle.FlowDirection = this.PageDirection;

            container.Children.Add(documentTitle);

            //Border for DocumentSubTitle
            Border documentSubTitle = new Border();

            TextBlock documentSubTitleTextBlock = new TextBlock();
            documentSubTitleTextBlock.Style = this.DocumentSubtitleStyle;

            if (this.WrapText)
                documentSubTitleTextBlock.TextWrapping = TextWrapping.Wrap;
            else
                documentSubTitleTextBlock.TextTrimming = TextTrimming.CharacterEllipsis;

            documentSubTitleTextBlock.Text = DocumentSubTitle;
            documentSubTitleTextBlock.HorizontalAlignment = HorizontalAlignment.Left;
            documentSubTitleTextBlock.TextAlignment = TextAlignment.Left;

            documentSubTitle.Child = documentSubTitleTextBlock;
            documentSubTitle.FlowDirection = this.PageDirection;

            container.Children.Add(documentSubTitle);

            Grid.SetRow(documentTitle, 0);
            Grid.SetColumn(documentTitle, 1);

            if (image != null)
            {
                Grid.SetRow(image, 0);
                Grid.SetColumn(image, 0);
            }

            // The subtitle keeps the default column 0.
            Grid.SetRow(documentSubTitle, 1);
            // Detail lines start at row 2, right after the title and subtitle rows.
            int row_count = 2;
            foreach (var item in DocumentTitleData)
            {
                Border reporttitledata = new Border();

                TextBlock reporttitledataTextBlock = new TextBlock();
                reporttitledataTextBlock.Style = this.DocumentDetailStyle;

                if (this.WrapText)
                    reporttitledataTextBlock.TextWrapping = TextWrapping.Wrap;
                else
                    reporttitledataTextBlock.TextTrimming = TextTrimming.CharacterEllipsis;

                reporttitledataTextBlock.Text = item;
                reporttitledataTextBlock.HorizontalAlignment = HorizontalAlignment.Left;
                reporttitledataTextBlock.TextAlignment = TextAlignment.Left;

                reporttitledata.Child = reporttitledataTextBlock;
                reporttitledata.FlowDirection = this.PageDirection;

                container.Children.Add(reporttitledata);

                Grid.SetRow(reporttitledata, row_count++);
            }
            return container;
        }

        /// <summary>
        /// Builds a Page Footer containing the printed date and page number.
        /// </summary>
        /// <param name="pageNumber"></param>
        /// <returns></returns>
        private object Build_PageNumberBar(int pageNumber)
        {
            Grid tablePageNumberBar = new Grid();
            // Same 10-unit top spacing as the title block, so the measured and rendered footers
            // are the same height.
            tablePageNumberBar.Margin = new Thickness(0, 10, 0, 0);

            ColumnDefinition columnHalf = new ColumnDefinition();
            columnHalf.Width = new GridLength(.5, GridUnitType.Star);
            tablePageNumberBar.ColumnDefinitions.Add(columnHalf);
            ColumnDefinition columnOtherHalf = new ColumnDefinition();
            columnOtherHalf.Width = new GridLength(.5, GridUnitType.Star);
            tablePageNumberBar.ColumnDefinitions.Add(columnOtherHalf);

            //Print date  
            TextBlock tb_PrintDate = new TextBlock();
            tb_PrintDate.Style = this.DocumentFooterTextStyle;

            // Both directions print the current date and time in the current culture's default
            // format.
            switch (PageDirection)
            {
                case FlowDirection.LeftToRight:
                    tb_PrintDate.Text = DateTime.Now.ToString();
                    break;
                case FlowDirection.RightToLeft:
                    tb_PrintDate.Text = DateTime.Now.ToString();
                    break;
            }
            tb_PrintDate.FlowDirection = this.PageDirection;
            tablePageNumberBar.Children.Add(tb_PrintDate);

            //Page Number
            TextBlock tb_PageNumber = new TextBlock();
            tb_PageNumber.Style = this.DocumentFooterTextStyle;

            // pageNumber arrives 1-based from CreateDocumentPage; PageCount is read at call time,
            // so the measuring call made during pagination sees 0.
            tb_PageNumber.Text = "Page " + pageNumber.ToString() + " of " + PageCount.ToString();

            tb_PageNumber.SetValue(Grid.ColumnProperty, 1);

            // Right alignment puts the page number at the far side from the date.
            tb_PageNumber.HorizontalAlignment = HorizontalAlignment.Right;
            tb_PageNumber.FlowDirection = this.PageDirection;
            tablePageNumberBar.Children.Add(tb_PageNumber);

            return tablePageNumberBar;
        }

        /// <summary>
        /// Builds a Table Row.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private Grid Build_TableRow(object item)
        {
            // Builds a stand-alone grid for one item only so its height can be measured; GetPage
            // builds the printed rows separately.
            Grid cellsHeader = new Grid();
            cellsHeader.Style = this.GridContainerStyle;

            if (itemsSource != null)
            {
                foreach (ColumnDefinition column_definition in table_columns)
                {
                    // Each definition is cloned through a XAML round trip because a
                    // ColumnDefinition can belong to only one Grid, and table_columns already
                    // holds the header's instances.
                    ColumnDefinition cd = XamlReader.Parse(XamlWriter.Save(column_definition)) as ColumnDefinition;
                    cellsHeader.ColumnDefinitions.Add(cd);
                }

                int col = 0;
                if (Columns != null)
                {
                    foreach (var column in Columns)
                    {
                        //I don't see DataGridColumn and GridViewColumn deriving from a common FrameworkElement superclass that supports
                        //Width, ActualWidth, Visibility, etc, otherwise I would have used DependencyObject
                        if (Build_Row(cellsHeader, column, item, col, col, 0) == true)
                        {
                            // Only columns that Build_Row placed advance the index, so both the
                            // fallback field position and the grid column count visible columns
                            // only.
                            col++;
                        }


                    }
                }
            }

            return cellsHeader;
        }
        /// <summary>
        /// Handles the Column Headers and defines the each column's width
        /// </summary>
        /// <returns></returns>
        private object Handle_TableHeader()
        {
            // Returns null without an item collection; CreateDocumentPage then yields no page.
            if (itemsSource == null)
                return null;

            Grid cellsHeader = new Grid();
            cellsHeader.Style = this.GridContainerStyle;

            // col counts visible columns and becomes each header cell's grid column.
            int col = 0;
            if (Columns != null)
            {
                foreach (var column in Columns)
                {
                    //I don't see DataGridColumn and GridViewColumn deriving from a common FrameworkElement superclass that supports
                    //Width, ActualWidth, Visibility, etc, otherwise I would have used DependencyObject
                    if (Header_AddColumnContainer(cellsHeader, column, col) == true)
                    {
                        col++;
                    }

                }
            }

            // The header background spans all visible columns and is drawn behind the header text.
            if (this.TableHeaderBorderStyle != null)
            {
                var headerBorder = new Border();
                headerBorder.Style = this.TableHeaderBorderStyle;
                headerBorder.SetValue(Grid.ColumnSpanProperty, col);
                headerBorder.SetValue(Panel.ZIndexProperty, -1);
                cellsHeader.Children.Add(headerBorder);
            }
            return cellsHeader;
        }
        /// <summary>
        /// Executes a Measure on a FrameworkElement, and returns the desired height.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        private double Calculate_DesiredHeight(FrameworkElement obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("element");
            }
            // Measures against the printable area so widths, wrapping and thus heights match the
            // final page layout.
            double width = PageSize.Width - (PageMargin.Left + PageMargin.Right);
            double height = PageSize.Height - (PageMargin.Top + PageMargin.Bottom);
            obj.Measure(new System.Windows.Size(width, height));
            // DesiredSize is available right after Measure, even though the element is never
            // arranged or shown.
            return obj.DesiredSize.Height;
        }

        /// <summary>
        /// Generates a Column Definition based on a column's width and assigns it a Header label
        /// </summary>
        /// <param name="rowContainer"></param>
        /// <param name="obj"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        private bool Header_AddColumnContainer(Grid rowContainer, DependencyObject obj, int index)
        {
            double columnSize = 0;
            string columnHeader;

            if (obj is DataGridColumn)
            {
                var col = obj as DataGridColumn;
                // Hidden or collapsed DataGrid columns get no header cell and no column
                // definition.
                if (col.Visibility != Visibility.Visible)
                    return false;

                // The star weight is the column's on-screen width as a fraction of the printable
                // width: for example 140 of 700 gives 0.2*. Only the ratios between columns
                // matter, since star columns share the whole grid width.
                columnSize = col.ActualWidth / (PageSize.Width - (PageMargin.Left + PageMargin.Right));
                columnHeader = Convert.ToString(col.Header);
            }
            else if (obj is GridViewColumn)
            {
                var col = obj as GridViewColumn;
                // GridViewColumn has no Visibility property, so a column narrower than 2 is
                // treated as hidden.
                if (col.ActualWidth < 2)
                    return false;

                columnSize = (col.ActualWidth / (PageSize.Width - (PageMargin.Left + PageMargin.Right)));
                columnHeader = Convert.ToString(col.Header);
            }
            else
            {
                // Any other column type is skipped and does not advance the column index.
                return false;
            }

            ColumnDefinition columnDefinition = new ColumnDefinition();
            columnDefinition.Width = new GridLength(columnSize, GridUnitType.Star);
            rowContainer.ColumnDefinitions.Add(columnDefinition);

            TextBlock headerCell = new TextBlock();
            headerCell.Style = this.TableHeaderTextStyle;

            if (this.WrapText)
                headerCell.TextWrapping = TextWrapping.Wrap;
            else
                headerCell.TextTrimming = TextTrimming.CharacterEllipsis;

            headerCell.Text = columnHeader;
            headerCell.SetValue(Grid.ColumnProperty, index);
            rowContainer.Children.Add(headerCell);

            // Recorded so row measuring can clone the same widths.
            table_columns.Add(columnDefinition);
            return true;
        }


        /// <summary>
        /// Builds and assigns a Column Element to a specific DataGrid Row.
        /// </summary>
        /// <param name="rowContainer"></param>
        /// <param name="obj"></param>
        /// <param name="item"></param>
        /// <param name="index"></param>
        /// <param name="finalCol"></param>
        /// <param name="rowCount"></param>
        /// <returns></returns>
        private bool Build_Row(Grid rowContainer, DependencyObject obj, object item, int index, int finalCol, int rowCount, bool is_group = false)
        {
            // index is the visible-column position used to read the DataRowView field when no
            // bound field is found, finalCol is the grid column the cell goes in, and rowCount is
            // the grid row.
            if (obj is DataGridColumn)
            {
                if ((obj as DataGridColumn).Visibility != Visibility.Visible)
                    return false;

                // Template columns render the item through the column's own CellTemplate, so
                // bindings in the template resolve against the item.
                if (obj is DataGridTemplateColumn)
                {
                    var col = obj as DataGridTemplateColumn;
                    ContentControl contentControl = new ContentControl();
                    contentControl.Focusable = true;
                    contentControl.ContentTemplate = col.CellTemplate;
                    contentControl.Content = item;
                    contentControl.SetValue(Grid.ColumnProperty, finalCol);
                    contentControl.SetValue(Grid.RowProperty, rowCount);
                    rowContainer.Children.Add(contentControl);
                    return true;
                }
                else if (obj is DataGridTextColumn)
                {
                    TextBlock textCell = new TextBlock();
                    textCell.Text = "Text";
                    textCell.Style = this.TableCellTextStyle;

                    if (this.WrapText)
                        textCell.TextWrapping = TextWrapping.Wrap;
                    else
                        textCell.TextTrimming = TextTrimming.CharacterEllipsis;
                    // Text cells show data only for DataRowView items, reading the field named by
                    // the column binding, or by position when the binding names no field of the
                    // table; any other item, a row with too few fields or a null field gives an
                    // empty cell.
                    var row_view = item as System.Data.DataRowView;
                    var field = ((obj as DataGridTextColumn).Binding as Binding)?.Path?.Path;
                    int field_index = row_view != null && field != null && row_view.Row.Table.Columns.Contains(field) ? row_view.Row.Table.Columns.IndexOf(field) : index;
                    if (row_view != null && row_view.Row.ItemArray.Length > field_index && row_view.Row[field_index] != null)
                    {
                        textCell.Text = row_view.Row[field_index].ToString();
                    }
                    else
                    {
                        textCell.Text = string.Empty;
                    }
                    textCell.SetValue(Grid.ColumnProperty, finalCol);
                    textCell.SetValue(Grid.RowProperty, rowCount);

                    // For group headers the first cell shows the group's name and spans three grid
                    // columns; every cell of the row is bold.
                    if (is_group)
                    {
                        if (finalCol == 0)
                        {
                            var grp = item as CollectionViewGroup;
                            if (grp != null && grp.Name != null)
                            {
                                textCell.Text = grp.Name.ToString();
                            }
                            textCell.SetValue(Grid.ColumnSpanProperty, 3);
                        }
                        textCell.FontWeight = FontWeights.Bold;
                    }

                    rowContainer.Children.Add(textCell);
                    return true;
                }
            }
            else if (obj is GridViewColumn)
            {
                var col = obj as GridViewColumn;

                // Same width test as the header, so header and row columns stay aligned.
                if (col.ActualWidth < 2)
                    return false;

                // With a CellTemplate the item is shown through it; otherwise the DataRowView
                // field is printed as text.
                if (col.CellTemplate != null)
                {
                    ContentControl contentControl = new ContentControl();
                    contentControl.Focusable = true;
                    contentControl.ContentTemplate = col.CellTemplate;
                    contentControl.Content = item;
                    contentControl.SetValue(Grid.ColumnProperty, finalCol);
                    contentControl.SetValue(Grid.RowProperty, rowCount);
                    rowContainer.Children.Add(contentControl);
                    return true;
                }
                else
                {
                    TextBlock textCell = new TextBlock();
                    textCell.Text = "Text";
                    textCell.Style = this.TableCellTextStyle;

                    if (this.WrapText)
                        textCell.TextWrapping = TextWrapping.Wrap;
                    else
                        textCell.TextTrimming = TextTrimming.CharacterEllipsis;

                    var row_view = item as System.Data.DataRowView;
                    if (row_view != null && row_view.Row.ItemArray.Length > index && row_view.Row[index] != null)
                    {
                        textCell.Text = row_view.Row[index].ToString();
                    }
                    else
                    {
                        textCell.Text = string.Empty;
                    }
                    textCell.SetValue(Grid.ColumnProperty, finalCol);
                    textCell.SetValue(Grid.RowProperty, rowCount);

                    if (is_group)
                    {
                        if (finalCol == 0)
                        {
                            var grp = item as CollectionViewGroup;
                            if (grp != null && grp.Name != null)
                            {
                                textCell.Text = grp.Name.ToString();
                            }
                            textCell.SetValue(Grid.ColumnSpanProperty, 3);
                        }
                        textCell.FontWeight = FontWeights.Bold;
                    }

                    rowContainer.Children.Add(textCell);
                    return true;
                }
            }

            // Columns of other types, and DataGrid columns that are neither template nor text
            // columns, are not placed.
            return false;
        }
        private void AddContainerRowDefinition(Grid grid, GridLength length)
        {
            // A null grid is ignored, which covers a header builder that returned null.
            if (grid == null)
            {
                return;
            }
            RowDefinition rowDefinition = new RowDefinition();
            rowDefinition.Height = length;
            grid.RowDefinitions.Add(rowDefinition);
        }
        private static int ToListIndex(ArrayList list, int itemIndex)
        {
            // Maps an item position to its place in the flattened list, keeping the group
            // headers that directly precede the item with it.
            int items = 0;
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i] is CollectionViewGroup)
                    continue;
                if (items == itemIndex)
                {
                    while (i > 0 && list[i - 1] is CollectionViewGroup)
                        i--;
                    return i;
                }
                items++;
            }
            return list.Count;
        }
        /// <summary>
        /// Creates a DocumentPage from a WPF Element, which is used to determine the page size.
        /// </summary>
        /// <param name="element"></param>
        /// <param name="pageNumber"></param>
        /// <returns></returns>
        private DocumentPage CreateDocumentPage(Grid element, int pageNumber)
        {
            //create our ContentControls used to create the dataGridDocumentPage
            if (element == null) { return null; }

            // Three rows: auto for the title block, star for the table so it takes the remaining
            // height, and auto for the footer.
            Grid container = new Grid();
            AddContainerRowDefinition(container, GridLength.Auto);
            AddContainerRowDefinition(container, new GridLength(1, GridUnitType.Star));
            AddContainerRowDefinition(container, GridLength.Auto);



            ContentControl reportTitle = new ContentControl();
            // A new title block is built for every page because a visual can have only one parent.
            reportTitle.Content = Load_TitleFooter();
            container.Children.Add(reportTitle);

            if (element != null)
            {
                element.SetValue(Grid.RowProperty, 1);
                container.Children.Add(element);
            }

            ContentControl pageNumberContainer = new ContentControl();
            // Converts the zero-based page number to the 1-based number shown in the footer.
            pageNumberContainer.Content = Build_PageNumberBar(pageNumber + 1);
            pageNumberContainer.SetValue(Grid.RowProperty, 2);
            pageNumberContainer.FlowDirection = this.PageDirection;
            container.Children.Add(pageNumberContainer);

            double width = PageSize.Width - (PageMargin.Left + PageMargin.Right);
            double height = PageSize.Height - (PageMargin.Top + PageMargin.Bottom);
            // The page is never hosted in a window, so Measure and Arrange must be called here or
            // the visual would have no layout when printed.
            container.Measure(new System.Windows.Size(width, height));
            // Arranging at the left and top margins offsets all content inside the page.
            container.Arrange(new Rect(PageMargin.Left, PageMargin.Top, width, height));
            // The bleed and content boxes come from the table grid's desired size, while the page
            // itself uses PageSize.
            return new DocumentPage(container, PageSize, new Rect(element.DesiredSize), new Rect(element.DesiredSize));
        }
        #endregion
        #endregion
    }
}
