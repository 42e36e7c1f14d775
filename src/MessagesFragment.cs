/*
 * Lists the game's messages. The score message, with Id -2, goes under its own header, and the
 * other messages whose TimeToShow has passed follow, newest first. The constructor publishes the
 * instance through the static Instance and subscribes MessagesUpdated to GameService's update and
 * renew events. OnCreate re-subscribes them so each handler stays attached once, and OnDestroy
 * detaches them. MessagesUpdated rebuilds the whole list each time, using the inflater and
 * container saved by OnCreateView.
 */
using System;
using System.Linq;

using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Locations;
using Android.Util;

using Android.Graphics;
using Android.Graphics.Drawables;

using Android.App;
using Android.Views;
using Android.Widget;
using Android.Webkit;

namespace RentaTia
{
	public class MessagesFragment : Fragment
	{
		View _view;
		LayoutInflater _inflater;
		ViewGroup _container;
		/// <summary>
		/// Holds whichever instance was constructed most recently.
		/// </summary>
		static MessagesFragment _messagesFragment;
		public static MessagesFragment Instance { get {return _messagesFragment;} }
		ScrollView _svLocs;
		View _locationHeader;
		int _locKind;
		string title;

		public MessagesFragment () : base ()
		{
			_messagesFragment = this;
			GameService.Instance.OnMessagesUpdated += new GameService.MessagesUpdatedHandler (MessagesUpdated);
			GameService.Instance.OnMessagesRenewed += new GameService.MessagesUpdatedHandler (MessagesUpdated);
			MainActivity.Instance.NormalMessages ();
		}

		public override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			// The constructor has already subscribed. Removing before adding leaves exactly one
			// subscription, because delegates to the same method on the same object compare equal.
			GameService.Instance.OnMessagesUpdated -= MessagesUpdated;
			GameService.Instance.OnMessagesUpdated += MessagesUpdated;
			GameService.Instance.OnMessagesRenewed -= MessagesUpdated;
			GameService.Instance.OnMessagesRenewed += MessagesUpdated;
		}

		public override void OnDestroy ()
		{
			base.OnDestroy ();
			GameService.Instance.OnMessagesUpdated -= MessagesUpdated;
			GameService.Instance.OnMessagesRenewed -= MessagesUpdated;
		}

		void MessagesUpdated ()
		{
			// Views are touched only on the UI thread, so the rebuild is posted there whatever
			// thread raised the event.
			MainActivity.Instance.RunOnUiThread (() =>
				{
					// Any exception is swallowed and the list keeps whatever state it had reached.
					// One example is a null _view when an event arrives before OnCreateView.
					try
					{
						var container = _view.FindViewById<LinearLayout> (Resource.Id.llMessages);
						// The list is rebuilt from scratch on every event, so repeated updates
						// never duplicate rows.
						container.RemoveAllViews ();
						// Id -2 marks the score message. It gets its own section here and is
						// excluded from the general list below.
						var scoreMessage = GameService.Instance.GameData.Messages.FirstOrDefault(m => m.Id == -2);
						if (scoreMessage != null)
						{
							var vHdr = _inflater.Inflate (Resource.Layout.LocationsHeader, _container, false);
							var tvHdr = vHdr.FindViewById<TextView> (Resource.Id.tvLocationsHeader);
							// This header is fixed English text, unlike the translated messages
							// header below.
							tvHdr.Text = "Scores";
							tvHdr.SetTypeface(Typeface.CreateFromAsset(Application.Context.Assets, MainActivity.Font), TypefaceStyle.Normal);
							tvHdr.SetTextSize (ComplexUnitType.Sp, 20);	
							container.AddView (vHdr);
							var scoreRow = CreateMessageRow (scoreMessage);
							container.AddView (scoreRow);
						}

						var vHdr2 = _inflater.Inflate (Resource.Layout.LocationsHeader, _container, false);
						var tvHdr2 = vHdr2.FindViewById<TextView> (Resource.Id.tvLocationsHeader);
						// GetTexts joins the text in every configured language, separated by blank
						// lines.
						tvHdr2.Text = TextService.GetTexts (Resource.String.messages, GameService.Instance.GameData.Settings.Languages);
						tvHdr2.SetTypeface(Typeface.CreateFromAsset(Application.Context.Assets, MainActivity.Font), TypefaceStyle.Normal);
						tvHdr2.SetTextSize (ComplexUnitType.Sp, 20);	
						container.AddView (vHdr2);
						View lastRow = null;
						// Newest first: a message due at 10:30 is listed above one due at 10:00.
						foreach (var msg in GameService.Instance.GameData.Messages.Where(m => m.Id != -2).OrderByDescending(m => m.TimeToShow))
						{
							// Messages scheduled later than NowTime are skipped, and a later
							// rebuild shows them once the time has passed.
							if (GameService.Instance.GameData.Settings.NowTime >= msg.TimeToShow)
							{
								var row = CreateMessageRow (msg);
								lastRow = row;
								container.AddView (row);
							}

						}
						// The last row added is the oldest visible message, and it receives focus.
						if (lastRow != null)
							lastRow.RequestFocus ();
					}
					catch (Exception ex)
					{	
					}

				});
		}

