// Stand-in for Xamarin.Forms.Platform.Android (FormsAppCompatActivity, ViewRenderer, renderer registration), not
// available here. Nothing is drawn: the headless platform follows the app's page tree and does what the real one does
// to it — marks elements platform-enabled (so page dialogs are sent), sends Appearing/Disappearing as the visible page
// changes, and creates the [assembly: ExportRenderer] renderers for the views on screen (once per element).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;
using FormsApplication = Xamarin.Forms.Application;

namespace Xamarin.Forms
{
    /// <summary>[assembly: ExportRenderer(typeof(TheView), typeof(TheRenderer))] — Forms names the view "handler" and the
    /// renderer "target".</summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { View = handler; Renderer = target; }
        internal Type View { get; }
        internal Type Renderer { get; }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement) { OldElement = oldElement; NewElement = newElement; }
        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public interface IVisualElementRenderer
    {
        VisualElement Element { get; }
        void SetElement(VisualElement element);
    }

    public abstract class ViewRenderer<TElement, TNativeView> : global::Android.Views.ViewGroup, IVisualElementRenderer
        where TElement : View where TNativeView : global::Android.Views.View
    {
        protected ViewRenderer(Context context) : base(context) { }

        public TElement Element { get; private set; }
        public TNativeView Control { get; private set; }
        VisualElement IVisualElementRenderer.Element => Element;

        public void SetElement(VisualElement element)
        {
            var old = Element;
            Element = (TElement)element;
            OnElementChanged(new ElementChangedEventArgs<TElement>(old, Element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e) { }
        protected void SetNativeControl(TNativeView control) => Control = control;
    }

    public static class ContextExtensions
    {
        public static global::Android.App.Activity GetActivity(this Context context) => context as global::Android.App.Activity;
    }

    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        FormsApplication application;
        bool paused;

        protected override void OnCreate(Bundle savedInstanceState) => base.OnCreate(savedInstanceState);
        protected override void OnNewIntent(Intent intent) => base.OnNewIntent(intent);

        /// <summary>Makes <paramref name="application"/> current and running: its page tree is followed from now on, and its
        /// OnStart runs right after the current lifecycle call returns (as Android's onStart follows onCreate).</summary>
        protected void LoadApplication(FormsApplication application)
        {
            this.application = application ?? throw new ArgumentNullException(nameof(application));
            if (FormsApplication.Current != application) FormsApplication.SetCurrentApplication(application);
            HeadlessPlatform.Attach(this, application);
            MainLoop.Post(application.SendStart);
        }

        protected override void OnPause()
        {
            base.OnPause();
            paused = true;
            application?.SendSleep();
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (!paused) return;
            paused = false;
            application?.SendResume();
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [global::Android.Runtime.GeneratedEnum] global::Android.Content.PM.Permission[] grantResults)
            => base.OnRequestPermissionsResult(requestCode, permissions, grantResults);

        protected override void OnActivityResult(int requestCode, [global::Android.Runtime.GeneratedEnum] global::Android.App.Result resultCode, Intent data)
            => base.OnActivityResult(requestCode, resultCode, data);
    }

    /// <summary>What the headless platform sees of the app: the renderers it created and the page on screen.</summary>
    public static class HeadlessPlatform
    {
        static readonly Dictionary<Type, Type> exported = new Dictionary<Type, Type>();
        static readonly HashSet<Assembly> scanned = new HashSet<Assembly>();
        static readonly Dictionary<Element, IVisualElementRenderer> byElement = new Dictionary<Element, IVisualElementRenderer>();
        static readonly List<IVisualElementRenderer> renderers = new List<IVisualElementRenderer>();
        static readonly List<Page> appeared = new List<Page>();
        static Context context;
        static FormsApplication app;
        static bool hooked;

        /// <summary>Renderers created so far, in order.</summary>
        public static IReadOnlyList<IVisualElementRenderer> Renderers { get { lock (renderers) return renderers.ToArray(); } }

        /// <summary>The pages on screen, outermost first (top modal or MainPage, then each container's current page).</summary>
        public static IReadOnlyList<Page> VisiblePages => MainLoop.Run(() => VisibleChain());

        /// <summary>The innermost visible page.</summary>
        public static Page CurrentPage => VisiblePages.LastOrDefault();

        internal static void Attach(Context activity, FormsApplication application)
        {
            context = activity;
            app = application;
            if (!hooked)
            {
                hooked = true;
                MainLoop.Idle += Update;
            }
        }

        /// <summary>Runs on the loop when it goes idle (so first after the app's OnStart): registers exported renderers of newly loaded assemblies, walks the
        /// page tree, and brings Appearing/Disappearing in line with the visible pages.</summary>
        static void Update()
        {
            if (app == null || FormsApplication.Current != app) return;
            ScanAssemblies();
            var roots = new List<Element>();
            if (app.MainPage != null) roots.Add(app.MainPage);
            roots.AddRange(Modals());
            foreach (var root in roots) Walk(root);

            var chain = VisibleChain();
            foreach (var page in appeared.Where(p => !chain.Contains(p)).Reverse().ToList())
            {
                appeared.Remove(page);
                page.SendDisappearing();
            }
            foreach (var page in chain.Where(p => !appeared.Contains(p)).ToList())
            {
                appeared.Add(page);
                page.SendAppearing();
            }
        }

        static IReadOnlyList<Page> Modals() => app?.MainPage?.Navigation.ModalStack ?? (IReadOnlyList<Page>)new Page[0];

        static List<Page> VisibleChain()
        {
            var chain = new List<Page>();
            var page = Modals().LastOrDefault() ?? app?.MainPage;
            while (page != null && !chain.Contains(page))
            {
                chain.Add(page);
                page = page is IPageContainer<Page> container ? container.CurrentPage : page is FlyoutPage flyout ? flyout.Detail : null;
            }
            return chain;
        }

        static void Walk(Element element)
        {
            if (element is VisualElement visual)
            {
                if (!visual.IsPlatformEnabled) visual.IsPlatformEnabled = true;
                if (element is View view && !byElement.ContainsKey(element)) CreateRenderer(view);
            }
            foreach (var child in ((IElementController)element).LogicalChildren.ToList()) Walk(child);
        }

        static void CreateRenderer(View view)
        {
            Type handler = null;
            for (var t = view.GetType(); t != null && handler == null; t = t.BaseType) exported.TryGetValue(t, out handler);
            if (handler == null || !typeof(IVisualElementRenderer).IsAssignableFrom(handler)) return;
            var ctor = handler.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(Context) }, null);
            var renderer = (IVisualElementRenderer)(ctor != null ? ctor.Invoke(new object[] { context }) : Activator.CreateInstance(handler, true));
            byElement[view] = renderer;
            lock (renderers) renderers.Add(renderer);
            renderer.SetElement(view);
        }

        static void ScanAssemblies()
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (!scanned.Add(assembly) || assembly.IsDynamic) continue;
                IEnumerable<ExportRendererAttribute> attributes;
                try { attributes = assembly.GetCustomAttributes<ExportRendererAttribute>(); }
                catch (Exception) { continue; }
                foreach (var a in attributes)
                    exported[a.View] = a.Renderer;
            }
        }
    }
}

namespace Xamarin.Essentials
{
    /// <summary>
    /// Stand-in for Essentials' Android callback activity: Android starts it with the sign-in
    /// redirect; here the WebAuthenticator stand-in reads the redirect itself, so it only closes.
    /// </summary>
    public class WebAuthenticatorCallbackActivity : global::Android.App.Activity
    {
    }
}
