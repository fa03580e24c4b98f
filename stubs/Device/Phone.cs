// Stand-in for the Android phone: launches LoyaltyApp.Droid's MainLauncher activity as Android does,
// runs the main looper on its main thread, delivers Firebase messages and tokens, keeps the
// notification tray, and shows the app's pages as numbered text (the screen) that taps, typing and
// picks act on. Tests and the console use the same API; every act runs on the main thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Firebase.Messaging;
using Java.Interop;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Application = Xamarin.Forms.Application;

namespace Device
{
    public sealed class Phone
    {
        static Handler _Main;
        static Exception _Crash;
        static Phone _Current;

        readonly Assembly _App = Assembly.Load("LoyaltyApp.Droid");
        readonly ConditionalWeakTable<WebView, string[]> _WebPages = new ConditionalWeakTable<WebView, string[]>();
        readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> _ItemViews = new ConditionalWeakTable<ItemsView, Dictionary<object, View>>();
        List<Page> _Shown = new List<Page>();
        List<Element> _Lines;
        Dictionary<Element, Action> _Taps;
        List<WebView> _WebViews;
        FirebaseMessagingService _Messaging;

        Phone(string dataDir)
        {
            DataDir = dataDir;
        }

        /// <summary>
        /// The app's data folder (XDG_DATA_HOME while the app runs).
        /// </summary>
        public string DataDir { get; }

        /// <summary>
        /// The exception that ended a main-thread message (on a phone: the app crashed), if any.
        /// </summary>
        public Exception Crash => _Crash;

        /// <summary>
        /// Starts the app cold, as a new process, keeping its data in dataDir (default run/device
        /// under the current folder). The first start in a data folder gets a Firebase token.
        /// </summary>
        public static Phone Launch(string dataDir = null)
        {
            var phone = new Phone(Path.GetFullPath(dataDir ?? Path.Combine("run", "device")));
            Directory.CreateDirectory(phone.DataDir);
            // On Linux, .NET takes SpecialFolder.LocalApplicationData from XDG_DATA_HOME, so the
            // app's private files and its Application.Properties land under DataDir. The variable
            // is process-wide, so the latest Launch decides the folder for every phone in the
            // process.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", phone.DataDir);
            StartMainThread();
            var launcher = phone._App.GetTypes().Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            // Killing first makes every Launch a cold start, even while the app is running, where
            // tapping a running app's icon on a phone brings it back as it was.
            phone.Kill();
            phone.OnMain(() =>
            {
                _Crash = null;
                _Current = phone;
                Android.App.Application.Context.StartActivity(new Intent(Android.App.Application.Context, launcher));
                return phone.Frame();
            });
            var tokenFile = Path.Combine(phone.DataDir, "fcm-token");
            if (!File.Exists(tokenFile))
            {
                // FCM issues its own token; here it is a random GUID in N form, saved in
                // fcm-token. Only the first launch in a data folder calls OnNewToken, and it does
                // so on a pool thread.
                var token = Guid.NewGuid().ToString("N");
                File.WriteAllText(tokenFile, token);
                Task.Run(() => phone.Messaging.OnNewToken(token));
            }
            return phone;
        }

        static void StartMainThread()
        {
            if (_Main != null)
                return;
            var ready = new ManualResetEventSlim();
            new Thread(() =>
            {
                Looper.PrepareMainLooper();
                ready.Set();
                while (true)
                {
                    try
                    {
                        Looper.Loop();
                    }
                    catch (Exception ex)
                    {
                        // On a phone an uncaught exception on the main thread ends the process.
                        // Here the loop starts again on the same thread, so later messages still
                        // run and the app keeps its state, with the exception kept in Crash for
                        // Frame to show.
                        _Crash = ex;
                        Console.Error.WriteLine("FATAL EXCEPTION: main\n" + ex);
                    }
                }
            }) { IsBackground = true, Name = "main" }.Start();
            ready.Wait();
            _Main = new Handler(Looper.MainLooper);
            _Main.Post(Tick);
        }

        /// <summary>
        /// The phone draws a frame of the current app every 100 ms.
        /// </summary>
        static void Tick()
        {
            try
            {
                _Current?.Frame();
            }
            finally
            {
                _Main.PostDelayed(Tick, 100);
            }
        }

        /// <summary>
        /// Runs func on the main thread and returns its result; its exception is thrown here.
        /// </summary>
        public T OnMain<T>(Func<T> func)
        {
            var result = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            _Main.Post(() =>
            {
                try { result.SetResult(func()); }
                catch (Exception ex) { result.SetException(ex); }
            });
            return result.Task.GetAwaiter().GetResult();
        }

