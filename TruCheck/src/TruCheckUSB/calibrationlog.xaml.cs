/*
 * Loads the calibration log from calibrationLog.xml into a DataSet when the window loads, shows
 * its CalibrationLogValue table in the grid, and prints that table as a paged report. The print
 * button shows a print dialog, resets the page counter and row cursor, and starts a background
 * thread that takes a snapshot of the rows and calls Print. Each PrintPage event then draws the
 * logo, title, timestamp, page number and column headers, followed by rows starting at the cursor
 * until the page is full. Window_Loaded must run first because it creates the print document and
 * logo bitmap that printing and closing use.
 */
namespace TruCheckUSB
{
    using System;
    using System.Data;
    using System.Drawing;
    using System.Drawing.Printing;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Resources;
    using System.Windows.Threading;
    using System.Threading;
    using System.Windows.Media;

    public partial class CalibrationLog : Window
    {
        public CalibrationLog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The logo bitmap and print document are System.Drawing/GDI+ objects created in
        /// Window_Loaded, so they are disposed here before the window closes.
        /// </summary>
        private void close_Click(object sender, RoutedEventArgs e)
        {
            logoImage.Dispose();
            resultPrinter.Dispose();
            Close();
        }

        /// <summary>
        /// A null value, such as an indeterminate checkbox, is treated as false.
        /// </summary>
        private bool GetResult(bool? value)
        { 
            if (!value.HasValue)
            {
                return false;
            }
            else
            {
                return value.Value;
            }
        }

        private void print_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.PrintDialog dialog = new System.Windows.Forms.PrintDialog();
            // Assigning the document lets the printer and page range chosen in the dialog apply to
            // resultPrinter's settings.
            dialog.Document = this.resultPrinter;
            dialog.UseEXDialog = true;
            dialog.AllowSomePages = true;
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Both counters advance across PrintPage calls, so they are reset here so that a
                // reprint starts again at page 1 and the first row.
                reportPage = 0;
                this.jobRowsIndex = 0;

                //Run report printing as seperate thread to avoid application locking up
                //during printing and toner / ink out messages.

