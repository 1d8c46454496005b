// The phone's part for QuoteTest.Droid: runs MainActivity's lifecycle, pumps the main thread, lays out and
// reads the screen (page, popups, dialogs) as text, and acts as the user's finger and keyboard.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using Acr.UserDialogs;
using Android.Content;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using QuoteTest.Droid;
using Rg.Plugins.Popup.Services;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using AndroidApp = Android.App;

namespace QuoteTestDevice
{
    public class Phone
    {
        static readonly FieldInfo NameScopeValues = typeof(NameScope).GetField("_values", BindingFlags.NonPublic | BindingFlags.Instance);
        static readonly FieldInfo RoutingEffectInner = typeof(RoutingEffect).GetField("Inner", BindingFlags.NonPublic | BindingFlags.Instance);
        readonly ConditionalWeakTable<Element, Dictionary<object, View>> itemViews = new ConditionalWeakTable<Element, Dictionary<object, View>>();
        readonly ConditionalWeakTable<INotifyCollectionChanged, Element> watchedItems = new ConditionalWeakTable<INotifyCollectionChanged, Element>();
        static string installedData;
        bool stopped;
        string promptText;

        public MainActivity Activity { get; private set; }

        static Size ScreenSize => Xamarin.Forms.Device.Info.ScaledScreenSize;

