using Microsoft.Win32;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.IO;

namespace TruCheckUSB
{
    /// <summary>
    /// Interaction logic for ActiveXlsList.xaml
    /// </summary>
    public partial class ActiveXlsList : Window
    {
        //fields
        public string targetSpreadsheet;
        private FileInfo[] activeXls;
        
        public ActiveXlsList()
        {
            InitializeComponent();
        }

        //overloaded constructor that takes FileInfo[] which is used to populate the listbox
        public ActiveXlsList(FileInfo[] fileInfo)
            : this()
        {
            this.activeXls = fileInfo;
            // A null array throws here, so callers must pass at least an empty array. Each
            // FileInfo is added as is and the list shows its ToString text.
            for (int cnt = 0; cnt < this.activeXls.Count(); cnt++)
                this.activeList.Items.Add(this.activeXls[cnt]);
        }

        /// <summary>
        /// With nothing selected the click does nothing, the dialog stays open and
        /// targetSpreadsheet stays null.
        /// </summary>
        private void open_Click(object sender, RoutedEventArgs e)
        {
            //check to see if an item is selected 
            if (this.activeList.SelectedItem != null)
            {
                //save targetSpreadsheet name so that the function caller can extract the target spreadsheet
                this.targetSpreadsheet = this.activeList.SelectedItem.ToString();
                this.DialogResult = true;
                //close dialog window
                this.Close();
            }
        }

        private void cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
    }
}
