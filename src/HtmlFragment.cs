/*
 * Shows an interactive HTML page for one game action inside a WebView, and keeps the action's
 * stored answer and the global score in step with what the page reports. When the view is created,
 * CreateHtml reads an HTML frame from the app assets, puts the action title into it and loads it.
 * After the page finishes loading, the saved state (or a fresh one) is passed to the page's
 * JavaScript update function. The page reports back through the CSharp bridge, whose Update method
 * deserializes the state and hands it to UpdateState, which adjusts the score and saves the game.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Style;
using Android.Util;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Java.Interop;
using Newtonsoft.Json;

namespace RentaTia
{
	public class HtmlFragment : Android.App.Fragment
	{
		View _view;
		LayoutInflater _inflater;
		ViewGroup _container;
		/// <summary>
		/// The action whose title, answers, point values and saved answer drive the page; with the
		/// parameterless constructor it stays null and CreateHtml does nothing.
		/// </summary>
		CcAction _action;
		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
		}

		public HtmlFragment(CcAction action)
		{
			_action = action;

		}

		public HtmlFragment() { }
		/// <summary>
		/// Base points only when solved, minus penalties; e.g. Points 10, solved, 2 wrong at
		/// WrongPoints 2 and 1 hint at HintPoints 3 gives 10-4-3=3. Any exception leaves 0.
		/// </summary>
		private int CalculateScore(HtmlState state)
		{
			int score = 0;
			try
			{
				score = (state.solved ? _action.Points : 0) - state.nrWrong*_action.WrongPoints - state.hintsBought*_action.HintPoints;
			}
			catch
			{
				//nothing to do
			}
			return score;

		}

		/// <summary>
		/// Backslashes are doubled first so the backslashes added by the later replacements are not
		/// doubled again; the result fits inside a single- or double-quoted JS literal, e.g. a"b
		/// becomes a\"b.
		/// </summary>
		private static string EscapeJs(string value)
		{
			return value.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n");
		}

		/// <summary>
		/// The score of the previously stored state is subtracted before the new one is added, so
		/// repeated reports replace rather than accumulate: old 5, new 8 gives a net +3. If the
		/// stored answer cannot be parsed, nothing is subtracted.
		/// </summary>
		public void UpdateState(HtmlState state, string genState)
		{
			if (!string.IsNullOrEmpty(_action.AnswerGiven))
			{
				try
				{
					var oldState = Json.Deserialize<HtmlState>(_action.AnswerGiven);
					GameService.Instance.GameData.Settings.Score -= oldState.score;
				}
				catch
				{
					//nothing to do
				}
			}
			GameService.Instance.GameData.Settings.Score += state.score;
			GameService.Instance.GameData.Settings.GenState = genState;
			_action.AnswerId = -1;
			_action.AnswerGiven = Json.Serialize<HtmlState>(state);
			_action.NrTriesUsed += 1;
			_action.DataSent = false;
			_action.Sent = false;
			// Finished is only ever set here, never cleared.
			if (state.finished || state.solved) _action.Finished = true;

			GameService.Instance.SaveGameState();
			if (state.finished) ActionActivity.Instance.UpdateLocation();
			// The bridge call arrives on a WebView background thread, so view work is posted to
			// the UI thread.
			ActionActivity.Instance.RunOnUiThread(() =>
			{
				try
				{
					var sv = _view.FindViewById<ScrollView>(Resource.Id.correctContainer);
					var wv = _view.FindViewById<WebView>(Resource.Id.webView);
					wv.ScrollTo(0, 0);
					sv.ScrollTo(0, 0);
				}
				catch
				{
					//alles oke
				}
			});
		

		}

		/// <summary>
		/// Frame placeholder %BODY% gets the title; the asset base URL makes relative references in
		/// the page resolve to the app assets.
		/// </summary>
		void CreateHtml()
		{
			if (_action != null)
			{
				string body = "";

				body = _action.Title;


				string frame = "";
				AssetManager assets = Application.Context.Assets;
				using (StreamReader sr = new StreamReader(assets.Open("htmlframe.xml")))
				{
					frame = sr.ReadToEnd();
				}



				var wvMsg = _view.FindViewById<WebView>(Resource.Id.webView);
				var client = new MyWebViewClient();
				// OnPageFinished can fire more than once, so this flag limits the state push to
				// the first time.
				bool jsCalled = false;
				client.OnMyPageReady += delegate
				{
					if (jsCalled) return;
					jsCalled = true;
					Thread.Sleep(500);
					if (!string.IsNullOrEmpty(_action.AnswerGiven))
					{

						// JsonConvert.ToString returns a quoted JSON string and Substring strips
						// the quotes, e.g. ab"c becomes "ab\"c" and then ab\"c; no correct answer
						// gives an empty string. This text replaces the |correctCode| placeholder
						// in the saved state.
						var correctCode = JsonConvert.ToString(_action.Answers.FirstOrDefault(a=> a.Correct)?.Answer ?? "");
						var state = EscapeJs(_action.AnswerGiven).Replace("|correctCode|", EscapeJs(correctCode.Substring(1, correctCode.Length - 2)));
						var genState = GameService.Instance.GameData.Settings.GenState != null ? GameService.Instance.GameData.Settings.GenState : "{}";
						genState = EscapeJs(genState);
						// Both arguments are passed as single-quoted JS string literals, which is
						// why they were escaped.
						var js = "update('" + state + "', '"+genState+"');";

						if (Build.VERSION.SdkInt >= BuildVersionCodes.Kitkat)
						{
							// In KitKat+ you should use the evaluateJavascript method
							wvMsg.EvaluateJavascript(js, null);
						}
						else
						{

							// For pre-KitKat+ you should use loadUrl("javascript:<JS>") to call javascript functions defined in the WebView or in the HTML page loaded into the WebView
							wvMsg.LoadUrl("javascript:" + js);
						}

					}
					else
					{
						// No saved answer yet: a fresh initialized state carrying the correct
						// answer is sent. Any failure is swallowed and nothing is sent.
						try
						{
							var state = new HtmlState();
							state.initialized = true;
							state.correctCode = _action.Answers.FirstOrDefault(a => a.Correct)?.Answer;
							var stateString = Json.Serialize<HtmlState>(state);
				
							stateString = EscapeJs(stateString);
							var genState = GameService.Instance.GameData.Settings.GenState != null ? GameService.Instance.GameData.Settings.GenState : "{}";
							genState = EscapeJs(genState);
							var js = "update('" + stateString + "', '" + genState + "');";

							if (Build.VERSION.SdkInt >= BuildVersionCodes.Kitkat)
							{
								// In KitKat+ you should use the evaluateJavascript method
								wvMsg.EvaluateJavascript(js, null);
							}
							else
							{

								// For pre-KitKat+ you should use loadUrl("javascript:<JS>") to call javascript functions defined in the WebView or in the HTML page loaded into the WebView
								wvMsg.LoadUrl("javascript:" + js);
							}

						}
						catch
						{
				
						}

				
					}

	
				};
				wvMsg.SetWebViewClient(client);
				wvMsg.Visibility = ViewStates.Visible;
				string html = frame.Replace("%BODY%", body);
				wvMsg.Settings.JavaScriptEnabled = true;
				// Makes the bridge reachable from the page as CSharp, so the page can call
				// CSharp.Update(state, genState).
				wvMsg.AddJavascriptInterface(new MyJsInterface(this), "CSharp");
				wvMsg.LoadDataWithBaseURL("file:///android_asset/", html, "text/html", "utf-8", null);
				wvMsg.SetBackgroundColor(Color.Transparent);
			}
		}
		/// <summary>
		/// The view is inflated only once and reused, but CreateHtml runs on every call, reloading
		/// the page with a new client.
		/// </summary>
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
		


			if (_view == null)
				_view = inflater.Inflate(Resource.Layout.Html, container, false);
			_inflater = inflater;
			_container = container;
			CreateHtml();
			return _view;
		}


	}
	public class MyWebViewClient : WebViewClient
	{
		public delegate void PageReady();
		public event PageReady OnMyPageReady;

		public override void OnPageFinished(WebView view, string url)
		{
			// Subscribers run before the base handler.
			if (OnMyPageReady != null) OnMyPageReady();
			base.OnPageFinished(view, url);
		}
	}



	/// <summary>
	/// The score written into the saved state is the one the page sends, not a value computed here.
	/// </summary>
	public class MyJsInterface : Java.Lang.Object
	{
		HtmlFragment htmlFrag;
		public MyJsInterface(HtmlFragment htmlFrag)
		{
			this.htmlFrag = htmlFrag;
		}

		/// <summary>
		/// Both attributes are needed for the method to be callable from JavaScript.
		/// </summary>
		[Export]
		[JavascriptInterface]
		public void Update(string state, string genState)
		{
			var htmlState = JsonConvert.DeserializeObject<HtmlState>(state);
			htmlFrag.UpdateState(htmlState, genState);
		}
	}
	public class PushButton : ImageButton, View.IOnTouchListener
	{


		public PushButton(Context context) : base(context)
		{
		}

		public PushButton(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public PushButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
		}

		public PushButton(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
		{
		}

		protected PushButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		/// <summary>
		/// Returning true consumes every touch event when this object is used as a touch listener.
		/// </summary>
		public bool OnTouch(View v, MotionEvent e)
		{
			return true;
		}

	}
}
