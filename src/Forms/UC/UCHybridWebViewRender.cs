/*
 * Android renderer that gives UCHybridWebViewer a way to run JavaScript and get the result back as
 * text. When the element is attached, the renderer stores an async delegate in its
 * EvaluateJavascript property. The delegate runs the script on the native WebView on the UI
 * thread. It waits for the value callback, then unescapes the JSON-style result.
 * JavascriptCallback forwards the native callback to a .NET action.
 */
using Android.Content;
using ARC.Forms.UC;
using SharedForms.Android;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(UCHybridWebViewer), typeof(UCHybridWebViewRender))]

namespace ARC.Forms.UC
{
    public class UCHybridWebViewRender : WebViewRenderer
    {
        public UCHybridWebViewRender()
            : base(MainActivity.Instance)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            base.OnElementChanged(e);

            var hybridWebView = e.NewElement as UCHybridWebViewer;

            if (hybridWebView != null)
            {
                // The renderer supplies this delegate to the element; the property's
                // OneWayToSource mode lets a bound source receive it.
                hybridWebView.EvaluateJavascript = async (js) =>
                {
                    System.Threading.ManualResetEvent reset = new System.Threading.ManualResetEvent(false);
                    string response = string.Empty;

                    // The native WebView is called on the UI thread, so the call is posted there
                    // and completion is signalled through the reset event.
                    Device.BeginInvokeOnMainThread(() =>
                        {
                            // If Control is null, the callback never runs, so the event is set here
                            // and an empty result is returned.
                            if (Control == null)
                            {
                                reset.Set();
                                return;
                            }
                            Control.EvaluateJavascript(js, new JavascriptCallback((r) =>
                            {
                                response = r;
                                reset.Set();
                            }));
                        });

                    // The wait runs on a pool thread, so an awaiting caller on the UI thread is
                    // not blocked while the UI thread runs the script.
                    await Task.Run(() =>
                    {
                        reset.WaitOne();
                    });

                    // The result comes back JSON-encoded: quotes around strings and escaped
                    // characters. For example, a raw result of quote, line1, backslash-n, line2,
                    // quote becomes line1, a line break, line2. Escapes other than \n and \" are
                    // left as they are.
                    return response.Replace("\\n", Environment.NewLine).Replace("\\\"", "\"").Trim('"');
                };
            }
        }
    }

    /// <summary>
    /// Adapts Android's value callback to a .NET action, passing the value's string form.
    /// </summary>
    internal class JavascriptCallback : Java.Lang.Object, Android.Webkit.IValueCallback
    {
        Action<string> _callback;
        public JavascriptCallback(Action<string> callback)
        {
            _callback = callback;
        }
        
        public void OnReceiveValue(Java.Lang.Object value)
        {
            if (_callback != null)
            {
                _callback.Invoke(Convert.ToString(value));
            }
        }
    }


    public class UCHybridWebViewer : WebView
    {
        /// <summary>
        /// OneWayToSource: the value set by the renderer flows out to a bound source rather than in
        /// from it.
        /// </summary>
        public static BindableProperty EvaluateJavascriptProperty =
            BindableProperty.Create(nameof(EvaluateJavascript), typeof(Func<string, Task<string>>), typeof(UCHybridWebViewer), null, BindingMode.OneWayToSource);

        public UCHybridWebViewer()
        {
        }

        public Func<string, Task<string>> EvaluateJavascript
        {
            get { return (Func<string, Task<string>>)GetValue(EvaluateJavascriptProperty); }
            set { SetValue(EvaluateJavascriptProperty, value); }
        }
    }


}
