// Stand-in for Sharpnado.TaskLoaderView (not served here): TaskLoaderView shows the result, loading
// or error view that matches its notifier's state, and switches when the notifier changes.
using System.ComponentModel;
using Xamarin.Forms;

namespace Sharpnado.TaskLoaderView
{
    public class TaskLoaderView : ContentView
    {
        public static readonly BindableProperty TaskLoaderNotifierProperty = BindableProperty.Create(
            nameof(TaskLoaderNotifier), typeof(TaskLoaderNotifier), typeof(TaskLoaderView), null,
            propertyChanged: OnNotifierChanged);
        public static readonly BindableProperty ResultViewProperty = ViewProperty(nameof(ResultView));
        public static readonly BindableProperty ErrorViewProperty = ViewProperty(nameof(ErrorView));
        public static readonly BindableProperty LoadingViewProperty = ViewProperty(nameof(LoadingView));

        private ActivityIndicator _defaultLoader;

        public TaskLoaderNotifier TaskLoaderNotifier { get => (TaskLoaderNotifier)GetValue(TaskLoaderNotifierProperty); set => SetValue(TaskLoaderNotifierProperty, value); }
        public View ResultView { get => (View)GetValue(ResultViewProperty); set => SetValue(ResultViewProperty, value); }
        public View ErrorView { get => (View)GetValue(ErrorViewProperty); set => SetValue(ErrorViewProperty, value); }
        public View LoadingView { get => (View)GetValue(LoadingViewProperty); set => SetValue(LoadingViewProperty, value); }

        private static BindableProperty ViewProperty(string name) => BindableProperty.Create(
            name, typeof(View), typeof(TaskLoaderView), null, propertyChanged: (b, o, n) => ((TaskLoaderView)b).UpdateContent());

        private static void OnNotifierChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (TaskLoaderView)bindable;
            if (oldValue is TaskLoaderNotifier oldNotifier)
                oldNotifier.PropertyChanged -= view.OnNotifierPropertyChanged;
            if (newValue is TaskLoaderNotifier newNotifier)
                newNotifier.PropertyChanged += view.OnNotifierPropertyChanged;
            view.UpdateContent();
        }

        private void OnNotifierPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (Device.PlatformServices != null && Device.IsInvokeRequired)
                Device.BeginInvokeOnMainThread(UpdateContent);
            else
                UpdateContent();
        }

        private void UpdateContent()
        {
            var notifier = TaskLoaderNotifier;
            View view;
            if (notifier?.ShowError == true)
                view = ErrorView;
            else if (notifier?.ShowLoader == true)
                view = LoadingView ?? (_defaultLoader ??= new ActivityIndicator { IsRunning = true, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center });
            else
                view = ResultView;
            if (!ReferenceEquals(Content, view))
                Content = view;
        }
    }
}
