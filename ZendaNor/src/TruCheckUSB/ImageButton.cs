using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace TruCheckUSB
{
    /// <summary>
    /// A toolbar button that stays checked or unchecked: each click flips IsChecked, and it shows
    /// PressedImage while checked and NormalImage otherwise (paths of the application's resources).
    /// ButtonIndex tells the buttons of one Click handler apart.
    /// </summary>
    public class ImageButton : Button
    {
        /// <summary>
        /// All three properties share ImageChanged, so toggling IsChecked or changing either image
        /// path rebuilds Content straight away.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty =
            DependencyProperty.Register("IsChecked", typeof(bool), typeof(ImageButton), new FrameworkPropertyMetadata(false, ImageChanged));

        public static readonly DependencyProperty NormalImageProperty =
            DependencyProperty.Register("NormalImage", typeof(string), typeof(ImageButton), new FrameworkPropertyMetadata(null, ImageChanged));

        public static readonly DependencyProperty PressedImageProperty =
            DependencyProperty.Register("PressedImage", typeof(string), typeof(ImageButton), new FrameworkPropertyMetadata(null, ImageChanged));

        public int ButtonIndex { get; set; }

        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        public string NormalImage
        {
            get { return (string)GetValue(NormalImageProperty); }
            set { SetValue(NormalImageProperty, value); }
        }

        public string PressedImage
        {
            get { return (string)GetValue(PressedImageProperty); }
            set { SetValue(PressedImageProperty, value); }
        }

        protected override void OnClick()
        {
            // IsChecked flips before base.OnClick raises Click, so Click handlers already see the
            // new state.
            IsChecked = !IsChecked;
            base.OnClick();
        }

        private static void ImageChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ImageButton button = (ImageButton)sender;
            // A checked button with no PressedImage falls back to NormalImage. When both paths are
            // null, Content is left as it was.
            string path = button.IsChecked && button.PressedImage != null ? button.PressedImage : button.NormalImage;
            if (path != null)
                button.Content = new Image { Source = new BitmapImage(new Uri("pack://application:,,,/" + path)), Width = 24, Height = 24 };
        }
    }
}
