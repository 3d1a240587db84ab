/*
 * Holds ZendaNor helpers for clearing the grid overlay, saving the image used for decoding,
 * setting the batch number, turning row and column numbers into spreadsheet cell addresses, and
 * flipping the buffered image. BatchNumberHandler writes userInfo.BatchNumber and records each
 * report change in overrideReportNode or removeReportNode. The two Clear methods empty those lists
 * again. Grid clearing runs on the active panel's dispatcher thread.
 */
using System;

using TruCheckCoreManaged;

using System.Windows;
using System.Windows.Controls;

using System.Drawing;

using System.Windows.Threading;



using System.DirectoryServices.AccountManagement;

using System.Drawing.Printing;
using TruCheckUSB.TruCheckRemote;



namespace TruCheckUSB
{
    public partial class ZendaNor : UserControl
    {

        /// <summary>
        /// Being static, this one lock object is shared by every ZendaNor instance.
        /// </summary>
        private static readonly object threadSyncVariable = new object();

        /// <summary>
        /// Pairs a report field name with the value that replaces it; BatchNumberHandler adds these
        /// to overrideReportNode.
        /// </summary>
        private struct OverrideReportNode
        {
            public string field;
            public string newData;
        }

        private delegate bool DrawCodeDelegate(System.Drawing.Bitmap diagImage, bool magnified, byte drawGrid);

        public delegate void LoadDebugDelegate(string widFile, bool suppressVersionMessageBox);

        #region Grid Code Functions
       
        private void FncClearGrid()
        {
            // Invoke runs the clearing synchronously on the panel's dispatcher thread, so it has
            // finished before FncClearGrid returns.
            activeRemotePanel.Dispatcher.Invoke(new Action(() =>
            {
                // In multi mode only the area at currentSymbolIndex is cleared, and a null entry
                // is skipped.
                if (InMultiMode)
                {
                    if (SelectedAreas[currentSymbolIndex] != null)
                    {
                        SelectedAreas[currentSymbolIndex].ClearGridElements();
                    }

                }
                else
                {
                    truCheckCamera.ClearCanvas();
                }
            }));
                
        }

        #endregion

        #region Camera Control Functions 

        private void StoreImageUsedToDecode()
        {

            truCheckCamera.SaveImageUsedToDecode();
        }
        #endregion Camera Control Functions

        #region Control Util Functions

        /// <summary>
        /// Responsible for managing anything and everything for batch number functionalities
        /// </summary>
        private unsafe void BatchNumberHandler()
        {
            if (userInfo.BatchAutoCapture)
            {
                // A null pointer and a pointer to an empty string both count as no batch found in
                // the symbol.
                sbyte* batchNumber = tcObj.GetBatchNumberFromSymbol();
                OverrideReportNode oRNode;
                if ((IntPtr)batchNumber !=IntPtr.Zero && *batchNumber != 0)
                {
                    // The string is read from the pointer up to the terminating zero byte.
                    userInfo.BatchNumber = new string(batchNumber);
                    oRNode.field = "BatchNumber";
                    oRNode.newData = userInfo.BatchNumber;
                    overrideReportNode.Add(oRNode);
                }
                else
                {
                    
                    if (userInfo.NoBatchSelection == UserInfo.NoBatchSelections.UseNoBatch)
                    {
                        userInfo.BatchNumber = "NO_BATCH";
                        oRNode.field = "BatchNumber";
                        oRNode.newData = userInfo.BatchNumber;
                        overrideReportNode.Add(oRNode);
                    }
                    else if (userInfo.NoBatchSelection == UserInfo.NoBatchSelections.UserEntry)
                    {
                        // ShowDialog blocks until the dialog closes, and the override records
                        // userInfo.BatchNumber as it stands afterwards.
                        BatchEntry enterBatch = new BatchEntry(userInfo, this);
                        enterBatch.ShowDialog();
                        oRNode.field = "BatchNumber";
                        oRNode.newData = userInfo.BatchNumber;
                        overrideReportNode.Add(oRNode);
                    }
                    else
                    {
                        // On this path the batch is emptied and the field is listed for removal
                        // instead of override.
                        userInfo.BatchNumber = "";
                        removeReportNode.Add("BatchNumber");
                    }
                }
               
                // Runs on every auto-capture path, including the removal path.
                SetUserInformation(userInfo);
            }
        }

        private void ClearListOverrideReportNodes()
        {
            if (overrideReportNode.Count > 0)
            {
                overrideReportNode.Clear();
            }
        }

        private void ClearListRemoveReportNodes()
        {
            if (removeReportNode.Count > 0)
            {
                removeReportNode.Clear();
            }
        }

        private delegate void SelectPrinterDelegate(bool value);


        private string ConvertExcelNumericColumnToLetters(int row, int column)
        {
            // This default stays as the column part when the column is zero or negative, so (5, 0)
            // gives "AAAA5".
            string convertedAddress = "AAAA";
            int modcol;
            int divcol;

            if((column > 0) && (column < 27))
            {
                // For column 28, modcol is 27 % 26 + 1 = 2 ('B') and divcol is 27 / 26 = 1 ('A'),
                // so row 3 gives "AB3"; column 26 gives modcol 26, which is 'Z'.
                modcol = (column - 1) % 26 + 1;
                convertedAddress = System.Convert.ToChar(64 + modcol).ToString();
            }
            else if(column > 0)
            {
                modcol = (column - 1) % 26 + 1;
                divcol = (column - 1) / 26;
                convertedAddress = (System.Convert.ToChar(64 + divcol)).ToString() + (System.Convert.ToChar(64 + modcol)).ToString();
            }
            convertedAddress = convertedAddress + (System.Convert.ToString(row));
            return convertedAddress;
        }

        private void FncSaveDebugInfo()
        {
            // Debug information is saved only when SaveDebugBeforeVerify is set.
            if (SaveDebugBeforeVerify == true)
            {
                SaveDebugInfo();
            }
        }

        #endregion Control Util Functions

        public void FlipCurrentImageInBuffer()
        {
            // Only a CameraPanel flips its buffered image; any other panel type leaves it
            // unchanged.
            if(activeRemotePanel is CameraPanel)
            {
                ((CameraPanel)activeRemotePanel).FlipImageInBuffer();
            }
        }

        
    }
}
