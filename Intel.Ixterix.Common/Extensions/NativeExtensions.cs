namespace Intel.Ixterix.Common.Extensions
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Interop;
    using System.Windows.Media;

    using Intel.Ixterix.Common.ManagedWrappers;

    /// <summary>
    /// Defines extensions for IntPtr usage
    /// </summary>
    internal static class NativeExtensions
    {
        /// <summary>
        /// Size of an Int32 (4)
        /// </summary>
        private const int SizeOfInt = 4;

        /// <summary>
        /// The DWM attribute identifier for the non-client rendering policy
        /// </summary>
        private const int NonClientRenderingPolicyAttribute = 2;

        /// <summary>
        /// Extends window chrome into client portions of the glass
        /// </summary>
        /// <param name="handle">Represents the window handle that will have chrome extended</param>
        /// <param name="margins">The margin inset requested for chrome extension</param>
        internal static void ExtendIntoClient(IntPtr handle, Margins margins)
        {
            // Passed by reference because DwmSetWindowAttribute reads it through a pointer, with
            // SizeOfInt as its byte size.
            int renderingPolicy = 2;

            // Grab the window's source; if we cannot grab the source or the source's composition target, we do not need to perform chrome extension 
            HwndSource source = HwndSource.FromHwnd(handle);
            // FromHwnd gives null for windows not hosted by WPF, so such handles return without
            // any change.
            if (null == source || null == source.CompositionTarget)
            {
                return;
            } 

            // See if the desktop composition is disable; if so ignore
            if (!NativeMethods.DwmIsCompositionEnabled())
            {
                return;
            }
            
            // Without a transparent background the WPF content would paint opaque over the
            // extended glass.
            source.CompositionTarget.BackgroundColor = Colors.Transparent;
            int returnValue = NativeMethods.DwmSetWindowAttribute(handle, NonClientRenderingPolicyAttribute, ref renderingPolicy, SizeOfInt);
            
            // A non-zero HRESULT throws before the frame is extended. By then the background has
            // already been made transparent.
            if (0 != returnValue)
            {
                throw new System.InvalidOperationException();
            }

            NativeMethods.DwmExtendFrameIntoClientArea(handle, ref margins);
        }
    }
}