        void OnMain(Action action) => OnMain(() => { action(); return true; });

        /// <summary>
        /// The current screen as numbered lines, then the last opened address, the tray and the
        /// clipboard.
        /// </summary>
        public string Screen() => OnMain(() => Frame());

        public bool WaitFor(string text, TimeSpan timeout)
        {
            for (var end = DateTime.UtcNow + timeout; ; Thread.Sleep(100))
            {
                if (Screen().Contains(text))
                    return true;
                if (DateTime.UtcNow > end)
                    return false;
            }
        }

        /// <summary>
        /// Taps line n: a button, switch, check box, tab, list item, menu or tool bar item, or a
        /// view with a tap gesture (the nearest such view around line n).
        /// </summary>
        public void Tap(int n) => OnMain(() =>
        {
            for (Element element = Line(n); element != null; element = element.Parent)
            {
                if (_Taps.TryGetValue(element, out var tap))
                {
                    tap();
                    return;
                }
                if (element is Page)
                    break;
            }
            throw new ArgumentException("Line " + n + " takes no tap.");
        });

        /// <summary>
        /// Types into an entry or editor, or sets a date (yyyy-MM-dd) or time (HH:mm) picker.
        /// </summary>
        public void Type(int n, string text) => OnMain(() =>
        {
            switch (Line(n))
            {
                case InputView input when input.IsEnabled: input.Text = text; break;
                case DatePicker date when date.IsEnabled: date.Date = DateTime.Parse(text, System.Globalization.CultureInfo.InvariantCulture); break;
                case TimePicker time when time.IsEnabled: time.Time = TimeSpan.Parse(text, System.Globalization.CultureInfo.InvariantCulture); break;
                default: throw new ArgumentException("Line " + n + " takes no typing.");
            }
        });

        public void Pick(int n, string item) => OnMain(() =>
        {
            if (!(Line(n) is Picker picker) || !picker.IsEnabled)
                throw new ArgumentException("Line " + n + " is no picker.");
            var index = picker.Items.IndexOf(item);
            if (index < 0)
                throw new ArgumentException("The picker has no " + item + "; it has " + string.Join(" | ", picker.Items));
            picker.SelectedIndex = index;
        });

        /// <summary>
        /// Android's back button.
        /// </summary>
        public void Back() => OnMain(() =>
        {
            if (Xamarin.Forms.Forms.Sheet != null)
                Xamarin.Forms.Forms.CloseSheet(null);
            else
                Activity._Top?.OnBackPressed();
        });

        /// <summary>
        /// The web view on the screen navigates to url (a link or redirect in the page).
        /// </summary>
        public void Go(string url) => OnMain(() =>
        {
            Frame();
            Navigate(_WebViews.FirstOrDefault() ?? throw new InvalidOperationException("No web view on the screen."), url);
        });

        /// <summary>
        /// Calls the method that the activity on top exports to Java under name, as a UI test's
        /// back door does, and returns its answer.
        /// </summary>
        public object Invoke(string name) => OnMain(() => Activity._Top.GetType().GetMethods()
            .Single(m => m.GetCustomAttribute<ExportAttribute>()?.Name == name).Invoke(Activity._Top, null));

        /// <summary>
        /// A Firebase data message with these string values arrives, as FCM delivers it: to the
        /// app's messaging service, off the main thread.
        /// </summary>
        public void Push(string json)
        {
            // FCM data payloads carry only strings. Here a number, bool, object or array value is
            // also accepted and passed on as its raw JSON text, so 5 arrives as "5".
            var data = JsonDocument.Parse(json).RootElement.EnumerateObject()
                .ToDictionary(p => p.Name, p => p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.GetRawText());
            Task.Run(() => Messaging.OnMessageReceived(new RemoteMessage(data, null))).GetAwaiter().GetResult();
        }

        /// <summary>
        /// The user taps the newest notification in the tray.
        /// </summary>
        public void Open() => OnMain(() =>
        {
            var tray = NotificationManager.FromContext(null)._Tray;
            Notification notification;
            lock (tray)
            {
                notification = tray.LastOrDefault().Value ?? throw new InvalidOperationException("The tray is empty.");
                if (notification.AutoCancel)
                    tray.RemoveAt(tray.Count - 1);
            }
            notification.ContentIntent?.Send();
        });

