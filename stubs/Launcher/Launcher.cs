// Launcher: plays Android's part for the app on the stand-in device (stubs/AndroidHost) and no
// more. It boots a device folder, points the app at a loopback backend through the app's own
// setting AppSettings.ServerUrl, starts SplashActivity (the MainLauncher) with an optional intent
// URI, prints the visible screen as text after every step and carries out a user's touches
// (tap, type, pick, toggle, back, drawer, answer, refresh, action, more, file, pause, resume),
// as the platform would: it sets the property or raises the event a renderer would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using AndroidHost;
using CydeBex;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using TabView = Xamarin.Forms.TabView.TabView;

namespace StandInLauncher
{
    public sealed class LauncherOptions
    {
        /// <summary>
        /// The backend, e.g. http://127.0.0.1:5000; only a loopback address is taken. Null
        /// keeps the device's stored setting when it is on this machine, else Launcher.NoBackend.
        /// </summary>
        public string Server { get; set; }

        /// <summary>
        /// The device folder (kept between starts); null: Launcher.DefaultDeviceFolder.
        /// </summary>
        public string DeviceFolder { get; set; }

        /// <summary>
        /// The intent URI SplashActivity is started with, e.g. cydebex://shortcut/new-test-log.
        /// </summary>
        public string IntentUri { get; set; }

        /// <summary>
        /// The app (the assembly of its MainLauncher activity); null: 003's CydeBexDroid.
        /// </summary>
        public Assembly App { get; set; }
    }

    public sealed class Launcher
    {
        public const string Help =
            "actions: tap X | type X TEXT | pick X ITEM | toggle X | back | drawer | answer BUTTON-OR-TEXT\n"
            + "         refresh [X] | action X ITEM | more [X] | file PATH | pause | resume | screen | quit\n"
            + "X is an element's [number] or its visible text (\"quoted\" when it has spaces and a value follows)";

        // Where the app is pointed when no --server was ever given: on this machine, where no
        // backend answers (the app's own default is an outside address).
        public const string NoBackend = "http://127.0.0.1:9";

        // Rows a list shows before it is scrolled: they appear (ItemAppearing) when first shown.
        const int RowsPerScreen = 10;

        readonly List<Item> items = new List<Item>();
        readonly ConditionalWeakTable<BindableObject, HashSet<object>> appeared = new ConditionalWeakTable<BindableObject, HashSet<object>>();
        readonly ConditionalWeakTable<BindableObject, List<KeyValuePair<object, object>>> made = new ConditionalWeakTable<BindableObject, List<KeyValuePair<object, object>>>();
        StringBuilder text;
        int numbered;
        int indent;
        int quiet;
        Item area;
        object scroller;
        bool appearingPosted;
        int hudSeen, toastSeen, sharedSeen, urlSeen;
        string clipboardSeen;

        public static string DefaultDeviceFolder =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".cydebex", "device");

        /// <summary>
        /// True once `quit` was given.
        /// </summary>
        public bool Quit { get; private set; }

        /// <summary>
        /// Boots the device on the calling thread (which then drives it), sets the app's
        /// ServerUrl, starts the MainLauncher activity and returns the first screen.
        /// </summary>
        public string Start(LauncherOptions options)
        {
            if (options.Server != null && !IsLoopback(options.Server))
            {
                throw new ArgumentException($"--server {options.Server}: only an http address on this machine (127.0.0.1, localhost, [::1]) is taken");
            }
            var app = options.App ?? typeof(CydeBex.Droid.SplashActivity).Assembly;
            StandInDevice.Boot(options.DeviceFolder ?? DefaultDeviceFolder);
            // The AppCenter stand-in traces the app's events and errors: they go to the device's log.
            System.Diagnostics.Trace.Listeners["device"]?.Dispose();
            System.Diagnostics.Trace.Listeners.Remove("device");
            System.Diagnostics.Trace.Listeners.Add(new System.Diagnostics.TextWriterTraceListener(Path.Combine(StandInDevice.Folder, "app.log"), "device"));
            System.Diagnostics.Trace.AutoFlush = true;
            hudSeen = toastSeen = sharedSeen = urlSeen = 0;
            clipboardSeen = null;
            Quit = false;

            // The app keeps its settings through Essentials behind a Device.RuntimePlatform check,
            // so the Forms platform that MainActivity brings up is needed first; Forms reads
            // DependencyService registrations once, so the app's assemblies are loaded before.
            LoadWithReferences(app, new HashSet<string>());
            Xamarin.Forms.Forms.Init(Android.App.Application.Context, null);
            Wait(AppSettings.Init());
            var stored = AppSettings.Instance.ServerUrl;
            var server = options.Server?.TrimEnd('/') ?? (IsLoopback(stored) ? stored : NoBackend);
            if (server != stored)
            {
                AppSettings.Instance.ServerUrl = server;
                Wait(AppSettings.Save(AppSettings.Instance));
            }

            StandInDevice.LaunchApp(app, options.IntentUri);
            return $"(backend: {server})\n" + Step();
        }

        static void LoadWithReferences(Assembly assembly, HashSet<string> seen)
        {
            foreach (var name in assembly.GetReferencedAssemblies())
            {
                if (seen.Add(name.Name) && !name.Name.StartsWith("System") && name.Name != "netstandard" && name.Name != "mscorlib")
                {
                    try
                    {
                        LoadWithReferences(Assembly.Load(name), seen);
                    }
                    catch (IOException)
                    {
                        // Not shipped with the app: nothing of it to register.
                    }
                }
            }
        }

