/*
 * Displays a WebView that loads the URL stored in the action's Title, with deviceid and gameid
 * query parameters appended. OnCreateView inflates the layout only on the first call and reuses it
 * afterwards. It calls CreateHtml each time, so every call reloads the page.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Android.OS;
using Android.Graphics.Drawables;
using Android.Graphics;

namespace RentaTia
{
    public class WebFragment : Android.App.Fragment
    {
        View _view;
        LayoutInflater _inflater;
        ViewGroup _container;
        CcAction _action;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        /// <summary>
        /// The action supplies the page URL. Without one, through the parameterless constructor
        /// used when Android recreates the fragment, no page is loaded.
        /// </summary>
        public WebFragment(CcAction action)
        {
            _action = action;
        }

        public WebFragment() { }

        private void CreateHtml()
        {

            if (_action != null)
            {
                WebView webView = (WebView)_view.FindViewById(Resource.Id.webView);
                webView.Visibility = ViewStates.Visible;
                webView.Settings.JavaScriptEnabled = true;
                var sURL = _action.Title;
                // Picks the separator so parameters join existing ones. For example, "page?a=1"
                // becomes "page?a=1&deviceid=…", while "page" becomes "page?deviceid=…".
                if (sURL.Contains("?"))
                {
                    sURL += "&";
                }
                else
                {
                    sURL += "?";
                }

                sURL += "deviceid=" + SaveLoad.GetDeviceId() + "&gameid=" + GameService.Instance.GameData.Settings.GameId;
                webView.LoadUrl(sURL);
                // A transparent background lets the layout behind show through wherever the page
                // has no background of its own.
                webView.SetBackgroundColor(Color.Transparent);

            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The inflated view is cached in _view, so later calls return the same view rather
            // than a new one.
            if (_view == null)
            {
                _view = inflater.Inflate(Resource.Layout.WebViewLayout, container, false);
            }

            _inflater = inflater;
            _container = container;

            CreateHtml();

            return _view;
        }


    }
}
