/*
 * Attached properties that animate FrameworkElements. When IsLoadAnimated is true, Loaded is
 * hooked so the element pops in by scaling from zero, overshooting to 1.2 and settling at 1.0. The
 * attached Height and Width values are forwarded to the element's real Height or Width on each
 * change. That change is animated over AnimationDuration while the static Enabled switch is on and
 * assigned directly when it is off. Every callback does nothing in design mode and ignores objects
 * that are not FrameworkElements.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Intel.Ixterix.Common.Wpf;

namespace Intel.Ixterix.Console.Behaviors
{
    public static class ControlAnimations
    {
        public static readonly DependencyProperty IsLoadAnimatedProperty;
        public static readonly DependencyProperty HeightProperty;
        public static readonly DependencyProperty WidthProperty;

        /// <summary>
        /// Registers the three attached properties and turns Enabled on, so Height and Width
        /// changes animate by default until code switches it off.
        /// </summary>
        static ControlAnimations()
        {
            IsLoadAnimatedProperty = DependencyProperty.RegisterAttached("IsLoadAnimated", typeof(bool),
                                                        typeof(ControlAnimations),
                                                        new UIPropertyMetadata(false, IsLoadAnimatedHandler));

            // The default 0.0 passes ValidateDouble; the names Height and Width do not clash with
            // FrameworkElement's because the owner type differs.
            HeightProperty = DependencyProperty.RegisterAttached("Height", typeof(double),
                typeof(ControlAnimations), new UIPropertyMetadata(0.0, OnHeightChanged), ValidateDouble);

            WidthProperty = DependencyProperty.RegisterAttached("Width", typeof(double),
                typeof(ControlAnimations), new UIPropertyMetadata(0.0, OnWidthChanged), ValidateDouble);

            Enabled = true;
        }

        /// <summary>
        /// Used only by the Height and Width animations; the load animation has its own fixed
        /// timings.
        /// </summary>
        private static readonly TimeSpan AnimationDuration = TimeSpan.FromSeconds(0.2);

        /// <summary>
        /// Global switch read on each Height or Width change; it affects every element at once and
        /// leaves animations already running untouched.
        /// </summary>
        public static bool Enabled { get; set; }

        public static bool GetIsLoadAnimated(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsLoadAnimatedProperty);
        }

        public static void SetIsLoadAnimated(DependencyObject obj, bool value)
        {
            obj.SetValue(IsLoadAnimatedProperty, value);
        }

        public static double GetHeight(DependencyObject obj)
        {
            return (double)obj.GetValue(HeightProperty);
        }

        public static void SetHeight(DependencyObject obj, double value)
        {
            obj.SetValue(HeightProperty, value);
        }

        public static double GetWidth(DependencyObject obj)
        {
            return (double)obj.GetValue(WidthProperty);
        }

        public static void SetWidth(DependencyObject obj, double value)
        {
            obj.SetValue(WidthProperty, value);
        }

        private static void IsLoadAnimatedHandler(DependencyObject obj,
                                                  DependencyPropertyChangedEventArgs args)
        {
            if (DesignerHelper.IsInDesignMode)
                return;

            var element = obj as FrameworkElement;
            if (element != null)
            {
                bool animated = GetIsLoadAnimated(obj);
                if (animated)
                {
                    // The callback runs only when the value actually changes, so alternating true
                    // and false keeps at most one Loaded subscription.
                    element.Loaded += AnimateLoadHandler;
                }
                else
                {
                    element.Loaded -= AnimateLoadHandler;
                }
            }
        }

        /// <summary>
        /// Loaded can fire more than once, for example when an element re-enters the tree, and each
        /// time the pop-in replays.
        /// </summary>
        private static void AnimateLoadHandler(object sender, RoutedEventArgs e)
        {
            // Any RenderTransform the element already has is replaced by a fresh ScaleTransform at
            // scale 0 each time this runs.
            var fe = sender as FrameworkElement;
            if (fe == null)
                return;

            // Create a new ScaleTransform with Center property set to the center of the component being animated
            var transform = new ScaleTransform(0, 0, fe.ActualWidth/2, fe.ActualHeight/2);
                
            // Update the render transform of the component being animated
            fe.RenderTransform = transform;

            // The 0.2 s BeginTime holds the scale at 0, keeping the element invisible for that
            // delay; the centre uses the size at load, so a 100 by 40 element scales around (50,
            // 20).
            var delayDuration = TimeSpan.FromSeconds(0.2);

            var xAnimation = new DoubleAnimationUsingKeyFrames {
                                                                          BeginTime = delayDuration,
                                                                          Duration = TimeSpan.FromSeconds(0.4)
                                                                      };

            xAnimation.KeyFrames.Add(new LinearDoubleKeyFrame(1.2));
            // The first frame reaches 1.2 and the second ends at 1.0 at 0.3 s; the 0.4 s Duration
            // then holds 1.0 for the last 0.1 s, and the default fill keeps it afterward.
            xAnimation.KeyFrames.Add(new LinearDoubleKeyFrame(1.0,KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.3))));

            // Set properties on the animation to target the Scale X property of the ScaleTransform
            Storyboard.SetTarget(xAnimation, fe);
            // The path resolves only because RenderTransform was just set to a ScaleTransform.
            Storyboard.SetTargetProperty(xAnimation, new PropertyPath("RenderTransform.(ScaleTransform.ScaleX)"));

            var yAnimation = new DoubleAnimationUsingKeyFrames
            {
                BeginTime = delayDuration,
                Duration = TimeSpan.FromSeconds(0.4)
            };

            // Same frames as X, so scaling stays uniform.
            yAnimation.KeyFrames.Add(new LinearDoubleKeyFrame(1.2));
            yAnimation.KeyFrames.Add(new LinearDoubleKeyFrame(1.0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.3))));
            // Set properties on the animation to target the Scale Y property of the ScaleTransform
            Storyboard.SetTarget(yAnimation, fe);
            Storyboard.SetTargetProperty(yAnimation, new PropertyPath("RenderTransform.(ScaleTransform.ScaleY)"));

            // Create a Storyboard to contain and apply the animations
            var storyboard = new Storyboard();
            // A BeginTime of zero starts both children together, so X and Y move in step.
            var parTimeline = new ParallelTimeline(TimeSpan.FromSeconds(0)){Children = {xAnimation, yAnimation}};
            storyboard.Children.Add(parTimeline);


            fe.BeginStoryboard(storyboard);
        }

        private static void OnHeightChanged(DependencyObject obj,
                                            DependencyPropertyChangedEventArgs args)
        {
            if (DesignerHelper.IsInDesignMode)
                return;

            var element = obj as FrameworkElement;
            if (element != null)
            {
                if (!Enabled)
                {
                    // With animation disabled, the value is assigned straight to the element's own
                    // Height.
                    element.Height = (double)args.NewValue;
                    return;
                }
                // A To-only DoubleAnimation starts from the current, possibly animated, value: a
                // change from 100 to 200 runs over 0.2 s, and a new change midway replaces it from
                // wherever it had reached.
                var newvalue = (double)args.NewValue;
                var animation = new DoubleAnimation(newvalue,
                                                    new Duration(AnimationDuration));

                element.BeginAnimation(FrameworkElement.HeightProperty, animation);
            }
        }

        private static void OnWidthChanged(DependencyObject obj,
                                           DependencyPropertyChangedEventArgs args)
        {
            if (DesignerHelper.IsInDesignMode)
                return;

            var element = obj as FrameworkElement;
            if (element != null)
            {
                if (!Enabled)
                {
                    // Disabled path, mirroring the Height case.
                    element.Width = (double)args.NewValue;
                    return;
                }
                var newvalue = (double)args.NewValue;
                var animation = new DoubleAnimation(newvalue,
                                                    new Duration(AnimationDuration));

                // Same pattern as Height: animate from the current width to the new one over
                // AnimationDuration.
                element.BeginAnimation(FrameworkElement.WidthProperty, animation);
            }

        }

        /// <summary>
        /// Returning false makes WPF reject the value with an ArgumentException, so infinities of
        /// either sign are refused while NaN and negative numbers pass.
        /// </summary>
        private static bool ValidateDouble(object o)
        {
            var x = Convert.ToDouble(o);

            return !double.IsInfinity(x) &&
                   !double.IsNegativeInfinity(x) &&
                   !double.IsPositiveInfinity(x);
        }
    }
}
