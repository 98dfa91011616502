// Stand-in for Xamarin.CommunityToolkit (not served here): AsyncCommand, BoolToObjectConverter
// and XCT.Init, the parts this app uses.
using System;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.Converters")]
[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.ObjectModel")]

namespace Xamarin.CommunityToolkit.ObjectModel
{
    /// <summary>Runs an async delegate; a fault is rethrown on the caller's synchronization context.</summary>
    public class AsyncCommand : ICommand
    {
        private readonly Func<Task> _execute;
        private readonly Func<object, bool> _canExecute;

        public AsyncCommand(Func<Task> execute, Func<object, bool> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        /// <summary>
        /// This event is never raised in this stub, which has no RaiseCanExecuteChanged; the
        /// toolkit's AsyncCommand raises it through that method.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => _canExecute?.Invoke(parameter) ?? true;

        public Task ExecuteAsync() => _execute();

        public async void Execute(object parameter) => await ExecuteAsync();
    }
}

namespace Xamarin.CommunityToolkit.Converters
{
    public class BoolToObjectConverter : IValueConverter
    {
        public object TrueObject { get; set; }
        public object FalseObject { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value that is not a bool gives FalseObject in this stub, where the toolkit's
            // converter throws ArgumentException.
            var result = value is true ? TrueObject : FalseObject;
            var target = targetType == null ? null : Nullable.GetUnderlyingType(targetType) ?? targetType;
            if (result is string text && target != null && target != typeof(string) && target != typeof(object))
                return System.Convert.ChangeType(text, target, CultureInfo.InvariantCulture);
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            Equals(value, TrueObject) || Equals(value?.ToString(), TrueObject?.ToString());
    }
}

namespace Xamarin.CommunityToolkit.Helpers
{
    public static class XCT
    {
        /// <summary>Platform set-up of the toolkit; nothing to set up here.</summary>
        public static void Init() { }
    }
}
