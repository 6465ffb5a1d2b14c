// Stand-in for Xceed.Wpf.Toolkit.WatermarkPasswordBox (Xceed Extended WPF Toolkit, not served here): a WPF PasswordBox
// with the Watermark shown over it while it is empty. Password reads and sets the password; each change raises
// PasswordChanged (the PasswordBox's routed event, owned here too, so a handler on this control gets it with this
// control as the sender).
using System.Windows;
using System.Windows.Controls;

namespace Xceed.Wpf.Toolkit
{
    public class WatermarkPasswordBox : ContentControl
    {
        public static readonly DependencyProperty WatermarkProperty = DependencyProperty.Register(
            nameof(Watermark), typeof(object), typeof(WatermarkPasswordBox), new PropertyMetadata(null, OnWatermarkPropertyChanged));

        public static readonly RoutedEvent PasswordChangedEvent = PasswordBox.PasswordChangedEvent.AddOwner(typeof(WatermarkPasswordBox));

        private readonly PasswordBox _passwordBox = new PasswordBox();
        private readonly ContentControl _watermark = new ContentControl
        {
            IsHitTestVisible = false,
            Focusable = false,
            Opacity = 0.5,
            Margin = new Thickness(3, 0, 0, 0),
            VerticalAlignment = VerticalAlignment.Center
        };

        public WatermarkPasswordBox()
        {
            Focusable = false;
            IsTabStop = false;
            _passwordBox.PasswordChanged += (sender, e) => ShowWatermark();
            var grid = new Grid();
            grid.Children.Add(_passwordBox);
            grid.Children.Add(_watermark);
            Content = grid;
            ShowWatermark();
        }

        public string Password
        {
            get { return _passwordBox.Password; }
            set { _passwordBox.Password = value; }
        }

        /// <summary>What is shown while no password is typed.</summary>
        public object Watermark
        {
            get { return GetValue(WatermarkProperty); }
            set { SetValue(WatermarkProperty, value); }
        }

        public event RoutedEventHandler PasswordChanged
        {
            add { AddHandler(PasswordChangedEvent, value); }
            remove { RemoveHandler(PasswordChangedEvent, value); }
        }

        private void ShowWatermark()
        {
            _watermark.Visibility = _passwordBox.Password.Length == 0 ? Visibility.Visible : Visibility.Collapsed;
        }

        private static void OnWatermarkPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((WatermarkPasswordBox)d)._watermark.Content = e.NewValue;
        }
    }
}