		/// <summary>
		/// Builds one message row: a time and a title, then the body either as plain text or as
		/// HTML in a web view. The row is inflated with the container saved by OnCreateView but is
		/// not attached to it.
		/// </summary>
		View CreateMessageRow (CcMessage msg)
		{
			string startHtml = "<html>\n<head>\n<style type=\"text/css\">" + 
				                               "  @font-face {" +
				                                  "  font-family: MyFont;" +
				                                  "  src: url(\"cf.otf\")" +
				                                  "  }" +
				                               
				                               "  body {" +
				                                  "  font-family: MyFont;" +
				                                  "  font-size: medium;" +
				                                  "  text-align: justify;" +
			                                   "  }" +
				                                   "  </style>" +
			"  </head>" +
			"  <body> ";
			string endHtml = " </body>" + 
			"  </html> ";
			
			var row = _inflater.Inflate (Resource.Layout.MessageRow, _container, false);
			var tvTime = row.FindViewById<TextView> (Resource.Id.tvMessageTime);
			tvTime.SetTypeface(Typeface.CreateFromAsset(Application.Context.Assets, MainActivity.Font), TypefaceStyle.Normal);
			tvTime.SetTextSize (ComplexUnitType.Sp, 16);			
			var tvTitle = row.FindViewById<TextView> (Resource.Id.tvMessageTitle);
			tvTitle.SetTypeface(Typeface.CreateFromAsset(Application.Context.Assets, MainActivity.Font), TypefaceStyle.Normal);
			tvTitle.SetTextSize (ComplexUnitType.Sp, 20);			
			var tvMessage = row.FindViewById<TextView> (Resource.Id.tvMessage);			
			var wvMessage = row.FindViewById<WebView> (Resource.Id.webviewHtml);
			tvTitle.Text = msg.MessageTitle;
			// Only the time of day is shown, formatted for the current culture.
			tvTime.Text = msg.TimeToShow.ToShortTimeString ();
			
			// Plain text leaves the web view at its layout visibility. For HTML the text view is
			// removed and the web view is shown.
			if (!msg.IsHtml)
			{				
				tvMessage.SetTypeface(Typeface.CreateFromAsset(Application.Context.Assets, MainActivity.Font), TypefaceStyle.Normal);
				tvMessage.SetTextSize (ComplexUnitType.Sp, 18);			
				tvMessage.Text = msg.MessageText;
			} else
			{
				wvMessage.Visibility = ViewStates.Visible;
				tvMessage.Visibility = ViewStates.Gone;
				string totalHtml = startHtml + msg.MessageText + endHtml;
				// The asset base URL lets the cf.otf font in the wrapper load from the app's
				// assets.
				wvMessage.LoadDataWithBaseURL ("file:///android_asset/", totalHtml, "text/html", "utf-8", null);
				wvMessage.SetBackgroundColor(Android.Graphics.Color.Transparent);
			}
			// An empty or null title collapses the title view so it takes no space.
			if (string.IsNullOrEmpty (msg.MessageTitle))
			{
				tvTitle.Visibility = ViewStates.Gone;
			}
			return row;
		}

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// Saved on every call because MessagesUpdated and CreateMessageRow inflate rows with
			// them.
			_inflater = inflater;
			_container = container;
			if (_view == null)
			{
				_view = inflater.Inflate (Resource.Layout.messages, container, false);
				var sv = _view.FindViewById<ScrollView> (Resource.Id.svLocations);						
				if (MainActivity.Instance.BackgroundImage != null)
					sv.Background = MainActivity.Instance.BackgroundImage;								
			}
			// Fills the list right away rather than waiting for the next GameService event.
			MessagesUpdated ();
			return _view;
		}
	}
}
