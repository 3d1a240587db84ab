/*
 * Renders one area's module readings as a read-only grid of small text boxes inside primaryBorder.
 * UpdateModulationGrid fetches the area's properties from the core object, which must first be
 * supplied through TCCoreObj. It then builds a fresh Grid with a label row and column, a spacer,
 * and one cell per valid module. GetColorFromGrade maps each module's grade to a base colour,
 * which is then blended toward black or white depending on whether the module is black.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace TruCheckUSB
{
    /// <summary>
    /// Interaction logic for ModulationGrid.xaml
    /// </summary>
    public partial class ModulationGrid : UserControl
    {
        /// <summary>
        /// Side length of the square module array, so the module list is read as 54 × 54 = 2916
        /// entries.
        /// </summary>
        private const int MODULATION_GRID_COLS = 54;
        private const int GRID_CELL_SPACING = 6;

        private TruCheckCoreManaged.TcCoreManaged tcObj;
        private ZendaNor control;
        internal TruCheckCoreManaged.TcCoreManaged TCCoreObj { set { tcObj = value; } }
        /// <summary>
        /// Properties of the last area requested; each UpdateModulationGrid call replaces them.
        /// </summary>
        TruCheckCoreManaged.SRPAreaPropertiesManaged areaProperties;

        public ModulationGrid( ZendaNor con )
        {
            control = con;
            InitializeComponent();
        }

        public void UpdateModulationGrid( int areaIndex )
        {
            // These bound the valid modules. The minimums start at 54 and the maximums at 0, so
            // when no module is valid the label loops below run zero times.
            int rightMost = 0, bottomMost = 0;
            int leftMost = MODULATION_GRID_COLS, topMost = MODULATION_GRID_COLS;
            Grid newModGrid = new Grid();
            newModGrid.Children.Clear();
            newModGrid.RowDefinitions.Clear();
            newModGrid.ColumnDefinitions.Clear();

            areaProperties = tcObj.GetAreaProperties( areaIndex );
            // The area becomes current before the null check. A null result therefore still
            // switches the core's area, while the previously shown grid stays in primaryBorder.
            tcObj.SetCurrentArea( areaIndex );
            if( null == areaProperties )
                return;

            // Row 0 and column 0 hold the index labels, and row 1 and column 1 are 6-pixel
            // spacers, which is why module cells are placed at offset +2.
            newModGrid.RowDefinitions.Add( new RowDefinition { Height = GridLength.Auto } );
            newModGrid.RowDefinitions.Add( new RowDefinition { Height = new GridLength( GRID_CELL_SPACING ) } );
            newModGrid.ColumnDefinitions.Add( new ColumnDefinition { Width = GridLength.Auto } );
            newModGrid.ColumnDefinitions.Add( new ColumnDefinition { Width = new GridLength( GRID_CELL_SPACING ) } );

            for( int i = 0; i < MODULATION_GRID_COLS; ++i )
            {
                newModGrid.RowDefinitions.Add( new RowDefinition { Height = GridLength.Auto } );
                for( int j = 0; j < MODULATION_GRID_COLS; ++j )
                {
                    // Columns are added only during the first pass of the outer loop, so each of
                    // the 54 columns is created once.
                    if( i == 0 )
                        newModGrid.ColumnDefinitions.Add( new ColumnDefinition { Width = GridLength.Auto } );
                    // In this loop j steps by 54, so i=3, j=2 reads entry 3 + 2*54 = 111.
                    if( areaProperties.module[i + j * MODULATION_GRID_COLS].isValid )
                    {
                        TextBox tb = new TextBox();

                        double blackColorOverlayAlpha = 0.50;
                        if( i > rightMost )
                            rightMost = i;
                        if( j > bottomMost )
                            bottomMost = j;
                        if( i < leftMost )
                            leftMost = i;
                        if( j < topMost )
                            topMost = j;

                        // Values of 100 or more have three digits, so they get the smaller font to
                        // fit the 19-pixel-wide box.
                        if( areaProperties.module[i + j * MODULATION_GRID_COLS].mod >= 100 )
                        {
                            tb.Text = Convert.ToString( areaProperties.module[i + j * MODULATION_GRID_COLS].mod );
                            tb.FontSize = 7;
                        }
                        else
                        {
                            tb.Text = Convert.ToString( areaProperties.module[i + j * MODULATION_GRID_COLS].mod );
                            tb.FontSize = 9;
                        }

                        Color bgColor = GetColorFromGrade( areaProperties.module[i + j * MODULATION_GRID_COLS].modGrade );
                        // Black modules blend 70% grade colour with 30% black and use white text.
                        // Other modules blend 50% grade colour with 50% white and use black text.
                        // For grade 2 (255,255,0) on a light module, blue becomes 0.5*0 + 0.5*255
                        // = 127.5, which the byte cast truncates to 127.
                        if( areaProperties.module[i + j * MODULATION_GRID_COLS].isBlack )
                        {
                            blackColorOverlayAlpha = 0.7;
                            Color overlayColor = Color.FromArgb( 255, 0, 0, 0 );

                            overlayColor = Color.FromArgb( (byte) ( blackColorOverlayAlpha * bgColor.A + ( 1 - blackColorOverlayAlpha ) * overlayColor.A ),
                                                           (byte) ( blackColorOverlayAlpha * bgColor.R + ( 1 - blackColorOverlayAlpha ) * overlayColor.R ),
                                                           (byte) ( blackColorOverlayAlpha * bgColor.G + ( 1 - blackColorOverlayAlpha ) * overlayColor.G ),
                                                           (byte) ( blackColorOverlayAlpha * bgColor.B + ( 1 - blackColorOverlayAlpha ) * overlayColor.B ) );

                            tb.Background = new SolidColorBrush( overlayColor );
                            tb.Foreground = new SolidColorBrush( Color.FromArgb( 255, 255, 255, 255 ) );
                        }
                        else
                        {
                            blackColorOverlayAlpha = 0.5;
                            Color overlayColor = Color.FromArgb( 255, 255, 255, 255 );

                            overlayColor = Color.FromArgb( (byte) ( blackColorOverlayAlpha * bgColor.A + ( 1 - blackColorOverlayAlpha ) * overlayColor.A ),
                                                           (byte) ( blackColorOverlayAlpha * bgColor.R + ( 1 - blackColorOverlayAlpha ) * overlayColor.R ),
                                                           (byte) ( blackColorOverlayAlpha * bgColor.G + ( 1 - blackColorOverlayAlpha ) * overlayColor.G ),
                                                           (byte) ( blackColorOverlayAlpha * bgColor.B + ( 1 - blackColorOverlayAlpha ) * overlayColor.B ) );

                            tb.Background = new SolidColorBrush( overlayColor );
                            tb.Foreground = new SolidColorBrush( Color.FromArgb( 255, 0, 0, 0 ) );
                        }

                        // Labels are shifted by moduleGridOffset, so with an offset of 2 the cell
                        // at i=0 reads as row -2.
                        tb.ToolTip = "Row: " + Convert.ToString( i - areaProperties.moduleGridOffset ) + "\nCol: " + Convert.ToString( j - areaProperties.moduleGridOffset );
                        tb.IsReadOnly = true;
                        tb.Width = 19;
                        tb.TextAlignment = TextAlignment.Center;
                        newModGrid.Children.Add( tb );
                        Grid.SetRow( tb, i + 2 );
                        Grid.SetColumn( tb, j + 2 );
                    }
                }
            }

            // Row labels go in column 0 for every row between the extremes, including rows that
            // have no valid module.
            for( int i = leftMost; i <= rightMost; i++ )
            {
                TextBox tb = new TextBox();
                tb.Text = Convert.ToString( i - areaProperties.moduleGridOffset );
                tb.IsReadOnly = true;
                tb.Width = 19;
                // Labels of -10 or lower are three characters wide and get the smaller font.
                if( ( i - areaProperties.moduleGridOffset ) <= -10 )
                    tb.FontSize = 7;
                else
                    tb.FontSize = 9;

                tb.TextAlignment = TextAlignment.Center;
                newModGrid.Children.Add( tb );
                Grid.SetRow( tb, i + 2 );
                Grid.SetColumn( tb, 0 );
            }
            // Column labels fill row 0 across the tracked column range, mirroring the row labels
            // above.
            for( int i = topMost; i <= bottomMost; i++ )
            {
                TextBox tb = new TextBox();
                tb.Text = Convert.ToString( i - areaProperties.moduleGridOffset );
                tb.IsReadOnly = true;
                tb.Width = 19;
                if( ( i - areaProperties.moduleGridOffset ) <= -10 )
                    tb.FontSize = 7;
                else
                    tb.FontSize = 9;

                tb.TextAlignment = TextAlignment.Center;
                newModGrid.Children.Add( tb );
                Grid.SetRow( tb, 0 );
                Grid.SetColumn( tb, i + 2 );
            }

            // The finished grid replaces whatever the border showed before.
            primaryBorder.Child = newModGrid;
        }

        /// <summary>
        /// Grades 4 and -1 return the same colour; any grade outside -1 to 4 falls through to
        /// Purple.
        /// </summary>
        private static Color GetColorFromGrade( int grade )
        {
            switch( grade )
            {
                case 4:
                    return System.Windows.Media.Color.FromArgb( 255, 19, 210, 50 );
                case 3:
                    return System.Windows.Media.Color.FromArgb( 255, 105, 226, 50 );
                case 2:
                    return System.Windows.Media.Color.FromArgb( 255, 255, 255, 0 );
                case 1:
                    return System.Windows.Media.Color.FromArgb( 255, 255, 64, 96 );
                case 0:
                    return System.Windows.Media.Color.FromArgb( 255, 255, 50, 50 );
                case -1:
                    return System.Windows.Media.Color.FromArgb( 255, 19, 210, 50 );
            }
            return System.Windows.Media.Colors.Purple;
        }
    }
}
