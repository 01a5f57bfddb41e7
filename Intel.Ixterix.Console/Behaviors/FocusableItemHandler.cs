/*
 * Attaches mouse tracking to a UserControl and copies its hover state into the control's data
 * context. Setting the attached IsFocusSynchronized property to true subscribes MouseEnter and
 * MouseLeave, and setting it to false unsubscribes them. Designer instances and elements that are
 * not UserControls are ignored. On enter, HasFocus is set to true; on leave, it is set to null
 * rather than false.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Intel.Ixterix.Common.Wpf;
using Intel.Ixterix.Console.ViewModels;
using Unity;
namespace Intel.Ixterix.Console.Behaviors
{
    public static class FocusableItemHandler
    {
        /// <summary>
        /// Defaults to false. The change callback does all the wiring, and WPF calls it only when
        /// the value actually changes, so repeated sets of true do not subscribe the handlers
        /// twice.
        /// </summary>
        public static readonly DependencyProperty IsFocusSynchronizedProperty =
            DependencyProperty.RegisterAttached("IsFocusSynchronized",
            typeof(bool), typeof(FocusableItemHandler),
            new UIPropertyMetadata(false, IsFocusSynchronizedHandler));

        public static bool GetIsFocusSynchronized(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsFocusSynchronizedProperty);
        }

        public static void SetIsFocusSynchronized(DependencyObject obj, bool value)
        {
            obj.SetValue(IsFocusSynchronizedProperty, value);
        }

        public static void IsFocusSynchronizedHandler(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            // Skipped in the designer so design-time views never reach a view model.
            if (DesignerHelper.IsInDesignMode)
                return;

            var element = o as UserControl;
            // Other element types are silently ignored, so the property has no effect on them.
            if (element == null)
                return;

            var bind = (bool)e.NewValue;
            if (bind)
            {
                element.MouseEnter += MouseEnter;
                element.MouseLeave += MouseLeave;
            }
            else
            {
                element.MouseEnter -= MouseEnter;
                element.MouseLeave -= MouseLeave;
            }
        }

        public static void MouseEnter(object sender, MouseEventArgs e)
        {
            var view = sender as UserControl;
            if (view != null)
            {
                // Rule: the data context must be an IFocusableViewModel whenever the mouse crosses
                // the control.
                var viewModel = (IFocusableViewModel)view.DataContext;
                viewModel.HasFocus = true;
            }
        }

        public static void MouseLeave(object sender, MouseEventArgs e)
        {
            var view = sender as UserControl;
            if (view != null)
            {
                var viewModel = (IFocusableViewModel)view.DataContext;

                // We don't want to set this to false because
                // mouse leave events occur when the content view
                // changes, which happens far more often than
                // the user moves the mouse away from the tile
                // we don't want to un-set the last tile viewed
                viewModel.HasFocus = null;
            }
        }
    }
}
