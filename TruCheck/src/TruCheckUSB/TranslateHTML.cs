/*
 * Turns a small HTML-like markup string into WPF elements inside a Grid supplied by the caller.
 * ExecTranslateHTML first counts "<table>" and "<h1>" tags to add outer rows, then walks the
 * string from the front, consuming it through the inputString field. Each "<h1>" becomes a bold
 * Label in the next outer row. Each "<table>" becomes a nested Grid of bordered cells built from
 * its "<h2>", "<tr>", "<th>" and "<td" tags. The most recent heading decides whether later cells
 * are TextBlocks or read-only TextBoxes, and GetBackgroundColor turns a cell's bgcolor attribute
 * into a colour name that picks a fixed brush.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;


namespace TruCheckUSB
{
    class TranslateHTML
    {
        /// <summary>
        /// Holds the not-yet-parsed tail of the markup; each branch of ExecTranslateHTML cuts off
        /// the tags and text it has handled, so the current position is always the start of this
        /// string.
        /// </summary>
        private string inputString;

		public TranslateHTML()
		{

		}



        /// <summary>
        /// Adds one auto-width column to the grid and fills it top to bottom. Tags are matched
        /// exactly as written, in lower case with no spaces inside, and a tag is only handled when
        /// it sits at the very start of the remaining text.
        /// </summary>
        public void ExecTranslateHTML(Grid grid, string inStr)
        {
            // startRow is the outer row the next block goes into; useTextBox starts false on each
            // call and carries over from one h1 to the tables after it.
            int startRow = 0;
            int rows = 0;
            bool useTextBox = false;

            ColumnDefinition colDef = new ColumnDefinition();
            colDef.Width = new GridLength(1, GridUnitType.Auto);
            grid.ColumnDefinitions.Add(colDef);

            inputString = inStr;

            int colIndex;

            //Figure out how many rows the overall grid will need to have
            while ((colIndex = inputString.IndexOf("<table>")) != -1)
            {
                // Counts every occurrence in the whole string, not only those at top level; for
                // "<h1>A</h1><table>...</table>" this pass and the next together give rows = 2.
                rows++;
                inputString = inputString.Substring(colIndex + "<table>".Length);
            }

            // Restarts from the full input because the counting loop above cut the working copy
            // down.
            inputString = inStr;

            while ((colIndex = inputString.IndexOf("<h1>")) != -1)
            {
                rows++;
                inputString = inputString.Substring(colIndex + "<h1>".Length);
            }

            int index;
            for (index = 0; index < rows; index++)
            {
                // A default RowDefinition has star height, so outer rows share the leftover space
                // unless a long h1 later fixes its row's height.
                grid.RowDefinitions.Add(CreateGridRow());
            }
            inputString = inStr;

            index = 0;
            // Stops at the first position that does not begin with "<table>" or "<h1>", so
            // whitespace or any other text before or between blocks ends the translation and the
            // rest is not rendered.
            while (inputString.Length > 0 && (inputString.StartsWith("<table>", StringComparison.Ordinal) || inputString.StartsWith("<h1>", StringComparison.Ordinal)))
            {
                // IndexOf with a count of 7 looks only at the first seven characters, so this acts
                // as a starts-with test for the tag.
                if (inputString.IndexOf("<table>", 0, 7) != -1)//Set up a grid to put elements in
                {
                    inputString = inputString.Substring("<table>".Length);
                    colIndex = inputString.IndexOf("</table>");
                    // tempStr is the table body up to the first "</table>", used only for
                    // counting; inputString itself is not shortened here.
                    string tempStr = inputString.Substring(0, colIndex);

                    int gridRows = 0;
                    while ((colIndex = tempStr.IndexOf("<tr>")) != -1)
                    {
                        gridRows++;
                        tempStr = tempStr.Substring(colIndex + "<tr>".Length);
                    }
                    colIndex = inputString.IndexOf("</table>");
                    tempStr = inputString.Substring(0, colIndex);
                    while ((colIndex = tempStr.IndexOf("<h2>")) != -1)
                    {
                        gridRows++;
                        tempStr = tempStr.Substring(colIndex + "<h2>".Length);
                    }
                    // Inner rows are one per "<tr>" and one per "<h2>", plus one spare row at the
                    // bottom; for "<table><h2>T</h2><tr><td>a</td><td>b</td></tr></table>"
                    // gridRows is 3.
                    gridRows++; //catch for an h1 in the column

                    colIndex = inputString.IndexOf("</table>");
                    tempStr = inputString.Substring(0, colIndex);
                    int gridCols = 0;
                    int tempColCount = 0;
                    // The column count is the largest number of "<td" openings in any single row;
                    // "<th>" cells are not counted, so a row made only of headers adds no columns.
                    // In the example above gridCols is 2.
                    while ((colIndex = tempStr.IndexOf("<tr>")) != -1)
                    {
                        colIndex = tempStr.IndexOf("</tr>");
                        string tempStr2 = tempStr.Substring(0, colIndex);

                        tempColCount = 0;
                        while ((index = tempStr2.IndexOf("<td")) != -1)
                        {
                            tempColCount++;
                            tempStr2 = tempStr2.Substring(index + "<td".Length);
                        }

                        if (tempColCount > gridCols)
                        {
                            gridCols = tempColCount;
                        }
                        tempStr = tempStr.Substring(colIndex + "</tr>".Length);
                    }
                    tempColCount = gridCols;

                    Grid table = new Grid();
                    table.MinHeight = 0;
                    table.MinWidth = 0;
                    table.VerticalAlignment = VerticalAlignment.Top;
                    table.HorizontalAlignment = HorizontalAlignment.Left;

                    //Create the correct number of rows
                    for (index = 0; index < gridRows; index++)
                    {
                        RowDefinition rowdef = new RowDefinition();
                        if (index == gridRows - 1)
                        {//Create a longer row for the comparison image
                            // The spare last row is fixed at 20 pixels; all rows above it size to
                            // their content.
                            rowdef.Height = new GridLength(20, GridUnitType.Pixel);
                        }
                        else
                        {
                            rowdef.Height = new GridLength(1, GridUnitType.Auto);
                        }
                        table.RowDefinitions.Add(rowdef);
                    }

                    // Caps the width of cell text so long content wraps. With at least one counted
                    // column it becomes 175 and every column is capped at 175; when no "<td" was
                    // found, no columns are added and it stays 150.
                    int ChildWidthLimit = 150;

                    //Create the correct number of columns this grid will need
                    for (index = 0; index < tempColCount; index++)
                    {
                        ColumnDefinition coldef = new ColumnDefinition();
                        coldef.Width = new GridLength(1, GridUnitType.Auto);
                        if (gridCols == 0)
                        {
                            coldef.MaxWidth = 300;
                            ChildWidthLimit = 300;
                        }
                        else
                        {
                            coldef.MaxWidth = 175;
                            ChildWidthLimit = 175;
                        }
                        table.ColumnDefinitions.Add(coldef);
                    }




                    int rowAlloc = 0;
                    //look for a h2 or tr and start processing it
                    while (inputString.IndexOf("</table>", 0, 8) == -1)
                    {
                        // Each pass handles one "<h2>" or "<tr>" at the front of the remaining
                        // text until "</table>" is there, so inside a table these tags must follow
                        // one another directly.
                        if (inputString.IndexOf("<h2>", 0, 4) != -1)
                        { //Deal with a heading row

                            inputString = inputString.Substring("<h2>".Length);
                            colIndex = inputString.IndexOf("</h2>");

                            // The h2 text is everything up to the first "</h2>", shown bold at
                            // size 12 and wrapped at ChildWidthLimit.
                            TextBlock h1 = new TextBlock();
                            h1.Text = inputString.Substring(0, colIndex);
                            h1.TextWrapping = TextWrapping.Wrap;
                            h1.MaxWidth = ChildWidthLimit;
                            h1.FontFamily = new FontFamily("Lucida Console");
                            h1.FontSize = 12;
                            h1.FontWeight = FontWeights.Bold;
                            h1.HorizontalAlignment = HorizontalAlignment.Left;
                            h1.Margin = new Thickness(5);

                            Border border = new Border();
                            border.BorderThickness = new Thickness(1);
                            border.BorderBrush = new SolidColorBrush(Colors.Black);
                            border.Child = h1;
                            table.Children.Add(border);

                            // The heading takes its own inner row and spans every counted column,
                            // or one column when none was counted.
                            Grid.SetRow(border, rowAlloc);
                            Grid.SetColumnSpan(border, Math.Max(1, gridCols));
                            inputString = inputString.Substring(colIndex + "</h2>".Length);
                            rowAlloc++;
                        }
                        else if (inputString.IndexOf("<tr>", 0, 4) != -1)
                        {	//Deal with a row

                            // colNum places each cell in the next column from the left, in the
                            // order the cells appear in the row; it restarts at 0 for every row.
                            inputString = inputString.Substring("<tr>".Length);
                            int colNum = 0;
                            while (inputString.IndexOf("</tr>", 0, 5) == -1)
                            {
                                // The cells inside a row must also follow each other directly,
                                // each starting with "<th>" or "<td".
                                if (inputString.IndexOf("<th>", 0, 4) != -1)
                                {	//Deal with a header
                                    inputString = inputString.Substring("<th>".Length);
                                    colIndex = inputString.IndexOf("</th>");
                                    // After a heading from the list checked further down, headers
                                    // and cells become borderless read-only TextBoxes, which let
                                    // the user select and scroll the text; otherwise plain
                                    // TextBlocks are used.
                                    if (useTextBox)
                                    {
                                        TextBox thHeader = new TextBox();
                                        thHeader.Text = inputString.Substring(0, colIndex);
                                        thHeader.TextWrapping = TextWrapping.Wrap;
                                        thHeader.Margin = new Thickness(4);
                                        thHeader.VerticalAlignment = VerticalAlignment.Center;
                                        thHeader.HorizontalContentAlignment = HorizontalAlignment.Left;
                                        thHeader.BorderThickness = new Thickness(0);
                                        thHeader.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                                        thHeader.MaxWidth = ChildWidthLimit;
                                        thHeader.IsReadOnly = true;
                                        thHeader.FontFamily = new FontFamily("Lucida Console");
                                        thHeader.FontWeight = FontWeights.Bold;
                                        thHeader.FontSize = 12;
                                        thHeader.HorizontalAlignment = HorizontalAlignment.Left;

                                        Border border2 = new Border();
                                        border2.BorderThickness = new Thickness(1);
                                        border2.BorderBrush = new SolidColorBrush(Colors.Black);
                                        border2.Child = thHeader;
                                        table.Children.Add(border2);

                                        Grid.SetRow(border2, rowAlloc);
                                        Grid.SetColumn(border2, colNum);
                                    }
                                    else
                                    {
                                        TextBlock thHeader = new TextBlock();
                                        thHeader.Text = inputString.Substring(0, colIndex);
                                        thHeader.TextWrapping = TextWrapping.Wrap;
                                        thHeader.MaxWidth = ChildWidthLimit;
                                        thHeader.FontFamily = new FontFamily("Lucida Console");
                                        thHeader.FontSize = 12;
                                        thHeader.FontWeight = FontWeights.Bold;
                                        thHeader.HorizontalAlignment = HorizontalAlignment.Left;
                                        thHeader.Margin = new Thickness(5);


                                        Border border = new Border();
                                        border.BorderThickness = new Thickness(1);
                                        border.BorderBrush = new SolidColorBrush(Colors.Black);
                                        border.Child = thHeader;
                                        table.Children.Add(border);

                                        // Overrides the ChildWidthLimit set above, so header text
                                        // in TextBlock mode only wraps past 1000 pixels.
                                        thHeader.MaxWidth = 1000;
                                        Grid.SetRow(border, rowAlloc);
                                        Grid.SetColumn(border, colNum);
                                    }
                                    // Skips past the closing tag using the length of "</td>",
                                    // which has the same five characters as "</th>".
                                    inputString = inputString.Substring(colIndex + "</td>".Length);
                                    colNum++;
                                }
                                else if (inputString.IndexOf("<td", 0, 4) != -1)
                                { //Process a cell with background coloring

                                    // Only "<td" is removed so that any attributes before '>' can
                                    // be read; for "<td>" the '>' is at index 0 and no colour is
                                    // looked up.
                                    inputString = inputString.Substring("<td".Length);

                                    int index2 = inputString.IndexOf('>');
                                    string str = "";
                                    if (index2 > 0)
                                    {
                                        // For ' bgcolor="green"' this yields "green".
                                        str = GetBackgroundColor(inputString.Substring(0, index2));
                                    }

                                    // Moves past the '>' so the cell text runs up to the next
                                    // "</td>".
                                    inputString = inputString.Substring(index2 + 1);
                                    colIndex = inputString.IndexOf("</td>");
                                    if (useTextBox)
                                    {
                                        TextBox textbox = new TextBox();
                                        textbox.Text = inputString.Substring(0, colIndex);
                                        textbox.TextWrapping = TextWrapping.Wrap;
                                        textbox.Margin = new Thickness(4);
                                        textbox.VerticalAlignment = VerticalAlignment.Center;
                                        textbox.BorderThickness = new Thickness(0);
                                        textbox.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                                        textbox.MaxWidth = ChildWidthLimit;
                                        textbox.IsReadOnly = true;
                                        textbox.TextWrapping = TextWrapping.Wrap;
                                        textbox.FontFamily = new FontFamily("Lucida Console");
                                        textbox.FontSize = 12;
                                        textbox.HorizontalAlignment = HorizontalAlignment.Left;

                                        // An empty colour name leaves the background unset; a
                                        // recognised name gets a fixed opaque brush, and any other
                                        // name gets a transparent one.
                                        if (str != "")
                                        {
                                            if (str == "green")
                                            {
                                                textbox.Background = new SolidColorBrush(Color.FromArgb(255, 19, 210, 50));
                                            }
                                            else if (str == "yellowgreen")
                                            {
                                                textbox.Background = new SolidColorBrush(Color.FromArgb(255, 137, 226, 50));
                                            }
                                            else if (str == "yellow")
                                            {
                                                textbox.Background = new SolidColorBrush(Color.FromArgb(255, 255, 255, 0));
                                            }
                                            else if (str == "redorange")
                                            {
                                                textbox.Background = new SolidColorBrush(Color.FromArgb(255, 255, 64, 96));
                                            }
                                            else if (str == "red")
                                            {
                                                textbox.Background = new SolidColorBrush(Color.FromArgb(255, 255, 50, 50));
                                            }
                                            else
                                            {
                                                textbox.Background = new SolidColorBrush(Colors.Transparent);
                                            }
                                        }

                                        Border border = new Border();
                                        border.BorderThickness = new Thickness(1);
                                        border.BorderBrush = new SolidColorBrush(Colors.Black);
                                        border.Child = textbox;
                                        table.Children.Add(border);

                                        Grid.SetRow(border, rowAlloc);
                                        Grid.SetColumn(border, colNum);
                                    }
                                    else
                                    {
                                        // Same layout and colour mapping as the TextBox branch,
                                        // but as a TextBlock with a 5-pixel margin.
                                        TextBlock textblock = new TextBlock();
                                        textblock.Text = inputString.Substring(0, colIndex);
                                        textblock.TextWrapping = TextWrapping.Wrap;
                                        textblock.MaxWidth = ChildWidthLimit;
                                        textblock.FontFamily = new FontFamily("Lucida Console");
                                        textblock.FontSize = 12;
                                        textblock.MaxWidth = ChildWidthLimit;
                                        textblock.HorizontalAlignment = HorizontalAlignment.Left;
                                        textblock.Margin = new Thickness(5);


                                        if (str != "")
                                        {
                                            if (str == "green")
                                            {
                                                textblock.Background = new SolidColorBrush(Color.FromArgb(255, 19, 210, 50));
                                            }
                                            else if (str == "yellowgreen")
                                            {
                                                textblock.Background = new SolidColorBrush(Color.FromArgb(255, 137, 226, 50));
                                            }
                                            else if (str == "yellow")
                                            {
                                                textblock.Background = new SolidColorBrush(Color.FromArgb(255, 255, 255, 0));
                                            }
                                            else if (str == "redorange")
                                            {
                                                textblock.Background = new SolidColorBrush(Color.FromArgb(255, 255, 64, 96));
                                            }
                                            else if (str == "red")
                                            {
                                                textblock.Background = new SolidColorBrush(Color.FromArgb(255, 255, 50, 50));
                                            }
                                            else
                                            {
                                                textblock.Background = new SolidColorBrush(Colors.Transparent);
                                            }
                                        }

                                        Border border = new Border();
                                        border.BorderThickness = new Thickness(1);
                                        border.BorderBrush = new SolidColorBrush(Colors.Black);
                                        border.Child = textblock;
                                        table.Children.Add(border);

                                        Grid.SetRow(border, rowAlloc);
                                        Grid.SetColumn(border, colNum);
                                    }
                                    inputString = inputString.Substring(colIndex + "</td>".Length);
                                    colNum++;
                                }

                            }
                            // rowAlloc moves down once per "<tr>" and once per "<h2>", matching
                            // the counts that sized the grid, so the spare last row stays unused.
                            rowAlloc++;
                            // Drops "</tr>" so the loop finds the next "<h2>", "<tr>" or
                            // "</table>" at the front.
                            inputString = inputString.Substring("</tr>".Length);
                        }

                    }

                    // Drops the closing tag so the outer loop finds the next block at the front.
                    inputString = inputString.Substring("</table>".Length);

                    grid.Children.Add(table);
                    // Each table fills the next outer row, in the single outer column.
                    Grid.SetRow(table, startRow);
                    Grid.SetColumn(table, 0);

                    startRow++;
                }
                else if (inputString.IndexOf("<h1>", 0, 4) != -1)
                {
                    inputString = inputString.Substring("<h1>".Length);
                    // The heading text runs up to the first "</h1>" and is shown bold at size 13.
                    colIndex = inputString.IndexOf("</h1>");
                    TextBlock h1 = new TextBlock();
                    String tempStr = inputString.Substring(0, colIndex);
                    h1.Text = tempStr;
                    h1.TextWrapping = TextWrapping.Wrap;
                    h1.FontFamily = new FontFamily("Lucida Console");
                    h1.FontSize = 13;
                    h1.FontWeight = FontWeights.Bold;
                    // Heading height is capped at 150 pixels, on both the TextBlock and its Label.
                    h1.MaxHeight = 150;

                    // Headings longer than 100 characters are fixed at 450 pixels wide so they
                    // wrap, and their outer row gets a fixed height of 300 pixels.
                    if (tempStr.Length > 100)
                    {
                        h1.Width = 450;
                    }

                    Label label = new Label();
                    label.Content = h1;

                    label.MaxHeight = 150;
                    // These exact titles switch the tables that follow to TextBox cells; any other
                    // h1 switches them back to TextBlocks.
                    if (h1.Text == "Data" || h1.Text == "ASCII Values" ||
                        h1.Text == "Modulation Values" || h1.Text == "Data Matrix Codewords" ||
                        h1.Text == "Aztec Codewords" || h1.Text == "QR Codewords")
                    {
                        useTextBox = true;
                    }
                    else
                    {
                        useTextBox = false;
                    }
                    grid.Children.Add(label);
                    Grid.SetRow(label, startRow);
                    if (tempStr.Length > 100)
                    {
                        // Indexes the outer rows by startRow, so it relies on the counting pass
                        // having added at least startRow + 1 rows.
                        grid.RowDefinitions[startRow].Height = new GridLength(300);
                    }
                    Grid.SetColumn(label, 0);
                    startRow++;
                    inputString = inputString.Substring(colIndex + "</h1>".Length);
                }
            }
        }

        /// <summary>
        /// Returns a RowDefinition with default settings, which in WPF means a height of one star.
        /// </summary>
        private RowDefinition CreateGridRow()
        {
            RowDefinition newRow = new RowDefinition();
            return newRow;
        }

        /// <summary>
        /// Returns the text between the first pair of double quotes after "bgcolor" in a cell's
        /// attribute text. The attribute must be present and its value quoted with double quotes;
        /// for ' bgcolor="red" align="left"' the result is "red".
        /// </summary>
        private string GetBackgroundColor(string str)
        {
            string color = "";
            string tempStr;

            int index = str.IndexOf("bgcolor");
            tempStr = str.Substring(index);
            index = tempStr.IndexOf("\"");
            tempStr = tempStr.Substring(index + "\"".Length);

            index = tempStr.IndexOf("\"");
            color = tempStr.Substring(0, index);

            return color;
        }


    }
}
