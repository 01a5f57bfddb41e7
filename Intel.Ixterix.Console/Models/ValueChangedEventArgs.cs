namespace Intel.Ixterix.Console.Models
{
    using System;

    /// <summary>
    /// ValueChangedEventArgs class
    /// </summary>
    public class ValueChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ValueChangedEventArgs"/> class.
        /// </summary>
        /// <param name="newValue">The new value value.</param>
        /// <param name="oldValue">The old value value.</param>
        public ValueChangedEventArgs(long newValue, long oldValue)
        {
            // Constructor order is new value first, then old, e.g. new ValueChangedEventArgs(480,
            // 500) for a drop from 500 to 480.
            this.OldValue = oldValue;
            this.NewValue = newValue;
        }

        /// <summary>
        /// Gets the old value.
        /// </summary>
        /// <value>The old value.</value>
        public long OldValue { get; private set; }

        /// <summary>
        /// Gets the new value.
        /// </summary>
        /// <value>The new value.</value>
        public long NewValue { get; private set; }
    }
}
