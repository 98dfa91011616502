// Stand-in for Sharpnado.TaskLoaderView (not served here): TaskLoaderCommand is an ICommand that
// runs its task through its own TaskLoaderNotifier.
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Sharpnado.TaskLoaderView
{
    public class TaskLoaderCommand<TParam> : ICommand
    {
        private readonly Func<TParam, Task> _taskSource;

        public TaskLoaderCommand(Func<TParam, Task> taskSource)
        {
            _taskSource = taskSource ?? throw new ArgumentNullException(nameof(taskSource));
            Notifier.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(TaskLoaderNotifier.IsRunning))
                    CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            };
        }

        public event EventHandler CanExecuteChanged;

        public TaskLoaderNotifier Notifier { get; } = new TaskLoaderNotifier();

        public bool IsExecuting => Notifier.IsRunning;

        public bool CanExecute(object parameter) => !IsExecuting;

        public void Execute(object parameter)
        {
            var value = parameter is TParam p ? p : default;
            Notifier.Load(_ => _taskSource(value));
        }
    }
}
