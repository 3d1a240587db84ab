/*
 * Shows a modal message box with up to six caller-named buttons and returns the text of the button
 * pressed. The static Show stores the title, message and button texts in static fields, then opens
 * an instance. That instance's ShowDialog picks a grid slot for each button, labels and reveals
 * the buttons, and binds the window to itself so the ButtonN properties place each one. A click
 * handler records its button's text and closes the window. Show then clears the button list and
 * returns that text, or null if the window was closed another way. Because the state is static,
 * each call of Show replaces what the previous call left.
 */
namespace TruCheckUSB
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    /// <summary>
    /// Interaction logic for CustomButtonMessageBox.xaml
    /// </summary>
    public partial class CustomButtonMessageBox : Window
    {
        /// <summary>
        /// Grid placement of one button: the column and row it starts in and how many of each it
        /// spans. The default layout uses four columns, with the middle button of each row spanning
        /// two.
        /// </summary>
        public struct GridInfo
        {
            /// <summary>
            /// Column and Row are zero-based grid indices; the spans count cells.
            /// </summary>
            public int Column, ColumnSpan, Row, RowSpan;

            public GridInfo(int col, int colSpan, int row, int rowSpan)
            {
                this.Column = col;
                this.ColumnSpan = colSpan;
                this.Row = row;
                this.RowSpan = rowSpan;
            }
        }

        /// <summary>
        /// Text of the clicked button, returned by Show; stays null when the dialog closes without
        /// a button press.
        /// </summary>
        private static string pressedButton;

        private static string TitleText;

        private static string MessageBody;

        /// <summary>
        /// Button texts in display order; index i labels button i+1 and is what that button's click
        /// handler returns.
        /// </summary>
        private static List<string> buttonTitles;

        /// <summary>
        /// The six button controls in order, filled by ShowDialog and cleared by Show after the
        /// dialog closes.
        /// </summary>
        private static List<Button> buttons;

        /// <summary>
        /// Six placements, one per button slot, rebuilt by ShowDialog on each call before the
        /// bindings read them.
        /// </summary>
        private static List<GridInfo> buttonPositions;

        //Binded to property to set the position in the UI the button.
        public int Button1Column
        {
            // Read through the window's bindings, since ShowDialog sets DataContext to the window
            // itself; the list always has six entries, so the getters for hidden buttons still
            // return a value.
            get
            {
                return buttonPositions[0].Column;
            }
        }

        public int Button1ColumnSpan
        {
            get
            {
                return buttonPositions[0].ColumnSpan;
            }
        }

        public int Button1Row
        {
            get
            {
                return buttonPositions[0].Row;
            }
        }

        public int Button1RowSpan
        {
            get
            {
                return buttonPositions[0].RowSpan;
            }
        }

        public int Button2Column
        {
            get
            {
                return buttonPositions[1].Column;
            }
        }

        public int Button2ColumnSpan
        {
            get
            {
                return buttonPositions[1].ColumnSpan;
            }
        }

        public int Button2Row
        {
            get
            {
                return buttonPositions[1].Row;
            }
        }

        public int Button2RowSpan
        {
            get
            {
                return buttonPositions[1].RowSpan;
            }
        }

        public int Button3Column
        {
            get
            {
                return buttonPositions[2].Column;
            }
        }

        public int Button3ColumnSpan
        {
            get
            {
                return buttonPositions[2].ColumnSpan;
            }
        }

        public int Button3Row
        {
            get
            {
                return buttonPositions[2].Row;
            }
        }

        public int Button3RowSpan
        {
            get
            {
                return buttonPositions[2].RowSpan;
            }
        }

        public int Button4Column
        {
            get
            {
                return buttonPositions[3].Column;
            }
        }

        public int Button4ColumnSpan
        {
            get
            {
                return buttonPositions[3].ColumnSpan;
            }
        }

        public int Button4Row
        {
            get
            {
                return buttonPositions[3].Row;
            }
        }

        public int Button4RowSpan
        {
            get
            {
                return buttonPositions[3].RowSpan;
            }
        }

        public int Button5Column
        {
            get
            {
                return buttonPositions[4].Column;
            }
        }

        public int Button5ColumnSpan
        {
            get
            {
                return buttonPositions[4].ColumnSpan;
            }
        }

        public int Button5Row
        {
            get
            {
                return buttonPositions[4].Row;
            }
        }

        public int Button5RowSpan
        {
            get
            {
                return buttonPositions[4].RowSpan;
            }
        }

        public int Button6Column
        {
            get
            {
                return buttonPositions[5].Column;
            }
        }

        public int Button6ColumnSpan
        {
            get
            {
                return buttonPositions[5].ColumnSpan;
            }
        }

        public int Button6Row
        {
            get
            {
                return buttonPositions[5].Row;
            }
        }

        public int Button6RowSpan
        {
            get
            {
                return buttonPositions[5].RowSpan;
            }
        }

        /// <summary>
        /// Shows Dialog Box with the given buttons.
        /// </summary>
        /// <param name="Title">The title to show in title bar.</param>
        /// <param name="Message">The message box message to display.</param>
        /// <param name="ButtonNames">At most 6 items, throws InvalidOperationException otherwise.</param>
        /// <param name="Owner">The owner window.</param>
        /// <param name="Icon">The window icon.</param>
        /// <returns>The text of the pressed button.</returns>
        public static string Show(string Title, string Message, List<string> ButtonNames, Window Owner, ImageSource Icon)
        {
            // Counts above six are rejected because only six button controls are used; a null list
            // throws NullReferenceException here, and an empty list is not rejected.
            if (ButtonNames.Count > 6)
            {
                throw new InvalidOperationException("Only 6 buttons, not " + ButtonNames.Count + ", can fit in the CustomButtonMessageBox form.");
            }

            // Reset so that a dialog closed with the window's close box returns null rather than
            // the previous call's answer.
            pressedButton = null;
            TitleText = Title;
            MessageBody = Message;
            buttonTitles = ButtonNames;

            // The call goes to this class's ShowDialog, which hides the base method, because popup
            // is typed as CustomButtonMessageBox.
            CustomButtonMessageBox popup = new CustomButtonMessageBox() { Owner = Owner, Icon = Icon };
            popup.ShowDialog();

            // Runs only after the modal dialog has closed.
            buttons.Clear();

            return pressedButton;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomButtonMessageBox"/> class.
        /// </summary>
        private CustomButtonMessageBox()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Sets up the UI before being displayed.
        /// </summary>
        /// <returns>The dialog result.</returns>
        public new bool? ShowDialog()
        {
            // Default positions (3 buttons displayed on each line).
            buttonPositions = new List<GridInfo> { new GridInfo(0, 1, 0, 1), 
												   new GridInfo(1, 2, 0, 1), 
												   new GridInfo(3, 1, 0, 1), 
												   new GridInfo(0, 1, 1, 1), 
												   new GridInfo(1, 2, 1, 1), 
												   new GridInfo(3, 1, 1, 1) };

            //1, 2, 4 or 5 buttons to display, so change the button positions.
            switch (buttonTitles.Count)
            {
                // One button spans all four columns of the first row.
                case 1:
                    buttonPositions[0] = new GridInfo(0, 4, 0, 1);
                    break;
                // Two buttons split the first row into halves of two columns each.
                case 2:
                    buttonPositions[0] = new GridInfo(0, 2, 0, 1);
                    buttonPositions[1] = new GridInfo(2, 2, 0, 1);
                    break;
                // Four buttons form two rows of two half-width buttons.
                case 4:
                    buttonPositions[0] = new GridInfo(0, 2, 0, 1);
                    buttonPositions[1] = new GridInfo(2, 2, 0, 1);
                    buttonPositions[2] = new GridInfo(0, 2, 1, 1);
                    buttonPositions[3] = new GridInfo(2, 2, 1, 1);
                    break;
                // With five buttons, the fifth moves from the middle slot to the last column of
                // the second row, so that row has buttons at both ends and an empty middle; three
                // and six buttons keep the defaults unchanged.
                case 5:
                    buttonPositions[4] = new GridInfo(3, 1, 1, 1);
                    break;
            }

            // The ButtonN bindings resolve against this window, so this must come after the layout
            // assignments above.
            this.DataContext = this;

            // Fewer than four buttons fit in one row, so the window is set to a fixed smaller
            // size; otherwise its size is left as is.
            if (buttonTitles.Count < 4)
            {
                this.Height = 220;
                this.Width = 254;
            }

            this.Title = TitleText;
            this.message.Text = MessageBody;

            buttons = new List<Button>();
            buttons.Add(this.button1);
            buttons.Add(this.button2);
            buttons.Add(this.button3);
            buttons.Add(this.button4);
            buttons.Add(this.button5);
            buttons.Add(this.button6);

            // The 1, 2 and 4 button layouts give every button a span of two or more columns, and
            // these buttons get the larger padding; the 3, 5 and 6 button layouts keep the
            // existing padding.
            switch (buttonTitles.Count)
            {
                case 1:
                    button1.Padding = new System.Windows.Thickness(27, 10, 27, 10);
                    break;
                case 2:
                    button1.Padding = new System.Windows.Thickness(27, 10, 27, 10);
                    button2.Padding = new System.Windows.Thickness(27, 10, 27, 10);
                    break;
                case 4:
                    button1.Padding = new System.Windows.Thickness(27, 10, 27, 10);
                    button2.Padding = new System.Windows.Thickness(27, 10, 27, 10);
                    button3.Padding = new System.Windows.Thickness(27, 10, 27, 10);
                    button4.Padding = new System.Windows.Thickness(27, 10, 27, 10);
                    break;
            }

            // Only the first Count buttons are labelled and made visible; the cast requires each
            // button's content to be a TextBlock, or it throws InvalidCastException.
            for (int i = 0; i < buttonTitles.Count; ++i)
            {
                ((TextBlock)buttons[i].Content).Text = buttonTitles[i];
                buttons[i].Visibility = Visibility.Visible;
            }

            this.message.Visibility = Visibility.Visible;

            // Blocks until a click handler or the user closes the window.
            return base.ShowDialog();
        }

        /// <summary>
        /// Event called when the button is pressed to close this dialog.
        /// </summary>
        /// <param name="sender">Unused.</param>
        /// <param name="e">Unused.</param>
        private void Button1_Click(object sender, RoutedEventArgs e)
        {
            // Records the first label for Show to return; the other handlers do the same for their
            // own index.
            pressedButton = buttonTitles[0];
            this.Close();
        }

        /// <summary>
        /// Event called when the button is pressed to close this dialog.
        /// </summary>
        /// <param name="sender">Unused.</param>
        /// <param name="e">Unused.</param>
        private void Button2_Click(object sender, RoutedEventArgs e)
        {
            pressedButton = buttonTitles[1];
            this.Close();
        }

        /// <summary>
        /// Event called when the button is pressed to close this dialog.
        /// </summary>
        /// <param name="sender">Unused.</param>
        /// <param name="e">Unused.</param>
        private void Button3_Click(object sender, RoutedEventArgs e)
        {
            pressedButton = buttonTitles[2];
            this.Close();
        }

        /// <summary>
        /// Event called when the button is pressed to close this dialog.
        /// </summary>
        /// <param name="sender">Unused.</param>
        /// <param name="e">Unused.</param>
        private void Button4_Click(object sender, RoutedEventArgs e)
        {
            pressedButton = buttonTitles[3];
            this.Close();
        }

        /// <summary>
        /// Event called when the button is pressed to close this dialog.
        /// </summary>
        /// <param name="sender">Unused.</param>
        /// <param name="e">Unused.</param>
        private void Button5_Click(object sender, RoutedEventArgs e)
        {
            pressedButton = buttonTitles[4];
            this.Close();
        }

        /// <summary>
        /// Event called when the button is pressed to close this dialog.
        /// </summary>
        /// <param name="sender">Unused.</param>
        /// <param name="e">Unused.</param>
        private void Button6_Click(object sender, RoutedEventArgs e)
        {
            pressedButton = buttonTitles[5];
            this.Close();
        }
    }
}
