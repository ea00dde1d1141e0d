// Stand-in for the phone's screen and UI thread: shows the app's current page as text and performs the user's commands on it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Xamarin.Forms.Internals;
using AView = Android.Views.View;
using Resources = Android.Content.Res.Resources;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// The one UI thread (Android's main looper): work posted to it runs in order, with a
    /// SynchronizationContext so awaits on it come back to it. An exception escaping posted work
    /// is a crash, as on Android, and is kept for the screen to report.
    /// </summary>
    static class Host
    {
        static readonly BlockingCollection<Action> s_queue = new BlockingCollection<Action>();
        static Thread s_thread;
        static int s_pending;
        internal static readonly ConcurrentQueue<string> Notes = new ConcurrentQueue<string>();
        internal static readonly ConcurrentQueue<Exception> Crashes = new ConcurrentQueue<Exception>();
        internal static volatile bool Animating;

        internal static bool IsMainThread => Thread.CurrentThread == s_thread;

        internal static void Start()
        {
            lock (s_queue)
            {
                if (s_thread != null)
                    return;
                s_thread = new Thread(Loop) { IsBackground = true, Name = "main" };
                s_thread.Start();
            }
        }

        static void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new MainContext());
            foreach (var work in s_queue.GetConsumingEnumerable())
            {
                try
                {
                    work();
                }
                catch (Exception e)
                {
                    Crashes.Enqueue(e);
                }
                finally
                {
                    Interlocked.Decrement(ref s_pending);
                }
            }
        }

        /// <summary>Queues work for the UI thread; before the UI thread runs, work runs at once.</summary>
        internal static void Post(Action work)
        {
            if (s_thread == null)
            {
                work();
                return;
            }
            Interlocked.Increment(ref s_pending);
            s_queue.Add(work);
        }

        /// <summary>Runs work on the UI thread and waits for it; its exception is thrown here.</summary>
        internal static void Send(Action work)
        {
            if (s_thread == null || IsMainThread)
            {
                work();
                return;
            }
            ExceptionDispatchInfo error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try
                    {
                        work();
                    }
                    catch (Exception e)
                    {
                        error = ExceptionDispatchInfo.Capture(e);
                    }
                    finally
                    {
                        done.Set();
                    }
                });
                done.Wait();
            }
            error?.Throw();
        }

        /// <summary>
        /// Waits until the UI thread has had nothing to do and no animation has run for 50 ms
        /// (at most 5 s, for apps that never rest).
        /// </summary>
        internal static void WaitIdle()
        {
            var clock = Stopwatch.StartNew();
            for (int quiet = 0; quiet < 5 && clock.ElapsedMilliseconds < 5000;)
            {
                Thread.Sleep(10);
                quiet = s_pending == 0 && !Animating ? quiet + 1 : 0;
            }
        }

        /// <summary>Something the phone did outside the app's screen (an intent, speech, vibration).</summary>
        internal static void Note(string text) => Notes.Enqueue(text);

        sealed class MainContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => Host.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state) => Host.Send(() => d(state));

            public override SynchronizationContext CreateCopy() => this;
        }
    }

    /// <summary>
    /// The phone's screen. It shows the app's current page (the top modal page, else MainPage,
    /// down to the current page of each navigation page) and fires OnAppearing/OnDisappearing as
    /// pages come and go, enables every element shown and gives each element whose type has an
    /// [assembly: ExportRenderer] its renderer, as Android's platform does. Show() writes the
    /// page as text: each visible label, button, entry, editor, switch, slider, picker, image,
    /// custom view and tappable area, numbered in visual-tree order, then an open alert with
    /// numbered buttons. Execute() performs one command on the UI thread, waits for the app to
    /// settle and answers the new screen:
    ///   tap N | type N text | pick N i | toggle N | slide N v | back | answer N | wait ms | show | quit
    ///   drag N x y   touch Down at the custom view's centre, Moves, and Up at (x, y), in its pixels
    ///   tilt x y     the phone tilted: the pull of gravity along its x and y axes, in g (-1..1)
    ///   mic file.wav the sound the phone's microphone hears from now on (mic alone: silence)
    /// </summary>
    public sealed class HeadlessScreen
    {
        const double NavigationBarHeight = 56;
        static readonly BindablePropertyKey IsFocusedPropertyKey = (BindablePropertyKey)typeof(VisualElement).GetField("IsFocusedPropertyKey", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(null);
        static bool s_alertsHooked;

        readonly Activity _activity;
        readonly ViewGroup _root;
        readonly Dictionary<VisualElement, IRenderer> _renderers = new Dictionary<VisualElement, IRenderer>();
        readonly HashSet<NavigationPage> _navigationPages = new HashSet<NavigationPage>();
        readonly List<object> _alerts = new List<object>();
        readonly List<VisualElement> _shown = new List<VisualElement>();
        Application _app;
        List<Page> _visible = new List<Page>();

        HeadlessScreen(Activity activity)
        {
            _activity = activity;
            _root = new ViewGroup(activity);
        }

        /// <summary>The screen of the running activity.</summary>
        public static HeadlessScreen Current { get; private set; }

        /// <summary>
        /// Android's part at a start: creates and starts the activity on the UI thread, then waits
        /// for the app to settle.
        /// </summary>
        public static HeadlessScreen Launch(Activity activity)
        {
            Host.Start();
            Current = new HeadlessScreen(activity);
            Host.Send(() => activity.PerformCreate(null));
            Host.WaitIdle();
            ThrowCrashes();
            return Current;
        }

        internal static void Load(Activity activity, Application application)
        {
            if (Current == null || Current._activity != activity)
                Current = new HeadlessScreen(activity);
            Current.Attach(application);
        }

        public string Show() => Execute("show");

        /// <summary>
        /// Performs one command line and answers the screen after it (preceded by "error: ..." for
        /// a command that could not be done), or null for quit. Throws when the app has crashed.
        /// </summary>
        public string Execute(string line)
        {
            string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            string command = words.Length == 0 ? "show" : words[0];
            string error = null;
            if (command == "quit")
                return null;
            if (command == "wait")
                Thread.Sleep(words.Length > 1 && int.TryParse(words[1], out int ms) ? ms : 0);
            else if (command == "tilt" && words.Length == 3 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float x) && float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out float y))
                global::Android.Hardware.SensorManager.Tilt(x, y);
            else if (command == "tilt")
                error = "usage: tilt x y";
            else if (command == "mic")
                error = global::Android.Media.AudioRecord.Hear(line.Trim().Substring(3).Trim());
            else if (command != "show")
                Host.Send(() => error = Perform(command, words));
            Host.WaitIdle();
            ThrowCrashes();
            string screen = null;
            Host.Send(() => screen = Render());
            return error == null ? screen : "error: " + error + Environment.NewLine + screen;
        }

        static void ThrowCrashes()
        {
            var crashes = new List<Exception>();
            while (Host.Crashes.TryDequeue(out var e))
                crashes.Add(e);
            if (crashes.Count > 0)
                throw new AggregateException("The app crashed.", crashes);
        }

        void Attach(Application app)
        {
            _app = app;
            if (!s_alertsHooked)
            {
                s_alertsHooked = true;
                MessagingCenter.Subscribe<Page, AlertArguments>(typeof(HeadlessScreen), Page.AlertSignalName, (page, alert) => Current._alerts.Add(alert));
                MessagingCenter.Subscribe<Page, ActionSheetArguments>(typeof(HeadlessScreen), Page.ActionSheetSignalName, (page, sheet) => Current._alerts.Add(sheet));
            }
            app.DescendantAdded += (s, e) => Realize(e.Element);
            app.DescendantRemoved += (s, e) => Release(e.Element);
            app.ModalPushed += (s, e) =>
            {
                RealizeTree(e.Modal);
                Navigated();
            };
            app.ModalPopped += (s, e) =>
            {
                Release(e.Modal);
                foreach (var element in ((IElementController)e.Modal).Descendants())
                    Release(element);
                Navigated();
            };
            app.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                    Navigated();
            };
            RealizeTree(app);
            Navigated();
        }

        void RealizeTree(Element root)
        {
            Realize(root);
            foreach (var element in ((IElementController)root).Descendants().ToList())
                Realize(element);
        }

        /// <summary>Enables an element shown and gives it its exported renderer, if any.</summary>
        void Realize(Element element)
        {
            if (!(element is VisualElement visual))
                return;
            visual.IsPlatformEnabled = true;
            if (element is NavigationPage navigation && _navigationPages.Add(navigation))
            {
                navigation.PushRequested += (s, e) => Navigated();
                navigation.PopRequested += (s, e) => Navigated();
                navigation.PopToRootRequested += (s, e) => Navigated();
            }
            Type type = Registrar.Registered.GetHandlerType(element.GetType());
            if (type == null || !typeof(IRenderer).IsAssignableFrom(type) || _renderers.ContainsKey(visual))
                return;
            var renderer = (IRenderer)(type.GetConstructor(new[] { typeof(Context) }) != null ? Activator.CreateInstance(type, _activity) : Activator.CreateInstance(type));
            ((AView)renderer).Parent = _root;
            _renderers[visual] = renderer;
            renderer.SetElement(visual);
        }

        void Release(Element element)
        {
            if (!(element is VisualElement visual))
                return;
            visual.IsPlatformEnabled = false;
            if (_renderers.Remove(visual, out var renderer))
                renderer.Dispose();
        }

        /// <summary>Navigation is done once the request returns: the pages are switched after it.</summary>
        void Navigated() => Host.Post(SwitchPages);

        void SwitchPages()
        {
            var shown = new List<Page>();
            for (Page page = _app.NavigationProxy.ModalStack.LastOrDefault() ?? _app.MainPage; page != null; page = (page as IPageContainer<Page>)?.CurrentPage)
                shown.Add(page);
            foreach (var page in Enumerable.Reverse(_visible))
                if (!shown.Contains(page))
                    page.SendDisappearing();
            foreach (var page in shown)
                if (!_visible.Contains(page))
                    page.SendAppearing();
            _visible = shown;
            LayoutPage();
        }

        Page CurrentPage => _visible.LastOrDefault();

        static bool HasNavigationBar(Page page) => page.Parent is NavigationPage && NavigationPage.GetHasNavigationBar(page);

        /// <summary>Lays the current page out on the screen, under the navigation bar when it has one.</summary>
        void LayoutPage()
        {
            var page = CurrentPage;
            if (page == null)
                return;
            var metrics = Resources.Screen.DisplayMetrics;
            double bar = HasNavigationBar(page) ? NavigationBarHeight : 0;
            page.Layout(new Rectangle(0, bar, metrics.WidthPixels / metrics.Density, metrics.HeightPixels / metrics.Density - bar));
        }

        /// <summary>
        /// The native size of a control: text takes about 0.55 em a character and 1.2 em a line,
        /// wrapped to the width given; controls have Android's usual minimum sizes.
        /// </summary>
        internal static SizeRequest Measure(VisualElement view, double widthConstraint, double heightConstraint)
        {
            (string Text, double Font, double MinWidth, double MinHeight, double Padding) m = view switch
            {
                Label l => (l.FormattedText?.ToString() ?? l.Text ?? "", l.FontSize, 0, 0, 0),
                Button b => (b.Text ?? "", b.FontSize, 64, 48, 32),
                Entry e => (string.IsNullOrEmpty(e.Text) ? e.Placeholder ?? "" : e.Text, e.FontSize, 100, 46, 16),
                Editor e => (e.Text ?? "", e.FontSize, 100, 80, 16),
                Picker p => (p.SelectedItem?.ToString() ?? p.Title ?? "", p.FontSize, 100, 46, 16),
                Switch => (null, 14, 52, 32, 0),
                Slider => (null, 14, 100, 40, 0),
                ProgressBar => (null, 14, 100, 4, 0),
                _ => (null, 14, 40, 40, 0)
            };
            if (m.Text == null)
                return new SizeRequest(new Size(m.MinWidth, m.MinHeight));
            string[] lines = m.Text.Replace("\r", "").Split('\n');
            double em = m.Font * 0.55;
            double width = lines.Max(l => l.Length) * em + m.Padding;
            double available = double.IsInfinity(widthConstraint) ? width : Math.Max(em + m.Padding, widthConstraint);
            int rows = lines.Sum(l => Math.Max(1, (int)Math.Ceiling(l.Length * em / (available - m.Padding))));
            var size = new Size(Math.Max(m.MinWidth, Math.Min(width, available)), Math.Max(m.MinHeight, rows * m.Font * 1.2 + m.Padding / 2));
            return new SizeRequest(size, new Size(Math.Min(m.MinWidth, size.Width), size.Height));
        }

        string Render()
        {
            LayoutPage();
            var text = new StringBuilder();
            while (Host.Notes.TryDequeue(out var note))
                text.AppendLine("* " + note);
            _shown.Clear();
            var page = CurrentPage;
            if (page == null)
                return text.Append("(no page)").ToString();
            text.Append("== ").Append(page.GetType().Name);
            if (!string.IsNullOrEmpty(page.Title))
                text.Append(' ').Append(Quote(page.Title));
            if (HasNavigationBar(page) && CanGoBack(page))
                text.Append("  [< back]");
            text.AppendLine();
            Walk(page, text);
            if (_alerts.Count > 0)
            {
                var (title, message, buttons) = Alert(_alerts[^1]);
                text.AppendLine("-- alert " + Quote(title));
                if (!string.IsNullOrEmpty(message))
                    text.AppendLine("   " + Quote(message));
                text.AppendLine("   " + string.Join("  ", buttons.Select((b, i) => "[" + (i + 1) + "] " + b.Text)));
            }
            return text.ToString().TrimEnd();
        }

        void Walk(Element element, StringBuilder text)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            string description = Describe(element);
            if (description != null)
            {
                _shown.Add((VisualElement)element);
                text.Append(_shown.Count.ToString().PadLeft(3)).Append(' ').AppendLine(description);
            }
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                Walk(child, text);
        }

        static string Quote(string s) => s == null ? "\"\"" : "\"" + s.Trim().Replace("\r", "").Replace("\n", "\\n") + "\"";

        /// <summary>The file or resource an image shows, so the user can tell image buttons apart.</summary>
        static string SourceName(ImageSource source) => source switch
        {
            FileImageSource f => " " + Quote(f.File),
            StreamImageSource st when ClosureString(st.Stream, 2) is string name => " " + Quote(name),
            _ => ""
        };

        /// <summary>FromResource keeps the resource name in the closures that open the stream.</summary>
        static string ClosureString(Delegate d, int depth)
        {
            foreach (var field in depth == 0 ? new FieldInfo[0] : d?.Target?.GetType().GetFields() ?? new FieldInfo[0])
                if (field.GetValue(d.Target) is string s)
                    return s;
                else if (field.GetValue(d.Target) is Delegate inner && ClosureString(inner, depth - 1) is string name)
                    return name;
            return null;
        }

        static string Number(double v) => v.ToString("0.###", CultureInfo.InvariantCulture);

        string Describe(Element element)
        {
            string d = element switch
            {
                Button b => "button " + Quote(b.Text),
                ImageButton ib => "button (image" + SourceName(ib.Source) + ")",
                Label l => "label " + Quote(l.FormattedText?.ToString() ?? l.Text),
                Entry e => "entry " + Quote(e.Text) + (string.IsNullOrEmpty(e.Text) && !string.IsNullOrEmpty(e.Placeholder) ? " placeholder " + Quote(e.Placeholder) : ""),
                Editor e => "editor " + Quote(e.Text),
                Switch s => "switch " + (s.IsToggled ? "on" : "off"),
                Slider s => "slider " + Number(s.Value) + " (" + Number(s.Minimum) + ".." + Number(s.Maximum) + ")",
                Picker p => "picker " + Quote(p.SelectedItem?.ToString()) + " [" + string.Join(" | ", p.Items.Take(8).Select((item, i) => i + " " + item)) + (p.Items.Count > 8 ? " | ... " + (p.Items.Count - 1) + " " + p.Items[p.Items.Count - 1] : "") + "]",
                Image i => "image" + SourceName(i.Source),
                _ => null
            };
            if (element is VisualElement visual && _renderers.TryGetValue(visual, out var renderer))
            {
                var native = renderer.NativeView;
                d = "view " + element.GetType().Name + (native is TextView t ? " " + Quote(t.Text) : "") + " " + native.Width + "x" + native.Height + "px";
                if (native is ImageView picture && picture.Bitmap != null)
                    d += " picture " + picture.Bitmap.Width + "x" + picture.Bitmap.Height;
            }
            if (element is View view && !(element is Button) && !(element is ImageButton) && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
                d = (d ?? "area " + element.GetType().Name) + " (tap)";
            if (d != null && element is VisualElement v && !v.IsEnabled)
                d += " (disabled)";
            return d;
        }

        static bool CanGoBack(Page page) => page.Parent is NavigationPage navigation && navigation.StackDepth > 1 && NavigationPage.GetHasBackButton(page);

        static (string Title, string Message, List<(string Text, Action Answer)> Buttons) Alert(object alert)
        {
            if (alert is AlertArguments a)
                return (a.Title, a.Message, new List<(string, Action)> { (a.Accept, () => a.SetResult(true)), (a.Cancel, () => a.SetResult(false)) }.Where(b => b.Item1 != null).ToList());
            var sheet = (ActionSheetArguments)alert;
            var texts = new[] { sheet.Destruction }.Concat(sheet.Buttons ?? Enumerable.Empty<string>()).Append(sheet.Cancel).Where(t => t != null);
            return (sheet.Title, null, texts.Select(t => (t, (Action)(() => sheet.SetResult(t)))).ToList());
        }

        /// <summary>Runs on the UI thread; answers why the command could not be done, or null.</summary>
        string Perform(string command, string[] words)
        {
            if (command == "back")
                return Back();
            string[] args = words.Length > 2 ? words[2].Split(' ', StringSplitOptions.RemoveEmptyEntries) : new string[0];
            if (words.Length < 2 || !int.TryParse(words[1], out int n))
                return "usage: " + command + " N ...";
            if (command == "answer")
                return Answer(n);
            if (!new[] { "tap", "type", "pick", "toggle", "slide", "drag" }.Contains(command))
                return "unknown command " + command;
            if (_alerts.Count > 0)
                return "an alert is open: answer it first";
            if (n < 1 || n > _shown.Count)
                return "no element " + n;
            var element = _shown[n - 1];
            if (!IsShown(element))
                return "element " + n + " is no longer shown";
            if (!element.IsEnabled)
                return "element " + n + " is disabled";
            switch (command)
            {
                case "tap":
                    return Tap(element);
                case "type" when element is InputView input && words.Length > 2:
                    ((IElementController)element).SetValueFromRenderer(IsFocusedPropertyKey, true);
                    input.Text = words[2];
                    (input as Entry)?.SendCompleted();
                    (input as Editor)?.SendCompleted();
                    ((IElementController)element).SetValueFromRenderer(IsFocusedPropertyKey, false);
                    return null;
                case "pick" when element is Picker picker && words.Length > 2 && int.TryParse(words[2], out int index):
                    if (index < 0 || index >= picker.Items.Count)
                        return "no item " + index;
                    picker.SelectedIndex = index;
                    return null;
                case "toggle" when element is Switch toggle:
                    toggle.IsToggled = !toggle.IsToggled;
                    return null;
                case "slide" when element is Slider slider && words.Length > 2 && double.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out double value):
                    ((ISliderController)slider).SendDragStarted();
                    slider.Value = value;
                    ((ISliderController)slider).SendDragCompleted();
                    return null;
                case "drag" when _renderers.ContainsKey(element) && args.Length == 2 && float.TryParse(args[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float x) && float.TryParse(args[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float y):
                    Drag(element, _renderers[element].NativeView, x, y);
                    return null;
            }
            return "cannot " + command + " element " + n + " like that";
        }

        bool IsShown(Element element)
        {
            while (element != null && element != CurrentPage)
                element = element.Parent;
            return element != null;
        }

        /// <summary>
        /// A button is pressed, released and clicked; anything else runs the tap recognizers of
        /// itself or, as the touch passes up, of its nearest ancestor that has some.
        /// </summary>
        string Tap(VisualElement element)
        {
            if (element is Button button)
            {
                button.SendPressed();
                button.SendReleased();
                button.SendClicked();
                return null;
            }
            if (element is ImageButton imageButton)
            {
                imageButton.SendPressed();
                imageButton.SendReleased();
                imageButton.SendClicked();
                return null;
            }
            for (Element e = element; e != null && !(e is Page); e = e.Parent)
            {
                if (!(e is View view))
                    continue;
                var taps = view.GestureRecognizers.OfType<TapGestureRecognizer>().Where(t => t.NumberOfTapsRequired <= 1).ToList();
                if (taps.Count == 0)
                    continue;
                foreach (var tap in taps)
                    tap.SendTapped(view);
                return null;
            }
            return "nothing responds to a tap there";
        }

        /// <summary>
        /// A finger put down at the view's centre, moved in 2-pixel steps to (x, y) and lifted there.
        /// A view taken off the screen meanwhile gets a Cancel instead, and nothing after it, as on Android.
        /// </summary>
        void Drag(VisualElement element, AView native, float x, float y)
        {
            float density = Resources.Screen.DisplayMetrics.Density;
            double left = 0, top = 0;
            for (var e = element; e != null; e = e.Parent as VisualElement)
            {
                left += e.X;
                top += e.Y;
            }
            float x0 = native.Width / 2f, y0 = native.Height / 2f;
            void touch(MotionEventActions action, float tx, float ty) => native.DispatchTouchEvent(new MotionEvent(action, tx, ty, (float)(left * density) + tx, (float)(top * density) + ty));
            bool detached() => !_renderers.ContainsKey(element);
            touch(MotionEventActions.Down, x0, y0);
            int steps = Math.Max(1, (int)(Math.Max(Math.Abs(x - x0), Math.Abs(y - y0)) / 2));
            for (int i = 1; i <= steps && !detached(); i++)
                touch(MotionEventActions.Move, x0 + (x - x0) * i / steps, y0 + (y - y0) * i / steps);
            touch(detached() ? MotionEventActions.Cancel : MotionEventActions.Up, x, y);
        }

        /// <summary>
        /// Back dismisses an open alert, else is the navigation bar's back arrow when the page
        /// shows one, else the phone's back key, which goes to the activity.
        /// </summary>
        string Back()
        {
            if (_alerts.Count > 0)
            {
                var alert = _alerts[^1];
                _alerts.RemoveAt(_alerts.Count - 1);
                if (alert is AlertArguments a)
                    a.SetResult(false);
                else
                    ((ActionSheetArguments)alert).SetResult(((ActionSheetArguments)alert).Cancel);
                return null;
            }
            var page = CurrentPage;
            if (page != null && HasNavigationBar(page) && CanGoBack(page))
                ((NavigationPage)page.Parent).PopAsync();
            else
                _activity.OnBackPressed();
            return null;
        }

        string Answer(int n)
        {
            if (_alerts.Count == 0)
                return "no alert is open";
            var buttons = Alert(_alerts[^1]).Buttons;
            if (n < 1 || n > buttons.Count)
                return "no button " + n;
            _alerts.RemoveAt(_alerts.Count - 1);
            buttons[n - 1].Answer();
            return null;
        }
    }
}
