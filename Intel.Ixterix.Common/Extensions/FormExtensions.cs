namespace Intel.Ixterix.Common.Extensions
{
    using System;
    using System.Windows.Forms;

    using Intel.Ixterix.Common.ManagedWrappers;
    
    /// <summary>
    /// Defines extension methods for Windows Forms
    /// </summary>
    public static class FormExtensions
    {
        /// <summary>
        /// Extends the desired form into the desktop composition region (clear glass)
        /// </summary>
        /// <param name="form">Indicates the form that should be extended into composition</param>
        /// <param name="margins">Indicates the margins for the extension</param>
        public static void ExtendIntoClient(this Control form, Margins margins)
        {
            // Does nothing while desktop composition is off. Reading form.Handle below creates the
            // window handle if it does not exist yet.
            if (null == form)
            {
                throw new ArgumentNullException("form");
            }

            // See if the desktop composition is disable; if so ignore
            if (NativeMethods.DwmIsCompositionEnabled() && IntPtr.Zero != form.Handle)
            {
                // Perform the handle extension
                NativeExtensions.ExtendIntoClient(form.Handle, margins);
            }
        }
    }
}
