using MITEVEX.Lang;
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace MITEVEX.WPF.Controls
{
    /// <summary>
    /// Interaction logic for NumericUpDown.xaml
    /// </summary>
    public partial class NumericUpDown : UserControl
    {
        #region Members

        /// <summary>
        /// Minimum value for the NumericUpDown
        /// </summary>
        private decimal _min;

        /// <summary>
        /// Maximum value for the NumericUpDown
        /// </summary>
        private decimal _max;

        /// <summary>
        /// Decimal places for the Value
        /// </summary>
        private int _decPlaces;

        /// <summary>
        /// Increment for Plus & Minus Button
        /// </summary>
        private decimal _increment;

        /// <summary>
        /// Dependency Property for Value
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(decimal), typeof(NumericUpDown),
                new PropertyMetadata(decimal.MinValue, ValueChangedCallback));

        /// <summary>
        /// Dependency Property for Minimum
        /// </summary>
        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register("Minimum", typeof(decimal), typeof(NumericUpDown),
                new PropertyMetadata(decimal.MinValue, MinChangedCallback));

        /// <summary>
        /// Dependency Property for Maximum
        /// </summary>
        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register("Maximum", typeof(decimal), typeof(NumericUpDown),
                new PropertyMetadata(decimal.MaxValue, MaxChangedCallback));

        #endregion

        #region Properties

        /// <summary>
        /// Minimum value for the NumericUpDown
        /// </summary>
        /// <value>The minimum.</value>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public decimal Minimum
        {
            get { return _min; }
            set
            {
                _min = value;
            }
        }

        /// <summary>
        /// Maximum value for the NumericUpDown
        /// </summary>
        /// <value>The maximum.</value>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public decimal Maximum
        {
            get { return _max; }
            set
            {
                _max = value;
            }
        }

        /// <summary>
        /// Decimal places for the Value
        /// </summary>
        /// <value>The dec places.</value>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int DecimalPlaces { get { return _decPlaces; } set { _decPlaces = value; } }

        /// <summary>
        /// Increment for Plus & Minus Button
        /// </summary>
        /// <value>The increment.</value>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public decimal Increment { get { return _increment; } set { _increment = value; } }

        /// <summary>
        /// Gets or sets a value indicating whether [read only].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [read only]; otherwise, <c>false</c>.
        /// </value>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool ReadOnly { get { return txtNum.IsReadOnly; } set { txtNum.IsReadOnly = value; } }

        /// <summary>
        /// Callback for Value DP
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void ValueChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            decimal NewValue = (decimal)e.NewValue;

            if (!(sender is NumericUpDown))
            {
                return;
            }

            NumericUpDown n = (NumericUpDown)sender;

            if (NewValue < n.Minimum)
            {
                NewValue = n.Minimum;
            }

            if (NewValue > n.Maximum)
            {
                NewValue = n.Maximum;
            }

            n.txtNum.Text = MITEVEX.Lang.NumUtils.Stored(NewValue, n.DecimalPlaces, MITEVEX.Lang.Core.LanguageManager.Instance.Culture.Name);

            if (n.Value != NewValue)
            {
                n.Value = NewValue;
            }
        }

        /// <summary>
        /// Callback for Min DP
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void MinChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            decimal NewValue = (decimal)e.NewValue;

            if (!(sender is NumericUpDown))
            {
                return;
            }

            NumericUpDown n = (NumericUpDown)sender;

            if (n.Minimum != NewValue)
            {
                n.Minimum = NewValue;
            }
        }

        /// <summary>
        /// Callback for Max DP
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void MaxChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            decimal NewValue = (decimal)e.NewValue;

            if (!(sender is NumericUpDown))
            {
                return;
            }

            NumericUpDown n = (NumericUpDown)sender;

            if (n.Maximum != NewValue)
            {
                n.Maximum = NewValue;
            }
        }

        /// <summary>
        /// CLR Accessors for DP
        /// </summary>
        /// <value>The value.</value>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public decimal Value
        {
            get { return (decimal)this.GetValue(ValueProperty); }

            set
            {
                this.SetValue(ValueProperty, value);

                txtNum.Text = MITEVEX.Lang.NumUtils.Stored(Value, DecimalPlaces, MITEVEX.Lang.Core.LanguageManager.Instance.Culture.Name);
            }
        }
        #endregion

        #region Events

        /// <summary>
        /// Event thats raised when the the value was changed.
        /// </summary>
        /// <value>The num changed.</value>
        public event EventHandler NumChanged;

        #endregion

        /// <summary>
        /// Constructor to set default properties
        /// </summary>
        public NumericUpDown()
        {
            // Required to initialize variables
            InitializeComponent();

            this.Minimum = Decimal.MinValue;
            this.Maximum = Decimal.MaxValue;
            this.DecimalPlaces = 0;
            this.Increment = Decimal.One;
            this.ReadOnly = false;
        }

        /// <summary>
        /// Occurs when [text changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="TextChangedEventArgs"/> instance containing the event data.</param>
        private void textChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // unsubscribe to avoid infinite loops
                txtNum.TextChanged -= textChanged;

                string s = txtNum.Text;
                if (string.IsNullOrEmpty(s))
                {
                    return;
                }

                int? dotPos = null;   // to track '.' if any
                string final = ""; // final string to store the allowed components

                for (int i = 0; i < s.Length; i++)
                {
                    if (DecimalPlaces > 0 && dotPos != null && (final.Length - dotPos) >= DecimalPlaces)
                    {
                        break;
                    }

                    if ((s[i] >= '0' && s[i] <= '9') || s[i] == '-')
                    {
                        final += s[i];
                    }
                    else if (s[i].ToString() == MITEVEX.Lang.Core.LanguageManager.Instance.DecimalSeparator && DecimalPlaces > 0 && !final.Contains(MITEVEX.Lang.Core.LanguageManager.Instance.DecimalSeparator))
                    {
                        final += s[i];
                        dotPos = final.Length;
                    }
                }
                txtNum.Text = final;

                // the value follows the typed number, so that a listener of NumChanged reads it
                if (MITEVEX.Lang.NumUtils.ToDecimal(final, MITEVEX.Lang.Core.LanguageManager.Instance.Culture.Name, out decimal typed, out _) && typed >= Minimum && typed <= Maximum)
                {
                    this.SetValue(ValueProperty, typed);
                    txtNum.Text = final;
                }

                // just move the cursor to the end...and not that complicated left-right arrow movements, as most of us wouldnt be doing it anyway!
                txtNum.SelectionStart = txtNum.Text.Length;
            }
            catch
            {
                this.Value = this.Minimum;
            }
            finally
            {
                // subscribe again
                txtNum.TextChanged += textChanged;
            }

            // send a notification
            if (NumChanged == null)
            {
                return;
            }

            NumChanged(sender, new EventArgs());
        }

        /// <summary>
        /// Occurs when [lost focus].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void lostFocus(object sender, RoutedEventArgs e)
        {
            decimal dec = 0;
            int decplc = 0;
            bool Converted = MITEVEX.Lang.NumUtils.ToDecimal(txtNum.Text, MITEVEX.Lang.Core.LanguageManager.Instance.Culture.Name, out dec, out decplc);

            if (!Converted)
            {
                this.Value = decimal.Zero;

                return;
            }

            if (dec < this.Minimum)
            {
                Value = Minimum;

                return;
            }
            if (dec > this.Maximum)
            {
                Value = Maximum;
                return;
            }
            Value = dec;
        }

        /// <summary>
        /// Occurs when [minus button clicked].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void MinusClicked(object sender, RoutedEventArgs e)
        {
            try
            {
                decimal temp = Value;

                if ((temp - Increment) >= Minimum) temp -= Increment;

                else temp = Minimum;

                Value = temp;
            }

            catch
            {
                Value = Minimum;
            }
        }

        /// <summary>
        /// Occurs when [plus button clicked].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void PlusClicked(object sender, RoutedEventArgs e)
        {
            try
            {
                decimal temp = Value;

                if ((temp + Increment) <= Maximum) temp += Increment;

                else temp = Maximum;

                Value = temp;
            }

            catch
            {
                Value = Maximum;
            }
        }

        /// <summary>
        /// Occurs when [loaded].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void uc_Loaded(object sender, RoutedEventArgs e)
        {
            this.cmdMinus.Height = this.cmdPlus.Height = this.cmdMinus.Width = this.cmdPlus.Width = this.txtNum.ActualHeight;
        }

        /// <summary>
        /// Occurs when [textbox loaded].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void txtNum_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.txtNum.ActualHeight > 0) this.uc_Loaded(sender, null);
        }
    }
}
