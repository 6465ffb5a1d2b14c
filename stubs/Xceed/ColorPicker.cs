// Stand-in for Xceed.Wpf.Toolkit.ColorPicker (Xceed Extended WPF Toolkit, not served here): a drop-down list of the
// named WPF colours, each shown as a swatch and its name. SelectedColor (Color?) is a dependency property, two-way by
// default; each change raises SelectedColorChanged. A colour that has no name is added to the list as #AARRGGBB.
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Xceed.Wpf.Toolkit
{
    public class ColorPicker : ContentControl
    {
        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register(
            nameof(SelectedColor), typeof(Color?), typeof(ColorPicker),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedColorPropertyChanged));

        public static readonly RoutedEvent SelectedColorChangedEvent = EventManager.RegisterRoutedEvent(
            nameof(SelectedColorChanged), RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<Color?>), typeof(ColorPicker));

        private readonly ComboBox _colors = new ComboBox();

        public ColorPicker()
        {
            foreach (PropertyInfo property in typeof(Colors).GetProperties(BindingFlags.Public | BindingFlags.Static))
            {
                _colors.Items.Add(CreateItem((Color)property.GetValue(null), property.Name));
            }
            _colors.SelectionChanged += Colors_SelectionChanged;
            Content = _colors;
        }

        public Color? SelectedColor
        {
            get { return (Color?)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        public event RoutedPropertyChangedEventHandler<Color?> SelectedColorChanged
        {
            add { AddHandler(SelectedColorChangedEvent, value); }
            remove { RemoveHandler(SelectedColorChangedEvent, value); }
        }

        private static ComboBoxItem CreateItem(Color color, string name)
        {
            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(new Rectangle { Width = 16, Height = 12, Margin = new Thickness(0, 0, 4, 0), Fill = new SolidColorBrush(color), Stroke = Brushes.Gray });
            panel.Children.Add(new TextBlock { Text = name });
            return new ComboBoxItem { Content = panel, Tag = color };
        }

        private void Colors_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The list's own selection event stays inside the picker; SelectedColorChanged is the picker's event.
            e.Handled = true;
            if (_colors.SelectedItem is ComboBoxItem item)
            {
                SelectedColor = (Color)item.Tag;
            }
        }

        private static void OnSelectedColorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var picker = (ColorPicker)d;
            picker.ShowColor((Color?)e.NewValue);
            picker.RaiseEvent(new RoutedPropertyChangedEventArgs<Color?>((Color?)e.OldValue, (Color?)e.NewValue, SelectedColorChangedEvent));
        }

        private void ShowColor(Color? color)
        {
            if (color == null)
            {
                _colors.SelectedItem = null;
                return;
            }
            // Colours with two names (Aqua/Cyan) keep the one the user picked.
            if (_colors.SelectedItem is ComboBoxItem selected && (Color)selected.Tag == color.Value)
            {
                return;
            }
            foreach (ComboBoxItem item in _colors.Items)
            {
                if ((Color)item.Tag == color.Value)
                {
                    _colors.SelectedItem = item;
                    return;
                }
            }
            ComboBoxItem custom = CreateItem(color.Value, color.Value.ToString());
            _colors.Items.Add(custom);
            _colors.SelectedItem = custom;
        }
    }
}
