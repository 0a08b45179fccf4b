// Stand-in for a person's fingers and the phone's keys: the typed commands, each done on the main thread as the
// touch, keyboard or system event it stands for.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Obvodor.Host.Firebase;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Obvodor.Host
{
    public partial class Phone
    {
        public const string Help = "Commands: tap TEXT, press TEXT, type FIELD = TEXT, toggle TEXT, pick FIELD = ITEM, answer TEXT, back, "
            + "tab TITLE, open URL, notify TYPE ID, sleep, resume, screen, quit.";

        /// <summary>
        /// The account service whose Google, Facebook and Apple sign-ins the host plays.
        /// </summary>
        public Auth Auth { get; set; }

        /// <summary>
        /// Does one command, lets the app settle, and gives what the command said (if anything) and the screen.
        /// </summary>
        public string Run(string command)
        {
            string said = null;
            Do(() => said = Execute(command.Trim()));
            return (said == null ? "" : said + "\n") + (QuitRequested ? "" : Screen());
        }

        string Execute(string command)
        {
            var parts = command.Split(' ', 2);
            var verb = parts[0].ToLowerInvariant();
            var arg = parts.Length > 1 ? parts[1].Trim() : "";
            if (dialogs.Count > 0 && verb != "answer" && verb != "screen" && verb != "quit")
                return "A dialog is open: answer it first.";
            switch (verb)
            {
                case "tap":
                    var line = Match(Render().Where(l => l.Tap != null), arg);
                    if (line == null)
                        return $"Nothing to tap shows '{arg}'.";
                    // A disabled view refuses the tap with a message, where the platform ignores a
                    // touch on it without a word.
                    if (line.Element is VisualElement visual && !visual.IsEnabled || line.Element is MenuItem item && !item.IsEnabled)
                        return $"'{arg}' is disabled.";
                    line.Tap();
                    return null;
                case "press":
                    // A long press: the renderer runs the view's LongPressCommand (the app's linkable labels).
                    var held = Match(Render().Where(l => LongPress(l.Element) != null), arg);
                    if (held == null)
                        return $"Nothing to long-press shows '{arg}'.";
                    LongPress(held.Element).Execute(null);
                    return null;
                case "type":
                    return WithField(arg, e => e is InputView || e is EntryCell, (field, text) =>
                    {
                        switch (field)
                        {
                            case Entry entry:
                                // Each typed text ends with Completed (or, for a search bar, the
                                // search button), while on the platform an entry fires it only
                                // when the user presses return, an editor only when it loses
                                // focus, and a search bar only when its search key is pressed. For
                                // an entry, text longer than MaxLength is cut to it, as the
                                // platform's field stops at it; an editor's or search bar's
                                // MaxLength is not applied here, unlike the platform.
                                entry.Text = entry.MaxLength >= 0 && text.Length > entry.MaxLength ? text.Substring(0, entry.MaxLength) : text;
                                ((IEntryController)entry).SendCompleted();
                                break;
                            case Editor editor:
                                editor.Text = text;
                                ((IEditorController)editor).SendCompleted();
                                break;
                            case SearchBar search:
                                search.Text = text;
                                ((ISearchBarController)search).OnSearchButtonPressed();
                                break;
                            case EntryCell cell:
                                cell.Text = text;
                                cell.SendCompleted();
                                break;
                        }
                        return null;
                    });
                case "toggle":
                    var toggle = Match(Render().Where(l => l.Element is Switch || l.Element is CheckBox || l.Element is SwitchCell), arg);
                    if (toggle == null)
                        return $"No switch shows '{arg}'.";
                    if (toggle.Element is Switch s)
                        s.IsToggled = !s.IsToggled;
                    else if (toggle.Element is CheckBox c)
                        c.IsChecked = !c.IsChecked;
                    else
                        ((SwitchCell)toggle.Element).On = !((SwitchCell)toggle.Element).On;
                    return null;
                case "pick":
                    return WithField(arg, e => e is Picker || e is DatePicker || e is TimePicker, (field, text) =>
                    {
                        if (field is DatePicker date)
                            date.Date = DateTime.Parse(text);
                        else if (field is TimePicker time)
                            time.Time = TimeSpan.Parse(text);
                        else
                        {
                            var picker = (Picker)field;
                            var index = picker.Items.IndexOf(picker.Items.FirstOrDefault(i => string.Equals(i, text, StringComparison.OrdinalIgnoreCase))
                                ?? picker.Items.FirstOrDefault(i => i.Contains(text, StringComparison.OrdinalIgnoreCase)));
                            if (index < 0)
                                return $"'{text}' is not among: {string.Join(", ", picker.Items)}.";
                            picker.SelectedIndex = index;
                        }
                        ((VisualElement)field).Unfocus();
                        return null;
                    });
                case "answer":
                    return Answer(arg);
                case "back":
                    return Back();
                case "tab":
                    var tabs = TopChain().OfType<TabbedPage>().LastOrDefault();
                    var tab = tabs?.Children.FirstOrDefault(p => string.Equals(p.Title, arg, StringComparison.OrdinalIgnoreCase))
                        ?? tabs?.Children.FirstOrDefault(p => p.Title?.Contains(arg, StringComparison.OrdinalIgnoreCase) == true);
                    if (tab == null)
                        return $"No tab '{arg}'.";
                    tabs.CurrentPage = tab;
                    return null;
                case "open":
                    var open = App.GetType().GetMethod("OnDeepLinkRequestReceived", new[] { typeof(string) });
                    if (open == null)
                        App.SendOnAppLinkRequestReceived(new Uri(arg));
                    else if (!(bool)open.Invoke(null, new object[] { arg }))
                        return "The app does not take this link.";
                    return null;
                case "notify":
                    var args = arg.Split(' ', 2);
                    var type = App.GetType().Assembly.GetTypes().FirstOrDefault(t => t.Name == args[0] && t.Namespace?.Contains(".Models") == true);
                    if (type == null || args.Length < 2)
                        return $"No model type '{args[0]}' (notify TYPE ID).";
                    // A post's notification names its group (GROUP/POST, GROUP/community), which the platform head hands in.
                    var ids = args[1].Split('/', 2);
                    Observe(Notify(type, type.Name == "Post" && ids.Length == 2 ? ids : new[] { null, args[1] }));
                    return null;
                case "sleep":
                    App.SendSleep();
                    return null;
                case "resume":
                    App.SendResume();
                    return null;
                case "quit":
                    QuitRequested = true;
                    return null;
                case "screen":
                case "":
                    return null;
                default:
                    return $"Unknown command '{verb}'. {Help}";
            }
        }

        /// <summary>
        /// "FIELD = TEXT": the field found by its placeholder or title, x:Name, the text beside it or its place
        /// among the fields (1, 2, ...) on the screen.
        /// </summary>
        string WithField(string arg, Func<Element, bool> isField, Func<Element, string, string> set)
        {
            var at = arg.IndexOf('=');
            if (at < 0)
                return "Say FIELD = TEXT.";
            var (name, text) = (arg.Substring(0, at).Trim(), arg.Substring(at + 1).Trim());
            var fields = Render().Where(l => isField(l.Element) && (openPicker == null || l.Element == openPicker)).ToList();
            var field = int.TryParse(name, out var n) && n >= 1 && n <= fields.Count ? fields[n - 1]
                : fields.FirstOrDefault(l => string.Equals(l.Element.StyleId, name, StringComparison.OrdinalIgnoreCase)) ?? Match(fields, name);
            if (field == null)
                return $"No field '{name}'.";
            return set(field.Element, text);
        }

        /// <summary>
        /// The line whose text is TEXT (brackets and marks aside), else the first that contains it.
        /// </summary>
        static Line Match(IEnumerable<Line> lines, string text)
        {
            var found = lines.Where(l => l.Text.Contains(text, StringComparison.OrdinalIgnoreCase)).ToList();
            return found.FirstOrDefault(l => string.Equals(l.Text.Replace(" (tap)", "").Replace(" (toolbar)", "").Trim(' ', '-', '[', ']', '<', '>'), text, StringComparison.OrdinalIgnoreCase))
                ?? found.FirstOrDefault();
        }

        string Answer(string text)
        {
            if (dialogs.Count == 0)
                return "No dialog is open.";
            bool Is(string button) => string.Equals(button, text, StringComparison.OrdinalIgnoreCase);
            switch (dialogs[0])
            {
                case AlertArguments alert when Is(alert.Accept) || Is(alert.Cancel):
                    dialogs.RemoveAt(0);
                    alert.SetResult(Is(alert.Accept));
                    return null;
                case ActionSheetArguments sheet:
                    var button = new[] { sheet.Destruction, sheet.Cancel }.Concat(sheet.Buttons ?? new string[0]).FirstOrDefault(Is);
                    if (button == null)
                        break;
                    dialogs.RemoveAt(0);
                    sheet.SetResult(button);
                    return null;
                case PromptArguments prompt:
                    dialogs.RemoveAt(0);
                    prompt.SetResult(Is(prompt.Cancel) ? null : text);
                    return null;
            }
            return $"The dialog has no button '{text}'.";
        }

        /// <summary>
        /// The back key: the page on top is asked first (SendBackButtonPressed); if it does not take it, the
        /// popup or modal page closes.
        /// </summary>
        string Back()
        {
            if (openPicker != null)
            {
                openPicker.Unfocus();
                return null;
            }
            var popup = PopupNavigation.Instance.PopupStack.LastOrDefault();
            if (popup != null)
            {
                if (!popup.SendBackButtonPressed())
                    PopupNavigation.Instance.RemovePageAsync(popup);
                return null;
            }
            var modals = App.MainPage.Navigation.ModalStack;
            if (modals.Count > 0)
            {
                if (!modals[modals.Count - 1].SendBackButtonPressed())
                    Observe(App.MainPage.Navigation.PopModalAsync());
                return null;
            }
            // When nothing takes the back key the app stays open here and the host only says so,
            // where Android would close it.
            return App.MainPage.SendBackButtonPressed() ? null : "The app is at its first page: Android would close it.";
        }

        /// <summary>
        /// A button tap; the Google, Facebook and Apple sign-in buttons wait for the platform's account chooser,
        /// which the host plays: it asks for the account's e-mail and signs that account in with the provider.
        /// </summary>
        void TapButton(Button button)
        {
            var type = button.GetType();
            if (type.GetMethod("RaiseSignIn") == null)
            {
                // A touch presses, releases and clicks the button, as the platform's button does.
                ((IButtonController)button).SendPressed();
                ((IButtonController)button).SendReleased();
                ((IButtonController)button).SendClicked();
                return;
            }
            var provider = type.Name.Contains("Google") ? "google.com" : type.Name.Contains("Facebook") ? "facebook.com" : "apple.com";
            type.GetMethod("RaiseOnClicked").Invoke(button, null);
            Observe(SignInAsync(button, provider));
        }

        async Task SignInAsync(Button button, string provider)
        {
            var email = await AskAsync($"Sign in with {provider}", "The account's e-mail");
            if (string.IsNullOrWhiteSpace(email))
                button.GetType().GetMethod("RaiseSignInError").Invoke(button, new object[] { "The sign-in was cancelled." });
            else
                button.GetType().GetMethod("RaiseSignIn").Invoke(button, new object[] { Auth.SignInWithProvider(provider, email.Trim()) });
        }

        static System.Windows.Input.ICommand LongPress(Element element) =>
            element?.GetType().GetProperty("LongPressCommand")?.GetValue(element) as System.Windows.Input.ICommand;

        async Task Notify(Type type, string[] groupAndId)
        {
            var group = await Mivitor.Xampfire.Firestore.Models.BaseModel.GetModelAsync<Obvodor.Models.Groups.Group>(groupAndId[0]);
            await (Task)App.GetType().GetMethod("OnNotificationReceived").MakeGenericMethod(type).Invoke(App, new object[] { groupAndId[1], group });
        }

        static void Observe(Task task) => task.ContinueWith(t => Report(t.Exception.InnerException), TaskContinuationOptions.OnlyOnFaulted);
    }
}