        /// <summary>
        /// Reads actions, one a line, until quit or the end of input, writing each screen.
        /// </summary>
        public void Run(TextReader input, TextWriter output, bool echo)
        {
            string line;
            while (!Quit && (line = input.ReadLine()) != null)
            {
                if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#"))
                {
                    continue;
                }
                if (echo)
                {
                    output.WriteLine("> " + line.Trim());
                }
                // A blank line ends each screen (screens have none), so a program can read them.
                output.WriteLine(Do(line));
                output.WriteLine();
                output.Flush();
            }
        }

        /// <summary>
        /// Carries out one action and returns the new screen, or an error line.
        /// </summary>
        public string Do(string line)
        {
            var words = line.Trim().Split(new[] { ' ' }, 2);
            var verb = words[0].ToLowerInvariant();
            var rest = words.Length > 1 ? words[1].Trim() : "";
            Render();
            string error = null;
            switch (verb)
            {
                case "tap":
                    error = Act(rest, "tap", Tappable, Tap);
                    break;
                case "type":
                    error = Act(rest, "type into", i => i.Is("entry", "editor", "search"), Type, needsValue: true);
                    break;
                case "pick":
                    error = Act(rest, "pick in", i => i.Is("picker", "date", "time", "slider"), Pick, needsValue: true);
                    break;
                case "toggle":
                    error = Act(rest, "toggle", i => i.Is("switch", "checkbox", "switchcell"), (i, v) => { Toggle(i); return null; });
                    break;
                case "action":
                    error = Act(rest, "act on", i => i.Cell != null && i.Cell.ContextActions.Count > 0, ContextAction, needsValue: true);
                    break;
                case "refresh":
                    error = Refresh(rest);
                    break;
                case "more":
                    error = More(rest);
                    break;
                case "back":
                    Back();
                    break;
                case "drawer":
                    error = OpenDrawer();
                    break;
                case "answer":
                    error = Answer(Unquote(rest));
                    break;
                case "file":
                    error = ChooseFile(Unquote(rest));
                    break;
                case "pause":
                    StandInDevice.Post(StandInDevice.Pause);
                    break;
                case "resume":
                    StandInDevice.Post(StandInDevice.Resume);
                    break;
                case "screen":
                    return Screen();
                case "quit":
                    Quit = true;
                    return "(quit)";
                case "help":
                    return Help;
                default:
                    error = $"unknown action \"{verb}\"\n{Help}";
                    break;
            }
            return error != null ? "error: " + error : Step();
        }

        /// <summary>
        /// The visible screen as text, with what the device showed since the last screen.
        /// </summary>
        public string Screen()
        {
            Render();
            News();
            return text.ToString().TrimEnd();
        }

        // ---- Steps ------------------------------------------------------------------------

        string Step()
        {
            string busy = null;
            for (int round = 0; round < 20; round++)
            {
                if (!StandInDevice.RunUntilIdle())
                {
                    busy = $"(the app is still busy after {StandInDevice.IdleTimeout.TotalSeconds:0} s)";
                }
                // Rows first shown ask for their ItemAppearing; let that work run too.
                Render();
                if (!appearingPosted)
                {
                    break;
                }
            }
            News();
            if (busy != null)
            {
                text.AppendLine(busy);
            }
            return text.ToString().TrimEnd();
        }

        static void Wait(System.Threading.Tasks.Task task)
        {
            while (!task.IsCompleted)
            {
                StandInDevice.RunUntilIdle();
            }
            task.GetAwaiter().GetResult();
        }

        static bool IsLoopback(string server)
        {
            if (!Uri.TryCreate(server, UriKind.Absolute, out var uri) || (uri.Scheme != "http" && uri.Scheme != "https"))
            {
                return false;
            }
            var host = uri.Host.Trim('[', ']');
            return string.Equals(host, "localhost", StringComparison.OrdinalIgnoreCase)
                || (IPAddress.TryParse(host, out var address) && IPAddress.IsLoopback(address));
        }

        // ---- The screen -------------------------------------------------------------------

        sealed class Item
        {
            public int Number;
            public string Kind;
            public object Target;
            public string Name;
            public Item Area;
            public object Scroller;
            public ListView List;
            public Cell Cell;
            public int Group;
            public int Index;
            public object Data;

            public bool Is(params string[] kinds) => Number > 0 && kinds.Contains(Kind);
        }

