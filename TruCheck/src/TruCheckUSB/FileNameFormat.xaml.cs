/*
 * Lets the user pick and order the parts that make up a report file name. The constructor copies
 * the caller's list into DefaultFilenameComps and fills the left list with the eight available
 * parts, localized when string resources exist. It fills the right list with the current selection
 * and then empties the caller's list. Insert, Remove and Clear edit the right list. Save rebuilds
 * DefaultFilenameComps from the right list in display order, so the result is left in that public
 * list when the window closes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media.Animation;

using System.Windows;

namespace TruCheckUSB
{
    /// <summary>
    /// Interaction logic for FileNameFormat.xaml
    /// </summary>
    public partial class FileNameFormat : Window
    {
        /// <summary>
        /// All offered parts, in fixed order; the left list box is filled from this list.
        /// </summary>
        List<string> fileNameComps;
        /// <summary>
        /// Refers to the caller's list object until the constructor empties it; saveBtn_Click later
        /// points this field at a new list.
        /// </summary>
        List<string> selFilenameComps;
        /// <summary>
        /// Starts as a copy of the incoming selection, so Cancel leaves it at the original value.
        /// Save replaces it with the on-screen order.
        /// </summary>
        public List<string> DefaultFilenameComps;
        public FileNameFormat()
        {
            InitializeComponent();
        }


        public FileNameFormat(List<string> selectedFilenameComps)
            : this()
        {
            DefaultFilenameComps = new List<string>();
            ZendaNor theTC = ApplicationInfo.TCControl; 

            foreach (string s in selectedFilenameComps)
            {
                DefaultFilenameComps.Add(s);
            }
            selFilenameComps = selectedFilenameComps;
            fileNameComps = new List<string>();

            // Without string resources the English names are used. insertBtn_Click compares items
            // by string value, so duplicates are only caught when the passed-in selection uses the
            // same names.
            if (theTC.StringResources == null)
            {
                fileNameComps.Add("Job Number");
                fileNameComps.Add("Company Name");
                fileNameComps.Add("Operator");
                fileNameComps.Add("Symbology");
                fileNameComps.Add("Data");
                fileNameComps.Add("Batch #");
                fileNameComps.Add("Product Name");
                fileNameComps.Add("Time Stamp");
            }
            else
            {
                fileNameComps.Add((string)theTC.StringResources["fnfJobNumber"]);
                fileNameComps.Add((string)theTC.StringResources["fnfCompanyName"]);
                fileNameComps.Add((string)theTC.StringResources["fnfOperator"]);
                fileNameComps.Add((string)theTC.StringResources["fnfSymbology"]);
                fileNameComps.Add((string)theTC.StringResources["fnfData"]);
                fileNameComps.Add((string)theTC.StringResources["fnfBatch"]);
                fileNameComps.Add((string)theTC.StringResources["fnfProductName"]);
                fileNameComps.Add((string)theTC.StringResources["fnfTimeStamp"]);
            }

            foreach(string item in fileNameComps)
            {
                nameComponents.Items.Add(item);
            }
            
            // Both lists have the same length here, so indexing the caller's list by the copy's
            // count stays in range.
            for (int i = 0; i < DefaultFilenameComps.Count; i++)
            {
                selectedComponents.Items.Add(selFilenameComps[i]);
            }
            // Empties the caller's own list object, not a copy of it.
            selFilenameComps.RemoveRange(0, selFilenameComps.Count);
        }

        private void insertBtn_Click(object sender, RoutedEventArgs e)
        {
            // Selected items are copied to an array first. Items already in the right list are
            // skipped, so each part appears there only once.
            object[] arrSelectedItems = new object[nameComponents.SelectedItems.Count];
            nameComponents.SelectedItems.CopyTo(arrSelectedItems, 0);
            for (int i = 0; i < arrSelectedItems.Length; i++)
            {
                if (!(selectedComponents.Items.Contains(arrSelectedItems[i])))
                {
                    selectedComponents.Items.Add(arrSelectedItems[i]);
                }
            }
        }

        private void removeBtn_Click(object sender, RoutedEventArgs e)
        {
            // Copying first keeps the loop stable while the removals change SelectedItems.
            object[] arrSelectedItems = new object[selectedComponents.SelectedItems.Count];
            selectedComponents.SelectedItems.CopyTo(arrSelectedItems, 0);
            for (int i = 0; i < arrSelectedItems.Length; i++)
            {
                selectedComponents.Items.Remove(arrSelectedItems[i]);
            }
        }

        private void clearBtn_Click(object sender, RoutedEventArgs e)
        {
            // Clears the right list item by item from a snapshot of its contents.
            object[] arrSelectedItems = new object[selectedComponents.Items.Count];
            selectedComponents.Items.CopyTo(arrSelectedItems, 0);
            for (int i = 0; i < arrSelectedItems.Length; i++)
            {
                selectedComponents.Items.Remove(arrSelectedItems[i]);
            }
        }

        private void saveBtn_Click(object sender, RoutedEventArgs e)
        {
            var arrSelectedItems = new object[selectedComponents.Items.Count];
            selectedComponents.Items.CopyTo(arrSelectedItems, 0);
            // Empty strings are dropped, and the remaining items keep their on-screen order. The
            // new list is not the caller's, so the caller's emptied list stays empty and the
            // result exists only in DefaultFilenameComps.
            selFilenameComps = null;
            selFilenameComps = new List<string>();
            DefaultFilenameComps = null;
            DefaultFilenameComps = new List<string>();
            foreach (string listItem in selectedComponents.Items)
            {
                if (listItem.Length > 0)
                {
                    selFilenameComps.Add(listItem);
                    DefaultFilenameComps.Add(listItem);
                }
            }
            this.Close();
        }

        private void cancelBtn_Click(object sender, RoutedEventArgs e)
        {
            // Closing without Save leaves DefaultFilenameComps as the copy made in the
            // constructor.
            this.Close();
        }


    }
}
