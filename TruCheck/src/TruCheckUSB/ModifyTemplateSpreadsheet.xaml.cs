/*
 * Lets the user edit a template workbook in a visible Excel instance through COM interop.
 * openTemplate_Click starts Excel and opens the path given to the constructor, and isExcelOpen
 * records whether this worked. That flag gates the Save and Cancel handlers: Save writes the
 * workbook before closing it, Cancel closes it without saving. Both then quit Excel, release the
 * COM objects and set DialogResult to true.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Office.Interop.Excel;
using System.Reflection;
using System.Globalization;
using System.Runtime.InteropServices;

namespace TruCheckUSB
{
    /// <summary>
    /// Interaction logic for ModifyTemplateSpreadsheet.xaml
    /// </summary>
    public partial class ModifyTemplateSpreadsheet : System.Windows.Window
    {
        public byte userSelection;
        private string excelPath;

        private Microsoft.Office.Interop.Excel.ApplicationClass pExcel;
        private Microsoft.Office.Interop.Excel.Workbooks wBooks;
        private Microsoft.Office.Interop.Excel._Workbook wBook;

        /// <summary>
        /// True only after a workbook has opened; Save and Cancel clean up Excel only when it is
        /// set.
        /// </summary>
        private bool isExcelOpen;

        public ModifyTemplateSpreadsheet()
        {
            InitializeComponent();
        }

        public ModifyTemplateSpreadsheet(string sourcePath) : this()
        {
            excelPath = sourcePath.ToString();
            isExcelOpen = false;
        }

        private void openTemplate_Click(object sender, RoutedEventArgs e)
        {
            CultureInfo enuCulture = new System.Globalization.CultureInfo("en-US");

            try
            {
                pExcel = new Microsoft.Office.Interop.Excel.ApplicationClass();
                object oMissing = System.Reflection.Missing.Value;
                wBooks = pExcel.Workbooks;
                // Open is called late-bound, with the file name and fourteen Missing values, so
                // Excel uses its defaults for the optional parameters; the en-US culture is passed
                // with the call.
                wBook = (Microsoft.Office.Interop.Excel._Workbook)wBooks.GetType().InvokeMember("Open", BindingFlags.InvokeMethod, null, wBooks,
                    new object[] {  excelPath, oMissing,
					oMissing,oMissing,oMissing,oMissing,oMissing,oMissing,oMissing,oMissing,oMissing,oMissing,oMissing,oMissing,oMissing}, enuCulture);
                pExcel.Visible = true;
                isExcelOpen = true;
            }
            catch (Exception objException)
            {
                // With the flag false, Save and Cancel skip the interop cleanup for the failed
                // attempt.
                isExcelOpen = false;
		System.Windows.MessageBox.Show(objException.Message, "Excel Error");
                return;
            }
        }

        private void save_Click(object sender, RoutedEventArgs e)
        {
            Object missing = Type.Missing;
            
            if (isExcelOpen)
            {
                try
                {
                    wBook.Save();
                    // Passing false skips a second save prompt, and the Save just before it has
                    // already written the changes.
                    wBook.Close(false, missing, missing);
                    pExcel.Quit();


                    // The workbook, the Workbooks collection and the application are each
                    // released, and GC.Collect then frees the remaining wrappers, so the Excel
                    // process can exit.
                    Marshal.ReleaseComObject(wBook);
                    Marshal.ReleaseComObject(wBooks);
                    Marshal.ReleaseComObject(pExcel);
                    GC.Collect();
                }
                catch (Exception objException)
                {
                    System.Windows.MessageBox.Show(objException.Message, "Excel Error");
                }
            }
            // Cleared even when the cleanup threw, and the window closes either way.
            isExcelOpen = false;
            this.DialogResult = true;
            Close();

        }

        private void cancel_Click(object sender, RoutedEventArgs e)
        {
            Object missing = Type.Missing;

            if (isExcelOpen)
            {
                try
                {
                    // Closing with false discards any unsaved edits made in Excel.
                    wBook.Close(false, missing, missing);
                    pExcel.Quit();

                    Marshal.ReleaseComObject(wBook);
                    Marshal.ReleaseComObject(wBooks);
                    Marshal.ReleaseComObject(pExcel);

                    GC.Collect();

                }
                catch (Exception objException)
                {
                    System.Windows.MessageBox.Show(objException.Message, "Excel Error");
                }
            }
            isExcelOpen = false;
            // Cancel also returns true, the same as Save.
            this.DialogResult = true;
            Close();
        }

    }
}
