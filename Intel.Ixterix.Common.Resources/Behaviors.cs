using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;

using Intel.Ixterix.Common.Wpf;

namespace Intel.Ixterix.Common.Resources
{
   /// <summary>
   /// Common Behaviors
   /// </summary>
   public class Behaviors
   {
       /// <summary>
       /// Attached to a Button; when set to a non-null command, a click runs that command and then
       /// shuts the whole application down rather than closing only the window.
       /// </summary>
       public static readonly DependencyProperty CloseAfterExecuteCommandProperty =
           DependencyProperty.RegisterAttached("CloseAfterExecuteCommand",
                                               typeof(ICommand),
                                               typeof(Behaviors),
                                               new UIPropertyMetadata(null, CloseAfterExecuteCommandHandler));

       /// <summary>
       /// Gets the close after execute command.
       /// </summary>
       /// <param name="obj">The obj.</param>
       /// <returns>ICommand</returns>
       public static ICommand GetCloseAfterExecuteCommand(DependencyObject obj)
       {
           return (ICommand)obj.GetValue(CloseAfterExecuteCommandProperty);
       }

       /// <summary>
       /// Sets the close after execute command.
       /// </summary>
       /// <param name="obj">The obj.</param>
       /// <param name="value">The value.</param>
       public static void SetCloseAfterExecuteCommand(DependencyObject obj, ICommand value)
       {
           obj.SetValue(CloseAfterExecuteCommandProperty, value);
       }

       /// <summary>
       /// Handles the CloseAfterExecuteCommand.
       /// </summary>
       private static void CloseAfterExecuteCommandHandler(DependencyObject obj, DependencyPropertyChangedEventArgs args)
       {
           var ctrl = obj as Button;
           if (ctrl == null)
           {
               return;
           }

           ICommand command = GetCloseAfterExecuteCommand(ctrl);

           // Detaching first means reassigning the property never adds a second Click handler, and
           // setting it to null leaves none attached.
           ctrl.Click -= ButtonCloseAfterExecute;
           if (command != null)
           {
               ctrl.Click += ButtonCloseAfterExecute;
           }
       }

       /// <summary>
       /// Handles the button click.
       /// </summary>
       private static void ButtonCloseAfterExecute(object sender, RoutedEventArgs e)
       {
           var clickedButton = sender as Button;
           if (clickedButton == null)
           {
               return;
           }

           ICommand command = GetCloseAfterExecuteCommand(clickedButton);
           // The command is called with a null parameter, so CanExecute and Execute must not
           // depend on one. Shutdown happens only when CanExecute returns true.
           if (command.CanExecute(null))
           {
               command.Execute(null);
               Application.Current.Shutdown();
           }
       }

       /// <summary>
       /// Attached to a Button; true wires a click that fades the owning window out and then closes
       /// it.
       /// </summary>
       public static readonly DependencyProperty CloseWindowProperty =
           DependencyProperty.RegisterAttached("CloseWindow", typeof(bool), typeof(Behaviors), new UIPropertyMetadata(false, CloseHandler));

       /// <summary>
       /// Gets the close window.
       /// </summary>
       /// <param name="obj">The obj.</param>
       /// <returns></returns>
       public static bool GetCloseWindow(DependencyObject obj)
       {
           return (bool)obj.GetValue(CloseWindowProperty);
       }

       /// <summary>
       /// Sets the close window.
       /// </summary>
       /// <param name="obj">The obj.</param>
       /// <param name="value">if set to <c>true</c> [value].</param>
       public static void SetCloseWindow(DependencyObject obj, bool value)
       {
           obj.SetValue(CloseWindowProperty, value);
       }

       /// <summary>
       /// Handles the 'Close' property.
       /// </summary>
       private static void CloseHandler(DependencyObject obj, DependencyPropertyChangedEventArgs args)
       {
           // Skipped in the designer so design-time previews never get live click handlers.
           if (DesignerHelper.IsInDesignMode)
           {
               return;
           }

           var control = obj as Button;
           if (control != null)
           {
               var closeValue = GetCloseWindow(obj);
               if (closeValue)
               {
                   // Setting true twice adds the handler twice, but that only starts the fade a
                   // second time on the same window.
                   control.Click += CloseButtonClick;
               }
               else
               {
                   control.Click -= CloseButtonClick;
               }
           }
       }

