// Stand-in for Sharpnado.TaskLoaderView (not served here): TaskLoaderNotifier runs a task and
// exposes its state (not started, first load, refresh, result, error) through PropertyChanged.
using System;
using System.ComponentModel;
using System.Threading.Tasks;

namespace Sharpnado.TaskLoaderView
{
    public class TaskLoaderNotifier : INotifyPropertyChanged
    {
        private static readonly string[] StateNames =
        {
            nameof(IsNotStarted), nameof(ShowLoader), nameof(ShowRefresher), nameof(ShowResult),
            nameof(ShowError), nameof(Error), nameof(IsRunning), nameof(IsSuccessfullyCompleted),
        };

        private bool _started, _running, _refreshing, _hasResult;
        private Exception _error;
        private int _version;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsNotStarted => !_started;
        public bool IsRunning => _running;
        public bool ShowLoader => _running && !_refreshing;
        public bool ShowRefresher => _running && _refreshing;
        public bool ShowError => !_running && _error != null;
        public bool ShowResult => _hasResult && !ShowError;
        public bool IsSuccessfullyCompleted => _started && !_running && _error == null;
        public Exception Error => _error;

        /// <summary>Starts the task; a call while another runs starts the new one and drops the old result.</summary>
        public async void Load(Func<bool, Task> loadingTaskSource, bool isRefreshing = false)
        {
            int version = ++_version;
            _started = _running = true;
            _refreshing = isRefreshing || _hasResult;
            _error = null;
            RaiseAll();
            Exception error = null;
            try
            {
                await (loadingTaskSource(isRefreshing) ?? Task.CompletedTask);
            }
            catch (Exception ex)
            {
                error = ex;
                while (error is AggregateException agg && agg.InnerExceptions.Count == 1)
                    error = agg.InnerException;
            }
            if (version != _version)
                return;
            _running = _refreshing = false;
            _error = error;
            _hasResult = error == null;
            RaiseAll();
        }

        private void RaiseAll()
        {
            foreach (var name in StateNames)
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
