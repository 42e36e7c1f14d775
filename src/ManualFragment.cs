/*
 * Shows the game's manual inside a fragment. The view is inflated once and kept. Each OnCreateView
 * wraps the manual HTML from the settings in a page that loads a bundled font and renders it in a
 * transparent web view. The activity's background image is set on the scroll view when there is
 * one.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Webkit;
using Android.Widget;

namespace RentaTia
{
	public class ManualFragment : Fragment
	{
		/// <summary>
		/// Kept across OnCreateView calls so the layout is inflated only once per fragment
		/// instance.
		/// </summary>
		View _view;
		LayoutInflater _inflater;
		ViewGroup _container;

		public override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
		}

		void CreateManual ()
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
			var wvMan = _view.FindViewById<WebView> (Resource.Id.webviewManual);
			wvMan.Visibility = ViewStates.Visible;
			// The manual HTML is inserted between the wrapper parts as is, so it should be body
			// content and not a full document.
			string totalHtml = startHtml + GameService.Instance.GameData.Settings.ManualHtml + endHtml;
			wvMan.LoadDataWithBaseURL ("file:///android_asset/", totalHtml, "text/html", "utf-8", null);
			wvMan.SetBackgroundColor(Android.Graphics.Color.Transparent);
		}

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// A second OnCreateView reuses the existing view rather than inflating a new one.
			if (_view == null)
			{
				_view = inflater.Inflate (Resource.Layout.manual, container, false);
			}
			_inflater = inflater;
			_container = container;

			// CreateManual reads _view, so it must run after the view is ensured above.
			CreateManual ();
			// The manual layout names its scroll view svLocations, and the shared background is
			// applied to it.
			var sv = _view.FindViewById<ScrollView> (Resource.Id.svLocations);						
			if (MainActivity.Instance.BackgroundImage != null)
				sv.Background = MainActivity.Instance.BackgroundImage;								
			return _view;
		}
	}
}