       /// <summary>
       /// Handles the close button click.
       /// </summary>
       private static void CloseButtonClick(object sender, RoutedEventArgs e)
       {
           var clickedButton = sender as Button;
           if (clickedButton != null)
           {
               var window = Window.GetWindow(clickedButton);
               if (window != null)
               {
                   // Opacity goes from 1.0 to 0.0 over 0.1 seconds, and the window closes only
                   // when the animation completes, so it never closes while still visible.
                   DoubleAnimation animation = new DoubleAnimation(1.0, 0.0, TimeSpan.FromSeconds(0.1));
                   animation.Completed += (newSender, newEventArgs) => window.Close();
                   window.BeginAnimation(Window.OpacityProperty, animation);
               }
           }
       }

       /// <summary>
       /// Attached to a Window; the thickness is the part of the frame to extend into the client
       /// area, and is applied once the native handle exists.
       /// </summary>
       public static readonly DependencyProperty GlassThicknessProperty =
           DependencyProperty.RegisterAttached("GlassThickness",
                                    typeof(Thickness),
                                    typeof(Behaviors),
                                    new UIPropertyMetadata(new Thickness(0.0),
                                    GlassThicknessHandler));

       /// <summary>
       /// Gets the glass thickness.
       /// </summary>
       /// <param name="obj">The obj.</param>
       /// <returns>Thickness</returns>
       public static Thickness GetGlassThickness(DependencyObject obj)
       {
           return (Thickness)obj.GetValue(GlassThicknessProperty);
       }

       /// <summary>
       /// Sets the glass thickness.
       /// </summary>
       /// <param name="obj">The obj.</param>
       /// <param name="value">The value.</param>
       public static void SetGlassThickness(DependencyObject obj, Thickness value)
       {
           obj.SetValue(GlassThicknessProperty, value);
       }

       /// <summary>
       /// Handles the 'Handler' property
       /// </summary>
       public static void GlassThicknessHandler(DependencyObject obj, DependencyPropertyChangedEventArgs args)
       {
           var ctrl = obj as Window;
           if (ctrl == null)
           {
               return;
           }

           // SourceInitialized is the first point where the window has an HWND, which both
           // WindowHelper.ExtendIntoClient and the message hook need. Each change of the property
           // adds another subscription.
           ctrl.SourceInitialized += ExtendIntoClient;
       }

       /// <summary>
       /// Extends into client area
       /// </summary>
       /// <param name="sender">The sender.</param>
       /// <param name="e">The e.</param>
       private static void ExtendIntoClient(object sender, EventArgs e)
       {
           var window = sender as Window;
           // A minimized window is skipped, so its frame is extended on the next composition
           // change instead.
           if (window == null || window.WindowState == WindowState.Minimized)
           {
               return;
           }

           var windowThickness = GetGlassThickness(window);
           var margins = Convert(windowThickness);
           WindowHelper.ExtendIntoClient(window, margins);

           IntPtr hwnd = new WindowInteropHelper(window).Handle;
           // The hook re-applies the margins whenever desktop composition is toggled, because the
           // extension is dropped when composition changes. It is removed first, so each window
           // keeps one hook however often this runs.
           HwndSource.FromHwnd(hwnd).RemoveHook(CompositionChangedHandler);
           HwndSource.FromHwnd(hwnd).AddHook(CompositionChangedHandler);
       }

       /// <summary>
       /// Convert to margins.
       /// </summary>
       /// <param name="thickness">The thickness.</param>
       /// <returns>Margins</returns>
       private static ManagedWrappers.Margins Convert(Thickness thickness)
       {
           // Fractional thicknesses are truncated toward zero, so 4.7 becomes 4 pixels.
           ManagedWrappers.Margins margins = new ManagedWrappers.Margins((int)thickness.Left,
               (int)thickness.Top, (int)thickness.Right, (int)thickness.Bottom);
           return margins;
       }

       /// <summary>
       /// Native message number for a desktop composition change.
       /// </summary>
       private const int WMDWMCOMPOSITIONCHANGED = 0x31e;

