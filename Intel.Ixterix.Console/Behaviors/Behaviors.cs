/*
 * Two attached behaviors let a Button minimize its window on click and restore windows later, when
 * something outside reports that it has finished. The ICommand variant hooks the static
 * BririroExited event on BririRoHelper, runs the command and then minimizes. The ProcessStartInfo
 * variant starts the process, watches the earliest-started live process with the same name for
 * exit, and then minimizes. Each property-changed callback keeps at most one Click handler on the
 * Button, and none when the value is null. Both exit handlers post the same restore step to the UI
 * dispatcher.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Intel.Ixterix.Common.Wpf;
using Intel.Ixterix.Console.ViewModels;
using Intel.Ixterix.Logging;
namespace Intel.Ixterix.Console.Behaviors
{
    /// <summary>
    /// Serves only as the owner type for the attached properties; every member is static.
    /// </summary>
    public class Behaviors
    {
        /// <summary>
        /// Attached ICommand that arms the command-then-minimize click; on anything other than a
        /// Button it has no effect, because the changed callback ignores non-Buttons.
        /// </summary>
        public static readonly DependencyProperty OccludeBririRoAfterExecuteProperty =
            DependencyProperty.RegisterAttached("OccludeBririRoAfterExecute",
                                                typeof (ICommand),
                                                typeof (Behaviors),
                                                new UIPropertyMetadata(null, OccludeBririRoAfterExecuteCommandHandler));

        public static ICommand GetOccludeBririRoAfterExecute(DependencyObject obj)
        {
            return (ICommand) obj.GetValue(OccludeBririRoAfterExecuteProperty);
        }

        public static void SetOccludeBririRoAfterExecute(DependencyObject obj, ICommand value)
        {
            obj.SetValue(OccludeBririRoAfterExecuteProperty, value);
        }

        private static void OccludeBririRoAfterExecuteCommandHandler(DependencyObject obj,
                                                                       DependencyPropertyChangedEventArgs args)
        {
            var el = obj as Button;

            if (el == null)
                return;

            var command = GetOccludeBririRoAfterExecute(el);
            
            // Removing first keeps repeated value changes from stacking Click handlers, and a null
            // value leaves the button with none.
            el.Click -= ButtonOccludeBririRoAfterExecute;

            if (command != null)
                el.Click += ButtonOccludeBririRoAfterExecute;
        }


        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "This method is intended to refactor the act of starting or attaching to an existing process and shouldn't be disposed in this scope.")]
        private static void ButtonOccludeBririRoAfterExecute(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;

            if (button == null)
                return;

            // Read at click time, so the value current at the click is used, not the one present
            // when the handler was attached.
            var command = GetOccludeBririRoAfterExecute(button);

            try
            {
                // Removed before adding, so one exit report runs the restore once however often
                // the button was clicked.
                BririRoHelper.BririroExited -= BririRoExitedEvent;
                BririRoHelper.BririroExited += BririRoExitedEvent;

                // The exit subscription above is made before this check, so it stays in place even
                // when the command does not run.
                if (!command.CanExecute(null))
                    return;

                command.Execute(null);

                var win = Window.GetWindow(button);

                // The window is minimized only when the command ran.
                if (win != null)
                    win.MinimizeWindow();
            }
            catch (Exception ex)
            {
                // Exceptions from the command or window lookup are logged here, so they do not
                // propagate out of the Click handler.
                LoggingManager.Logger.LogError(ex);
            }
        }

        private static void BririRoExitedEvent(object sender, EventArgs e)
        {
            LoggingManager.Logger.LogInformation("Bririro reported Exit");

            // With more than one window open, every window except MainWindow is restored; for
            // example, main plus one dialog restores only the dialog, while a lone main window
            // restores itself.
            Action action = () =>
                            {
                                if (Application.Current.Windows.Count > 1)
                                {
                                    foreach (var window in Application.Current.Windows.Cast<Window>().Where(window => window != Application.Current.MainWindow))
                                    {
                                        window.RestoreWindow();
                                    }
                                }
                                else
                                    Application.Current.MainWindow.RestoreWindow();
                            };
            // BeginInvoke queues the restore on the UI thread without waiting, so the window calls
            // run on the dispatcher whichever thread raised the exit event.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, action);
        }


        /// <summary>
        /// Attached ProcessStartInfo; like the command variant, it acts only on Buttons.
        /// </summary>
        public static readonly DependencyProperty OccludeAfterExecuteProperty =
            DependencyProperty.RegisterAttached("OccludeAfterExecute",
                                                typeof (ProcessStartInfo),
                                                typeof (Behaviors),
                                                new UIPropertyMetadata(null, OccludeAfterExecuteCommandHandler));

        public static ProcessStartInfo GetOccludeAfterExecute(DependencyObject obj)
        {
            return (ProcessStartInfo) obj.GetValue(OccludeAfterExecuteProperty);
        }

        public static void SetOccludeAfterExecute(DependencyObject obj, ProcessStartInfo value)
        {
            obj.SetValue(OccludeAfterExecuteProperty, value);
        }

        private static void OccludeAfterExecuteCommandHandler(DependencyObject obj,
                                                              DependencyPropertyChangedEventArgs args)
        {
            var el = obj as Button;

            if (el == null)
                return;

            var start = GetOccludeAfterExecute(el);

            el.Click -= ButtonOccludeAfterExecute;

            if (start != null)
                el.Click += ButtonOccludeAfterExecute;
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope",
         Justification =
             "This method is intended to refactor the act of starting or attaching to an existing process and shouldn't be disposed in this scope.")
        ]
        private static void ButtonOccludeAfterExecute(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;

            if (button == null)
                return;

            var start = GetOccludeAfterExecute(button);

            try
            {
                var proc = new Process {StartInfo = start, EnableRaisingEvents = true};

                proc.Start();

                // Candidates are ordered by StartTime and the earliest live one is taken, so if an
                // instance was already running it is watched rather than the one just started.
                var existing = Process.GetProcessesByName(proc.ProcessName)
                    .OrderBy(x => x.StartTime)
                    .Where(x => !x.HasExited)
                    .FirstOrDefault();

                // HasExited is checked again because the process can end between the query and the
                // subscription; Exited fires only once EnableRaisingEvents is true.
                if (existing != null && !existing.HasExited)
                {
                    existing.EnableRaisingEvents = true;
                    existing.Exited += ProcessExited;
                }

                var win = Window.GetWindow(button);

                if (win != null)
                    win.MinimizeWindow();
            }
            catch (Exception ex)
            {
                LoggingManager.Logger.LogError(ex);
            }
        }

        /// <summary>
        /// The sender is the watched Process, logged by id when the cast succeeds; Process raises
        /// Exited off the UI thread, hence the dispatcher post.
        /// </summary>
        private static void ProcessExited(object sender, EventArgs e)
        {
            var process = sender as Process;
            if (process != null)
                LoggingManager.Logger.LogInformation("Restoring window after process id {0} quit", process.Id);
            Action action = () =>
                            {
                                if (Application.Current.Windows.Count > 1)
                                {
                                    foreach (var window in Application.Current.Windows.Cast<Window>().Where(window => window != Application.Current.MainWindow))
                                    {
                                        window.RestoreWindow();
                                    }
                                }
                                else
                                    Application.Current.MainWindow.RestoreWindow();
                            };
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, action);
        }
    }
}
