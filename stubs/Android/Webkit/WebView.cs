// Stand-in for Mono.Android's Android.Webkit: a WebView that keeps what it was given (data or URL), tells its
// client when the page finished, records the scripts it evaluated, and lets the host call its script interfaces.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Webkit
{
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class JavascriptInterfaceAttribute : Attribute { }

	public interface IValueCallback
	{
		void OnReceiveValue(Java.Lang.Object value);
	}

	public class WebSettings : Java.Lang.Object
	{
		public bool JavaScriptEnabled { get; set; }
	}

	public class WebViewClient : Java.Lang.Object
	{
		public virtual void OnPageFinished(WebView view, string url) { }
	}

	public class WebView : View
	{
		WebViewClient client;
		internal readonly Dictionary<string, Java.Lang.Object> interfaces = new Dictionary<string, Java.Lang.Object>();
		internal readonly List<string> scripts = new List<string>();

		public WebView(Context context) : base(context) { }
		public WebView(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public WebSettings Settings { get; } = new WebSettings();
		public string Url { get; private set; }
		internal string Data { get; private set; }

		public void SetWebViewClient(WebViewClient client) => this.client = client;
		public void AddJavascriptInterface(Java.Lang.Object obj, string name) => interfaces[name] = obj;

		public void LoadUrl(string url)
		{
			if (url.StartsWith("javascript:"))
			{
				EvaluateJavascript(url.Substring(11), null);
				return;
			}
			Url = url;
			Data = null;
			Loaded();
		}

		public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl)
		{
			Url = baseUrl;
			Data = data;
			Loaded();
		}

		void Loaded()
		{
			scripts.Clear();
			RequestLayout();
			var url = Url;
			// Nothing is fetched or rendered: OnPageFinished is posted to the main looper right
			// after the call.
			Looper.MainLooper.Post(() => client?.OnPageFinished(this, url));
		}

		public void EvaluateJavascript(string script, IValueCallback resultCallback)
		{
			// The script is only recorded and printed, never run, and resultCallback is never
			// called. Android evaluates it in the page and passes the result to the callback.
			lock (scripts) scripts.Add(script);
			Phone.Print("script: " + script);
		}

		/// <summary>The page's script calls a method of an interface added with AddJavascriptInterface.</summary>
		public object CallInterface(string name, string method, string[] args)
		{
			if (!Settings.JavaScriptEnabled || !interfaces.TryGetValue(name, out var target)) throw new InvalidOperationException(name + " is not defined");
			var m = target.GetType().GetMethods().FirstOrDefault(x => x.Name == method && x.GetCustomAttribute<JavascriptInterfaceAttribute>() != null && x.GetParameters().Length == args.Length)
				?? throw new InvalidOperationException(name + "." + method + " is not a function");
			return m.Invoke(target, args);
		}

		/// <summary>What a reader sees of the page: its text without the markup.</summary>
		internal string Text => Data == null ? Url ?? "" : Regex.Replace(Regex.Replace(Regex.Replace(Data, "<(script|style)[^>]*>.*?</\\1>", " ", RegexOptions.Singleline | RegexOptions.IgnoreCase), "<[^>]+>", " "), "\\s+", " ").Trim();

		internal override (int width, int height) MeasureContent(int width, int height)
		{
			var paint = new Paint { TextSize = 28 };
			return (width, (int)(TextView.Lines(Text, paint, width).Count * 28 * 1.2f));
		}

		protected override void OnDraw(Canvas canvas)
		{
			var paint = new Paint { TextSize = 28, AntiAlias = true, Color = Color.Black };
			var lines = TextView.Lines(Text, paint, Width);
			for (int i = 0; i < lines.Count; i++) canvas.DrawText(lines[i], 0, 28 * 1.2f * (i + 1), paint);
		}

		internal override string Describe()
		{
			var s = Data != null ? "page \"" + (Text.Length > 200 ? Text.Substring(0, 200) + "…" : Text) + "\"" : "url " + Url;
			lock (scripts) foreach (var script in scripts) s += "\n  script " + script;
			return s;
		}
	}
}