        void Render()
        {
            items.Clear();
            text = new StringBuilder();
            indent = quiet = numbered = 0;
            area = null;
            scroller = null;
            appearingPosted = false;
            Line("----");
            var main = Xamarin.Forms.Application.Current?.MainPage;
            if (!StandInDevice.IsAppRunning)
            {
                Line("(the app is closed)");
                return;
            }
            if (main == null)
            {
                Line("(no page yet)");
                return;
            }

            // Layers bottom up: the top non-popup page, the drawer when open, the popups over it.
            var layers = new List<(Page Page, string Kind)>();
            var modals = main.Navigation.ModalStack;
            int firstPopup = modals.Count;
            Page root = main;
            for (int i = modals.Count - 1; i >= 0; i--)
            {
                if (modals[i] is PopupPage)
                {
                    firstPopup = i;
                }
                else
                {
                    root = modals[i];
                    break;
                }
            }
            layers.Add((root, "#"));
            var flyout = Chain(root).OfType<FlyoutPage>().FirstOrDefault();
            if (flyout != null && flyout.IsPresented)
            {
                layers.Add((flyout.Flyout, "drawer"));
            }
            for (int i = firstPopup; i < modals.Count; i++)
            {
                layers.Add((modals[i], "popup"));
            }

            var dialog = StandInDevice.Dialog;
            var chooser = StandInDevice.FileChooser;
            for (int i = 0; i < layers.Count; i++)
            {
                PrintLayer(layers[i].Page, layers[i].Kind, i == layers.Count - 1 && dialog == null && chooser == null);
            }
            if (dialog != null)
            {
                var kind = dialog.Kind == DialogKind.ActionSheet ? "choose" : dialog.Kind.ToString().ToLowerInvariant();
                Line($"== {kind}: {dialog.Title} ==");
                Line(OneLine(dialog.Message));
                if (dialog.Kind == DialogKind.Prompt)
                {
                    Line($"(text field: \"{dialog.InitialValue}\"" + (string.IsNullOrEmpty(dialog.Placeholder) ? "" : $", hint \"{dialog.Placeholder}\"") + "; answer TEXT types and accepts)");
                }
                foreach (var button in dialog.Buttons)
                {
                    Add("dialog", button, button, $"\"{button}\"");
                }
            }
            if (chooser != null)
            {
                Line($"== file chooser: {chooser.Title} ({string.Join(", ", chooser.MimeTypes)}) ==");
                Line("(file PATH picks a file; back cancels)");
            }
        }

        static IEnumerable<Page> Chain(Page page)
        {
            while (page != null)
            {
                yield return page;
                switch (page)
                {
                    case FlyoutPage flyout:
                        page = flyout.Detail;
                        break;
                    case NavigationPage navigation:
                        page = navigation.CurrentPage;
                        break;
                    case MultiPage<Page> multi:
                        page = multi.CurrentPage;
                        break;
                    default:
                        page = null;
                        break;
                }
            }
        }

        void PrintLayer(Page page, string kind, bool live)
        {
            var chain = Chain(page).ToList();
            var leaf = chain.Last();
            var navigation = chain.OfType<NavigationPage>().LastOrDefault();
            var shown = navigation?.CurrentPage ?? leaf;
            bool bar = navigation == null || NavigationPage.GetHasNavigationBar(shown);
            var title = string.IsNullOrEmpty(shown.Title) ? "(no title)" : shown.Title;
            var heading = kind == "#" ? "# " + title : string.IsNullOrEmpty(shown.Title) ? $"== {kind} ==" : $"== {kind}: {title} ==";
            if (navigation != null && navigation.Navigation.NavigationStack.Count > 1 && NavigationPage.GetHasBackButton(shown))
            {
                heading += "  [<- back]";
            }
            if (kind == "#" && chain.OfType<FlyoutPage>().Any())
            {
                heading += "  [= drawer]";
            }
            if (chain.Any(p => p.IsBusy))
            {
                heading += "  (busy)";
            }
            if (!live)
            {
                Line(heading + "  (covered)");
                return;
            }
            Line(heading);
            if (bar)
            {
                foreach (var item in chain.SelectMany(p => p.ToolbarItems))
                {
                    var name = !string.IsNullOrEmpty(item.Text) ? item.Text : ImageName(item.IconImageSource, item);
                    Add("toolbar", item, name, $"toolbar \"{name}\"" + (item.Order == ToolbarItemOrder.Secondary ? " (menu)" : "") + (item.IsEnabled ? "" : " (disabled)"));
                }
            }
            foreach (var tabbed in chain.OfType<TabbedPage>())
            {
                foreach (var child in tabbed.Children)
                {
                    var item = Add("tab", child, child.Title, $"tab \"{child.Title}\"" + (tabbed.CurrentPage == child ? " (selected)" : ""));
                    item.Data = tabbed;
                }
            }
            if (leaf is ContentPage content)
            {
                Walk(content.Content);
            }
        }