       /// <summary>
       /// Compositions the changed handler.
       /// </summary>
       private static IntPtr CompositionChangedHandler(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
       {
           if (msg == WMDWMCOMPOSITIONCHANGED)
           {
               Visual visual = HwndSource.FromHwnd(hwnd).RootVisual;
               // The root visual is passed as the sender, so it must be the Window itself; if it
               // is not, ExtendIntoClient returns without doing anything.
               ExtendIntoClient(visual, EventArgs.Empty);
               handled = true;
           }

           // Zero is returned whether or not the message was handled, as this message expects.
           return IntPtr.Zero;
       }

       /// <summary>
       /// Attached to a Button; true wires a click that minimizes the owning window through the
       /// MinimizeWindow extension.
       /// </summary>
       public static readonly DependencyProperty MinimizeWindowProperty =
           DependencyProperty.RegisterAttached("MinimizeWindow", typeof(bool), typeof(Behaviors), new UIPropertyMetadata(false, MinimizeHandler));

       /// <summary>
       /// Gets the minimize window.
       /// </summary>
       /// <param name="obj">The obj.</param>
       /// <returns>bool</returns>
       public static bool GetMinimizeWindow(DependencyObject obj)
       {
           return (bool)obj.GetValue(MinimizeWindowProperty);
       }

       /// <summary>
       /// Sets the minimize window.
       /// </summary>
       /// <param name="obj">The obj.</param>
       /// <param name="value">if set to <c>true</c> [value].</param>
       public static void SetMinimizeWindow(DependencyObject obj, bool value)
       {
           obj.SetValue(MinimizeWindowProperty, value);
       }

       /// <summary>
       /// Minimize the window
       /// </summary>
       /// <param name="obj">The obj.</param>
       /// <param name="args">The args.</param>
       private static void MinimizeHandler(DependencyObject obj, DependencyPropertyChangedEventArgs args)
       {
           if (DesignerHelper.IsInDesignMode)
           {
               return;
           }

           var control = obj as Button;
           if (control != null)
           {
               var minimizeValue = GetMinimizeWindow(obj);
               if (minimizeValue)
               {
                   control.Click += MinimizeButtonClick;
               }
               else
               {
                   control.Click -= MinimizeButtonClick;
               }
           }
       }

       /// <summary>
       /// Handles the minimize button click.
       /// </summary>
       private static void MinimizeButtonClick(object sender, RoutedEventArgs e)
       {
           var clickedButton = sender as Button;
           if (clickedButton != null)
           {
               var window = Window.GetWindow(clickedButton);
               if (window != null)
               {
                   window.MinimizeWindow();
               }
           }
       }

       /// <summary>
       /// Attached to a Window; true lets a left-button press anywhere on the window that is not
       /// already handled start a drag move.
       /// </summary>
       public static readonly DependencyProperty DragWindowProperty =
           DependencyProperty.RegisterAttached("DragWindow", typeof(bool), typeof(Behaviors), new UIPropertyMetadata(false, DragHandler));

       /// <summary>
       /// Gets the drag window.
       /// </summary>
       /// <param name="obj">The obj.</param>
       /// <returns>bool</returns>
       public static bool GetDragWindow(DependencyObject obj)
       {
           return (bool)obj.GetValue(DragWindowProperty);
       }

       /// <summary>
       /// Sets the drag window.
       /// </summary>
       /// <param name="obj">The obj.</param>
       /// <param name="value">if set to <c>true</c> [value].</param>
       public static void SetDragWindow(DependencyObject obj, bool value)
       {
           obj.SetValue(DragWindowProperty, value);
       }

       /// <summary>
       /// Drag the window.
       /// </summary>
       /// <param name="obj">The obj.</param>
       /// <param name="args">The args.</param>
       private static void DragHandler(DependencyObject obj, DependencyPropertyChangedEventArgs args)
       {
           if (DesignerHelper.IsInDesignMode)
           {
               return;
           }

           var control = obj as Window;
           if (control != null)
           {
               var dragValue = GetDragWindow(obj);
               if (dragValue)
               {
                   control.MouseLeftButtonDown += WindowMouseLeftButtonDown;
               }
               else
               {
                   control.MouseLeftButtonDown -= WindowMouseLeftButtonDown;
               }
           }
       }

       /// <summary>
       /// Handles window mouse left button down.
       /// </summary>
       private static void WindowMouseLeftButtonDown(object sender, RoutedEventArgs e)
       {
           var moveWindow = sender as Window;
           if (moveWindow != null)
           {
               // DragMove throws unless the left button is still pressed, so it must stay called
               // directly from the button-down event.
               moveWindow.DragMove();
           }
       }

       /// <summary>
       /// Attached to a Window; true routes the system menu's minimize, restore and maximize
       /// commands through the MinimizeWindow and RestoreWindow extensions.
       /// </summary>
       public static readonly DependencyProperty NativeWindowBehaviorProperty =
           DependencyProperty.RegisterAttached("NativeWindowBehavior", typeof(bool), typeof(Behaviors), new UIPropertyMetadata(false, NativeWindowBehaviorHandler));

       /// <summary>
       /// Gets the native window behavior.
       /// </summary>
       /// <param name="obj">The obj.</param>
       /// <returns>bool</returns>
       public static bool GetNativeWindowBehavior(DependencyObject obj)
       {
           return (bool)obj.GetValue(NativeWindowBehaviorProperty);
       }

       /// <summary>
       /// Sets the native window behavior.
       /// </summary>
       /// <param name="obj">The obj.</param>
       /// <param name="value">if set to <c>true</c> [value].</param>
       public static void SetNativeWindowBehavior(DependencyObject obj, bool value)
       {
           obj.SetValue(NativeWindowBehaviorProperty, value);
       }

       /// <summary>
       /// Handles the native behaviors of the window.
       /// </summary>
       private static void NativeWindowBehaviorHandler(DependencyObject obj, DependencyPropertyChangedEventArgs args)
       {
           var target = obj as Window;
           if (target == null)
           {
               return;
           }

           var nativeWindowBehavior = GetNativeWindowBehavior(target);
           if (nativeWindowBehavior)
           {
               // The hook is added in Loaded because the HWND and its HwndSource exist by then.
               target.Loaded += WindowLoaded;
           }
           else
           {
               target.Loaded -= WindowLoaded;
           }
       }

       /// <summary>
       /// Handles the window loaded.
       /// </summary>
       private static void WindowLoaded(object sender, RoutedEventArgs e)
       {
           var win = sender as Window;
           if (win == null)
           {
               return;
           }

           IntPtr hwnd = new WindowInteropHelper(win).Handle;
           var windowHook = new HwndSourceHook(OnNativeWindowMessage);
           HwndSource.FromHwnd(hwnd).AddHook(windowHook);
       }

       /// <summary>
       /// Handles the native window message.
       /// </summary>
       private static IntPtr OnNativeWindowMessage(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
       {
           // NOTE: http://msdn.microsoft.com/en-gb/library/ms646360(VS.85).aspx
           if (msg == (int)WindowMessages.WM_SYSCOMMAND)
           {
               // The low four bits of the system command are used by the system, so they are
               // masked off before comparing (a title bar double-click sets them).
               int cmdID = wParam.ToInt32() & 0xFFF0;
               if (cmdID == (int)WindowMessages.SC_MINIMIZE)
               {
                   var window = (Window)HwndSource.FromHwnd(hwnd).RootVisual;
                   window.MinimizeWindow();
                   handled = true;
               }
               else if (cmdID == (int)WindowMessages.SC_RESTORE
                   || cmdID == (int)WindowMessages.SC_MAXIMIZE)
               {
                   var window = (Window)HwndSource.FromHwnd(hwnd).RootVisual;
                   window.RestoreWindow();
                   // Marking the message handled stops the default window procedure from also
                   // minimizing, restoring or maximizing the window.
                   handled = true;
               }
           }

           return IntPtr.Zero;
       }
   }

   /// <summary>
   /// Window messages.
   /// </summary>
   public enum WindowMessages : uint
   {
       /// <summary>
       /// Sent to a window when a command is chosen from the window menu or a window button.
       /// </summary>
       WM_SYSCOMMAND = 0x0112,

       /// <summary>
       /// Minimize operation.
       /// </summary>
       SC_MINIMIZE = 0xF020,

       /// <summary>
       /// Restore operation.
       /// </summary>
       SC_RESTORE = 0xF120,

       /// <summary>
       /// Maximize operation.
       /// </summary>
       SC_MAXIMIZE = 0xF030,
   }
}
