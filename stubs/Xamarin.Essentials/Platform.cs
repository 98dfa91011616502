// Stand-in for Xamarin.Essentials' Platform, FileSystem and MainThread (the real package is served
// but throws off-device). The main thread is the one that called Platform.Init; work for it is
// posted to the SynchronizationContext it had.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        static SynchronizationContext _context;
        static int _threadId = -1;

        // The Android head passes its Activity, Bundle and Permission[]: typed object here.
        public static void Init(object activity, object bundle)
        {
            _threadId = Environment.CurrentManagedThreadId;
            _context = SynchronizationContext.Current;
        }

        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, object grantResults)
        {
        }

        // A context installed after Init (Forms.Init runs later) is picked up here.
        public static void OnResume(object activity) => Context();

        internal static SynchronizationContext Context()
        {
            if (_context == null && Environment.CurrentManagedThreadId == _threadId)
                _context = SynchronizationContext.Current;
            return _context;
        }

        internal static bool OnMainThread => _threadId < 0 || Environment.CurrentManagedThreadId == _threadId;
    }

    public static class FileSystem
    {
        public static string AppDataDirectory => Create(Environment.GetEnvironmentVariable("SISMOLOGIA_DATA") is string d && d.Length > 0
            ? d : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Sismologia"));

        public static string CacheDirectory => Create(Path.Combine(AppDataDirectory, "cache"));

        static string Create(string path)
        {
            Directory.CreateDirectory(path);
            return path;
        }
    }

    public static class MainThread
    {
        /// <summary>True on the thread that called Platform.Init (or anywhere before Init).</summary>
        public static bool IsMainThread => Platform.OnMainThread;

        /// <summary>Runs inline on the main thread or when no context was captured, else posts.</summary>
        public static void BeginInvokeOnMainThread(Action action)
        {
            var context = Platform.Context();
            if (IsMainThread || context == null) action();
            else context.Post(_ => action(), null);
        }

        public static Task<T> InvokeOnMainThreadAsync<T>(Func<Task<T>> funcTask)
        {
            if (IsMainThread || Platform.Context() == null) return funcTask();
            var tcs = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            BeginInvokeOnMainThread(async () =>
            {
                try { tcs.SetResult(await funcTask()); }
                catch (Exception e) { tcs.SetException(e); }
            });
            return tcs.Task;
        }

        public static Task InvokeOnMainThreadAsync(Func<Task> funcTask) =>
            InvokeOnMainThreadAsync(async () => { await funcTask(); return true; });

        public static Task<T> InvokeOnMainThreadAsync<T>(Func<T> func) =>
            InvokeOnMainThreadAsync(() => Task.FromResult(func()));

        public static Task InvokeOnMainThreadAsync(Action action) =>
            InvokeOnMainThreadAsync(() => { action(); return true; });
    }
}