        void Walk(Element element)
        {
            if (element == null || (element is VisualElement visual && !visual.IsVisible))
            {
                return;
            }
            var view = element as View;
            if (view != null && HasTap(view) && !(view is Button) && !(view is ImageButton))
            {
                var shows = Describe(view);
                var tapArea = Add("area", view, shows, shows + Disabled(view));
                Nested(tapArea, () =>
                {
                    if (view is Layout layout)
                    {
                        WalkChildren(layout);
                    }
                });
                return;
            }
            switch (element)
            {
                case TabView tabView:
                    for (int i = 0; i < tabView.TabItems.Count; i++)
                    {
                        var tab = tabView.TabItems[i];
                        if (tab.IsVisible)
                        {
                            Add("area", tab, tab.Text, $"tab \"{tab.Text}\"" + (i == tabView.SelectedIndex ? " (selected)" : ""));
                        }
                    }
                    if (tabView.SelectedIndex >= 0 && tabView.SelectedIndex < tabView.TabItems.Count)
                    {
                        Walk(tabView.TabItems[tabView.SelectedIndex].Content);
                    }
                    break;
                case ListView list:
                    PrintList(list);
                    break;
                case RefreshView refreshView:
                    var outer = scroller;
                    scroller = refreshView;
                    Line(refreshView.IsRefreshing ? "(refreshing...)" : "(pull to refresh)");
                    WalkChildren(refreshView);
                    scroller = outer;
                    break;
                case Label label:
                    var labelText = LabelText(label);
                    if (!string.IsNullOrWhiteSpace(labelText))
                    {
                        var item = new Item { Kind = "label", Target = label, Name = labelText, Area = area, Scroller = scroller };
                        items.Add(item);
                        if (quiet == 0)
                        {
                            Line(OneLine(labelText));
                        }
                    }
                    break;
                case Button button:
                    var buttonName = ButtonName(button);
                    Add("button", button, buttonName, (string.IsNullOrEmpty(button.Text) ? $"button (image \"{buttonName}\")" : $"button \"{buttonName}\"") + Disabled(button));
                    break;
                case ImageButton imageButton:
                    var imageName = ImageName(imageButton.Source, imageButton);
                    Add("button", imageButton, imageName, $"image button \"{imageName}\"" + Disabled(imageButton));
                    break;
                case Entry entry:
                    var shownText = entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text;
                    Add("entry", entry, entry.Placeholder, (entry.IsPassword ? "password " : "") + $"entry \"{shownText}\"" + Hint(entry.Placeholder) + ReadOnly(entry));
                    break;
                case Editor editor:
                    Add("editor", editor, editor.Placeholder, $"editor \"{OneLine(editor.Text)}\"" + Hint(editor.Placeholder) + ReadOnly(editor));
                    break;
                case SearchBar search:
                    Add("search", search, search.Placeholder, $"search \"{search.Text}\"" + Hint(search.Placeholder) + ReadOnly(search));
                    break;
                case Switch toggle:
                    Add("switch", toggle, null, "switch " + (toggle.IsToggled ? "on" : "off") + Disabled(toggle));
                    break;
                case CheckBox check:
                    Add("checkbox", check, null, "checkbox " + (check.IsChecked ? "on" : "off") + Disabled(check));
                    break;
                case Picker picker:
                    var selected = picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? $"\"{picker.Items[picker.SelectedIndex]}\"" : "(none)";
                    Add("picker", picker, picker.Title, $"picker {selected}" + (string.IsNullOrEmpty(picker.Title) ? "" : $" (title \"{picker.Title}\")") + Disabled(picker));
                    break;
                case DatePicker date:
                    Add("date", date, null, "date " + date.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + Disabled(date));
                    break;
                case TimePicker time:
                    Add("time", time, null, "time " + time.Time.ToString(@"hh\:mm", CultureInfo.InvariantCulture) + Disabled(time));
                    break;
                case Slider slider:
                    Add("slider", slider, null, FormattableString.Invariant($"slider {slider.Value:0.##} ({slider.Minimum:0.##} to {slider.Maximum:0.##})") + Disabled(slider));
                    break;
                case ActivityIndicator spinner:
                    if (spinner.IsRunning && quiet == 0)
                    {
                        Line("(busy)");
                    }
                    break;
                case Layout layout:
                    WalkChildren(layout);
                    break;
            }
        }

        // In reading order: a grid's children row by row, left to right.
        void WalkChildren(Layout layout)
        {
            var children = ((ILayoutController)layout).Children.ToList();
            if (layout is Grid)
            {
                children = children.OrderBy(c => Grid.GetRow(c)).ThenBy(c => Grid.GetColumn(c)).ToList();
            }
            foreach (var child in children)
            {
                Walk(child);
            }
        }

        // Prints what is inside a row or tap area: only its actionable elements, one level in;
        // its labels are already on the row's line and are kept for matching.
        void Nested(Item owner, Action walk)
        {
            var outerArea = area;
            area = owner;
            indent++;
            quiet++;
            walk();
            quiet--;
            indent--;
            area = outerArea;
        }

        void PrintList(ListView list)
        {
            var outer = scroller;
            scroller = list;
            if (list.IsRefreshing)
            {
                Line("(refreshing...)");
            }
            else if (list.IsPullToRefreshEnabled && list.RefreshAllowed)
            {
                Line("(pull to refresh)");
            }
            PrintHeader(list.Header);
            var rows = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            int shownRows = 0;
            if (list.IsGroupingEnabled)
            {
                for (int g = 0; g < rows.Count; g++)
                {
                    var group = rows.GetGroup(g);
                    var headerText = CellText(group.HeaderContent);
                    Line("-- " + (string.IsNullOrEmpty(headerText) ? "(group)" : headerText) + " --");
                    for (int i = 0; i < group.Count; i++)
                    {
                        PrintRow(list, Made(list, group.ListProxy[i], () => group[i]), g, i, shownRows++);
                    }
                }
            }
            else
            {
                for (int i = 0; i < rows.Count; i++)
                {
                    PrintRow(list, Made(list, rows.ListProxy[i], () => rows[i]), 0, i, shownRows++);
                }
            }
            PrintHeader(list.Footer);
            scroller = outer;
        }

        void PrintHeader(object header)
        {
            if (header is View view)
            {
                Walk(view);
            }
            else if (header is string s && s.Length > 0)
            {
                Line(s);
            }
        }

        void PrintRow(ListView list, Cell cell, int group, int index, int shown)
        {
            // A fixed ten rows appear before any scrolling, whatever their height. On a device,
            // how many rows first appear depends on the screen and the row sizes.
            if (shown < RowsPerScreen)
            {
                Appear(list, cell);
            }
            var description = CellText(cell);
            if (cell is SwitchCell switchCell)
            {
                description += switchCell.On ? ": on" : ": off";
            }
            if (cell.ContextActions.Count > 0)
            {
                description += " (actions: " + string.Join(", ", cell.ContextActions.Select(a => a.Text)) + ")";
            }
            if (list.SelectedItem != null && Equals(list.SelectedItem, cell.BindingContext))
            {
                description += " (selected)";
            }
            if (!cell.IsEnabled)
            {
                description += " (disabled)";
            }
            var row = Add(cell is SwitchCell ? "switchcell" : "row", cell, CellText(cell), description);
            row.List = list;
            row.Cell = cell;
            row.Group = group;
            row.Index = index;
            if (cell is ViewCell viewCell)
            {
                Nested(row, () => Walk(viewCell.View));
            }
        }

