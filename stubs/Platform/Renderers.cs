// Stand-in for the Xamarin.Forms Android platform's activity and renderer base classes.
using System;
using System.ComponentModel;
using Android.App;
using Android.Content;
using Android.Views;
using AColor = Android.Graphics.Color;
using AView = Android.Views.View;
using AWebView = Android.Webkit.WebView;
using WebViewClient = Android.Webkit.WebViewClient;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsApplicationActivity : Activity
    {
        Application _application;

        /// <summary>Hands the app to the host screen, which shows its MainPage.</summary>
        public void LoadApplication(Application application)
        {
            _application = application;
            HeadlessScreen.Load(this, application);
        }

        protected override void OnStart()
        {
            base.OnStart();
            _application?.SendStart();
        }
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    /// <summary>What the host screen needs of any renderer.</summary>
    interface IRenderer : IDisposable
    {
        AView NativeView { get; }
        void SetElement(VisualElement element);
    }

    public abstract class VisualElementRenderer<TElement> : ViewGroup, IRenderer where TElement : VisualElement
    {
        protected VisualElementRenderer(Context context) : base(context)
        {
        }

        public TElement Element { get; private set; }

        AView IRenderer.NativeView => NativeView;
        internal virtual AView NativeView => this;

        void IRenderer.SetElement(VisualElement element) => SetElement((TElement)element);

        /// <summary>
        /// As Android's platform does: OnElementChanged with the old and new element, then the
        /// element's property changes reach OnElementPropertyChanged and its size sizes the view.
        /// </summary>
        public void SetElement(TElement element)
        {
            var old = Element;
            if (old != null)
                old.PropertyChanged -= ElementPropertyChanged;
            Element = element;
            OnElementChanged(new ElementChangedEventArgs<TElement>(old, element));
            if (element == null)
                return;
            element.PropertyChanged += ElementPropertyChanged;
            UpdateSize();
        }

        void ElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == VisualElement.WidthProperty.PropertyName || e.PropertyName == VisualElement.HeightProperty.PropertyName)
                UpdateSize();
            OnElementPropertyChanged(sender, e);
        }

        void UpdateSize()
        {
            float density = Resources.DisplayMetrics.Density;
            SetSize((int)(Math.Max(0, Element.Width) * density), (int)(Math.Max(0, Element.Height) * density));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e)
        {
        }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && Element != null)
                Element.PropertyChanged -= ElementPropertyChanged;
            base.Dispose(disposing);
        }
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : AView
    {
        protected ViewRenderer(Context context) : base(context)
        {
        }

        public TNativeView Control { get; private set; }

        internal override AView NativeView => (AView)Control ?? this;

        protected void SetNativeControl(TNativeView control)
        {
            Control = control;
            AddView(control);
        }
    }

    /// <summary>
    /// As Android's: the element's Source is loaded into the native web view, and a page that
    /// finished loading raises the element's Navigated.
    /// </summary>
    public class WebViewRenderer : ViewRenderer<WebView, AWebView>, IWebViewDelegate
    {
        public WebViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            base.OnElementChanged(e);
            if (Control == null && e.NewElement != null)
            {
                SetNativeControl(new AWebView(Context));
                Control.SetWebViewClient(new Client(this));
            }
            e.NewElement?.Source?.Load(this);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == WebView.SourceProperty.PropertyName)
                Element.Source?.Load(this);
        }

        /// <summary>
        /// Xamarin.Forms' renderer loads the given HTML into the native view with its base URL;
        /// this stub throws instead, so an element whose source is HTML text fails here.
        /// </summary>
        void IWebViewDelegate.LoadHtml(string html, string baseUrl) => throw new NotSupportedException("the app loads no HTML text");

        void IWebViewDelegate.LoadUrl(string url) => Control.LoadUrl(url);

        sealed class Client : WebViewClient
        {
            readonly WebViewRenderer _renderer;

            public Client(WebViewRenderer renderer) => _renderer = renderer;

            /// <summary>
            /// Every finished page is reported as a successful new-page navigation; Xamarin.Forms'
            /// client reports a load that hit an error as a failure and also raises Navigating when
            /// a load starts, which this stub never does.
            /// </summary>
            public override void OnPageFinished(AWebView view, string url) => ((IWebViewController)_renderer.Element).SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, _renderer.Element.Source, url, WebNavigationResult.Success));
        }
    }

    public static class ColorExtensions
    {
        public static AColor ToAndroid(this Color self)
        {
            byte b(double v) => (byte)(255 * Math.Clamp(v, 0, 1));
            return new AColor(b(self.R), b(self.G), b(self.B), b(self.A));
        }
    }
}
