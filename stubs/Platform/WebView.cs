// Stand-in for Android's web view (Android.Webkit): runs a page from the app's assets on Jint, with the DOM of the @xmldom/xmldom package; nothing is drawn.
using System;
using System.IO;
using System.Threading.Tasks;
using Android.Content;
using Android.Views;
using Jint;
using Jint.Native;
using Jint.Native.Json;
using Jint.Parser;
using Jint.Runtime;
using Host = Xamarin.Forms.Platform.Android.Host;

namespace Android.Webkit
{
    public interface IValueCallback
    {
        void OnReceiveValue(Java.Lang.Object value);
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual void OnPageFinished(WebView view, string url)
        {
        }
    }

    /// <summary>
    /// A web view that draws nothing. LoadUrl reads a page from the app's assets
    /// (file:///android_asset/X is the output's Assets/X), gives it window, setTimeout, DOMParser,
    /// XMLSerializer and the page parsed as its document (xmldom), runs its scripts in order and
    /// then tells the client the page finished. EvaluateJavascript answers as Chromium does: the
    /// JSON of the result, with '&lt;' written \u003C, and null for undefined or an error. All of
    /// it runs later on the UI thread, as Android's does.
    /// </summary>
    public class WebView : View
    {
        const string AssetPrefix = "file:///android_asset/";

        /// <summary>Loads xmldom's modules (CommonJS) and the page; answers its scripts' [src, text].</summary>
        const string LoadPage = """
            (function (source, page) {
                var modules = {};
                function require(name) {
                    name = name.replace(/^.*\//, '');
                    if (!modules[name]) {
                        var module = modules[name] = { exports: {} };
                        new Function('module', 'exports', 'require', source(name))(module, module.exports, require);
                    }
                    return modules[name].exports;
                }
                var xmldom = require('index');
                window.DOMParser = xmldom.DOMParser;
                window.XMLSerializer = xmldom.XMLSerializer;
                window.document = new DOMParser().parseFromString(page, 'text/html');
                var scripts = document.getElementsByTagName('script'), list = [];
                for (var i = 0; i < scripts.length; i++)
                    list.push([scripts.item(i).getAttribute('src'), scripts.item(i).textContent]);
                return list;
            })
            """;

        Engine _engine = new Engine();
        WebViewClient _client;

        public WebView(Context context) : base(context)
        {
        }

        public void SetWebViewClient(WebViewClient client) => _client = client;

        public void LoadUrl(string url) => Host.Post(() =>
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Assets", url.Substring(AssetPrefix.Length));
            string xmldom = Path.Combine(AppContext.BaseDirectory, "xmldom");
            _engine = new Engine();
            _engine.Execute("var window = this;");
            _engine.SetValue("setTimeout", new Action<JsValue, int>((callback, ms) => Task.Delay(ms).ContinueWith(t => Host.Post(() => Run(() => callback.Invoke())))));
            var source = JsValue.FromObject(_engine, new Func<string, string>(name => File.ReadAllText(Path.Combine(xmldom, name + ".js"))));
            var scripts = _engine.Execute(LoadPage).GetCompletionValue().Invoke(source, File.ReadAllText(file));
            foreach (object[] script in (object[])scripts.ToObject())
                Evaluate(script[0] is string src && src != "" ? File.ReadAllText(Path.Combine(Path.GetDirectoryName(file), src)) : (string)script[1]);
            _client?.OnPageFinished(this, url);
        });

        public void EvaluateJavascript(string script, IValueCallback resultCallback) => Host.Post(() => resultCallback?.OnReceiveValue(new Java.Lang.String(Evaluate(script))));

        string Evaluate(string script) => Run(() =>
        {
            var json = new JsonSerializer(_engine).Serialize(_engine.Execute(script).GetCompletionValue(), JsValue.Undefined, JsValue.Undefined);
            return json.IsUndefined() ? null : json.AsString().Replace("<", "\\u003C");
        }) as string ?? "null";

        /// <summary>A page's error stops that script only, as in a browser.</summary>
        static object Run(Func<object> work)
        {
            try
            {
                return work();
            }
            catch (Exception e) when (e is JavaScriptException || e is ParserException)
            {
                return null;
            }
        }
    }
}
