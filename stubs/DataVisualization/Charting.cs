// Stand-in for the WPF Toolkit's chart (System.Windows.Controls.DataVisualization.Charting; the
// toolkit is not served here). A Chart shows its title above its series. A ColumnSeries draws one
// plain column for each item of its ItemsSource, as tall as the item's dependent value against the
// largest one, labelled with its independent value; DataPointStyle styles the columns, each with its
// item as DataContext (for example Background="{Binding barColor}").
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Markup;
using System.Windows.Media;

namespace System.Windows.Controls.DataVisualization.Charting
{
    [ContentProperty("Series")]
    public class Chart : ContentControl
    {
        private readonly TextBlock title = new TextBlock { HorizontalAlignment = HorizontalAlignment.Center, FontWeight = FontWeights.Bold };
        private readonly Grid plotArea = new Grid();

        public Chart()
        {
            Series = new ObservableCollection<ColumnSeries>();
            Series.CollectionChanged += (s, e) =>
            {
                plotArea.Children.Clear();
                foreach (ColumnSeries series in Series)
                    plotArea.Children.Add(series);
            };
            DockPanel panel = new DockPanel();
            DockPanel.SetDock(title, Dock.Top);
            panel.Children.Add(title);
            panel.Children.Add(plotArea);
            Content = panel;
        }

        public ObservableCollection<ColumnSeries> Series { get; private set; }

        public object Title
        {
            get { return title.Text; }
            set { title.Text = Convert.ToString(value); }
        }
    }

    public class ColumnSeries : Grid
    {
        private IEnumerable itemsSource;

        public string IndependentValuePath { get; set; }

        public string DependentValuePath { get; set; }

        public Style DataPointStyle { get; set; }

        public IEnumerable ItemsSource
        {
            get { return itemsSource; }
            set
            {
                itemsSource = value;
                Draw();
            }
        }

        private void Draw()
        {
            Children.Clear();
            ColumnDefinitions.Clear();
            if (itemsSource == null)
                return;
            object[] items = itemsSource.Cast<object>().ToArray();
            double max = items.Select(item => Convert.ToDouble(ValueAt(item, DependentValuePath))).DefaultIfEmpty(0).Max();
            for (int i = 0; i < items.Length; i++)
            {
                double value = Convert.ToDouble(ValueAt(items[i], DependentValuePath));
                Grid cell = new Grid { Margin = new Thickness(4, 0, 4, 0) };
                cell.RowDefinitions.Add(new RowDefinition { Height = new GridLength(max - value, GridUnitType.Star) });
                cell.RowDefinitions.Add(new RowDefinition { Height = new GridLength(value, GridUnitType.Star) });
                cell.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                ColumnDataPoint point = new ColumnDataPoint { DataContext = items[i], Style = DataPointStyle };
                SetRow(point, 1);
                cell.Children.Add(point);
                TextBlock label = new TextBlock { Text = Convert.ToString(ValueAt(items[i], IndependentValuePath)), HorizontalAlignment = HorizontalAlignment.Center };
                SetRow(label, 2);
                cell.Children.Add(label);
                ColumnDefinitions.Add(new ColumnDefinition());
                SetColumn(cell, i);
                Children.Add(cell);
            }
        }

        // A path names a property of the item; without one the item itself is the value.
        private static object ValueAt(object item, string path)
        {
            if (string.IsNullOrEmpty(path))
                return item;
            PropertyDescriptor property = TypeDescriptor.GetProperties(item)[path];
            return property == null ? null : property.GetValue(item);
        }
    }

    public class ColumnDataPoint : Border
    {
        static ColumnDataPoint()
        {
            BackgroundProperty.OverrideMetadata(typeof(ColumnDataPoint), new FrameworkPropertyMetadata(Brushes.SteelBlue));
        }
    }
}
