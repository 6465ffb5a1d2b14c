/*
 * Holds the display settings of one chart series, such as colours, chart style, line thickness,
 * axis choice and unit, together with its live value and alarm state. It notifies bound views
 * through INotifyPropertyChanged. Only Description, the two colours, Value and Alarmed raise
 * PropertyChanged, and only when the new value differs. The other settings are plain fields whose
 * changes raise no event. ForeColorHex is computed on each read from the user colour, falling back
 * to the configured one.
 */
using System;
using System.ComponentModel;
using System.Drawing;

namespace EVVARIO.Models.Charts
{
    /// <summary>
    /// Configuration of each single series
    /// </summary>
    public class ChartSeriesConfig : INotifyPropertyChanged, IBullet
    {
        public event PropertyChangedEventHandler PropertyChanged;

        #region Private fields

        private Color? _foreColorAuto;
        private Color? _foreColorUser;

        private string _value;
        private string _description;
        private bool _alarmed;

        #endregion

        #region IBullet props

        /// <summary>
        /// Unique tag name.
        /// </summary>
        public string Tag { get; private set; }

        /// <summary>
        /// Long description of the tag (Displayed on legend).
        /// </summary>
        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                // Strings compare by content, so assigning an equal description raises nothing.
                if (_description != value)
                {
                    _description = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Description)));
                }

            }
        }

        /// <summary>
        /// Colour shown on the legend: the user's one, else the configured one, as #RRGGBB (empty when none).
        /// </summary>
        public string ForeColorHex
        {
            get
            {
                // The user colour wins when it is set, and with neither colour set the result is
                // empty. For example, ARGB (255, 0, 128, 255) gives "#0080FF", because the alpha
                // channel is dropped.
                Color? color = ForeColorUser ?? ForeColorAuto;
                return color.HasValue ? $"#{color.Value.R:X2}{color.Value.G:X2}{color.Value.B:X2}" : string.Empty;
            }
        }

        public bool Enabled { get; set; }

        public bool Min { get; set; }
        public bool Max { get; set; }

        /// <summary>
        /// Color that should be shown on chart line (Color configurated on PLC)
        /// </summary>
        public Color? ForeColorAuto
        {
            get
            {
                return _foreColorAuto;
            }
            set
            {
                // Nullable comparison treats null and null as equal, so assigning null to an unset
                // colour raises nothing.
                if (_foreColorAuto != value)
                {
                    _foreColorAuto = value;
                    // Raises both the shared "ForeColor" name and this property's own name, so
                    // listeners tied to either one refresh.
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ForeColor"));
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ForeColorAuto)));
                }
            }
        }

        /// <summary>
        /// Color that should be shown on chart line (Color configurated by user)
        /// </summary>
        public Color? ForeColorUser
        {
            get
            {
                return _foreColorUser;
            }
            set
            {
                if (_foreColorUser != value)
                {
                    _foreColorUser = value;
                    // Raises the same pair as ForeColorAuto, since either colour can change the
                    // colour that is shown.
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ForeColor"));
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ForeColorUser)));
                }
            }
        }

        /// <summary>
        /// String representation of chart style. Values should be: 
        ///  - Bar 
        ///  - FastLine 
        ///  - FastPoint
        ///  - Line 
        ///  - Point 
        ///  - Spline 
        ///  - StepLine
        /// </summary>
        public string ChartTypeString
        {
            // Any string is stored as given, with no check against the listed styles and no change
            // notification.
            get { return _chartTypeString; }
            set { _chartTypeString = value; }
        }
        private string _chartTypeString;

        public int LineThickness
        {
            get { return _lineThickness; }
            set { _lineThickness = value; }
        }
        private int _lineThickness;


        public bool SecondaryYAxe
        {
            get { return _secondaryYAxe; }
            set { _secondaryYAxe = value; }
        }
        private bool _secondaryYAxe;

        public string MeasUnit
        {
            get { return _measUnit; }
            set { _measUnit = value; }
        }
        private string _measUnit;



        #endregion

        public string Value
        {
            get
            {
                return this._value;
            }
            set
            {
                // Compared by content, so null and an empty string count as different and a switch
                // between them raises a notification.
                if (_value != value)
                {
                    _value = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Value"));
                }

            }
        }

        public bool Alarmed {
            get
            {
                return this._alarmed;
            }
            set
            {
                if (_alarmed != value)
                {
                    _alarmed = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(this.Alarmed)));
                }

            }
        }

        /// <summary>
        /// No handler can be attached yet, so the setters called here raise no events. Tag's
        /// private setter is used only here. Both colour assignments keep the existing null, so
        /// they change nothing.
        /// </summary>
        public ChartSeriesConfig(string tag, string description, string measUnit)
        {
            Tag = tag;
            Description = description;
            MeasUnit = measUnit;
            Enabled = true;
            Min = true;
            Max = true;
            ForeColorUser = null;
            ForeColorAuto = null;
            // A line of thickness 2 on the primary axis is the default look until a caller sets
            // otherwise.
            ChartTypeString = "Line";
            LineThickness = 2;
            SecondaryYAxe = false;
        }

    }
}