        public void Start()
        {
            MainLoop.NewProcess();
            MainLoop.Attach();
            MainLoop.Frame = LayOut;
            // A new process: popups, dialogs, receivers and platform services of an earlier one are gone, nobody is logged in yet;
            // another data folder is another install, without the alarms and notifications of the one before.
            QuoteTest.Scripts.Models.LoginModel.Instance.IsLoggedIn = false;
            Context.RegisteredReceivers.Clear();
            ((IList)typeof(PopupNavigation).GetField("_stack", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(PopupNavigation.Instance)).Clear();
            UserDialogs.Open.Clear();
            ((IDictionary)typeof(DependencyService).GetField("DependencyImplementations", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
            typeof(QuoteTest.Droid.Scripts.LocalNotifications.AndroidNotificationManager).GetProperty("Instance").SetValue(null, null);
            var data = Environment.GetEnvironmentVariable("QUOTETEST_DATA");
            if (data != installedData)
            {
                AndroidApp.AlarmManager.Scheduled.Clear();
                AndroidApp.NotificationManager.Shown.Clear();
                installedData = data;
            }
            // The app's own files folder (MyDocuments), one per install as Android gives it: inside the data folder.
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", System.IO.Directory.CreateDirectory(System.IO.Path.Combine(Forms.DataFolder, "files")).FullName);
            Activity = new MainActivity();
            Activity.PerformCreate(null);
            Activity.PerformStart();
            Activity.PerformResume();
            Settle(5, 1);
        }

        /// <summary>
        /// Pumps the main thread until nothing has run for idleSeconds, at most maxSeconds (polling code never rests).
        /// </summary>
        public void Settle(double maxSeconds = 2, double idleSeconds = 0.5)
        {
            LayOut();
            MainLoop.Pump(maxSeconds, idleSeconds);
        }

        public string Wait(double seconds)
        {
            MainLoop.Pump(seconds);
            return "waited " + seconds + " s";
        }

        public void Quit()
        {
            ToBackground();
            Activity.PerformDestroy();
        }

        /// <summary>
        /// The page on screen, then each popup and open dialog above it, as an indented tree.
        /// </summary>
        public string Screen()
        {
            ToForeground();
            LayOut();
            var sb = new StringBuilder();
            foreach (var layer in Layers())
            {
                sb.AppendLine((layer == Application.Current.MainPage ? "== page " : "== popup ") + layer.GetType().Name
                    + (layer.BackgroundColor.IsDefault ? "" : " background " + layer.BackgroundColor.ToHex()));
                foreach (var (element, depth) in Shown(layer))
                    sb.AppendLine(new string(' ', 2 * depth + 2) + Describe(element));
            }
            foreach (var dialog in UserDialogs.Open)
                sb.AppendLine($"== dialog {dialog.Title}: {dialog.Message} [{string.Join(" | ", dialog.Buttons)}]" + (dialog.Placeholder != null ? $" ({dialog.Placeholder})" : ""));
            return sb.ToString().TrimEnd();
        }

        /// <summary>
        /// Touches the element with this x:Name or visible text: dialog button, Button, Switch, tap gesture, TouchEffect, tab or list item.
        /// </summary>
        public string Tap(string target)
        {
            ToForeground();
            return Poll(() =>
            {
                if (UserDialogs.Open.Count > 0)
                {
                    var dialog = UserDialogs.Open[UserDialogs.Open.Count - 1];
                    var button = dialog.Buttons.FirstOrDefault(b => string.Equals(b, target, StringComparison.OrdinalIgnoreCase));
                    if (button == null)
                        return $"a dialog is open, its buttons: {string.Join(" | ", dialog.Buttons)}";
                    dialog.Answer(button, promptText);
                    promptText = null;
                    return "answered " + button;
                }
                var hit = Find(target, e => true) ?? FindNear(target, e => true);
                if (hit == null)
                    return TouchCanvasOver(target);
                foreach (var popup in PopupsAbove(hit))
                    popup.SendBackgroundClick();
                return Touch(hit);
            }, "not on screen: " + target);
        }

        /// <summary>
        /// Holds a finger on the element with this x:Name or visible text ("X in Y" as for tap) for the seconds given last:
        /// touch down on the native view of it or its nearest parent with a platform effect, the loop runs, touch up.
        /// "... at x,y": the touch lands there, in units from that view's top left, else at its centre.
        /// </summary>
        public string Press(string argument)
        {
            ToForeground();
            // Only a last word "x,y" after "at" is a point, so a target that reads "... at ..." is still found whole.
            var last = argument.Substring(argument.LastIndexOf(' ') + 1);
            var point = last.Contains(',') && argument.EndsWith(" at " + last, StringComparison.Ordinal)
                ? last.Split(',').Select(p => float.Parse(p, CultureInfo.InvariantCulture)).ToArray() : null;
            argument = point == null ? argument : argument.Substring(0, argument.Length - last.Length - 4);
            var target = argument.Substring(0, argument.LastIndexOf(' '));
            var seconds = double.Parse(argument.Substring(target.Length + 1), CultureInfo.InvariantCulture);
            return Poll(() =>
            {
                for (var element = Find(target, e => true) ?? FindNear(target, e => true); element != null; element = element.Parent)
                {
                    if (!(element is VisualElement visual) || Platform.GetRenderer(visual) is not IVisualElementRenderer renderer
                        || !visual.Effects.OfType<RoutingEffect>().Any(e => RoutingEffectInner.GetValue(e) is PlatformEffect { IsAttached: true }))
                        continue;
                    var view = renderer.View;
                    var density = view.Context.Resources.DisplayMetrics.Density;
                    var (x, y) = point == null ? (view.Width / 2f, view.Height / 2f) : (point[0] * density, point[1] * density);
                    var down = Environment.TickCount64;
                    view.DispatchTouchEvent(new Android.Views.MotionEvent(Android.Views.MotionEventActions.Down, down, down, x, y));
                    MainLoop.Pump(seconds);
                    view.DispatchTouchEvent(new Android.Views.MotionEvent(Android.Views.MotionEventActions.Up, down, Environment.TickCount64, x, y));
                    return $"pressed {element.GetType().Name}{(NameOf(element) is string name ? " #" + name : "")} for {seconds} s";
                }
                return null;
            }, "no pressable view at: " + target);
        }

        /// <summary>
        /// "X in Y": the X nearest to the shown element Y (e.g. the +1 of one habit row among several).
        /// </summary>
        Element FindNear(string target, Func<Element, bool> kind)
        {
            var at = target.IndexOf(" in ", StringComparison.Ordinal);
            var scope = at < 0 ? null : Find(target.Substring(at + 4), e => true);
            for (var element = scope; element != null; element = element.Parent)
            {
                var hit = Shown(element, 0, 0, 0, 1, 1, true).Select(s => s.Item1).Where(kind).FirstOrDefault(e =>
                    NameOf(e) == target.Substring(0, at) || string.Equals(TextOf(e)?.Trim(), target.Substring(0, at), StringComparison.OrdinalIgnoreCase));
                if (hit != null)
                    return hit;
            }
            return null;
        }

        /// <summary>
        /// The popups drawn above the element's layer (a touch reaches it through their backgrounds), top first.
        /// </summary>
        List<Rg.Plugins.Popup.Pages.PopupPage> PopupsAbove(Element hit)
        {
            var layers = Layers().ToList();
            var root = hit;
            while (!layers.Contains(root) && root.Parent != null)
                root = root.Parent;
            return layers.Skip(layers.IndexOf(root) + 1).OfType<Rg.Plugins.Popup.Pages.PopupPage>().Reverse().ToList();
        }

        /// <summary>
        /// A finger on an element under the top popup: a touch-enabled canvas of that popup (an overlay) takes the touch there.
        /// </summary>
        string TouchCanvasOver(string target)
        {
            var layers = Layers().ToList();
            var under = layers.Take(layers.Count - 1).Reverse().SelectMany(l => Shown(l).Select(s => s.Item1)).OfType<VisualElement>()
                .FirstOrDefault(e => NameOf(e) == target || string.Equals(TextOf(e)?.Trim(), target, StringComparison.OrdinalIgnoreCase));
            if (under == null)
                return null;
            var frame = PixelFrame(under);
            var point = new Point(frame.Center.X, frame.Center.Y);
            var canvas = Shown(layers.Last()).Select(s => s.Item1).OfType<SkiaSharp.Views.Forms.SKCanvasView>()
                .LastOrDefault(c => c.EnableTouchEvents && PixelFrame(c).Contains(point));
            if (canvas == null)
                return null;
            var origin = PixelFrame(canvas).Location;
            ((SkiaSharp.Views.Forms.ISKCanvasViewController)canvas).OnTouch(new SkiaSharp.Views.Forms.SKTouchEventArgs(new SkiaSharp.SKPoint((float)(point.X - origin.X), (float)(point.Y - origin.Y))));
            return $"touched {canvas.GetType().Name} over {target}";
        }

        static Rectangle PixelFrame(VisualElement view)
        {
            var native = Platform.GetRenderer(view).View;
            return new Rectangle(native.Left, native.Top, native.Width, native.Height);
        }

        /// <summary>
        /// Types into the Entry/Editor with this x:Name or placeholder ("X in Y": the one nearest to Y), or into an open prompt, then presses done.
        /// </summary>
        public string Type(string argument)
        {
            ToForeground();
            var words = argument.Split(' ');
            return Poll(() =>
            {
                if (UserDialogs.Open.Count > 0)
                {
                    var placeholder = UserDialogs.Open[UserDialogs.Open.Count - 1].Placeholder ?? "";
                    promptText = placeholder.Length > 0 && argument.StartsWith(placeholder + " ", StringComparison.OrdinalIgnoreCase)
                        ? argument.Substring(placeholder.Length + 1)
                        : string.Join(" ", words.Skip(1));
                    return "typed into the dialog: " + promptText;
                }
                Func<Element, bool> kind = e => e is InputView || e is Picker || e is TimePicker;
                for (var i = words.Length; i >= 1; i--)
                {
                    var name = string.Join(" ", words.Take(i));
                    var field = Find(name, kind) ?? FindNear(name, kind);
                    var text = string.Join(" ", words.Skip(i));
                    // A picker's list or clock: the user picks the item or time.
                    if (field is Picker picker && picker.Items.Contains(text))
                    {
                        picker.SelectedIndex = picker.Items.IndexOf(text);
                        return "picked " + text;
                    }
                    if (field is TimePicker clock && TimeSpan.TryParse(text, CultureInfo.InvariantCulture, out var time))
                    {
                        clock.Time = time;
                        return "picked " + text;
                    }
                    if (!(field is InputView input))
                        continue;
                    var controller = (IElementController)input;
                    controller.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
                    input.Text = text;
                    (input as Entry)?.SendCompleted();
                    (input as Editor)?.SendCompleted();
                    (input as ISearchBarController)?.OnSearchButtonPressed();
                    controller.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
                    return $"typed into {input.GetType().Name}: {text}";
                }
                return null;
            }, "no text field on screen: " + argument);
        }

        /// <summary>
        /// Tries the user's action until its target is on screen, up to five seconds, as a user waits for it to show.
        /// </summary>
        string Poll(Func<string> action, string failure)
        {
            for (var i = 0; i < 50; i++)
            {
                LayOut();
                var result = action();
                if (result != null)
                {
                    Settle();
                    return result;
                }
                MainLoop.Pump(0.1);
            }
            return failure;
        }

        public string Back()
        {
            ToForeground();
            Activity.OnBackPressed();
            Settle();
            return "back pressed";
        }

        /// <summary>
        /// The user leaves the app and looks at the alarms it set and the notifications it shows.
        /// </summary>
        public string Notifications()
        {
            ToBackground();
            var sb = new StringBuilder();
            var number = 0;
            foreach (var entry in NotificationList())
            {
                sb.AppendLine($"{++number}. {entry.Item1}: {entry.Item3}" + (Payload(entry.Item2) is string payload ? " | " + payload : ""));
            }
            return number == 0 ? "no notifications" : sb.ToString().TrimEnd();
        }

        /// <summary>
        /// The user taps notification n; a scheduled one first fires (its time has come) and shows.
        /// </summary>
        public string OpenNotification(int number, string action = null)
        {
            var list = NotificationList();
            if (number < 1 || number > list.Count)
                return "no notification " + number;
            var (_, intent, title, source) = list[number - 1];
            if (source is AndroidApp.ScheduledAlarm alarm)
            {
                var request = RequestOf(intent);
                request.Item2["NotifyTime"] = null;
                intent.PutExtra(request.Item1, request.Item2.ToString(Formatting.None));
                var before = AndroidApp.NotificationManager.Shown.Values.ToList();
                alarm.Fire();
                source = AndroidApp.NotificationManager.Shown.Values.FirstOrDefault(n => !before.Contains(n));
                if (source == null)
                    return "the alarm showed nothing";
            }
            var notification = (AndroidApp.Notification)source;
            if (action != null)
            {
                // A button of the notification: its intent goes out as the button's, the app is not opened.
                var button = notification.Actions.FirstOrDefault(a => string.Equals(a.Title, action, StringComparison.OrdinalIgnoreCase));
                if (button == null)
                    return $"no button {action}; the notification has: {string.Join(", ", notification.Actions.Select(a => a.Title))}";
                button.ActionIntent.Send();
                Settle();
                return $"pressed {button.Title} on {title}";
            }
            if (notification.AutoCancel)
                AndroidApp.NotificationManager.Shown.Remove(AndroidApp.NotificationManager.Shown.First(n => n.Value == notification).Key);
            Deliver(notification.ContentIntent.Intent);
            return "opened " + title;
        }

        List<(string, Intent, string, object)> NotificationList()
        {
            var list = new List<(string, Intent, string, object)>();
            foreach (var alarm in AndroidApp.AlarmManager.Scheduled.OrderBy(a => a.TriggerAtMillis))
            {
                var intent = alarm.Operation.Intent;
                list.Add((alarm.TriggerTimeUtc.ToLocalTime().ToString("yyyy-MM-dd HH:mm"), intent,
                    $"{intent.GetStringExtra("title")}: {intent.GetStringExtra("message")}", alarm));
            }
            foreach (var notification in AndroidApp.NotificationManager.Shown.Values)
                list.Add(("shown", notification.ContentIntent?.Intent, $"{notification.Title}: {notification.Text}", notification));
            return list;
        }

        /// <summary>
        /// The extra holding the notification request as JSON, with its key.
        /// </summary>
        static (string, JObject) RequestOf(Intent intent)
        {
            foreach (var pair in intent?.Extras?.Values ?? new Dictionary<string, object>())
            {
                if (pair.Value is string json && json.StartsWith("{"))
                    return (pair.Key, JObject.Parse(json));
            }
            return (null, null);
        }

        /// <summary>
        /// The data the app gets back on a tap: its plain fields when it is JSON.
        /// </summary>
        static string Payload(Intent intent)
        {
            var data = RequestOf(intent).Item2?["ReturningData"]?.ToString();
            if (data == null || !data.StartsWith("{"))
                return data;
            return string.Join(" ", JObject.Parse(data).Properties()
                .Where(p => p.Value is JValue value && value.Value != null).Select(p => $"{p.Name}={p.Value}"));
        }

        /// <summary>
        /// The user opens a link; Android hands it to MainActivity when its intent filter takes the scheme and host.
        /// </summary>
        public string OpenLink(string url)
        {
            var uri = new Uri(url);
            if (!typeof(MainActivity).GetCustomAttributes<AndroidApp.IntentFilterAttribute>().Any(f => f.DataScheme == uri.Scheme && f.DataHost == uri.Host))
                return "no app takes " + url + "; the browser opens it";
            Deliver(new Intent(Intent.ActionView, global::Android.Net.Uri.Parse(url)));
            return "opened " + url;
        }

        /// <summary>
        /// An intent for the running activity, as Android delivers it: paused (or brought back), OnNewIntent, resumed.
        /// </summary>
        void Deliver(Intent intent)
        {
            if (!stopped)
                Activity.PerformPause();
            Activity.PerformNewIntent(intent);
            if (stopped)
                Activity.PerformStart();
            Activity.PerformResume();
            stopped = false;
            Settle();
        }

        void ToBackground()
        {
            if (stopped)
                return;
            Activity.PerformPause();
            Activity.PerformStop();
            stopped = true;
            Settle();
        }

        void ToForeground()
        {
            if (!stopped)
                return;
            Activity.PerformStart();
            Activity.PerformResume();
            stopped = false;
            Settle();
        }

        IEnumerable<Page> Layers()
        {
            var main = Application.Current?.MainPage;
            if (main == null)
                yield break;
            yield return main;
            foreach (var modal in main.Navigation.ModalStack)
                yield return modal;
            foreach (var popup in PopupNavigation.Instance.PopupStack)
                yield return popup;
        }

        /// <summary>
        /// What the platform does on each frame: every element gets its native side and each page fills the screen.
        /// </summary>
        void LayOut()
        {
            foreach (var page in Layers().ToList())
            {
                Enable(page);
                if (page.Bounds.Size != ScreenSize)
                    page.Layout(new Rectangle(Point.Zero, ScreenSize));
            }
        }

        static void Enable(Element element)
        {
            if (element is VisualElement visual && !visual.IsPlatformEnabled)
            {
                visual.IsPlatformEnabled = true;
                // Its native view, to which the platform attaches the element's effects.
                if (visual.Effects.Count > 0)
                    Platform.GetRenderer(visual);
                if (visual is ScrollView scroll)
                    scroll.ScrollToRequested += OnScrollToRequested;
            }
            foreach (var child in element.LogicalChildren)
                Enable(child);
        }

        /// <summary>
        /// What a native scroll view does on ScrollToAsync: moves there (no further than its content goes) and reports the scroll finished.
        /// </summary>
        static void OnScrollToRequested(object sender, ScrollToRequestedEventArgs e)
        {
            var scroll = (IScrollViewController)sender;
            var point = e.Mode == ScrollToMode.Element ? scroll.GetScrollPositionForElement((VisualElement)e.Element, e.Position) : new Point(e.ScrollX, e.ScrollY);
            var view = (ScrollView)sender;
            scroll.SetScrolledPosition(Math.Max(0, Math.Min(point.X, view.ContentSize.Width - view.Width)), Math.Max(0, Math.Min(point.Y, view.ContentSize.Height - view.Height)));
            scroll.SendScrollFinished();
        }

        /// <summary>
        /// The elements a user sees on this layer, in drawing order, with their depth in the printed tree.
        /// </summary>
        IEnumerable<(Element, int)> Shown(Element element, int depth = 0, double x = 0, double y = 0, double sx = 1, double sy = 1, bool scrolled = false)
        {
            if (element is VisualElement visual)
            {
                double width = Math.Max(0, visual.Width), height = Math.Max(0, visual.Height);
                double scaleX = visual.Scale * visual.ScaleX, scaleY = visual.Scale * visual.ScaleY;
                if (!visual.IsVisible || visual.Opacity <= 0.01 || scaleX == 0 || scaleY == 0)
                    yield break;
                x += sx * (visual.X + visual.TranslationX + visual.AnchorX * width * (1 - scaleX));
                y += sy * (visual.Y + visual.TranslationY + visual.AnchorY * height * (1 - scaleY));
                sx *= scaleX;
                sy *= scaleY;
                if (!scrolled && width > 0 && height > 0
                    && (x >= ScreenSize.Width || y >= ScreenSize.Height || x + sx * width <= 0 || y + sy * height <= 0))
                    yield break;
                scrolled |= visual is ScrollView;
            }
            if (!(element is Page) && Describe(element) != null)
            {
                yield return (element, depth);
                depth++;
            }
            if (element is Label label && label.FormattedText != null)
            {
                foreach (var span in label.FormattedText.Spans.Where(s => s.GestureRecognizers.Count > 0))
                    yield return (span, depth);
            }
            foreach (var child in Children(element))
            {
                foreach (var shown in Shown(child, depth, x, y, sx, sy, scrolled))
                    yield return shown;
            }
        }

        IEnumerable<Element> Children(Element element)
        {
            var children = element.LogicalChildren;
            if (element is StructuredItemsView list && (list.Header is View || list.Footer is View))
            {
                // A collection's header and footer views, drawn around its rows.
                var ends = new[] { list.Header as View, list.Footer as View };
                foreach (var end in ends.Where(v => v != null && v.Parent == null))
                {
                    end.Parent = list;
                    Enable(end);
                }
                var rows = list.ItemsSource != null && list.ItemTemplate != null ? Items(list, list.ItemsSource, list.ItemTemplate) : new Element[0];
                return ends.Take(1).Concat(rows).Concat(ends.Skip(1)).Where(v => v != null);
            }
            if ((children.Count == 0 || element is ItemsView) && Property(element, "ItemsSource") is IEnumerable items && Property(element, "ItemTemplate") is DataTemplate template)
                return Items(element, items, template);
            return children;
        }

        /// <summary>
        /// A list's rows, made from its item template once per item, as a list renderer would.
        /// </summary>
        IEnumerable<Element> Items(Element list, IEnumerable items, DataTemplate template)
        {
            var views = itemViews.GetOrCreateValue(list);
            if (items is INotifyCollectionChanged observable && !watchedItems.TryGetValue(observable, out _))
            {
                // A replaced row is bound afresh, as a list renderer rebinds a changed item.
                watchedItems.Add(observable, list);
                observable.CollectionChanged += (sender, e) =>
                {
                    if (e.Action == NotifyCollectionChangedAction.Replace)
                        foreach (var item in e.NewItems)
                            views.Remove(item);
                };
            }
            var shown = new List<Element>();
            foreach (var item in items)
            {
                // A null item is a row too (bound to null); the list itself stands as its key.
                var key = item ?? list;
                if (!views.TryGetValue(key, out var view))
                {
                    var content = (template is DataTemplateSelector selector ? selector.SelectTemplate(item, list) : template).CreateContent();
                    view = content as View ?? (content as ViewCell)?.View;
                    if (view == null)
                        continue;
                    view.BindingContext = item;
                    view.Parent = list;
                    Enable(view);
                    views[key] = view;
                }
                shown.Add(view);
            }
            if (list is ItemsView itemsView)
            {
                // The rows on screen are the list's logical children, as the Android renderer makes them.
                foreach (var gone in itemsView.LogicalChildren.Except(shown).ToList())
                    itemsView.RemoveLogicalChild(gone);
                foreach (var row in shown.Except(itemsView.LogicalChildren).ToList())
                    itemsView.AddLogicalChild(row);
            }
            return shown;
        }

        /// <summary>
        /// The shown element (top layer first) whose x:Name is the target, else whose text is, else the image showing that file, else whose text holds it.
        /// </summary>
        Element Find(string target, Func<Element, bool> kind)
        {
            foreach (var layer in Layers().Reverse())
            {
                var shown = Shown(layer).Select(s => s.Item1).Where(kind).ToList();
                var hit = shown.FirstOrDefault(e => NameOf(e) == target)
                    ?? shown.FirstOrDefault(e => string.Equals(TextOf(e)?.Trim(), target, StringComparison.OrdinalIgnoreCase)
                        || string.Equals(Property(e, "Placeholder") as string, target, StringComparison.OrdinalIgnoreCase))
                    ?? shown.FirstOrDefault(e => e is Image image && image.Source is FileImageSource file && file.File == target)
                    ?? shown.FirstOrDefault(e => TextOf(e)?.IndexOf(target, StringComparison.OrdinalIgnoreCase) >= 0)
                    ?? shown.FirstOrDefault(e => e.GetType().Name == target); // a tile with neither name nor text, by its kind as the screen prints it
                if (hit != null || !(Property(layer, "BackgroundInputTransparent") is true))
                    return hit;
            }
            return null;
        }

        /// <summary>
        /// A finger on the element: the first thing from it up through its parents that takes a touch handles it.
        /// </summary>
        string Touch(Element hit)
        {
            if (hit is Span span)
            {
                foreach (var tap in span.GestureRecognizers.OfType<TapGestureRecognizer>())
                    tap.SendTapped(span.Parent?.Parent as View);
                return "tapped span " + span.Text;
            }
            for (var element = hit; element != null; element = element.Parent)
            {
                var what = element.GetType().Name + (NameOf(element) is string name ? " #" + name : "");
                if (element is VisualElement visual)
                {
                    if (visual.InputTransparent)
                        continue;
                    if (!visual.IsEnabled)
                        return "disabled: " + what;
                }
                switch (element)
                {
                    case Button button:
                        button.SendPressed();
                        button.SendReleased();
                        button.SendClicked();
                        return "clicked " + what;
                    case ImageButton imageButton:
                        imageButton.SendPressed();
                        imageButton.SendReleased();
                        imageButton.SendClicked();
                        return "clicked " + what;
                    case Switch toggle:
                        toggle.IsToggled = !toggle.IsToggled;
                        return $"switched {what} {(toggle.IsToggled ? "on" : "off")}";
                    case CheckBox check:
                        check.IsChecked = !check.IsChecked;
                        return $"checked {what} {check.IsChecked}";
                }
                if (element is View view)
                {
                    var taps = view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
                    foreach (var tap in taps)
                        tap.SendTapped(view);
                    if (taps.Count > 0)
                        return "tapped " + what;
                    var command = view.Effects.OfType<TouchEffect>().Any() ? TouchEffect.GetCommand(view) : null;
                    if (command != null)
                    {
                        command.Execute(null);
                        return "touched " + what;
                    }
                }
                if (element.Parent != null && itemViews.TryGetValue(element.Parent, out var rows) && rows.ContainsValue(element as View))
                {
                    if (element.Parent is SelectableItemsView items && items.SelectionMode != SelectionMode.None)
                        items.SelectedItem = element.BindingContext;
                    else if (element.Parent is ListView list)
                        list.SelectedItem = element.BindingContext;
                    else
                        continue;
                    return "selected item " + what;
                }
            }
            // A finger on a composite view lands on the inner part that takes the tap.
            var inner = Shown(hit, scrolled: true).Select(s => s.Item1).FirstOrDefault(e => e != hit && (e is Button || e is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any()));
            if (inner != null)
                return Touch(inner);
            return "nothing takes a tap at " + hit.GetType().Name;
        }

        /// <summary>
        /// One line of the screen: type, #x:Name, "text", value; null for elements a user would not single out.
        /// </summary>
        string Describe(Element element)
        {
            var name = NameOf(element);
            var text = TextOf(element);
            var taps = element is View view && (view.GestureRecognizers.OfType<TapGestureRecognizer>().Any() || view.Effects.OfType<TouchEffect>().Any());
            if (name == null && text == null && !taps && !(element is Image || element is Button || element is ImageButton
                || element is InputView || element is Switch || element is CheckBox || element is Span))
                return null;
            var sb = new StringBuilder(element.GetType().Name);
            if (name != null)
                sb.Append(" #").Append(name);
            if (text != null)
                sb.Append(" \"").Append(text.Replace("\n", "\\n")).Append('"');
            if (element is InputView && Property(element, "Placeholder") is string placeholder && placeholder.Length > 0)
                sb.Append(" (").Append(placeholder).Append(')');
            if (element is Switch toggle)
                sb.Append(toggle.IsToggled ? " on" : " off");
            if (element is Picker picker && picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count)
                sb.Append(" [").Append(picker.Items[picker.SelectedIndex]).Append(']');
            if (element is TimePicker clock)
                sb.Append(' ').Append(clock.Time.ToString(@"hh\:mm"));
            if (element is CheckBox check)
                sb.Append(check.IsChecked ? " checked" : " unchecked");
            if (element is Image image && image.Source != null)
                sb.Append(" [").Append(image.Source is FileImageSource file ? file.File : image.Source is FontImageSource ? "icon" : image.Source.ToString()).Append(']');
            if (element is VisualElement visual && !visual.IsEnabled)
                sb.Append(" (disabled)");
            if (taps)
                sb.Append(" [tap]");
            return sb.ToString();
        }

        static string TextOf(Element element)
        {
            if (element is Label label && label.Text == null && label.FormattedText != null)
                return string.Concat(label.FormattedText.Spans.Select(s => s.Text));
            return Property(element, "Text") is string text && text.Length > 0 ? text : null;
        }

        /// <summary>
        /// The x:Name the element has in the XAML around it, else in its own XAML.
        /// </summary>
        static string NameOf(Element element)
        {
            for (var scope = element.Parent; scope != null; scope = scope.Parent)
            {
                if (NameIn(scope, element) is string name)
                    return name;
            }
            return NameIn(element, element);
        }

        static string NameIn(Element scope, Element element) =>
            NameScope.GetNameScope(scope) is NameScope names && NameScopeValues.GetValue(names) is Dictionary<object, string> values
                && values.TryGetValue(element, out var name) ? name : null;

        static object Property(object target, string name)
        {
            // The first match is the most derived one, where a subclass hides a property with new.
            return target.GetType().GetProperties().FirstOrDefault(p => p.Name == name && p.GetIndexParameters().Length == 0)?.GetValue(target);
        }
    }
}