        /// <summary>
        /// Android ends the app's process, as it does with apps in the background; the tray stays.
        /// The next Open or Launch starts the app cold.
        /// </summary>
        public void Kill() => OnMain(() =>
        {
            // Rg.Plugins.Popup's stack is static to the process, and a real kill would wipe it
            // with the process; here the popups are popped instead. Other static state, such as
            // Forms.LastOpenedUri, is left as it is.
            if (Activity._Top != null && PopupNavigation.Instance.PopupStack.Count > 0)
                Application.Current.MainPage.Navigation.PopAllPopupAsync(false);
            Activity._Top = null;
            Xamarin.Forms.Forms.Sheet = null;
            _Messaging = null;
            _Shown = new List<Page>();
        });

        /// <summary>
        /// Runs one console command: tap N, type N text, pick N item, back, go URL, push JSON, open.
        /// </summary>
        public void Run(string command)
        {
            var parts = command.Trim().Split(new[] { ' ' }, 3);
            switch (parts[0])
            {
                case "tap": Tap(int.Parse(parts[1])); break;
                case "type": Type(int.Parse(parts[1]), parts.Length > 2 ? parts[2] : ""); break;
                case "pick": Pick(int.Parse(parts[1]), parts[2]); break;
                case "back": Back(); break;
                case "go": Go(parts[1]); break;
                case "push": Push(command.Trim().Substring(4)); break;
                case "open": Open(); break;
                default: throw new ArgumentException("Commands: tap N, type N text, pick N item, back, go URL, push JSON, open, quit.");
            }
        }

        FirebaseMessagingService Messaging => _Messaging ?? (_Messaging = (FirebaseMessagingService)Activator.CreateInstance(_App.GetTypes().Single(t =>
            t.GetCustomAttribute<ServiceAttribute>() != null && t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains("com.google.firebase.MESSAGING_EVENT")))));

        Element Line(int n)
        {
            Frame();
            return n >= 1 && n <= _Lines.Count ? _Lines[n - 1] : throw new ArgumentException("No line " + n + ".");
        }

        #region Screen

        /// <summary>
        /// Draws one frame: walks the shown pages into text, tells pages that appear or disappear,
        /// and loads web views whose source changed.
        /// </summary>
        string Frame()
        {
            var text = new StringBuilder();
            _Lines = new List<Element>();
            _Taps = new Dictionary<Element, Action>();
            _WebViews = new List<WebView>();
            var shown = new List<Page>();
            if (_Crash != null)
                text.AppendLine("!! The app stopped: " + _Crash.Message);
            if (!Activity.InForeground)
                text.AppendLine("(home screen: the app is in the background)");
            else if (Application.Current?.MainPage is Page main)
            {
                var popups = PopupNavigation.Instance.PopupStack;
                var sheet = Xamarin.Forms.Forms.Sheet;
                var page = main.Navigation.ModalStack.LastOrDefault() ?? main;
                new ScreenWriter(this, text, popups.Count > 0 || sheet != null).Page(page, shown);
                if (popups.Count > 0)
                {
                    text.AppendLine("--- popup ---");
                    shown.AddRange(popups.Take(popups.Count - 1));
                    new ScreenWriter(this, text, sheet != null).Page(popups[popups.Count - 1], shown);
                }
                if (sheet != null)
                    new ScreenWriter(this, text, false).Sheet(sheet);
            }
            if (Xamarin.Forms.Forms.LastOpenedUri != null)
                text.AppendLine("opened: " + Xamarin.Forms.Forms.LastOpenedUri);
            var tray = NotificationManager.FromContext(null)._Tray;
            lock (tray)
                foreach (var notification in tray)
                    text.AppendLine("tray: " + notification.Value.Title + " | " + notification.Value.Text);
            var clipboard = Clipboard();
            if (!string.IsNullOrEmpty(clipboard))
                text.AppendLine("clipboard: " + clipboard);

            if (Activity.InForeground)
            {
                foreach (var page in _Shown.Where(p => !shown.Contains(p)).Reverse())
                    page.SendDisappearing();
                _Shown = shown;
                foreach (var page in shown)
                {
                    // A renderer draws the page: the platform is enabled on it (its pending action sheets show).
                    page.IsPlatformEnabled = true;
                    page.SendAppearing();
                }
            }
            foreach (var webView in _WebViews)
                if (webView.Source is UrlWebViewSource source && !(_WebPages.TryGetValue(webView, out var loaded) && loaded[0] == source.Url))
                    Navigate(webView, source.Url);
            return text.ToString();
        }

