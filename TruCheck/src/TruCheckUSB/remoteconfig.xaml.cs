/*
 * Builds an edit form by reflection over the public properties of a configuration object: one
 * label and one text box per property, in grid rows, with the text boxes queued in property order.
 * Save walks the properties again in the same order, dequeues a box for each Int32 or String
 * property, and writes the converted text back into the same object. Cancel closes with a false
 * result without touching the object.
 */
namespace TruCheckUSB
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Reflection;

    /// <summary>
    /// Allows the user to modify the remote configuration object.
    /// </summary>
    public partial class RemoteConfig : Window
    {
        /// <summary>
        /// Text boxes in the order their properties were listed, used by Save to pair each property
        /// with its input.
        /// </summary>
        private Queue<TextBox> inputQueue;

        public RemoteConfiguration remoteConfig { get; set; }

        public RemoteConfig()
        {
            this.inputQueue = new Queue<TextBox>();
            this.remoteConfig = null;
            this.InitializeComponent();
        }

        /// <summary>
        /// Resets the ui with the given remote configuration object.
        /// </summary>
        public bool? ShowDialog(RemoteConfiguration remConfig)
        {
            int rowIndex = 0;
            // Save pairs inputs with properties by position, so it relies on GetProperties
            // returning the same order both times.
            PropertyInfo[] propertyArray = remConfig.GetType().GetProperties();

            remoteConfig = remConfig;

            // Grid rows are rebuilt for each showing, one row per property.
            this.uiGrid.RowDefinitions.Clear();

            foreach (PropertyInfo properties in propertyArray)
            {
                this.uiGrid.RowDefinitions.Add(new RowDefinition());

                TextBlock textBlock = new TextBlock();
                Grid.SetRow(textBlock, rowIndex);
                Grid.SetColumn(textBlock, 0);
                textBlock.Text = properties.Name;
                textBlock.Margin = new Thickness(4);

                TextBox textBox = new TextBox();
                Grid.SetRow(textBox, rowIndex++);
                Grid.SetColumn(textBox, 1);
                textBox.Name = properties.Name;
                textBox.Margin = new Thickness(4);

                Object tmpObj = properties.GetValue(remoteConfig, null);
                // ToString is called on the current value, so a property holding null throws here.
                textBox.Text = tmpObj.ToString();

                this.inputQueue.Enqueue(textBox);

                this.uiGrid.Children.Add(textBlock);
                this.uiGrid.Children.Add(textBox);
            }

            return base.ShowDialog();
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                PropertyInfo[] propertyArray = remoteConfig.GetType().GetProperties();
                // A copy is dequeued so the original queue stays intact if Save fails and the user
                // tries again.
                Queue<TextBox> pendingInputs = new Queue<TextBox>(this.inputQueue);

                foreach (PropertyInfo properties in propertyArray)
                {
                    // Only Int32 and String properties are written back. Properties of other types
                    // keep their values.
                    switch (properties.PropertyType.Name)
                    {
                        case "Int32":
                            // Text such as "12a" makes Convert.ToInt32 throw FormatException,
                            // which the catch below shows. Properties set before that point keep
                            // their new values.
                            properties.SetValue(remoteConfig, Convert.ToInt32(pendingInputs.Dequeue().Text), null);
                            break;
                        case "String":
                            properties.SetValue(remoteConfig, pendingInputs.Dequeue().Text, null);
                            break;
                    }
                }

                // Reached only after every property has been assigned.
                base.DialogResult = true;
                base.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            base.DialogResult = false;
            base.Close();
        }
    }
}
