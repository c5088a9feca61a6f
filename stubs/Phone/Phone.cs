// Stand-in for the phone: it starts the real DalsaVo App without a renderer, creates Shell pages
// and CollectionView items as a renderer would, sends a WebView's navigation events, shows
// alerts, action sheets and prompts, and draws the current page as text. Typed commands tap,
// type, go back and answer dialogs. The tests drive the app through this same class.
using DalsaVo;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Phone
{
    public class Phone
    {
        readonly UiThread uiThread = new UiThread();
        readonly ConditionalWeakTable<CollectionView, List<(object Item, View View)>> listViews = new ConditionalWeakTable<CollectionView, List<(object, View)>>();
        readonly ConditionalWeakTable<WebView, string> webViewAddresses = new ConditionalWeakTable<WebView, string>();
        readonly List<string> crashes = new List<string>();
        int modalCount;
        bool appeared;
        readonly List<object> dialogs = new List<object>();
        List<(string Text, Action Tap)> taps = new List<(string, Action)>();
        List<InputView> fields = new List<InputView>();

        public App App { get; private set; }
        public Shell Shell => (Shell)App.MainPage;

        /// <summary>
        /// How long the phone waits for the app to become quiet after a command.
        /// </summary>
        const int TimeoutMs = 20000;

        /// <summary>
        /// A new phone with a fresh install: no preferences, the platform from the setting
        /// DALSAVO_PLATFORM ("Android" unless it says "iOS"), then the App is created and started.
        /// </summary>
        public void Start()
        {
            uiThread.Attach();
            uiThread.Crashed += ex => crashes.Add(ex.GetType().Name + ": " + ex.Message);
            Xamarin.Essentials.Preferences.Clear();
            string platform = Environment.GetEnvironmentVariable("DALSAVO_PLATFORM") == Device.iOS ? Device.iOS : Device.Android;
            Device.PlatformServices = new PhonePlatformServices(uiThread, platform);
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, PhoneResources>();

            // Alerts, action sheets and prompts are only recorded here; nothing is shown, and the
            // awaiting task stays pending until a tap or type command answers it, where a device
            // would show a native dialog.
            MessagingCenter.Subscribe<Page, AlertArguments>(this, "Xamarin.SendAlert", (_, args) => dialogs.Add(args));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, "Xamarin.ShowActionSheet", (_, args) => dialogs.Add(args));
            MessagingCenter.Subscribe<Page, PromptArguments>(this, "Xamarin.SendPrompt", (_, args) => dialogs.Add(args));

            App = new App();
            App.PageAppearing += (_, __) => appeared = true;
            Shell.IsPlatformEnabled = true;
            App.SendStart();
            Pump();
        }

        public void Stop()
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, "Xamarin.SendAlert");
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, "Xamarin.ShowActionSheet");
            MessagingCenter.Unsubscribe<Page, PromptArguments>(this, "Xamarin.SendPrompt");
        }

        /// <summary>
        /// The page on top: the last modal page, else Shell's current page.
        /// </summary>
        public Page CurrentPage => Shell.Navigation.ModalStack.LastOrDefault() ?? Shell.CurrentPage;

        /// <summary>
        /// Runs the app's queued work until it is quiet: nothing queued, no async void handler
        /// running, no RefreshView refreshing on the current page; or until a dialog waits for the
        /// user.
        /// </summary>
        public void Pump()
        {
            var watch = Stopwatch.StartNew();
            var idle = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < TimeoutMs)
            {
                if (uiThread.RunOne(20))
                {
                    idle.Restart();
                    continue;
                }
                Render();
                if (dialogs.Count > 0) return;
                if (uiThread.Operations == 0 && !Descendants(CurrentPage).OfType<RefreshView>().Any(r => r.IsRefreshing))
                {
                    if (idle.ElapsedMilliseconds > 100) return;
                }
                else
                {
                    idle.Restart();
                }
            }
        }

        /// <summary>
        /// Does what a renderer would for the pages on screen: creates the current Shell content,
        /// enables every page's platform and sends a WebView's navigation once its address is set.
        /// The views of CollectionView items are made as the screen is drawn.
        /// </summary>
        void Render()
        {
            var content = (IShellContentController)Shell.CurrentItem?.CurrentItem?.CurrentItem;
            content?.GetOrCreateContent();
            foreach (var page in Shell.Navigation.NavigationStack.Concat(Shell.Navigation.ModalStack).Append(content?.Page).Where(p => p != null))
            {
                page.IsPlatformEnabled = true;
            }
            // As the phone's platform does once a modal page is gone, the page below appears again
            // unless Shell already made it appear.
            if (Shell.Navigation.ModalStack.Count < modalCount && !appeared) CurrentPage?.SendAppearing();
            modalCount = Shell.Navigation.ModalStack.Count;
            appeared = false;
            foreach (var web in Descendants(CurrentPage).OfType<WebView>())
            {
                var url = (web.Source as UrlWebViewSource)?.Url;
                if (url == null || (webViewAddresses.TryGetValue(web, out var sent) && sent == url)) continue;
                // No page is loaded: Navigated always reports Success, and Navigating is followed
                // by Navigated even when a handler sets Cancel, whereas a real WebView stops on
                // Cancel and reports a failure when the page does not load.
                webViewAddresses.AddOrUpdate(web, url);
                ((IWebViewController)web).SendNavigating(new WebNavigatingEventArgs(WebNavigationEvent.NewPage, web.Source, url));
                ((IWebViewController)web).SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, web.Source, url, WebNavigationResult.Success));
            }
        }

        void MakeItems(CollectionView list)
        {
            var items = (list.ItemsSource as IEnumerable)?.Cast<object>().ToList() ?? new List<object>();
            var views = listViews.GetOrCreateValue(list);
            if (views.Select(v => v.Item).SequenceEqual(items)) return;
            foreach (var old in views) list.RemoveLogicalChild(old.View);
            views.Clear();
            // Views are made for every item at once, while a real CollectionView makes them only
            // for the items on screen and reuses them as the list scrolls.
            foreach (var item in items)
            {
                var view = (View)list.ItemTemplate.CreateContent();
                view.BindingContext = item;
                list.AddLogicalChild(view);
                views.Add((item, view));
            }
        }

        static IEnumerable<Element> Descendants(Element element)
        {
            if (element == null) yield break;
            yield return element;
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
            {
                foreach (var e in Descendants(child)) yield return e;
            }
        }

        /// <summary>
        /// The current page as text: title, toolbar items, visible labels, fields (numbered, a
        /// password masked), buttons and tappable views (numbered, "disabled" when so), list items,
        /// a web view's address, the tabs, then the dialog on top and any app error.
        /// </summary>
        public string Screen()
        {
            var page = CurrentPage;
            var text = new StringBuilder();
            taps = new List<(string, Action)>();
            fields = new List<InputView>();

            var titleView = Shell.GetTitleView(page);
            var title = titleView == null ? page.Title : string.Join(" ", Descendants(titleView).OfType<Label>().Select(l => l.Text));
            text.AppendLine("=== " + title + " ===");
            foreach (var item in page.ToolbarItems)
            {
                var tool = item;
                text.AppendLine(AddTap("toolbar: " + (string.IsNullOrEmpty(item.Text) ? Icon(item.IconImageSource) : item.Text), () => ((IMenuItemController)tool).Activate()));
            }
            Draw(page, text);
            if (Shell.CurrentItem != null && Shell.CurrentItem.Items.Count > 1 && Shell.Navigation.ModalStack.Count == 0)
            {
                text.AppendLine("--- tabs: " + string.Join(" | ", Shell.CurrentItem.Items.Select(s => s == Shell.CurrentItem.CurrentItem ? "[" + s.Title + "]" : s.Title)));
            }
            text.Append(DrawDialog());
            foreach (var crash in crashes) text.AppendLine("!!! app error: " + crash);
            crashes.Clear();
            return text.ToString();
        }

        void Draw(Element element, StringBuilder text, bool labels = true)
        {
            // Only IsVisible hides a view here; views with zero Opacity or lying outside the
            // screen still show, unlike on a device.
            if (element is VisualElement visual && !visual.IsVisible) return;
            switch (element)
            {
                case Label label:
                    if (labels && LabelText(label) != null) text.AppendLine(LabelText(label));
                    return;
                case InputView input when input.InputTransparent:
                    if (!string.IsNullOrEmpty(input.Text)) text.AppendLine("= " + input.Text);
                    return;
                case InputView input:
                    fields.Add(input);
                    var shown = input is Entry entry && entry.IsPassword ? new string('*', (input.Text ?? "").Length) : input.Text;
                    text.AppendLine("<field " + fields.Count + "> " + (shown ?? "") + (string.IsNullOrEmpty(input.Placeholder) ? "" : "  (" + input.Placeholder + ")"));
                    return;
                case Button button:
                    var buttonText = string.IsNullOrEmpty(button.Text) ? Icon(button.ImageSource) : button.Text;
                    // Only Clicked is sent; a real button also raises Pressed before it and
                    // Released after it.
                    text.AppendLine(AddTap(buttonText, button.IsEnabled ? () => ((IButtonController)button).SendClicked() : (Action)null));
                    return;
                case WebView web:
                    text.AppendLine("(web page) " + (web.Source as UrlWebViewSource)?.Url);
                    return;
                case ActivityIndicator indicator:
                    if (indicator.IsRunning) text.AppendLine("(loading...)");
                    return;
                case CollectionView list:
                    MakeItems(list);
                    foreach (var (item, view) in listViews.GetOrCreateValue(list))
                    {
                        var itemView = view;
                        text.AppendLine(AddTap("item: " + string.Join(" | ", VisibleLabels(view)), () => TapView(itemView)));
                    }
                    return;
                case View view when view.GestureRecognizers.OfType<TapGestureRecognizer>().Any():
                    text.AppendLine(AddTap("tap: " + string.Join(" ", VisibleLabels(view)), () => TapView(view)));
                    labels = false;
                    break;
            }
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
            {
                Draw(child, text, labels);
            }
        }

        /// <summary>
        /// A label's text, with its colour in braces when it has one; null when it shows nothing.
        /// </summary>
        static string LabelText(Label label)
        {
            var text = label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;
            if (string.IsNullOrEmpty(text)) return null;
            return text + (label.TextColor == Color.Default ? "" : " {" + ColorName(label.TextColor) + "}");
        }

        static IEnumerable<string> VisibleLabels(View view) =>
            Descendants(view).OfType<Label>().Where(l => l.IsVisible && LabelText(l) != null).Select(LabelText);

        string AddTap(string text, Action tap)
        {
            taps.Add((text, tap));
            return "[" + taps.Count + "] " + text + (tap == null ? "  (disabled)" : "");
        }

        static void TapView(View view)
        {
            // The first TapGestureRecognizer in the view or any child takes the tap, and
            // NumberOfTapsRequired is ignored, unlike a device, where the view under the finger
            // gets it after that many taps.
            var gesture = Descendants(view).OfType<View>().SelectMany(v => v.GestureRecognizers.OfType<TapGestureRecognizer>().Select(g => (v, g))).First();
            if (gesture.g.Command != null)
            {
                if (gesture.g.Command.CanExecute(gesture.g.CommandParameter)) gesture.g.Command.Execute(gesture.g.CommandParameter);
            }
            else
            {
                gesture.g.SendTapped(gesture.v);
            }
        }

        static string Icon(ImageSource source) => source is FontImageSource font ? "(icon " + string.Concat(font.Glyph.Select(c => ((int)c).ToString("x4"))) + ")" : "(icon)";

        static string ColorName(Color color)
        {
            var named = typeof(Color).GetFields(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(f => f.FieldType == typeof(Color) && f.Name != "Default" && (Color)f.GetValue(null) == color);
            return named?.Name ?? color.ToHex();
        }

        string DrawDialog()
        {
            switch (dialogs.LastOrDefault())
            {
                case AlertArguments alert:
                    return "--- alert: " + alert.Title + "\n" + alert.Message + "\n" + string.Join(" ", new[] { alert.Accept, alert.Cancel }.Where(b => b != null).Select(b => "[" + b + "]")) + "\n";
                case ActionSheetArguments sheet:
                    return "--- action sheet: " + sheet.Title + "\n" + string.Join(" ", sheet.Buttons.Append(sheet.Destruction).Append(sheet.Cancel).Where(b => b != null).Select(b => "[" + b + "]")) + "\n";
                case PromptArguments prompt:
                    return "--- prompt: " + prompt.Title + "\n" + prompt.Message + "\n(type the answer) [" + prompt.Accept + "] [" + prompt.Cancel + "]\n";
            }
            return "";
        }

        /// <summary>
        /// Runs one typed command, waits until the app is quiet and gives the screen. Commands:
        /// tap TEXT|N, type N TEXT, back, tab NAME, go ROUTE. With a dialog waiting, "tap" picks
        /// its button and "type" answers a prompt.
        /// </summary>
        public string Run(string command)
        {
            var parts = command.Trim().Split(' ', 2);
            var verb = parts[0].ToLowerInvariant();
            var rest = parts.Length > 1 ? parts[1].Trim() : "";
            string error = null;
            if (dialogs.Count > 0 && (verb == "tap" || verb == "type"))
            {
                error = Answer(verb, rest);
            }
            else
            {
                switch (verb)
                {
                    case "tap":
                        var found = Find(rest);
                        if (found.Text == null) error = "nothing to tap: " + rest;
                        else if (found.Tap == null) error = "disabled: " + found.Text;
                        else found.Tap();
                        break;
                    case "type":
                        var typed = rest.Split(' ', 2);
                        if (!int.TryParse(typed[0], out var n) || n < 1 || n > fields.Count) { error = "no field " + typed[0]; break; }
                        var field = fields[n - 1];
                        // The text is set in one step and Completed follows at once; a device
                        // keyboard changes Text key by key, raising TextChanged each time, and
                        // sends Completed only on the return key.
                        field.Text = typed.Length > 1 ? typed[1] : "";
                        if (field is Entry entry) entry.SendCompleted();
                        if (field is Editor editor) editor.SendCompleted();
                        break;
                    case "back":
                        // Pops directly without asking Page.OnBackButtonPressed, which on
                        // Android's back key can keep the page from closing.
                        if (Shell.Navigation.ModalStack.Count > 0) _ = Shell.Navigation.PopModalAsync();
                        else if (Shell.Navigation.NavigationStack.Count > 1) _ = Shell.Navigation.PopAsync();
                        else error = "nothing to go back to";
                        break;
                    case "tab":
                        var tab = Shell.CurrentItem.Items.FirstOrDefault(s => string.Equals(s.Title, rest, StringComparison.OrdinalIgnoreCase));
                        if (tab == null) error = "no tab " + rest;
                        else _ = Shell.GoToAsync("//" + tab.CurrentItem.Route);
                        break;
                    case "go":
                        _ = Shell.GoToAsync(rest);
                        break;
                    default:
                        error = "commands: tap TEXT|N, type N TEXT, back, tab NAME, go ROUTE, quit";
                        break;
                }
            }
            Pump();
            return (error == null ? "" : "?? " + error + "\n") + Screen();
        }

        (string Text, Action Tap) Find(string what)
        {
            if (int.TryParse(what, out var n) && n >= 1 && n <= taps.Count) return taps[n - 1];
            var exact = taps.FirstOrDefault(t => string.Equals(t.Text, what, StringComparison.OrdinalIgnoreCase) || string.Equals(t.Text, "item: " + what, StringComparison.OrdinalIgnoreCase) || string.Equals(t.Text, "toolbar: " + what, StringComparison.OrdinalIgnoreCase));
            return exact.Text != null ? exact : taps.FirstOrDefault(t => t.Text.IndexOf(what, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        /// <summary>
        /// Answers the topmost dialog that has the tapped button (or, for "type", a prompt).
        /// </summary>
        string Answer(string verb, string text)
        {
            for (int i = dialogs.Count - 1; i >= 0; i--)
            {
                var answered = true;
                switch (dialogs[i])
                {
                    case AlertArguments alert when verb == "tap" && Same(text, alert.Accept):
                        alert.SetResult(true);
                        break;
                    case AlertArguments alert when verb == "tap" && Same(text, alert.Cancel):
                        alert.SetResult(false);
                        break;
                    case ActionSheetArguments sheet when verb == "tap" && sheet.Buttons.Append(sheet.Destruction).Append(sheet.Cancel).Any(b => Same(text, b)):
                        sheet.SetResult(sheet.Buttons.Append(sheet.Destruction).Append(sheet.Cancel).First(b => Same(text, b)));
                        break;
                    case PromptArguments prompt when verb == "type":
                        prompt.SetResult(text);
                        break;
                    case PromptArguments prompt when verb == "tap" && Same(text, prompt.Cancel):
                        prompt.SetResult(null);
                        break;
                    default:
                        answered = false;
                        break;
                }
                if (answered)
                {
                    dialogs.RemoveAt(i);
                    return null;
                }
            }
            return "the dialog waits for one of its buttons";
        }

        static bool Same(string typed, string button) => button != null && string.Equals(typed, button, StringComparison.OrdinalIgnoreCase);
    }
}