                Thread reportThread = new Thread(new ThreadStart(this.ThreadPrintReport));
                reportThread.Name = "Print Thread";
                reportThread.ApartmentState = ApartmentState.STA;
                reportThread.IsBackground = true; //the thread will be terminate when foreground threads die.
                reportThread.Start();
            }
        }


        /// <summary>
        /// Runs on the print thread. Select("") with an empty filter returns every row of the
        /// table. A missing table gives an empty array, so the report prints only headers on a
        /// single page.
        /// </summary>
        private void ThreadPrintReport()
        {
            try
            {
                DataTable logTable = logValuesDataSet.Tables["CalibrationLogValue"];
                jobRows = (logTable != null) ? logTable.Select("") : new DataRow[0];

                //Setup printer document.
                resultPrinter.DefaultPageSettings.Margins = new Margins(75, 75, 75, 50);
                // Page units are hundredths of an inch: 850 x 1100 is 8.5 x 11 inches, and the
                // 75/75/75/50 margins set just above are 0.75 inch on three sides and 0.5 inch at
                // the bottom.
                resultPrinter.DefaultPageSettings.PaperSize = new PaperSize("Letter", 850, 1100);
                resultPrinter.DefaultPageSettings.Landscape = false;

                resultPrinter.Print();
            }
            catch (InvalidPrinterException)
            {
                // This code runs off the UI thread, so the message box is marshalled to the
                // window's dispatcher. Only InvalidPrinterException is handled here.
                this.Dispatcher.Invoke(new Action(() =>
                    MessageBox.Show(this, "The selected printer is invalid or not responsive. Please check connectionsand try again", "Invalid Printer", MessageBoxButton.OK, MessageBoxImage.Error)));
            }
        }


        
        /// <summary>
        /// Called once per printed page. Page number and row position carry over between calls
        /// through reportPage and jobRowsIndex.
        /// </summary>
        private void resultPrinter_PrintPage(object sender, PrintPageEventArgs e)
        {
            String pageHeader;
            Font headerFont;

            Boolean morePages = false;

            Single leftMargin, topMargin, xValue, yValue, lineSpacing;
            Rectangle logoDimensions;

            leftMargin = e.MarginBounds.Left;
            topMargin = e.MarginBounds.Top;
            xValue = 0;
            yValue = topMargin;
            // Height of one 9pt Lucida Console line. It is the row advance and also the unit for
            // column widths below.
            lineSpacing = new Font("Lucida Console", 9, System.Drawing.FontStyle.Regular).GetHeight(e.Graphics);

            //Insert Logo
            logoDimensions = new Rectangle((int)leftMargin, (int)yValue, 80, 80);
            e.Graphics.DrawImage(logoImage, logoDimensions);

            //Print Title
            headerFont = new Font("Lucida Console", 16, System.Drawing.FontStyle.Bold);
            yValue += (headerFont.GetHeight(e.Graphics) / 2);
            pageHeader = "Ralmevio TruCheck USB Calibration Log";
            // Centring assumes about 14 units per character. For the 37-character title on a page
            // 850 wide: 425 - (14*37)/2 = 425 - 259 = 166.
            xValue = (e.PageBounds.Width / 2) - ((14 * pageHeader.Length) / 2);
            e.Graphics.DrawString(pageHeader, headerFont, System.Drawing.Brushes.Black, xValue, yValue, new System.Drawing.StringFormat());
            yValue += (headerFont.GetHeight(e.Graphics) * 1.25f);

            headerFont = new Font("Lucida Console", 9, System.Drawing.FontStyle.Bold);
            // Taken when each page is rendered, so pages of one job can show different times.
            pageHeader = DateTime.Now.ToString("ddd dd-MMM-yyyy hh:mm:ss tt");
            xValue = (e.PageBounds.Width / 2) - ((8 * pageHeader.Length) / 2);
            e.Graphics.DrawString(pageHeader, headerFont, System.Drawing.Brushes.Black, xValue, yValue, new System.Drawing.StringFormat());
            yValue += headerFont.GetHeight(e.Graphics);

            // Pre-increment, so the first page prints as "Page 1".
            pageHeader = "Page " + Convert.ToString(++this.reportPage);
            xValue = (e.PageBounds.Width / 2) - ((8 * pageHeader.Length) / 2);
            e.Graphics.DrawString(pageHeader, headerFont, System.Drawing.Brushes.Black, xValue, yValue, new System.Drawing.StringFormat());
            yValue += (headerFont.GetHeight(e.Graphics) * 4);
            topMargin = yValue;

            //Print Headers
            headerFont = new Font("Lucida Console", 11, System.Drawing.FontStyle.Bold);
            xValue = leftMargin;
            e.Graphics.DrawString("Serial", headerFont, System.Drawing.Brushes.Black, xValue, yValue, new System.Drawing.StringFormat());
            // Column offsets are 15, 25, 6 and 6 line heights. The data rows below use the same
            // offsets, so both sets must change together.
            xValue += lineSpacing * 15;
            e.Graphics.DrawString("Calibration Date / Time", headerFont, System.Drawing.Brushes.Black, xValue, yValue, new System.Drawing.StringFormat());
            xValue += lineSpacing * 25;
            e.Graphics.DrawString("RMin", headerFont, System.Drawing.Brushes.Black, xValue, yValue, new System.Drawing.StringFormat());
            xValue += lineSpacing * 6;
            e.Graphics.DrawString("RMax", headerFont, System.Drawing.Brushes.Black, xValue, yValue, new System.Drawing.StringFormat());
            xValue += lineSpacing * 6;

            yValue += (headerFont.GetHeight(e.Graphics) * 1.25f);
            e.Graphics.DrawLine(new System.Drawing.Pen(System.Drawing.Brushes.Black), leftMargin, yValue, e.MarginBounds.Right, yValue);
            yValue += (headerFont.GetHeight(e.Graphics) * 0.50f);

            //Print Entry Values
            headerFont = new Font("Lucida Console", 9, System.Drawing.FontStyle.Regular);
            // Resumes from the row where the previous page stopped.
            while (this.jobRowsIndex < jobRows.Length)
            {
                xValue = leftMargin;
                pageHeader = Convert.ToString(jobRows[jobRowsIndex]["Serial"]);
                e.Graphics.DrawString(pageHeader, headerFont, System.Drawing.Brushes.Black, xValue, yValue, new System.Drawing.StringFormat());
                xValue += lineSpacing * 15;
                pageHeader = Convert.ToString(jobRows[jobRowsIndex]["CalibrationDate"]);
                e.Graphics.DrawString(pageHeader, headerFont, System.Drawing.Brushes.Black, xValue, yValue, new System.Drawing.StringFormat());
                xValue += lineSpacing * 25;
                pageHeader = Convert.ToString(jobRows[jobRowsIndex]["RMin"]);
                e.Graphics.DrawString(pageHeader, headerFont, System.Drawing.Brushes.Black, xValue, yValue, new System.Drawing.StringFormat());
                xValue += lineSpacing * 6;
                pageHeader = Convert.ToString(jobRows[jobRowsIndex]["RMax"]);
                e.Graphics.DrawString(pageHeader, headerFont, System.Drawing.Brushes.Black, xValue, yValue, new System.Drawing.StringFormat());
                xValue += lineSpacing * 6;
                jobRowsIndex++;

                yValue += lineSpacing;
                // Breaks the page once y is within 100 units (1 inch) of the bottom margin. With
                // the settings above, that threshold is 1050 - 100 = 950. The index check avoids a
                // blank extra page when the last row lands near the bottom.
                if (yValue >= (e.MarginBounds.Bottom - 100) && jobRowsIndex < jobRows.Length)
                {
                    morePages = true;
                    break;
                }
            }
            // False once every row is drawn, which ends the print job.
            e.HasMorePages = morePages;
        }

        /// <summary>
        /// If the XML file is missing, the DataSet already exists but is empty. The grid then stays
        /// unbound, and printing finds no table.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                resultPrinter = new PrintDocument();
                resultPrinter.PrintPage += new PrintPageEventHandler(resultPrinter_PrintPage);

                Uri smallLogoImageUri = new Uri("pack://application:,,,/TruCheck;component/Resources/smallLogoImage.png");
                StreamResourceInfo streamInfo = Application.GetResourceStream(smallLogoImageUri);
                // Loaded from the application's pack resource into a System.Drawing bitmap because
                // GDI+ DrawImage needs one.
                logoImage = new System.Drawing.Bitmap(streamInfo.Stream);

                logValuesDataSet = new DataSet("CalibrationLogValues");
                // A relative path, so it is resolved against the process's current directory.
                logValuesDataSet.ReadXml("calibrationLog.xml");
                this.dataGrid1.DataContext = logValuesDataSet.Tables["CalibrationLogValue"];
            }
            catch (System.IO.FileNotFoundException)
            {
                MessageBox.Show("Unable to find the calibration log file", "Error", 
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }

        }

        /// <summary>
        /// Page counter shown in the header, reset by print_Click.
        /// </summary>
        private int reportPage;
        /// <summary>
        /// Index of the next row to print, shared across PrintPage calls.
        /// </summary>
        private int jobRowsIndex;
        /// <summary>
        /// Row snapshot taken on the print thread before Print starts.
        /// </summary>
        private DataRow[] jobRows;
        private DataSet logValuesDataSet;
        private Bitmap logoImage;
        private PrintDocument resultPrinter;

    }
}
