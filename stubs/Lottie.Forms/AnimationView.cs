// Stand-in for Lottie.Forms (not served here): AnimationView keeps the animation settings it is
// given and draws nothing.
using Xamarin.Forms;

namespace Lottie.Forms
{
    /// <summary>
    /// AutoPlay starts no playback here, unlike Lottie.Forms, which plays the animation once it is
    /// loaded.
    /// </summary>
    public enum RepeatMode { Restart, Reverse, Infinite }

    public class AnimationView : View
    {
        public static readonly BindableProperty AnimationProperty = BindableProperty.Create(nameof(Animation), typeof(object), typeof(AnimationView));
        public static readonly BindableProperty AutoPlayProperty = BindableProperty.Create(nameof(AutoPlay), typeof(bool), typeof(AnimationView), false);
        public static readonly BindableProperty RepeatModeProperty = BindableProperty.Create(nameof(RepeatMode), typeof(RepeatMode), typeof(AnimationView), RepeatMode.Restart);

        public object Animation { get => GetValue(AnimationProperty); set => SetValue(AnimationProperty, value); }
        public bool AutoPlay { get => (bool)GetValue(AutoPlayProperty); set => SetValue(AutoPlayProperty, value); }
        public RepeatMode RepeatMode { get => (RepeatMode)GetValue(RepeatModeProperty); set => SetValue(RepeatModeProperty, value); }
    }
}
