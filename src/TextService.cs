/*
 * Reads Android string resources in several languages by switching the app's resource locale for a
 * moment. GetTexts splits a slash-separated language list, fetches each text with GetText and
 * joins the results with one or two newlines. GetText sets the configuration's locale, reads the
 * string, then restores the previous locale.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using Android.Webkit;
using Android.Content.Res;
using Android.Util;
using Android.App;
using Java.Util;
using Android.OS;
using Android.Preferences;
using Android.Content;

namespace RentaTia
{
	public class TextService
	{
		public TextService ()
		{			
		}

		public static string GetTexts (int resourceId, string languages, bool twoNewlines = true, bool withEmoticons = false, bool showDefaultTextIfEmpty = true)
		{
			string ret = "";
			// A null language list is treated as "nl".
			if (languages == null)
				languages = "nl";
			var locales = languages.Split ('/');
			for (int i = 0; i < locales.Length; i++)
			{
				var text = GetText (resourceId, locales [i].ToLower().Trim());
				// An empty translation falls back to the default resources, which are read with an
				// empty locale.
				if (text == "" && showDefaultTextIfEmpty)
					text = GetText (resourceId, "");
				// Unless withEmoticons is set, surrogate code units and other-symbol characters
				// are removed, which strips emoji.
				ret += withEmoticons ? text : Regex.Replace (text, @"\p{Cs}|\p{So}", "");
				// The separator goes only between languages. With "nl/en" and twoNewlines, the
				// result is the Dutch text, a blank line, then the English text.
				if (i + 1 < locales.Length)
				{
					ret += System.Environment.NewLine;
					if (twoNewlines)
						ret += System.Environment.NewLine;
				}
			}
			return ret;
		}

		public static string GetText (int resourceId, string localeStr)
		{			
			Resources res = Application.Context.Resources;
			Configuration config = Application.Context.Resources.Configuration;
			var currentLocale = config.Locale;
			config.Locale = new Java.Util.Locale (localeStr);
			res.UpdateConfiguration (config, null);
			DisplayMetrics dm = new DisplayMetrics();
			string txt = res.GetString (resourceId);
			// The locale is restored after the read, so the rest of the app keeps its own
			// language.
			config.Locale = currentLocale;
			res.UpdateConfiguration (config, null);
			return txt;
		}
	}
}
