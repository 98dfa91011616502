// Stands in for Android starting and showing the app. It does Android's part and no more: creates MainApplication
// (OnCreate), starts MainActivity with a launcher Intent (OnCreate, OnResume) on the headless platform's main loop,
// and shows the page on screen as text after every command. Commands (from the arguments, then one per line from
// standard input; `help` lists them) stand in for the user's touches, typing, the back button and notifications.
using System;
using System.Collections.Generic;
using DiagnosticListener = System.Diagnostics.DiagnosticListener;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using Android.Content;
using Mapsui.UI.Forms;
using PanCardView;
using Sharpnado.Tabs;
using Sismologia.Forms.Droid;
using Sismologia.Forms.Models;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Android.Host
{
    /// <summary>
    /// Drives the app one command at a time. Main creates and starts it. Each command then goes
    /// through Step, which runs it in Execute (mostly inside MainLoop.Run), waits in Settle until
    /// the main loop and HTTP are quiet, and prints the page. A new Screen is built for each
    /// command that acts on the page and for each display, so its targets, fields and lists hold
    /// what was on view just then. Dialogs and unhandled exceptions are printed once each, tracked
    /// by the dialogsSeen and errorsSeen counts.
    /// </summary>
    static class Program
    {
        const string Help = @"Órdenes:
  tap <texto>       toca el botón, ítem de la barra, pestaña, enlace, interruptor o fila con ese texto
  tap <n>           toca la fila n de la lista
  type [n] <texto>  escribe en el primer (o n-ésimo) campo
  pick [n] <texto>  elige en la primera (o n-ésima) lista desplegable
  slide <valor>     mueve el deslizador
  swipe [back]      pasa a la tarjeta siguiente (o anterior) del carrusel
  more              la lista llegó al final (carga más)
  refresh           tira la lista hacia abajo para refrescar
  map [texto]       toca el mapa, o el temblor del mapa cuyo título contiene el texto
  back              botón atrás de Android
  notify k=v ...    toca una notificación (temblorId=.. suscripcionId=.. action_identifier=losenti); como primera
                    orden del arranque, es la notificación que abre la app
  sleep | resume    la app pasa a segundo plano | vuelve
  answer <texto>    respuesta para la próxima alerta
  show | help | quit";

        static MainActivity activity;
        static int dialogsSeen, errorsSeen;

        static int Main(string[] args)
        {
            Console.OutputEncoding = Encoding.UTF8;
            HttpWatch.Start();
            // The phone's locale: the system's, or Chilean Spanish (the app's own language) when the system has none.
            if (CultureInfo.CurrentCulture.Name == "")
                CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture =
                    CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = new CultureInfo("es-CL");
            try
            {
                var application = global::Android.App.Application.Instantiate<MainApplication>();
                application.PerformCreate();
                activity = new MainActivity();
                // A first command "notify k=v ..." is the notification that starts the app (Android launches it with its extras).
                var launch = new Intent(Intent.ActionMain);
                if (args.Length > 0 && args[0].StartsWith("notify ", StringComparison.OrdinalIgnoreCase))
                {
                    Console.WriteLine("> " + args[0]);
                    Extras(launch, args[0][7..]);
                    args = args[1..];
                }
                activity.PerformCreate(launch);
                activity.PerformResume();
            }
            catch (Exception e)
            {
                Console.WriteLine("La app no arrancó: " + e);
                return 1;
            }
            Settle();
            Show();
            foreach (var arg in args)
            {
                Console.WriteLine("> " + arg);
                if (!Step(arg)) return 0;
            }
            while (true)
            {
                Console.Write("> ");
                var line = Console.ReadLine();
                if (line == null) { Console.WriteLine(); return 0; }
                if (Console.IsInputRedirected) Console.WriteLine(line);
                if (!Step(line)) return 0;
            }
        }

        static Intent Extras(Intent intent, string pairs)
        {
            foreach (var pair in pairs.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                if (eq <= 0) throw new Oops("Se espera clave=valor: " + pair);
                intent.PutExtra(pair[..eq], pair[(eq + 1)..]);
            }
            return intent;
        }

        /// <summary>Runs one command, waits for the app to settle and shows the page; false to stop.</summary>
        static bool Step(string line)
        {
            line = line.Trim();
            int space = line.IndexOf(' ');
            string verb = (space < 0 ? line : line[..space]).ToLowerInvariant(), rest = space < 0 ? "" : line[(space + 1)..].Trim();
            switch (verb)
            {
                case "": return true;
                case "quit": case "exit": return false;
                case "help": Console.WriteLine(Help); return true;
                case "show": Show(); return true;
            }
            try { Execute(verb, rest); }
            catch (Oops e) { Console.WriteLine(e.Message); }
            catch (Exception e)
            {
                while (e is System.Reflection.TargetInvocationException && e.InnerException != null) e = e.InnerException;
                Console.WriteLine($"Error: {e.GetType().Name}: {e.Message}");
            }
            Settle();
            Show();
            return true;
        }

        static void Execute(string verb, string rest)
        {
            switch (verb)
            {
                case "notify":
                    var intent = Extras(new Intent(), rest);
                    activity.PerformPause();
                    activity.PerformNewIntent(intent);
                    activity.PerformResume();
                    return;
                case "sleep": activity.PerformPause(); return;
                case "resume": activity.PerformResume(); return;
                case "answer": Dialogs.Answers.Enqueue(rest); Console.WriteLine($"(la próxima alerta se responde \"{rest}\")"); return;
            }
            var message = MainLoop.Run(() =>
            {
                var s = new Screen(HeadlessPlatform.VisiblePages);
                switch (verb)
                {
                    case "tap": return Tap(s, rest);
                    case "type":
                        var (entry, text) = Nth(s.Entries, rest, "campo de texto");
                        // Setting Text raises TextChanged once with the whole text and does not
                        // raise Completed. Typing on a device changes the text per key and raises
                        // Completed when the return key is pressed.
                        if (entry is Entry en) en.Text = text; else ((Editor)entry).Text = text;
                        return null;
                    case "pick":
                        var (picker, wanted) = Nth(s.Pickers, rest, "lista desplegable");
                        var items = picker.Items.ToList();
                        int index = items.FindIndex(i => string.Equals(i, wanted, StringComparison.OrdinalIgnoreCase));
                        if (index < 0) index = items.FindIndex(i => Contains(i, wanted));
                        if (index < 0) return $"No hay \"{wanted}\" en la lista ({string.Join(", ", items)})";
                        picker.SelectedIndex = index;
                        return null;
                    case "slide":
                        First(s.Sliders, "deslizador").Value = double.Parse(rest.Replace(',', '.'), CultureInfo.InvariantCulture);
                        return null;
                    case "swipe":
                        var cards = First(s.Cards, "carrusel");
                        int next = cards.SelectedIndex + (rest == "back" ? -1 : 1);
                        if (next < 0 || next >= cards.Items.Count) return "(no hay más tarjetas)";
                        cards.SelectedIndex = next;
                        return null;
                    // The threshold event is raised directly, whatever RemainingItemsThreshold is.
                    // On a device it comes only from scrolling near the end, and not at all when
                    // the threshold is -1.
                    case "more": First(s.Lists, "lista").View.SendRemainingItemsThresholdReached(); return null;
                    case "refresh":
                        var refresh = First(s.Refreshes, "lista para refrescar");
                        // The command is run without setting IsRefreshing. A pull on a device sets
                        // IsRefreshing to true, and that is what runs the command.
                        if (refresh.Command?.CanExecute(refresh.CommandParameter) != true) return "(no se puede refrescar ahora)";
                        refresh.Command.Execute(refresh.CommandParameter);
                        return null;
                    case "map":
                        var map = First(s.Maps, "mapa");
                        if (rest == "") { map.SimulateClick(); return null; }
                        return map.SimulateInfo(f => f["Temblor"] is Temblor t && Contains(t.Title, rest)) == null ? $"No hay un temblor \"{rest}\" en el mapa" : null;
                    case "back":
                        var main = Application.Current.MainPage;
                        var modal = main?.Navigation.ModalStack.LastOrDefault();
                        if (modal != null) { if (!modal.SendBackButtonPressed()) main.Navigation.PopModalAsync(); return null; }
                        return main?.SendBackButtonPressed() == true ? null : "(nada más atrás)";
                    default: return $"No conozco \"{verb}\" (help para ver las órdenes)";
                }
            });
            if (message != null) Console.WriteLine(message);
        }

        static string Tap(Screen s, string what)
        {
            if (what == "") return "¿Tocar qué?";
            if (int.TryParse(what, out int n))
            {
                var list = First(s.Lists, "lista");
                if (n < 0 || n >= list.Items.Count) return $"La lista no tiene fila {n}";
                Screen.Select(list.View, list.Items[n]);
                return null;
            }
            // A whole-text match wins over a partial one ("Comentar" the button, not "Comentarios" the tab).
            var target = s.Targets.FirstOrDefault(t => CultureInfo.InvariantCulture.CompareInfo.Compare(t.Text?.Trim(), what, Ignore) == 0);
            if (target.Act == null) target = s.Targets.FirstOrDefault(t => Contains(t.Text, what));
            if (target.Act == null) return $"No hay nada que tocar con \"{what}\"";
            target.Act();
            return null;
        }

        static T First<T>(List<T> items, string what) => items.Count > 0 ? items[0] : throw new Oops($"No hay {what} a la vista");

        /// <summary>"[n] text": the n-th (1-based) element and the text, or the first element and all of it.</summary>
        static (T, string) Nth<T>(List<T> items, string rest, string what)
        {
            var parts = rest.Split(' ', 2);
            if (parts.Length == 2 && int.TryParse(parts[0], out int n))
                return n >= 1 && n <= items.Count ? (items[n - 1], parts[1]) : throw new Oops($"No hay {what} {n}");
            return (First(items, what), rest);
        }

        const CompareOptions Ignore = CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace;
        internal static bool Contains(string text, string part) => text != null && CultureInfo.InvariantCulture.CompareInfo.IndexOf(text, part, Ignore) >= 0;

        /// <summary>Waits until the main loop is idle for 0.7 s (longer than the app's 0.5 s throttles, which run off the
        /// loop) and no HTTP request is in flight; at most 30 s. WaitUntilIdle is asked in short turns because once it sees
        /// a busy moment that runs no callback (the loop's own idle pass) it waits for its whole timeout.</summary>
        static void Settle()
        {
            var end = DateTime.UtcNow.AddSeconds(30);
            while (DateTime.UtcNow < end)
                if (MainLoop.WaitUntilIdle(TimeSpan.FromMilliseconds(700), TimeSpan.FromSeconds(1.5)) && HttpWatch.InFlight == 0) return;
            Console.WriteLine($"(la app sigue ocupada{(HttpWatch.InFlight > 0 ? $": {HttpWatch.InFlight} pedidos HTTP en curso" : "")})");
        }

        static void Show()
        {
            Screen screen;
            try { screen = MainLoop.Run(() => new Screen(HeadlessPlatform.VisiblePages)); }
            catch (Exception e) { Console.WriteLine("No se pudo mostrar la página: " + e); return; }
            var dialogs = Dialogs.History;
            foreach (var d in dialogs.Skip(dialogsSeen)) screen.Lines.Add(Short(d));
            dialogsSeen = dialogs.Count;
            var errors = MainLoop.UnhandledExceptions;
            foreach (var e in errors.Skip(errorsSeen))
                foreach (var l in e.ToString().Split('\n').Take(4)) screen.Lines.Add(Short("¡Excepción! " + l.Trim()));
            errorsSeen = errors.Count;
            Console.WriteLine(string.Join(Environment.NewLine, screen.Lines.Select(Short)));
        }

        internal static string Short(string line)
        {
            line = line.Replace('\n', ' ').Replace("\r", "");
            return line.Length <= 110 ? line : line[..109] + "…";
        }
    }

    /// <summary>The visible pages as text lines, and what on them can be touched, typed into or chosen.</summary>
    sealed class Screen
    {
        public readonly List<string> Lines = new List<string>();
        public readonly List<(string Text, Action Act)> Targets = new List<(string, Action)>();
        public readonly List<InputView> Entries = new List<InputView>();
        public readonly List<Picker> Pickers = new List<Picker>();
        public readonly List<Slider> Sliders = new List<Slider>();
        public readonly List<CardsView> Cards = new List<CardsView>();
        public readonly List<(ItemsView View, List<object> Items)> Lists = new List<(ItemsView, List<object>)>();
        public readonly List<RefreshView> Refreshes = new List<RefreshView>();
        public readonly List<MapView> Maps = new List<MapView>();
        readonly Dictionary<Switch, Label> switchLabels = new Dictionary<Switch, Label>();
        const int MaxRows = 15;

        Screen() { }

        public Screen(IReadOnlyList<Page> chain)
        {
            if (chain.Count == 0) { Lines.Add("(sin página)"); return; }
            var main = chain.FirstOrDefault(p => !(p is NavigationPage)) ?? chain[^1];
            bool modal = Application.Current?.MainPage?.Navigation.ModalStack.Count > 0;
            var stack = chain.OfType<NavigationPage>().LastOrDefault()?.Navigation.NavigationStack;
            Lines.Add($"== {(stack?.Count > 1 ? string.Join(" › ", stack.Select(p => p.GetType().Name)) : main.GetType().Name)}"
                + $"{(modal ? " (modal)" : "")}{(string.IsNullOrEmpty(main.Title) ? "" : ": " + main.Title)} ==");
            var tools = chain.SelectMany(p => p.ToolbarItems).ToList();
            if (tools.Count > 0)
            {
                Lines.Add("Barra: " + string.Join(" ", tools.Select(t => $"[{t.Text}]" + (t.IsEnabled ? "" : "(desactivado)"))));
                foreach (var t in tools) Targets.Add((t.Text, ((IMenuItemController)t).Activate));
            }
            foreach (var tabbed in chain.OfType<TabbedPage>())
            {
                Lines.Add("Pestañas: " + string.Join(" ", tabbed.Children.Select(c => c == tabbed.CurrentPage ? $"[*{c.Title}*]" : $"[{c.Title}]")));
                foreach (var c in tabbed.Children) Targets.Add((c.Title, () => tabbed.CurrentPage = c));
            }
            if (chain[^1] is ContentPage page && page.Content != null) Walk(page.Content);
        }

        void Add(string line, Element element = null, string target = null, Action act = null)
        {
            Lines.Add("  " + Program.Short(line));
            act ??= element == null ? null : TapFor(element);
            if (act != null) Targets.Add((target ?? line, act));
        }

        /// <summary>The nearest tap gesture on the element or up its parents, as an action.</summary>
        static Action TapFor(Element element)
        {
            // Only the recognizer's Command runs, and only when CanExecute is not false. Its
            // Tapped handlers are not raised, unlike a tap on a device, which raises both.
            for (var e = element; e != null; e = e.Parent)
                if (e is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer tap)
                    return () => { if (tap.Command?.CanExecute(tap.CommandParameter) != false) tap.Command?.Execute(tap.CommandParameter); };
            return null;
        }

        /// <summary>A click runs the button's Command (when it can execute) and its Clicked handlers, as on a device.</summary>
        static void Click(VisualElement button)
        {
            // A disabled button prints a note here, while on a device the tap is ignored without
            // any sign.
            if (!button.IsEnabled) Console.WriteLine("(el botón está desactivado)");
            else ((IButtonController)button).SendClicked();
        }

        static string Text(Label label) => label.FormattedText?.ToString() ?? label.Text;

        void Walk(Element element)
        {
            if (element is VisualElement ve && !ve.IsVisible) return;
            switch (element)
            {
                case Label label:
                    if (switchLabels.ContainsValue(label)) return;
                    if (!string.IsNullOrWhiteSpace(Text(label))) Add(Text(label), label);
                    return;
                case Button button:
                    Add($"[{button.Text}]" + (button.IsEnabled ? "" : " (desactivado)"), null, button.Text, () => Click(button));
                    return;
                case ImageButton image:
                    Add("[botón imagen]" + (image.IsEnabled ? "" : " (desactivado)"), null, "botón imagen", () => Click(image));
                    return;
                case Entry _: case Editor _:
                    Entries.Add((InputView)element);
                    string placeholder = (element as Entry)?.Placeholder ?? ((Editor)element).Placeholder, text = ((InputView)element).Text;
                    Add($"Campo {Entries.Count} \"{placeholder}\": {(string.IsNullOrEmpty(text) ? "(vacío)" : text)}");
                    return;
                case Switch sw:
                    var name = switchLabels.TryGetValue(sw, out var l) ? Text(l) : "Interruptor";
                    Add($"{name}: [{(sw.IsToggled ? "sí" : "no")}]", null, name, () => sw.IsToggled = !sw.IsToggled);
                    return;
                case Picker picker:
                    Pickers.Add(picker);
                    var options = string.Join(", ", picker.Items);
                    Add($"Elegir {Pickers.Count}: {(picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "(nada)")}"
                        + $" de {{{(options.Length > 60 ? options[..59] + "…" : options)}}}");
                    return;
                case Slider slider:
                    Sliders.Add(slider);
                    Add(FormattableString.Invariant($"Deslizador: {slider.Value:0.##} ({slider.Minimum:0.##}-{slider.Maximum:0.##})"));
                    return;
                case ActivityIndicator spinner:
                    if (spinner.IsRunning) Add("(cargando…)");
                    return;
                case TabHostView host:
                    var tabs = (host.Content as Layout)?.Children.OfType<TabItem>().Where(t => t.IsVisible).ToList() ?? new List<TabItem>();
                    Add("Pestañas: " + string.Join(" ", tabs.Select(t => t.IsSelected ? $"[*{(t as TabTextItem)?.Label}*]" : $"[{(t as TabTextItem)?.Label}]")));
                    foreach (var tab in tabs) if (TapFor(tab) is Action act) Targets.Add(((tab as TabTextItem)?.Label ?? "", act));
                    return;
                case CardsView cards:
                    Cards.Add(cards);
                    Add($"Tarjeta {cards.SelectedIndex + 1} de {cards.Items.Count} (swipe: siguiente)");
                    if (cards.CurrentView != null) Walk(cards.CurrentView);
                    return;
                case ItemsView items:
                    ShowList(items);
                    return;
                case MapView map:
                    Maps.Add(map);
                    var parts = map.Describe().Split("; ");
                    Add("Mapa: " + parts[0]);
                    if (parts.Length > 2) Add("  capas: " + string.Join(", ", parts.Skip(2)));
                    var quakes = map.Map?.Layers.Where(x => x.IsMapInfoLayer && x.DataSource != null)
                        .SelectMany(x => x.DataSource.GetFeatures()).Select(f => (f["Temblor"] as Temblor)?.Title).Where(t => t != null).ToList();
                    if (quakes?.Count > 0) Add($"  temblores ({quakes.Count}): " + string.Join("; ", quakes.Take(4)) + (quakes.Count > 4 ? "; …" : ""));
                    return;
                case RefreshView refresh:
                    Refreshes.Add(refresh);
                    if (refresh.IsRefreshing) Add("(refrescando…)");
                    Walk(refresh.Content);
                    return;
            }
            var children = ((IElementController)element).LogicalChildren.ToList();
            if (element is Grid)
            {
                children = children.OrderBy(c => Grid.GetRow(c)).ThenBy(c => Grid.GetColumn(c)).ToList();
                foreach (var sw in children.OfType<Switch>())
                    if (children.OfType<Label>().FirstOrDefault(x => x.IsVisible && Grid.GetRow(x) == Grid.GetRow(sw)) is Label label) switchLabels[sw] = label;
            }
            int before = Lines.Count;
            foreach (var child in children) Walk(child);
            // A horizontal row of a few short items is shown on one line, as it is on screen.
            if (element is StackLayout { Orientation: StackOrientation.Horizontal } && Lines.Count - before is > 1 and <= 4
                && Lines.Skip(before).Sum(x => x.Length) < 100)
            {
                var joined = "  " + string.Join(" ", Lines.Skip(before).Select(x => x.Trim()));
                Lines.RemoveRange(before, Lines.Count - before);
                Lines.Add(joined);
            }
        }

        void ShowList(ItemsView view)
        {
            var items = view.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            Lists.Add((view, items));
            if (items.Count == 0) { Add(view.EmptyView is string empty ? empty : "(lista vacía)"); return; }
            for (int i = 0; i < Math.Min(items.Count, MaxRows); i++)
            {
                var item = items[i];
                string row;
                try { row = Row(view.ItemTemplate, item, view); }
                catch (Exception e) { row = $"(error al mostrar la fila: {e.GetType().Name}: {e.Message})"; }
                Add($"  [{i}] {row}", null, row, () => Select(view, item));
            }
            if (items.Count > MaxRows) Add($"  (+{items.Count - MaxRows} más)");
        }

        /// <summary>A row as it would be realized: the template's content bound to the item, its labels on one line.</summary>
        static string Row(DataTemplate template, object item, BindableObject container)
        {
            if (template is DataTemplateSelector selector) template = selector.SelectTemplate(item, container);
            var content = template?.CreateContent();
            var view = content is ViewCell cell ? cell.View : content as View;
            if (content is TextCell text) { text.BindingContext = item; return $"{text.Text} | {text.Detail}"; }
            if (view == null) return item?.ToString();
            view.BindingContext = item;
            var inner = new Screen();
            inner.Walk(view);
            return string.Join(" | ", inner.Lines.Select(x => x.Trim()).Where(x => x.Length > 0));
        }

        public static void Select(ItemsView view, object item)
        {
            if (view is SelectableItemsView selectable) selectable.SelectedItem = item;
            else throw new Oops("Esta lista no permite elegir filas");
        }
    }

    /// <summary>A command that cannot be done; its message is shown as is.</summary>
    sealed class Oops : Exception
    {
        public Oops(string message) : base(message) { }
    }

    /// <summary>Counts HTTP requests in flight (from HttpClient's diagnostic events), so the host waits for answers.</summary>
    sealed class HttpWatch : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
    {
        static int inFlight;
        public static int InFlight => Volatile.Read(ref inFlight);
        public static void Start() => DiagnosticListener.AllListeners.Subscribe(new HttpWatch());

        public void OnNext(DiagnosticListener listener)
        {
            if (listener.Name == "HttpHandlerDiagnosticListener")
                listener.Subscribe(this, (name, a, b) => name.StartsWith("System.Net.Http.HttpRequestOut"));
        }

        public void OnNext(KeyValuePair<string, object> e)
        {
            if (e.Key.EndsWith(".Start")) Interlocked.Increment(ref inFlight);
            else if (e.Key.EndsWith(".Stop")) Interlocked.Decrement(ref inFlight);
        }

        public void OnCompleted() { }
        public void OnError(Exception error) { }
    }
}
