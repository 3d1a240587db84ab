/*
 * Edits the company name and logo location held on a UserInfo object. The logo text is turned into
 * a file URI when it looks like a drive path. It is then checked by downloading its bytes through
 * the shared WebClient and decoding them as an image. A failure shows a message only once for each
 * distinct text, which is remembered in lastFailedLogo. Save always copies the name, but copies
 * the logo location only when it is not the text that last failed; Cancel closes without writing.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Net;
using System.IO;
using System.Drawing;

namespace TruCheckUSB
{
    /// <summary>
    /// Interaction logic for CompanyInformation.xaml
    /// </summary>
    public partial class CompanyInformation : Window
    {
        //CompanyInformation Related Variables
        private WebClient webClient;
        private UserInfo userInfo;
        /// <summary>
        /// Holds the last logo text that failed validation, so repeated focus losses on the same
        /// text do not show the error again; btnSave_Click also uses it to keep a failed location
        /// from being saved.
        /// </summary>
        private string lastFailedLogo="-1";

        public CompanyInformation()
        {
            InitializeComponent();
            webClient = new WebClient();
        }

        public CompanyInformation(UserInfo userinfo)
        {
            InitializeComponent();
            webClient = new WebClient();
            userInfo = userinfo;
            if (userinfo != null)
            {
                companyNameTxtBx.Text = userinfo.CompanyName;
                logoUrlTxtBx.Text = userinfo.LogoImageURL;
            }
        }

        private void logoUrlBrowse_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string appPath = System.Windows.Forms.Application.ExecutablePath;
                // Cuts the executable path at its first separator to get the drive part, e.g.
                // "C:\Apps\TruCheck.exe" has its separator at index 2, giving "C:" as the dialog's
                // starting folder.
                appPath = appPath.Substring(0, appPath.IndexOf(System.IO.Path.DirectorySeparatorChar));

                Microsoft.Win32.OpenFileDialog fileSelector = new Microsoft.Win32.OpenFileDialog();
                fileSelector.InitialDirectory = appPath;
                fileSelector.Filter = "Image Files (.jpg, .jpeg, .bmp, .png, .gif)|*.jpg;*.jpeg;*.bmp;*.png;*.gif";
                bool? dialogResult = fileSelector.ShowDialog();
                if (dialogResult.GetValueOrDefault() && dialogResult.HasValue)
                {
                    logoUrlTxtBx.Text = "file:///" + fileSelector.FileName.Replace(System.IO.Path.DirectorySeparatorChar, '/').Replace(" ", "%20");
                    validateLogoURI();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void logoUrl_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            validateLogoURI();
        }

        private void logoUrl_LostFocus(object sender, RoutedEventArgs e)
        {
            validateLogoURI();
        }

        private void validateLogoURI()
        {
            if(logoUrlTxtBx.Text == "")
                return;

            if (logoUrlTxtBx.Text.IndexOf(':') == 1)
            {
                logoUrlTxtBx.Text = "file:///" + logoUrlTxtBx.Text.Replace('\\','/').Replace(" ","%20");
            }

            try
            {
                // When the client is still busy, the check is skipped and no message is shown.
                if (!webClient.IsBusy)
                {
                    // DownloadData reads file and web URIs alike, and Image.FromStream throws when
                    // the bytes are not a decodable image; the decoded image is only used as this
                    // test.
                    MemoryStream fromNet = new MemoryStream(webClient.DownloadData(new Uri(logoUrlTxtBx.Text)));
                    System.Drawing.Image im = System.Drawing.Image.FromStream(fromNet);
                }
            }
            catch (UriFormatException)
            {
                // Thrown by the Uri constructor when the text is not a well-formed URI.
                if (logoUrlTxtBx.Text != this.lastFailedLogo)
                {
                    this.lastFailedLogo = logoUrlTxtBx.Text;
                    MessageBox.Show("The specified logo location is unavailable.", "Invalid Logo Location", MessageBoxButton.OK);
                }
                return;
            }
            catch(Exception)
            {
                // Any other failure, including a failed download, is reported with the image
                // format message.
                if (logoUrlTxtBx.Text != this.lastFailedLogo)
                {
                    this.lastFailedLogo = logoUrlTxtBx.Text;
                    MessageBox.Show("The specified logo is an incompatible image format.", "Invalid Logo Format", MessageBoxButton.OK);
                }
                return;
            }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            userInfo.CompanyName = companyNameTxtBx.Text;
            // A location that failed last time is not written, so the previous LogoImageURL is
            // kept.
            if (logoUrlTxtBx.Text != lastFailedLogo)
            {
                userInfo.LogoImageURL = logoUrlTxtBx.Text;
            }
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
