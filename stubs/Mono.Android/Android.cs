// Stand-in for Mono.Android's Android.* API (Runtime, App, Content, OS, Util, Views, Widget), not available here.
// Only what the Android head calls. There is no Android: activities and the application are plain objects that a
// host creates and drives through the Perform* methods below (they run the lifecycle methods on the main loop).
using System;
using System.Collections.Generic;
using Xamarin.Forms.Platform.Android;

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers;
        public bool Conditional;
    }

    public static class ResourceIdManager
    {
        /// <summary>
        /// This stub's body is empty. In Mono.Android it updates the ids of the app's Resource
        /// class.
        /// </summary>
        public static void UpdateIdValues() { }
    }

    public static class JNIEnv
    {
        /// <summary>A local reference to a Java copy of <paramref name="text"/> (Zero for null).</summary>
        public static IntPtr NewString(string text) => text == null ? IntPtr.Zero : Java.Lang.Handles.Add(text);
        public static void DeleteLocalRef(IntPtr handle) => Java.Lang.Handles.Remove(handle);
    }

    public class XAPeerMembers : Java.Interop.JniPeerMembers
    {
        public XAPeerMembers(string jniPeerTypeName, Type managedPeerType) : base(jniPeerTypeName, managedPeerType) { }
    }
}

namespace Android.Util
{
    /// <summary>Logcat: lines go to standard error as "D/Tag: message".</summary>
    public static class Log
    {
        /// <summary>
        /// Every level returns 0 here, whereas Android's Log methods return the number of bytes
        /// written to the log.
        /// </summary>
        static int Write(string level, string tag, string msg) { Console.Error.WriteLine($"{level}/{tag}: {msg}"); return 0; }
        public static int Verbose(string tag, string msg) => Write("V", tag, msg);
        public static int Debug(string tag, string msg) => Write("D", tag, msg);
        public static int Info(string tag, string msg) => Write("I", tag, msg);
        public static int Warn(string tag, string msg) => Write("W", tag, msg);
        public static int Error(string tag, string msg) => Write("E", tag, msg);
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        public int WidthPixels { get; set; }
        public int HeightPixels { get; set; }
        public float Density { get; set; }
    }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        /// <summary>
        /// Each read builds a new DisplayMetrics filled from Display.Default's fixed values. On
        /// Android, the metrics come from the device's current configuration.
        /// </summary>
        public Android.Util.DisplayMetrics DisplayMetrics => Android.Views.Display.Default.Metrics();
    }
}

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        protected Context() { }
        protected Context(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public virtual Context ApplicationContext => Android.App.Application.Context;
        public virtual Android.Content.Res.Resources Resources { get; } = new Android.Content.Res.Resources();
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";

        Android.OS.Bundle extras;

        public Intent() { }
        public Intent(string action) { Action = action; }

        public string Action { get; set; }

        /// <summary>A copy of the extras, or null when the intent has none.</summary>
        public Android.OS.Bundle Extras => extras == null || extras.IsEmpty ? null : new Android.OS.Bundle(extras);

        public Intent PutExtra(string name, string value)
        {
            (extras ??= new Android.OS.Bundle()).PutString(name, value);
            return this;
        }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges { KeyboardHidden = 32, Orientation = 128, ScreenSize = 1024 }
    public enum LaunchMode { Multiple = 0, SingleTop = 1, SingleTask = 2, SingleInstance = 3 }
    public enum Permission { Denied = -1, Granted = 0 }
}

namespace Android.OS
{
    public enum BuildVersionCodes { O = 26, Tiramisu = 33 }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>The stand-in reports Android 13.</summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Tiramisu;
        }
    }

    public sealed class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> values;

        public Bundle() { values = new Dictionary<string, object>(); }
        public Bundle(Bundle b) { values = new Dictionary<string, object>(b.values); }

        public bool IsEmpty => values.Count == 0;
        public ICollection<string> KeySet() => new List<string>(values.Keys);
        public bool ContainsKey(string key) => values.ContainsKey(key);
        public object Get(string key) => values.TryGetValue(key, out var v) ? v : null;
        public string GetString(string key) => Get(key) as string;
        public void PutString(string key, string value) => values[key] = value;
    }
}

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        public View(Android.Content.Context context) { Context = context; }
        public Android.Content.Context Context { get; }
        public Android.Content.Res.Resources Resources => Context?.Resources ?? new Android.Content.Res.Resources();
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
    }

    public class ViewGroup : View
    {
        public ViewGroup(Android.Content.Context context) : base(context) { }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1, WrapContent = -2;
            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public int Width { get; set; }
            public int Height { get; set; }
        }
    }

    /// <summary>The one screen: 1080x2340 pixels at density 2.75 (392.7 x 850.9 dp).</summary>
    public class Display : Java.Lang.Object
    {
        public const int WidthPixels = 1080, HeightPixels = 2340;
        public const float Density = 2.75f;
        internal static readonly Display Default = new Display();

        internal Android.Util.DisplayMetrics Metrics()
        {
            var m = new Android.Util.DisplayMetrics();
            GetMetrics(m);
            return m;
        }

        public void GetMetrics(Android.Util.DisplayMetrics outMetrics)
        {
            outMetrics.WidthPixels = WidthPixels;
            outMetrics.HeightPixels = HeightPixels;
            outMetrics.Density = Density;
        }
    }

    public interface IWindowManager
    {
        Display DefaultDisplay { get; }
    }
}

