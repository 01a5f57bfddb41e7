using System.Windows;

namespace Intel.Ixterix.Common.Resources
{
    /// <summary>
    /// Button items for displaying via NotificationWindow
    /// </summary>
    public struct ButtonItem
    {
        /// <summary>
        /// Cancel button item
        /// </summary>
        public static readonly ButtonItem CancelButtonItem
            = new ButtonItem(Application.Current.FindResource("NotificationWindow_CancelButtonText").ToString(), false);

        /// <summary>
        /// Close button item
        /// </summary>
        public static readonly ButtonItem CloseButtonItem
            = new ButtonItem(Application.Current.FindResource("NotificationWindow_CloseButtonText").ToString(), false);

        /// <summary>
        /// No button item
        /// </summary>
        public static readonly ButtonItem NoButtonItem
            = new ButtonItem(Application.Current.FindResource("NotificationWindow_NoButtonText").ToString(), false);

        /// <summary>
        /// Null button item
        /// </summary>
        public static readonly ButtonItem NullButtonItem = new ButtonItem(string.Empty, false);

        /// <summary>
        /// Yes button item
        /// </summary>
        public static readonly ButtonItem YesButtonItem
            = new ButtonItem(Application.Current.FindResource("NotificationWindow_YesButtonText").ToString(), true);

        /// <summary>
        /// OK button item
        /// </summary>
        public static readonly ButtonItem OkButtonItem
            = new ButtonItem(Application.Current.FindResource("NotificationWindow_OkButtonText").ToString(), true);

        /// <summary>
        /// AutomationId to be used to the button
        /// </summary>
        /// <value>
        /// The automation id.
        /// </value>
        public string AutomationId
        {
            // The setter writes to a copy when used on a static item or an item in a collection,
            // because this is a struct.
            get
            {
                return automationId;
            }

            set
            {
                automationId = value;
            }
        }

        /// <summary>
        /// Text for the button
        /// </summary>
        public string Text
        {
            get
            {
                return text;
            }

            private set
            {
                text = value;
            }
        }

        /// <summary>
        /// Whether pushing the button returns true or not
        /// </summary>
        public bool ReturnsTrue
        {
            get
            {
                return returnsTrue;
            }

            private set
            {
                returnsTrue = value;
            }
        }

        /// <summary>
        /// Automation identifier for button
        /// </summary>
        private string automationId;

        /// <summary>
        /// Text to display on the button
        /// </summary>
        private string text;

        /// <summary>
        /// Whether this triggers a true
        /// </summary>
        private bool returnsTrue;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="text">display text</param>
        /// <param name="returnsTrue">whether this triggers a true</param>
        public ButtonItem(string text, bool returnsTrue)
        {
            // The automation id starts out equal to the display text, so it changes with the
            // localized text unless it is set separately.
            this.automationId = text;
            this.text = text;
            this.returnsTrue = returnsTrue;
        }
    }
}
