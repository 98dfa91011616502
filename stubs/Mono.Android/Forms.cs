// Stand-in for Xamarin.Forms.Platform.Android's Forms.Init, not available here: it sets up a headless Forms platform.
// Device services run on the MainLoop thread, the screen is 1080x2340 px at density 2.75, system styles are empty
// Styles, and page dialogs (alerts, action sheets, prompts) are printed to the console and answered from Dialogs.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static bool IsInitialized { get; private set; }
        public static Android.Content.Context Context { get; private set; }

        /// <summary>Sets up the headless platform (once; later calls only remember the activity). Call it on the main loop.</summary>
        public static void Init(Android.Content.Context activity, Android.OS.Bundle bundle)
        {
            Context = activity;
            if (IsInitialized) return;
            IsInitialized = true;
            MainLoop.Start();
            Device.PlatformServices = new HeadlessPlatformServices();
            Device.Info = new HeadlessDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlags(new string[0]);
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            Dialogs.Subscribe();
        }
    }

    sealed class HeadlessDeviceInfo : DeviceInfo
    {
        const double W = Android.Views.Display.WidthPixels, H = Android.Views.Display.HeightPixels, D = Android.Views.Display.Density;
        public override Size PixelScreenSize => new Size(W, H);
        public override Size ScaledScreenSize => new Size(W / D, H / D);
        public override double ScalingFactor => D;
    }

    sealed class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var d = new ResourceDictionary();
            foreach (var key in new[] { Device.Styles.TitleStyleKey, Device.Styles.SubtitleStyleKey, Device.Styles.BodyStyleKey,
                                        Device.Styles.CaptionStyleKey, Device.Styles.ListItemTextStyleKey, Device.Styles.ListItemDetailTextStyleKey })
                d[key] = new Style(typeof(Label));
            return d;
        }
    }

    sealed class HeadlessPlatformServices : IPlatformServices
    {
        static readonly HttpClient http = new HttpClient();

        public bool IsInvokeRequired => !MainLoop.IsMainThread;
        public string RuntimePlatform => Device.Android;
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => MainLoop.Post(action);

        public void StartTimer(TimeSpan interval, Func<bool> callback) =>
            MainLoop.PostDelayed(interval, () => { if (callback()) StartTimer(interval, callback); });

        public Ticker CreateTicker() => new LoopTicker();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);
        public string GetMD5Hash(string input)
        {
            var sb = new StringBuilder();
            foreach (var b in MD5.HashData(Encoding.UTF8.GetBytes(input))) sb.Append(b.ToString("x2"));
            return sb.ToString();
        }

        /// <summary>Android's default text sizes (sp).</summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            var response = await http.GetAsync(uri, cancellationToken).ConfigureAwait(false);
            return response.IsSuccessStatusCode ? await response.Content.ReadAsStreamAsync().ConfigureAwait(false) : null;
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => new IsolatedStorage();
        public void OpenUriAction(Uri uri) => Console.WriteLine("[Abrir] " + uri);
        public void QuitApplication() => Console.WriteLine("[Salir]");

        /// <summary>No native views: every view measures as a 100x20 box within the constraints.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
            new SizeRequest(new Size(Math.Min(100, widthConstraint), Math.Min(20, heightConstraint)));
    }

    /// <summary>Animation ticks every 16 ms on the main loop while animations run.</summary>
    sealed class LoopTicker : Ticker
    {
        int generation;
        protected override void EnableTimer() { int g = ++generation; Tick(g); }
        protected override void DisableTimer() => generation++;
        void Tick(int g) => MainLoop.PostDelayed(TimeSpan.FromMilliseconds(16), () => { if (g != generation) return; SendSignals(-1); Tick(g); });
    }

    /// <summary>Forms' cache folder (image cache), under the user's local application data.</summary>
    sealed class IsolatedStorage : IIsolatedStorageFile
    {
        static readonly string root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Sismologia.Forms.Cache");
        static string P(string path) => Path.Combine(root, path);
        public Task CreateDirectoryAsync(string path) { Directory.CreateDirectory(P(path)); return Task.CompletedTask; }
        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(P(path)));
        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(P(path)));
        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(P(path))));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(P(path)));
            return Task.FromResult<Stream>(new FileStream(P(path), mode, access, share));
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// Page dialogs. Each is printed ("[Alerta] title: message [accept/cancel] -> answer") and answered on the main loop
    /// with the next preset answer from <see cref="Answers"/>, or by default: an alert is accepted (false when it only has
    /// a cancel button), an action sheet and a prompt are cancelled. Preset answers: for an alert, its accept text or
    /// "accept" means accept, anything else cancel; for an action sheet, the button text; for a prompt, the text typed.
    /// </summary>
    public static class Dialogs
    {
        static readonly object subscriber = new object();
        static readonly List<string> history = new List<string>();
        static bool subscribed;

        public static ConcurrentQueue<string> Answers { get; } = new ConcurrentQueue<string>();
        /// <summary>Every dialog shown, as printed.</summary>
        public static IReadOnlyList<string> History { get { lock (history) return history.ToArray(); } }
        public static event Action<string> Shown;

        internal static void Subscribe()
        {
            if (subscribed) return;
            subscribed = true;
            MessagingCenter.Subscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName, (page, a) =>
            {
                bool result = Answers.TryDequeue(out var answer)
                    ? string.Equals(answer, a.Accept, StringComparison.OrdinalIgnoreCase) || string.Equals(answer, "accept", StringComparison.OrdinalIgnoreCase)
                    : a.Accept != null;
                Show($"[Alerta] {a.Title}: {a.Message} [{Join(a.Accept, a.Cancel)}] -> {(result ? a.Accept : a.Cancel)}", () => a.SetResult(result));
            });
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName, (page, a) =>
            {
                string result = Answers.TryDequeue(out var answer) ? answer : a.Cancel;
                var buttons = new List<string>(a.Buttons ?? new string[0]) { a.Destruction, a.Cancel };
                Show($"[Opciones] {a.Title}: [{Join(buttons.ToArray())}] -> {result}", () => a.SetResult(result));
            });
            MessagingCenter.Subscribe<Page, PromptArguments>(subscriber, Page.PromptSignalName, (page, a) =>
            {
                string result = Answers.TryDequeue(out var answer) ? answer : null;
                Show($"[Pregunta] {a.Title}: {a.Message} [{Join(a.Accept, a.Cancel)}] -> {result ?? a.Cancel}", () => a.SetResult(result));
            });
        }

        static string Join(params string[] parts) => string.Join("/", Array.FindAll(parts, p => !string.IsNullOrEmpty(p)));

        static void Show(string line, Action answer)
        {
            lock (history) history.Add(line);
            Console.WriteLine(line);
            Shown?.Invoke(line);
            MainLoop.Post(answer);
        }
    }
}