namespace Android.Widget
{
    public class LinearLayout : Android.Views.ViewGroup
    {
        public LinearLayout(Android.Content.Context context) : base(context) { }

        public new class LayoutParams : Android.Views.ViewGroup.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
        }
    }
}

namespace Android.App
{
    public enum Result { Canceled = 0, Ok = -1, FirstUser = 1 }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label, Icon, Theme;
        public Android.Content.PM.ConfigChanges ConfigurationChanges;
        public Android.Content.PM.LaunchMode LaunchMode;
        public bool Exported, NoHistory, MainLauncher;
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
        public bool Debuggable;
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class MetaDataAttribute : Attribute
    {
        public MetaDataAttribute(string name) { Name = name; }
        public string Name { get; }
        public string Value;
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
        public string[] Actions { get; }
        public string[] Categories;
        public string DataScheme;
    }

    public class Application : Android.Content.Context
    {
        /// <summary>The process's application object (set when it is created).</summary>
        public static Android.Content.Context Context { get; private set; }

        public Application() { Context = this; }
        protected Application(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { Context = this; }

        public override Android.Content.Context ApplicationContext => this;
        public virtual void OnCreate() { }

        /// <summary>Host helper: creates the app's Application subclass through its protected (IntPtr, JniHandleOwnership)
        /// constructor, as Android does.</summary>
        public static T Instantiate<T>() where T : Application =>
            (T)Activator.CreateInstance(typeof(T), System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic,
                null, new object[] { IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer }, null);

        /// <summary>Host helper: runs OnCreate on the main loop.</summary>
        public void PerformCreate() => MainLoop.Run(OnCreate);
    }

    public class Activity : Android.Content.Context, Android.Views.IWindowManager
    {
        public Activity() { }

        public Android.Content.Intent Intent { get; set; } = new Android.Content.Intent();
        public Android.Views.IWindowManager WindowManager => this;
        Android.Views.Display Android.Views.IWindowManager.DefaultDisplay => Android.Views.Display.Default;
        public bool IsFinishing { get; private set; }

        protected virtual void OnCreate(Android.OS.Bundle savedInstanceState) { }
        protected virtual void OnNewIntent(Android.Content.Intent intent) { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnActivityResult(int requestCode, [Android.Runtime.GeneratedEnum] Result resultCode, Android.Content.Intent data) { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Android.Content.PM.Permission[] grantResults) { }
        /// <summary>
        /// Here it only sets IsFinishing. On Android, Finish also closes the activity and leads to
        /// OnPause and the later lifecycle calls, which nothing here runs.
        /// </summary>
        public virtual void Finish() { IsFinishing = true; }

        // Host side: what Android does to an activity. Each runs the lifecycle method on the main loop and
        // returns when it has returned (exceptions are rethrown to the host).
        public void PerformCreate(Android.Content.Intent intent, Android.OS.Bundle savedInstanceState = null) =>
            MainLoop.Run(() => { Intent = intent ?? new Android.Content.Intent(); OnCreate(savedInstanceState); });
        public void PerformNewIntent(Android.Content.Intent intent) => MainLoop.Run(() => OnNewIntent(intent));
        public void PerformResume() => MainLoop.Run(OnResume);
        public void PerformPause() => MainLoop.Run(OnPause);
        public void PerformActivityResult(int requestCode, Result resultCode, Android.Content.Intent data) =>
            MainLoop.Run(() => OnActivityResult(requestCode, resultCode, data));
    }
}