        // Android's list shows a cell: the cell appears (and the list raises ItemAppearing).
        void Appear(ListView list, Cell cell)
        {
            var seen = appeared.GetOrCreateValue(list);
            var key = cell.BindingContext ?? cell;
            // Each item appears once per list for as long as that list lives, and nothing here
            // raises a row's Disappearing. On a device, a row scrolled out of view and back in
            // appears again.
            if (seen.Add(key))
            {
                appearingPosted = true;
                StandInDevice.Post(cell.SendAppearing);
            }
        }

        // The cell or view a list made for an item is kept while the list shows it, as
        // Android's list keeps its row views (a RecycleElement ListView makes a new cell on
        // each TemplatedItems read).
        T Made<T>(BindableObject list, object data, Func<T> make) where T : class
        {
            var kept = made.GetOrCreateValue(list);
            foreach (var pair in kept)
            {
                if (ReferenceEquals(pair.Key, data) || ((data is ValueType || data is string) && Equals(pair.Key, data)))
                {
                    return (T)pair.Value;
                }
            }
            var result = make();
            kept.Add(new KeyValuePair<object, object>(data, result));
            return result;
        }

        Item Add(string kind, object target, string name, string line)
        {
            var item = new Item { Number = ++numbered, Kind = kind, Target = target, Name = name, Area = area, Scroller = scroller };
            items.Add(item);
            Line($"[{item.Number}] {line}");
            return item;
        }

        void Line(string line)
        {
            if (!string.IsNullOrEmpty(line))
            {
                text.Append(' ', indent * 4).AppendLine(line);
            }
        }

        void News()
        {
            var toasts = StandInDevice.Toasts;
            var hud = StandInDevice.HudMessages;
            var newToasts = toasts.Skip(toastSeen).ToList();
            var newHud = hud.Skip(hudSeen).ToList();
            foreach (var toast in newToasts)
            {
                newHud.Remove(toast);
            }
            var showing = StandInDevice.Hud;
            foreach (var message in newHud.Where(m => m != showing))
            {
                Line(string.IsNullOrEmpty(message) ? "(progress shown)" : $"(progress shown: {message})");
            }
            if (showing != null)
            {
                Line(showing.Length == 0 ? "(progress)" : $"(progress: {showing})");
            }
            foreach (var toast in newToasts)
            {
                Line($"(toast: {toast})");
            }
            foreach (var shared in StandInDevice.SharedItems.Skip(sharedSeen))
            {
                Line($"(share sheet: {shared})");
            }
            foreach (var url in StandInDevice.OpenedUrls.Skip(urlSeen))
            {
                Line($"(browser opened: {url})");
            }
            var clipboard = StandInDevice.ClipboardText;
            if (clipboard != clipboardSeen)
            {
                Line($"(clipboard: {clipboard})");
            }
            toastSeen = toasts.Count;
            hudSeen = hud.Count;
            sharedSeen = StandInDevice.SharedItems.Count;
            urlSeen = StandInDevice.OpenedUrls.Count;
            clipboardSeen = clipboard;
        }

        // ---- What the screen shows of an element -------------------------------------------

        static bool HasTap(View view) => view.GestureRecognizers.OfType<TapGestureRecognizer>().Any();

        static string LabelText(Label label) => label.FormattedText != null ? label.FormattedText.ToString() : label.Text;

        static string OneLine(string s) => s == null ? null : Regex.Replace(s.Trim(), @"\s*\n\s*", " / ");

        static string Hint(string placeholder) => string.IsNullOrEmpty(placeholder) ? "" : $" (hint \"{placeholder}\")";

        static string Disabled(VisualElement element) => element.IsEnabled ? "" : " (disabled)";

        static string ReadOnly(InputView input) => input.IsReadOnly ? " (read-only)" : Disabled(input);

        static string ImageName(ImageSource source, Element element)
        {
            var name = AutomationProperties.GetName(element);
            if (!string.IsNullOrEmpty(name))
            {
                return name;
            }
            switch (source)
            {
                case FileImageSource file:
                    return file.File;
                case UriImageSource uri:
                    return uri.Uri?.ToString();
                default:
                    return string.IsNullOrEmpty(element.AutomationId) ? "icon" : element.AutomationId;
            }
        }

        // A button without text shows its image, or the image laid over it in its grid cell.
        static string ButtonName(Button button)
        {
            if (!string.IsNullOrEmpty(button.Text))
            {
                return button.Text;
            }
            if (button.ImageSource != null)
            {
                return ImageName(button.ImageSource, button);
            }
            var cover = (button.Parent as Layout<View>)?.Children.OfType<Image>()
                .FirstOrDefault(i => i.IsVisible && Grid.GetRow(i) == Grid.GetRow(button) && Grid.GetColumn(i) == Grid.GetColumn(button));
            return cover != null ? ImageName(cover.Source, cover) : ImageName(null, button);
        }

        // The texts a row or tap area shows, in order, on one line.
        static string Describe(Element element)
        {
            var texts = new List<string>();
            Texts(element, texts);
            if (texts.Count > 0)
            {
                return string.Join(" · ", texts.Select(OneLine));
            }
            var image = element as Image ?? Descendants(element).OfType<Image>().FirstOrDefault(i => i.IsVisible);
            return image != null ? "image \"" + ImageName(image.Source, image) + "\"" : "(no text)";
        }

