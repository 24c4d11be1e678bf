using System;
using Noesis;

namespace NoesisExtensions.Utilities
{
    /// <summary>
    /// Sets up and runs a DoubleAnimation in one chain:
    /// new DoubleAnimation().SetupTimeline(0, 200, ease).SetupValues(0f).RunOn(target, property).
    /// </summary>
    public static class AnimationExtensions
    {
        public static DoubleAnimation SetupTimeline(this DoubleAnimation animation, int beginTimeInMiliseconds, int durationInMiliseconds, EasingFunctionBase easingFunction)
        {
            animation.BeginTime = TimeSpan.FromMilliseconds(beginTimeInMiliseconds);
            animation.Duration = new Duration(TimeSpan.FromMilliseconds(durationInMiliseconds));
            animation.EasingFunction = easingFunction;
            return animation;
        }

        /// <summary>
        /// Animates from the property's current value to the given one.
        /// </summary>
        public static DoubleAnimation SetupValues(this DoubleAnimation animation, float to)
        {
            animation.To = to;
            return animation;
        }

        public static DoubleAnimation SetupValues(this DoubleAnimation animation, float from, float to)
        {
            animation.From = from;
            animation.To = to;
            return animation;
        }

        /// <summary>
        /// Starts the animation on the property of the target, in a storyboard of its own.
        /// </summary>
        public static DoubleAnimation RunOn(this DoubleAnimation animation, DependencyObject target, DependencyProperty property)
        {
            var storyboard = new Storyboard();
            storyboard.Children.Add(animation);
            Storyboard.SetTarget(animation, target);
            Storyboard.SetTargetProperty(animation, new PropertyPath(property));
            storyboard.Begin();
            return animation;
        }

        public static DoubleAnimation OnComplete(this DoubleAnimation animation, Action onComplete)
        {
            animation.Completed += (sender, args) => onComplete();
            return animation;
        }

        public static DoubleAnimation OnComplete(this DoubleAnimation animation, Noesis.EventHandler onComplete)
        {
            animation.Completed += onComplete;
            return animation;
        }
    }
}
