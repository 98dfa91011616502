// Stand-in for Prism.Forms (not served here): page navigation. Each page gets its own navigation
// service; it builds pages by navigation name through the container, places them (root, NavigationPage
// push or modal push), pops them, and calls Initialize/OnNavigatedFrom/OnNavigatedTo/Destroy with the
// parameters and the navigation mode.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Prism.Ioc;
using Prism.Mvvm;
using Xamarin.Forms;

namespace Prism.Navigation
{
    public interface INavigationService
    {
        /// <summary>
        /// Both navigation calls always run without animation and take no useModalNavigation or
        /// animated arguments, unlike Prism, whose NavigateAsync and GoBackAsync offer those
        /// options and animate by default.
        /// </summary>
        Task<INavigationResult> NavigateAsync(string name);
        Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters);
        Task<INavigationResult> GoBackAsync();
        Task<INavigationResult> GoBackAsync(INavigationParameters parameters);
    }

    public interface INavigationResult
    {
        bool Success { get; }
        Exception Exception { get; }
    }

    /// <summary>
    /// Unlike Prism's navigation parameters, this interface has no typed GetValue, GetValues or
    /// TryGetValue readers and no Keys, so values are read only through the untyped indexer.
    /// </summary>
    public interface INavigationParameters : IEnumerable<KeyValuePair<string, object>>
    {
        object this[string key] { get; }
        int Count { get; }
        void Add(string key, object value);
        bool ContainsKey(string key);
    }

    public enum NavigationMode { Back, New, Forward, Refresh }

    public interface IInitialize { void Initialize(INavigationParameters parameters); }

    public interface INavigationAware
    {
        void OnNavigatedFrom(INavigationParameters parameters);
        void OnNavigatedTo(INavigationParameters parameters);
    }

    public interface IDestructible { void Destroy(); }

    public class NavigationException : Exception
    {
        public NavigationException(string message, VisualElement view = null, Exception innerException = null)
            : base(message, innerException) => View = view;

        public VisualElement View { get; }
    }

    public class NavigationParameters : INavigationParameters
    {
        readonly Dictionary<string, object> _values = new();

        public NavigationParameters() { }

        internal NavigationParameters(INavigationParameters source, NavigationMode mode)
        {
            if (source != null) foreach (var kv in source) _values[kv.Key] = kv.Value;
            Mode = mode;
        }

        /// <summary>Set only on the parameters the navigation service hands out.</summary>
        internal NavigationMode? Mode { get; }

        /// <summary>A missing key reads as null.</summary>
        public object this[string key] => key != null && _values.TryGetValue(key, out var v) ? v : null;
        public int Count => _values.Count;
        /// <summary>
        /// Adding a key that is already present overwrites its value here, while Prism's parameters
        /// keep each added pair as its own entry, so a key can appear more than once.
        /// </summary>
        public void Add(string key, object value) => _values[key] = value;
        public bool ContainsKey(string key) => key != null && _values.ContainsKey(key);
        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _values.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public static class NavigationParametersExtensions
    {
        public static NavigationMode GetNavigationMode(this INavigationParameters parameters) =>
            (parameters as NavigationParameters)?.Mode
            ?? throw new InvalidOperationException("These parameters were not handed out by a navigation, so they carry no mode.");
    }

    internal sealed class NavigationResult : INavigationResult
    {
        public NavigationResult(bool success, Exception exception) { Success = success; Exception = exception; }
        public bool Success { get; }
        public Exception Exception { get; }
    }

    internal sealed class PageNavigationService : INavigationService
    {
        static readonly ConditionalWeakTable<Page, PageNavigationService> s_byPage = new();
        // The service handed to everything built while a page (or its view model) is being built.
        [ThreadStatic] static PageNavigationService t_pending;
        [ThreadStatic] static Type t_pendingPageType;
        readonly PrismContainer _container;

        internal PageNavigationService(PrismContainer container, Page page = null)
        {
            _container = container;
            if (page != null) Attach(page);
        }

        /// <summary>The page this service navigates from; null for the application's own service.</summary>
        internal Page Page { get; private set; }

        internal static PageNavigationService Pending => t_pending;

        void Attach(Page page)
        {
            Page = page;
            s_byPage.AddOrUpdate(page, this);
        }

        internal static T With<T>(PageNavigationService service, Type pageType, Func<T> build)
        {
            var (s, t) = (t_pending, t_pendingPageType);
            (t_pending, t_pendingPageType) = (service, pageType);
            try { return build(); }
            finally { (t_pending, t_pendingPageType) = (s, t); }
        }

        /// <summary>The service for a view: its page's own, the one of the page being built, or one without a page.</summary>
        internal static PageNavigationService For(BindableObject view, PrismContainer container)
        {
            if (view is Page page)
            {
                if (s_byPage.TryGetValue(page, out var known)) return known;
                if (t_pending != null && t_pending.Page == null && t_pendingPageType?.IsInstanceOfType(page) == true)
                {
                    t_pending.Attach(page);
                    return t_pending;
                }
                return new PageNavigationService(container, page);
            }
            if (t_pending != null) return t_pending;
            for (var e = (view as Element)?.Parent; e != null; e = e.Parent)
                if (e is Page p) return For(p, container);
            return new PageNavigationService(container);
        }

        public Task<INavigationResult> NavigateAsync(string name) => NavigateAsync(name, null);

        public async Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters)
        {
            try
            {
                // Before navigating away, Prism asks IConfirmNavigation and
                // IConfirmNavigationAsync whether the page may leave, and it also calls
                // IInitializeAsync. This stub never asks those interfaces and calls only the
                // synchronous IInitialize.
                await Navigate(name, new NavigationParameters(parameters, NavigationMode.New));
                return new NavigationResult(true, null);
            }
            catch (Exception ex) { return new NavigationResult(false, ex); }
        }

        public Task<INavigationResult> GoBackAsync() => GoBackAsync(null);

        public async Task<INavigationResult> GoBackAsync(INavigationParameters parameters)
        {
            try
            {
                var app = Application.Current ?? throw new NavigationException("There is no Application.");
                var from = Page ?? CurrentPage(app);
                if (from == null) return new NavigationResult(false, new NavigationException("There is no page to go back from."));
                var nav = from as NavigationPage ?? StackEntry(from).Item1;
                var modals = app.MainPage.Navigation.ModalStack;
                Page removed, revealed;
                s_byService++;
                try
                {
                    if (nav != null && nav.Navigation.NavigationStack.Count > 1)
                    {
                        removed = nav.CurrentPage;
                        await nav.PopAsync(false);
                        revealed = nav.CurrentPage;
                    }
                    else if (modals.Count > 0 && modals[modals.Count - 1] == TreeRoot(from))
                    {
                        removed = await app.MainPage.Navigation.PopModalAsync(false);
                        modals = app.MainPage.Navigation.ModalStack;
                        revealed = modals.Count > 0 ? modals[modals.Count - 1] : app.MainPage;
                    }
                    else return new NavigationResult(false, new NavigationException("There is no page to go back to.", from));
                }
                finally { s_byService--; }

                Back(removed, revealed, new NavigationParameters(parameters, NavigationMode.Back));
                return new NavigationResult(true, null);
            }
            catch (Exception ex) { return new NavigationResult(false, ex); }
        }

        static void Back(Page removed, Page revealed, NavigationParameters p)
        {
            foreach (var t in Targets(Chain(removed))) (t as INavigationAware)?.OnNavigatedFrom(p);
            foreach (var t in Targets(Chain(revealed))) (t as INavigationAware)?.OnNavigatedTo(p);
            foreach (var t in Targets(AllPages(removed))) (t as IDestructible)?.Destroy();
        }

        // Pops made by this service; any other pop is the system's back button.
        static int s_byService;
        static readonly ConditionalWeakTable<object, object> s_watched = new();

        /// <summary>
        /// The back button pops pages without this service: the hooks then run as for GoBackAsync.
        /// </summary>
        static void Watch(Application app, Page page)
        {
            if (!s_watched.TryGetValue(app, out _))
            {
                s_watched.Add(app, null);
                app.ModalPopped += (s, e) =>
                {
                    if (s_byService > 0) return;
                    var modals = app.MainPage.Navigation.ModalStack;
                    Back(e.Modal, modals.Count > 0 ? modals[modals.Count - 1] : app.MainPage, new NavigationParameters(null, NavigationMode.Back));
                };
            }
            foreach (var nav in AllPages(page).OfType<NavigationPage>())
            {
                if (s_watched.TryGetValue(nav, out _)) continue;
                s_watched.Add(nav, null);
                nav.Popped += (s, e) =>
                {
                    if (s_byService == 0) Back(e.Page, nav.CurrentPage, new NavigationParameters(null, NavigationMode.Back));
                };
            }
        }

        async Task Navigate(string uri, NavigationParameters parameters)
        {
            if (string.IsNullOrWhiteSpace(uri)) throw new NavigationException("The navigation name is empty.");
            var app = Application.Current ?? throw new NavigationException("There is no Application.");
            // Each segment is taken whole as a page name: a query such as "Detail?id=3" is not
            // split into parameters as Prism does, so the name lookup in CreatePage fails for it.
            var segments = uri.Split('/', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            if (segments.Length == 0) throw new NavigationException($"'{uri}' names no page.");
            var from = uri.StartsWith("/") ? null : Page ?? CurrentPage(app);
            var previous = from ?? CurrentPage(app);
            var oldTree = from == null && app.MainPage != null
                ? app.MainPage.Navigation.ModalStack.Prepend(app.MainPage).ToList() : new List<Page>();
            var created = new List<Page>();
            var removed = new List<Page>();
            Page replace = null;

            s_byService++;
            try
            {
            foreach (var segment in segments)
            {
                if (segment == "..")
                {
                    if (from == null || replace != null) throw new NavigationException($"'..' in '{uri}' has no page to replace.");
                    replace = from;
                    continue;
                }
                var page = CreatePage(segment);
                foreach (var t in Targets(new[] { page })) (t as IInitialize)?.Initialize(parameters);
                if (from == null)
                {
                    // A leading '/' (or no page yet): the new page becomes the root of the application.
                    if (app.MainPage != null)
                        while (app.MainPage.Navigation.ModalStack.Count > 0) await app.MainPage.Navigation.PopModalAsync(false);
                    app.MainPage = page;
                }
                else
                {
                    var gone = await Place(app, from, page, replace != null);
                    if (gone != null) removed.Add(gone);
                    replace = null;
                }
                created.Add(page);
                from = page;
            }
            if (replace != null) throw new NavigationException($"'{uri}' names no page after '..'.");
            }
            finally { s_byService--; }
            foreach (var page in created) Watch(app, page);

            if (previous != null) foreach (var t in Targets(Chain(previous))) (t as INavigationAware)?.OnNavigatedFrom(parameters);
            foreach (var t in Targets(created.Concat(Chain(created[created.Count - 1]))))
                (t as INavigationAware)?.OnNavigatedTo(parameters);
            foreach (var t in Targets(removed.Concat(oldTree).SelectMany(AllPages))) (t as IDestructible)?.Destroy();
        }

        /// <summary>Shows page after from; returns the page taken away when replacing ("../X").</summary>
        static async Task<Page> Place(Application app, Page from, Page page, bool replace)
        {
            var (nav, entry) = from is NavigationPage own ? (own, null) : StackEntry(from);
            if (nav != null && page is not NavigationPage)
            {
                await nav.PushAsync(page, false);
                if (replace && entry != null) nav.Navigation.RemovePage(entry);
                return replace ? entry : null;
            }
            var root = TreeRoot(from);
            var modals = app.MainPage.Navigation.ModalStack;
            if (replace && root == app.MainPage)
            {
                app.MainPage = page;
                return root;
            }
            if (replace && modals.Count > 0 && modals[modals.Count - 1] == root) await app.MainPage.Navigation.PopModalAsync(false);
            await app.MainPage.Navigation.PushModalAsync(page, false);
            return replace ? root : null;
        }

        Page CreatePage(string name)
        {
            var type = _container.PageType(name)
                ?? throw new NavigationException($"No page is registered for navigation with the name '{name}'.", null,
                    new KeyNotFoundException($"RegisterForNavigation was not called for '{name}'."));
            var service = new PageNavigationService(_container);
            var page = (Page)With(service, type, () => _container.Resolve(type));
            if (service.Page == null) service.Attach(page);
            if (ViewModelLocator.GetAutowireViewModel(page) == null) ViewModelLocator.SetAutowireViewModel(page, true);
            return page;
        }

        /// <summary>The NavigationPage holding page and the entry of its stack that is or holds page.</summary>
        static (NavigationPage, Page) StackEntry(Page page)
        {
            for (var e = page; e != null; e = e.Parent as Page)
                if (e.Parent is NavigationPage nav) return (nav, e);
            return (null, null);
        }

        static Page TreeRoot(Page page)
        {
            while (page.Parent is Page parent) page = parent;
            return page;
        }

        /// <summary>The page and its current children (NavigationPage, TabbedPage, CarouselPage).</summary>
        internal static IEnumerable<Page> Chain(Page page)
        {
            for (var p = page; p != null; p = (p as IPageContainer<Page>)?.CurrentPage)
                yield return p;
        }

        /// <summary>The deepest page shown: through the top modal page and the current children.</summary>
        internal static Page CurrentPage(Application app)
        {
            if (app?.MainPage == null) return null;
            var modals = app.MainPage.Navigation.ModalStack;
            return Chain(modals.Count > 0 ? modals[modals.Count - 1] : app.MainPage).Last();
        }

        static IEnumerable<Page> AllPages(Page page) =>
            new[] { page }.Concat(page is NavigationPage nav
                ? nav.Navigation.NavigationStack.SelectMany(AllPages)
                : page.LogicalChildren.OfType<Page>().SelectMany(AllPages));

        /// <summary>Each page and its view model (BindingContext), once each.</summary>
        internal static IEnumerable<object> Targets(IEnumerable<Page> pages)
        {
            var seen = new HashSet<object>(ReferenceEqualityComparer.Instance);
            foreach (var p in pages.ToList())
            {
                if (seen.Add(p)) yield return p;
                if (p.BindingContext != null && seen.Add(p.BindingContext)) yield return p.BindingContext;
            }
        }
    }
}