        static void Texts(Element element, List<string> texts)
        {
            if (element is VisualElement visual && !visual.IsVisible)
            {
                return;
            }
            if (element is Label label)
            {
                var s = LabelText(label);
                if (!string.IsNullOrWhiteSpace(s))
                {
                    texts.Add(s);
                }
            }
            else if (element is TabView tabView)
            {
                texts.AddRange(tabView.TabItems.Select(t => t.Text).Where(t => !string.IsNullOrEmpty(t)));
            }
            else if (element is Layout layout && !(element is ListView))
            {
                foreach (var child in ((ILayoutController)layout).Children)
                {
                    Texts(child, texts);
                }
            }
        }

        static IEnumerable<Element> Descendants(Element element)
        {
            if (element is Layout layout)
            {
                foreach (var child in ((ILayoutController)layout).Children)
                {
                    yield return child;
                    foreach (var below in Descendants(child))
                    {
                        yield return below;
                    }
                }
            }
        }

        static string CellText(Cell cell)
        {
            switch (cell)
            {
                case TextCell textCell:
                    return string.Join(" · ", new[] { textCell.Text, textCell.Detail }.Where(s => !string.IsNullOrEmpty(s)));
                case SwitchCell switchCell:
                    return switchCell.Text;
                case EntryCell entryCell:
                    return $"{entryCell.Label} \"{entryCell.Text}\"";
                case ViewCell viewCell:
                    return viewCell.View == null ? "" : Describe(viewCell.View);
                default:
                    return cell?.ToString();
            }
        }

        // ---- Finding what an action names ---------------------------------------------------

        static bool Tappable(Item item) => item.Is("button", "toolbar", "tab", "area", "row", "dialog", "switch", "checkbox", "switchcell");

        // X (and VALUE when needsValue) from the rest of the line, then does it.
        string Act(string rest, string verb, Func<Item, bool> fits, Func<Item, string, string> act, bool needsValue = false)
        {
            if (rest.Length == 0)
            {
                return $"which element? ({verb} X" + (needsValue ? " VALUE)" : ")");
            }
            bool tap = verb == "tap";
            Item target = null;
            string value = null;
            if (!needsValue)
            {
                target = Find(Unquote(rest), fits, true, tap) ?? Find(Unquote(rest), fits, false, tap);
            }
            else if (rest.StartsWith("\""))
            {
                int close = rest.IndexOf('"', 1);
                if (close > 0)
                {
                    var x = rest.Substring(1, close - 1);
                    target = Find(x, fits, true, tap) ?? Find(x, fits, false, tap);
                    value = rest.Substring(close + 1).Trim();
                }
            }
            else
            {
                // The longest run of leading words that names an element; the rest is the value.
                var words = rest.Split(' ');
                foreach (var exact in new[] { true, false })
                {
                    for (int n = words.Length - 1; n >= 1 && target == null; n--)
                    {
                        target = Find(string.Join(" ", words.Take(n)), fits, exact, tap);
                        value = string.Join(" ", words.Skip(n));
                    }
                    if (target != null)
                    {
                        break;
                    }
                }
            }
            if (target == null)
            {
                var number = Unquote(rest.Split(' ')[0]);
                var numbered = int.TryParse(number, out var k) ? items.FirstOrDefault(i => i.Number == k) : null;
                return numbered != null
                    ? $"[{k}] is not something to {verb}"
                    : $"nothing to {verb} on the screen matches \"{rest}\"";
            }
            // A disabled target answers with an error line, and nothing is posted. On a device, a
            // touch on it would simply do nothing.
            if ((target.Target is VisualElement element && !element.IsEnabled) || (target.Target is MenuItem menuItem && !menuItem.IsEnabled)
                || (target.Cell != null && !target.Cell.IsEnabled))
            {
                return $"[{target.Number}] is disabled";
            }
            return act(target, Unquote(value ?? ""));
        }

        // Number, then the element's own text, then a label's text: the row or tap area around
        // the label, or (but for a tap) the first fitting element after it.
        Item Find(string query, Func<Item, bool> fits, bool exact, bool tap)
        {
            if (int.TryParse(query, out var number))
            {
                var numbered = items.FirstOrDefault(i => i.Number == number);
                return numbered != null && fits(numbered) ? numbered : null;
            }
            bool Matches(Item item) => item.Name != null && (exact
                ? string.Equals(item.Name.Trim(), query, StringComparison.OrdinalIgnoreCase)
                : item.Name.IndexOf(query, StringComparison.OrdinalIgnoreCase) >= 0);
            var own = items.FirstOrDefault(i => fits(i) && Matches(i));
            if (own != null)
            {
                return own;
            }
            foreach (var label in items.Where(i => !fits(i) && Matches(i)))
            {
                for (var around = label.Area; around != null; around = around.Area)
                {
                    if (fits(around))
                    {
                        return around;
                    }
                }
                if (!tap)
                {
                    var next = items.Skip(items.IndexOf(label) + 1).FirstOrDefault(fits);
                    if (next != null)
                    {
                        return next;
                    }
                }
            }
            return null;
        }

        static string Unquote(string s)
        {
            s = s?.Trim() ?? "";
            return s.Length >= 2 && s.StartsWith("\"") && s.EndsWith("\"") ? s.Substring(1, s.Length - 2) : s;
        }

        // ---- Android's part of each touch ---------------------------------------------------