        void Navigate(WebView webView, string url)
        {
            var source = webView.Source as UrlWebViewSource;
            _WebPages.AddOrUpdate(webView, new[] { source?.Url, url });
            var navigating = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url);
            ((IWebViewController)webView).SendNavigating(navigating);
            if (!navigating.Cancel)
                ((IWebViewController)webView).SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, navigating.Source, url, WebNavigationResult.Success));
        }

        /// <summary>
        /// Plugin.Clipboard's text, when the app carries that plugin.
        /// </summary>
        static string Clipboard()
        {
            var current = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType("Plugin.Clipboard.CrossClipboard")).FirstOrDefault(t => t != null)?.GetProperty("Current")?.GetValue(null);
            var result = current?.GetType().GetMethod("GetTextAsync", System.Type.EmptyTypes)?.Invoke(current, null) ?? current?.GetType().GetMethod("GetText", System.Type.EmptyTypes)?.Invoke(current, null);
            return result is Task<string> task ? (task.IsCompleted ? task.Result : null) : result as string;
        }

        /// <summary>
        /// Writes pages and views as numbered lines; a page covered by a popup shows only its title.
        /// </summary>
        sealed class ScreenWriter
        {
            readonly Phone _Phone;
            readonly StringBuilder _Text;
            readonly bool _Covered;
            string _Indent = "";

            public ScreenWriter(Phone phone, StringBuilder text, bool covered)
            {
                _Phone = phone;
                _Text = text;
                _Covered = covered;
            }

            public void Page(Page page, List<Page> shown)
            {
                shown.Add(page);
                switch (page)
                {
                    case FlyoutPage flyout:
                        if (flyout.IsPresented)
                        {
                            Page(flyout.Flyout, shown);
                            new ScreenWriter(_Phone, new StringBuilder(), true).Page(flyout.Detail, shown);
                        }
                        else
                        {
                            if ((flyout.Detail as NavigationPage)?.Navigation.NavigationStack.Count <= 1)
                                Line(flyout, "[menu]", () => flyout.IsPresented = true);
                            Page(flyout.Detail, shown);
                        }
                        return;
                    case NavigationPage navigation:
                        Page(navigation.CurrentPage, shown);
                        return;
                    case TabbedPage tabbed:
                        Title(tabbed);
                        foreach (var tab in tabbed.Children)
                            Line(tab, "[tab" + (tab == tabbed.CurrentPage ? " *" : "") + "] " + tab.Title, () => tabbed.CurrentPage = tab);
                        Page(tabbed.CurrentPage, shown);
                        return;
                }
                Title(page);
                foreach (var item in page.ToolbarItems)
                    Line(item, "[toolbar] " + item.Text, () => ((IMenuItemController)item).Activate());
                if (_Covered)
                    _Text.AppendLine("(behind the popup)");
                else
                    Children(page);
            }

            /// <summary>
            /// An action sheet: its title, then its buttons; a tap closes it with that button.
            /// </summary>
            public void Sheet(ActionSheetArguments sheet)
            {
                _Text.AppendLine("--- action sheet ---");
                _Text.AppendLine("== " + sheet.Title + " ==");
                foreach (var button in sheet.Buttons.Append(sheet.Destruction).Append(sheet.Cancel).Where(b => b != null))
                    Line(new Label(), "[button] " + button, () => Xamarin.Forms.Forms.CloseSheet(button));
            }

            void Title(Page page)
            {
                if (!string.IsNullOrEmpty(page.Title))
                    _Text.AppendLine("== " + page.Title + " ==");
            }

            void Children(Element element)
            {
                foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                    View(child);
            }

            void View(Element element)
            {
                if (element is VisualElement visual && (!visual.IsVisible || visual.Opacity == 0))
                    return;
                var tap = (element as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
                var tappable = tap?.Count > 0 && ((View)element).IsEnabled;
                Action tapped = () => tap.ForEach(t => t.SendTapped((View)element));
                switch (element)
                {
                    case Label label:
                        var text = label.FormattedText?.ToString() ?? label.Text;
                        if (tappable)
                            Line(label, "[tap] " + text, tapped);
                        else if (!string.IsNullOrEmpty(text))
                            Line(label, text);
                        // A span with a tap gesture (a link inside the text) is its own tappable line.
                        foreach (var span in label.FormattedText?.Spans.Where(s => s.GestureRecognizers.OfType<TapGestureRecognizer>().Any()).ToList() ?? new List<Span>())
                            Line(span, "  [tap] " + span.Text, () => span.GestureRecognizers.OfType<TapGestureRecognizer>().ToList().ForEach(t => t.SendTapped(label)));
                        return;
                    case Button button:
                        Line(button, "[button] " + button.Text + (button.IsEnabled ? "" : " (disabled)"), button.IsEnabled ? () => ((IButtonController)button).SendClicked() : (Action)null);
                        return;
                    case Entry entry:
                        Line(entry, "[entry] " + entry.Placeholder + ": " + (entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text));
                        return;
                    case InputView input:
                        Line(input, "[" + input.GetType().Name.ToLowerInvariant() + "] " + input.Placeholder + ": " + input.Text);
                        return;
                    case Switch toggle:
                        Line(toggle, "[switch] " + (toggle.IsToggled ? "on" : "off"), () => toggle.IsToggled = !toggle.IsToggled);
                        return;
                    case CheckBox check:
                        Line(check, "[checkbox] " + (check.IsChecked ? "checked" : "unchecked"), () => check.IsChecked = !check.IsChecked);
                        return;
                    case Picker picker:
                        Line(picker, "[picker] " + picker.Title + ": " + (picker.SelectedIndex >= 0 ? picker.Items[picker.SelectedIndex] : "") + " (" + string.Join(" | ", picker.Items) + ")");
                        return;
                    case DatePicker date:
                        Line(date, "[date] " + date.Date.ToString("yyyy-MM-dd"));
                        return;
                    case TimePicker time:
                        Line(time, "[time] " + time.Time.ToString(@"hh\:mm"));
                        return;
                    case WebView web:
                        _Phone._WebViews.Add(web);
                        Line(web, "[web] " + (_Phone._WebPages.TryGetValue(web, out var page) ? page[1] : (web.Source as UrlWebViewSource)?.Url ?? "(html)"));
                        return;
                    case ActivityIndicator busy:
                        if (busy.IsRunning)
                            Line(busy, "[busy]");
                        return;
                    case ListView list:
                        if (((IListViewController)list).HeaderElement is Element header)
                            View(header);
                        var cells = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
                        for (var i = 0; i < cells.Count; i++)
                        {
                            var index = i;
                            var cell = cells[i];
                            Item(cell, "[item]", () => list.NotifyRowTapped(index, cell), () =>
                            {
                                if (cell is ViewCell viewCell)
                                    View(viewCell.View);
                                else if (cell is TextCell textCell)
                                    Line(textCell, textCell.Text + (string.IsNullOrEmpty(textCell.Detail) ? "" : " | " + textCell.Detail));
                            });
                        }
                        if (((IListViewController)list).FooterElement is Element footer)
                            View(footer);
                        return;
                    case ItemsView items:
                        Items(items);
                        return;
                }
                if (tappable)
                    Item(element, "[tap]" + (element is Image image && image.Source is FileImageSource file ? " image " + file.File : ""), tapped, () => Children(element));
                else
                    Children(element);
            }

            /// <summary>
            /// CollectionView and CarouselView: one view per item from the item template, kept
            /// while the item stays.
            /// </summary>
            void Items(ItemsView items)
            {
                var views = _Phone._ItemViews.GetOrCreateValue(items);
                foreach (var item in items.ItemsSource?.Cast<object>().ToList() ?? new List<object>())
                {
                    if (!views.TryGetValue(item, out var view))
                    {
                        var template = items.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, items) : items.ItemTemplate;
                        view = template?.CreateContent() as View ?? new Label { Text = item?.ToString() };
                        view.BindingContext = item;
                        view.Parent = items;
                        views[item] = view;
                    }
                    Item(view, "[item]", items is SelectableItemsView selectable && selectable.SelectionMode != SelectionMode.None ? () => selectable.SelectedItem = item : (Action)null, () => View(view));
                }
            }

            void Item(Element element, string text, Action tap, Action children)
            {
                Line(element, text, tap);
                var indent = _Indent;
                _Indent += "  ";
                children();
                _Indent = indent;
            }

            void Line(Element element, string text, Action tap = null)
            {
                if (_Covered)
                    return;
                _Phone._Lines.Add(element);
                if (tap != null)
                    _Phone._Taps[element] = tap;
                _Text.AppendLine(_Phone._Lines.Count + " " + _Indent + text);
            }
        }

        #endregion
    }
}
