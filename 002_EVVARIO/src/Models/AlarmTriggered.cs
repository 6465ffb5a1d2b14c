namespace EVVARIO.Models
{
    /// <summary>
    /// represents a unique disablable alarm, in addition to holding status information to allow
    /// determination of alarm transition points.
    /// </summary>
    public class AlarmTriggered
    {
        /// <summary>
        ///  activation status.
        /// </summary>
        private bool isActive;

        /// <summary>
        /// Initializes a new instance of the <see cref="AlarmTriggered"/> class.
        /// </summary>
        /// <param name="tag">alarm unique identifier.</param>
        /// <param name="isActive">alarm current status.</param>
        /// <param name="disabled">alarm profile status.</param>
        public AlarmTriggered(string tag, bool isActive, bool disabled = false)
        {
            this.Tag = tag;
            this.Disabled = disabled;
            this.isActive = isActive;
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="AlarmTriggered"/> is active.
        /// </summary>
        /// <value>
        /// <c>true</c> if active; otherwise, <c>false</c>.
        /// </value>
        public bool IsActive
        {
            get
            {
                return this.isActive;
            }

            set
            {
                this.isActive = value;
                if (!this.isActive)
                {
                    this.Disabled = false;
                }
            }
        }

        /// <summary>
        /// Gets or sets the tag.
        /// </summary>
        /// <value>
        /// The tag.
        /// </value>
        public string Tag;

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="AlarmTriggered"/> is disabled.
        /// </summary>
        /// <value>
        /// <c>true</c> if disabled; otherwise, <c>false</c>.
        /// </value>
        public bool Disabled;
    }
}