        string Tap(Item item, string unused)
        {
            switch (item.Target)
            {
                case string button:
                    StandInDevice.Post(() => StandInDevice.AnswerDialog(button));
                    return null;
                case Switch _:
                case CheckBox _:
                case SwitchCell _:
                    Toggle(item);
                    return null;
            }
            StandInDevice.Post(() =>
            {
                switch (item.Target)
                {
                    case Button button:
                        button.SendPressed();
                        button.SendReleased();
                        button.SendClicked();
                        break;
                    case ImageButton imageButton:
                        imageButton.SendPressed();
                        imageButton.SendReleased();
                        imageButton.SendClicked();
                        break;
                    case ToolbarItem toolbarItem:
                        ((IMenuItemController)toolbarItem).Activate();
                        break;
                    case Page tab:
                        ((TabbedPage)item.Data).CurrentPage = tab;
                        break;
                    case Cell cell:
                        ScrollTo(item);
                        item.List.NotifyRowTapped(item.Group, item.Index, cell);
                        break;
                    case View view:
                        var taps = view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
                        // When a view has only recognizers that need two or more taps, the first
                        // of them still fires on this single tap. On a device, a single tap raises
                        // none of them.
                        foreach (var tap in taps.Where(t => t.NumberOfTapsRequired <= 1).DefaultIfEmpty(taps.FirstOrDefault()))
                        {
                            tap?.SendTapped(view);
                        }
                        break;
                }
            });
            return null;
        }

        // Scrolling the list down to a row shows the rows on the way.
        void ScrollTo(Item row)
        {
            foreach (var other in items.Where(i => i.List == row.List && i.Cell != null))
            {
                Appear(other.List, other.Cell);
                if (other == row)
                {
                    break;
                }
            }
        }

        string Type(Item item, string value)
        {
            var input = (InputView)item.Target;
            if (input.IsReadOnly)
            {
                return $"[{item.Number}] is read-only";
            }
            if (input.MaxLength >= 0 && value.Length > input.MaxLength)
            {
                value = value.Substring(0, input.MaxLength);
            }
            StandInDevice.Post(() =>
            {
                var control = (IElementController)input;
                // The whole text arrives in one change, focus is gained and lost at once, and
                // Completed always follows. On a device, Text changes at each keystroke, focus
                // stays until the user moves on, and an Entry's Completed comes only with the
                // keyboard's done or return key.
                control.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
                control.SetValueFromRenderer(InputView.TextProperty, value);
                // Here the search key counts as pressed after every type. On a device,
                // SearchButtonPressed comes only when the user presses that key.
                if (input is SearchBar search)
                {
                    search.OnSearchButtonPressed();
                }
                control.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
                if (input is Entry entry)
                {
                    entry.SendCompleted();
                }
                else if (input is Editor editor)
                {
                    editor.SendCompleted();
                }
            });
            return null;
        }

        string Pick(Item item, string value)
        {
            var element = (VisualElement)item.Target;
            BindableProperty property;
            object chosen;
            switch (element)
            {
                case Picker picker:
                    var names = picker.Items.ToList();
                    if (value.Length == 0)
                    {
                        return $"which item of [{item.Number}]? its items: " + string.Join(" | ", names);
                    }
                    int index = names.FindIndex(n => string.Equals(n, value, StringComparison.OrdinalIgnoreCase));
                    if (index < 0)
                    {
                        index = names.FindIndex(n => n != null && n.IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0);
                    }
                    if (index < 0 && int.TryParse(value, out var position) && position >= 1 && position <= names.Count)
                    {
                        index = position - 1;
                    }
                    if (index < 0)
                    {
                        return $"[{item.Number}] has no item \"{value}\"; its items: " + string.Join(" | ", names);
                    }
                    property = Picker.SelectedIndexProperty;
                    chosen = index;
                    break;
                case DatePicker datePicker:
                    if (!DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
                    {
                        return $"not a date: \"{value}\" (e.g. 2024-05-31)";
                    }
                    date = date.Date < datePicker.MinimumDate ? datePicker.MinimumDate : date.Date > datePicker.MaximumDate ? datePicker.MaximumDate : date.Date;
                    property = DatePicker.DateProperty;
                    chosen = date;
                    break;
                case TimePicker _:
                    if (!TimeSpan.TryParse(value, CultureInfo.InvariantCulture, out var time) || time < TimeSpan.Zero || time.TotalDays >= 1)
                    {
                        return $"not a time of day: \"{value}\" (e.g. 14:30)";
                    }
                    property = TimePicker.TimeProperty;
                    chosen = time;
                    break;
                default:
                    if (!double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var number))
                    {
                        return $"not a number: \"{value}\"";
                    }
                    var slider = (Slider)element;
                    property = Slider.ValueProperty;
                    chosen = Math.Max(slider.Minimum, Math.Min(slider.Maximum, number));
                    break;
            }
            StandInDevice.Post(() =>
            {
                var control = (IElementController)element;
                control.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
                // The value goes straight to the chosen one. For a slider, no DragStarted is
                // raised and no values in between are passed through, unlike a finger dragging it
                // on a device.
                control.SetValueFromRenderer(property, chosen);
                control.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
                // A slider's finger lifts: the drag ends.
                (element as ISliderController)?.SendDragCompleted();
            });
            return null;
        }

        void Toggle(Item item)
        {
            StandInDevice.Post(() =>
            {
                switch (item.Target)
                {
                    case Switch toggle:
                        ((IElementController)toggle).SetValueFromRenderer(Switch.IsToggledProperty, !toggle.IsToggled);
                        break;
                    case CheckBox check:
                        ((IElementController)check).SetValueFromRenderer(CheckBox.IsCheckedProperty, !check.IsChecked);
                        break;
                    case SwitchCell cell:
                        cell.On = !cell.On;
                        break;
                }
            });
        }

        string ContextAction(Item row, string value)
        {
            var actions = row.Cell.ContextActions;
            var action = actions.FirstOrDefault(a => string.Equals(a.Text, value, StringComparison.OrdinalIgnoreCase))
                ?? actions.FirstOrDefault(a => a.Text != null && value.Length > 0 && a.Text.IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0);
            if (action == null)
            {
                return $"[{row.Number}] has no action \"{value}\"; its actions: " + string.Join(" | ", actions.Select(a => a.Text));
            }
            if (!action.IsEnabled)
            {
                return $"the action \"{action.Text}\" is disabled";
            }
            StandInDevice.Post(() =>
            {
                ScrollTo(row);
                ((IMenuItemController)action).Activate();
            });
            return null;
        }

        // The list or refresh view X is in (any element of it), else the first on the screen.
        object ScrollerOf(string rest, Func<object, bool> fits, out string error)
        {
            error = null;
            if (rest.Length == 0)
            {
                var first = Scrollers().FirstOrDefault(fits);
                if (first == null)
                {
                    error = "nothing on the screen scrolls that way";
                }
                return first;
            }
            var item = Find(Unquote(rest), i => i.Scroller != null, true, true) ?? Find(Unquote(rest), i => i.Scroller != null, false, true);
            var found = item == null ? null : Outward(item.Scroller).FirstOrDefault(fits);
            if (found == null)
            {
                error = $"no list on the screen holds \"{rest}\"";
            }
            return found;
        }

        IEnumerable<object> Scrollers()
        {
            return items.Select(i => i.Scroller).Where(s => s != null).SelectMany(Outward).Distinct();
        }

        static IEnumerable<object> Outward(object scroller)
        {
            for (var element = scroller as Element; element != null; element = element.Parent)
            {
                if (element is ListView || element is RefreshView)
                {
                    yield return element;
                }
            }
        }

        string Refresh(string rest)
        {
            var target = ScrollerOf(rest, s => (s is ListView list && list.IsPullToRefreshEnabled) || s is RefreshView, out var error);
            if (target == null)
            {
                return error;
            }
            if (target is ListView listView)
            {
                if (!listView.IsEnabled || !listView.RefreshAllowed)
                {
                    return "the list does not refresh now";
                }
                StandInDevice.Post(() => listView.SendRefreshing());
            }
            else
            {
                var refreshView = (RefreshView)target;
                if (!refreshView.IsEnabled)
                {
                    return "the page does not refresh now";
                }
                StandInDevice.Post(() => ((IElementController)refreshView).SetValueFromRenderer(RefreshView.IsRefreshingProperty, true));
            }
            return null;
        }

        string More(string rest)
        {
            var list = (ListView)ScrollerOf(rest, s => s is ListView, out var error);
            if (list == null)
            {
                return error;
            }
            var rows = items.Where(i => i.List == list && i.Cell != null).ToList();
            if (rows.Count > 0)
            {
                ScrollTo(rows.Last());
            }
            return null;
        }

        // The back key: an open drawer (Android's DrawerLayout) takes it before the activity.
        void Back()
        {
            var flyout = Drawer();
            if (flyout != null && flyout.IsPresented && StandInDevice.Dialog == null && StandInDevice.FileChooser == null)
            {
                StandInDevice.Post(() => ((IElementController)flyout).SetValueFromRenderer(FlyoutPage.IsPresentedProperty, false));
            }
            else
            {
                StandInDevice.Post(StandInDevice.Back);
            }
        }

        static FlyoutPage Drawer()
        {
            var main = Xamarin.Forms.Application.Current?.MainPage;
            var top = main?.Navigation.ModalStack.LastOrDefault() ?? main;
            return top == null ? null : Chain(top).OfType<FlyoutPage>().FirstOrDefault();
        }

        string OpenDrawer()
        {
            if (StandInDevice.Dialog != null || StandInDevice.FileChooser != null)
            {
                return "a dialog is open";
            }
            var flyout = Drawer();
            if (flyout == null)
            {
                return "no drawer on this screen";
            }
            StandInDevice.Post(() => ((IElementController)flyout).SetValueFromRenderer(FlyoutPage.IsPresentedProperty, true));
            return null;
        }

        string Answer(string value)
        {
            var dialog = StandInDevice.Dialog;
            if (dialog == null)
            {
                return "no dialog is open";
            }
            // A prompt takes any other text (a number too) as typed; elsewhere [n] names a button.
            bool prompt = dialog.Kind == DialogKind.Prompt;
            var button = dialog.Buttons.FirstOrDefault(b => string.Equals(b, value, StringComparison.OrdinalIgnoreCase))
                ?? (prompt || value.Length == 0 ? null
                    : int.TryParse(value, out var n) ? items.FirstOrDefault(i => i.Number == n && i.Kind == "dialog")?.Name
                    : dialog.Buttons.FirstOrDefault(b => b.IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0));
            if (button != null)
            {
                StandInDevice.Post(() => dialog.Answer(button));
            }
            else if (prompt)
            {
                StandInDevice.Post(() => dialog.AnswerText(value));
            }
            else
            {
                return $"the dialog has no button \"{value}\"; its buttons: " + string.Join(" | ", dialog.Buttons);
            }
            return null;
        }

        string ChooseFile(string path)
        {
            if (StandInDevice.FileChooser == null)
            {
                return "no file chooser is open";
            }
            if (!File.Exists(path))
            {
                return $"no file {path}";
            }
            StandInDevice.Post(() => StandInDevice.AnswerFileChooser(path));
            return null;
        }
    }
}
