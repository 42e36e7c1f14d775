// The stand-in phone: the app's manifest, the device's state that the host feeds (GPS, camera, microphone,
// network, battery), the activity stack and the windows on screen, in Android's lifecycle order.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Views;

namespace Android.Runtime
{
	public static class Phone
	{
		// the manifest
		public static string Package { get; private set; } = "app";
		public static string VersionName { get; private set; } = "1.0";
		public static int VersionCode { get; private set; } = 1;
		public static Type Launcher { get; private set; }

		public static readonly Resources Resources = new Resources();
		public static readonly AssetManager Assets = new AssetManager();
		public static readonly ContentResolver ContentResolver = new ContentResolver();
		public static readonly PackageManager PackageManager = new PackageManager();

		// the device's parts, set by the host
		static Android.Locations.Location fix;
		public static Android.Locations.Location Fix
		{
			get => fix;
			set { fix = value; FixChanged?.Invoke(); }
		}
		public static event Action FixChanged;
		public static bool GpsEnabled { get; set; } = true;
		static string cameraImage;
		public static string CameraImage
		{
			get => cameraImage;
			set { cameraImage = value; CameraChanged?.Invoke(); }
		}
		public static event Action CameraChanged;
		public static string MicFile { get; set; }
		public static bool Wifi { get; set; } = true;
		public static bool Network { get; set; } = true;
		public static int Battery { get; set; } = 80;
		static bool sideways;
		/// <summary>The phone held sideways: the activities whose orientation follows the sensor turn with it (on the main thread).</summary>
		public static bool Sideways
		{
			get => sideways;
			set { sideways = value; foreach (var a in Activities.ToList()) OrientationRequested(a); }
		}
		public static string DeviceId { get; set; } = "358240051111110";
		public static readonly Dictionary<string, int> SystemSettings = new Dictionary<string, int>();
		public static readonly HashSet<string> Granted = new HashSet<string>();

		/// <summary>What the phone shows or plays besides its windows (toasts, sounds, opened intents), printed as it happens.</summary>
		public static event Action<string> Output;
		public static readonly List<string> Events = new List<string>();

		public static void Print(string line)
		{
			lock (Events) Events.Add(line);
			Output?.Invoke(line);
		}

		/// <summary>The activities, bottom first.</summary>
		public static readonly List<Activity> Activities = new List<Activity>();
		/// <summary>The windows on screen, bottom first: activities and their dialogs.</summary>
		public static readonly List<Window> Windows = new List<Window>();
		public static event Action AllFinished;

		public static Activity Top => Activities.LastOrDefault();
		public static Window TopWindow { get { lock (Windows) return Windows.LastOrDefault(); } }
		public static Looper Looper => Looper.MainLooper;

		static readonly Dictionary<string, object> services = new Dictionary<string, object>();

		internal static object GetSystemService(string name)
		{
			lock (services)
			{
				if (!services.TryGetValue(name, out var service))
				{
					switch (name)
					{
						case Context.LocationService: service = new Android.Locations.LocationManager(); break;
						case Context.AudioService: service = new Android.Media.AudioManager(); break;
						case Context.ConnectivityService: service = new Android.Net.ConnectivityManager(); break;
						case Context.InputMethodService: service = new Android.Views.InputMethods.InputMethodManager(); break;
						case Context.TelephonyService: service = new Android.Telephony.TelephonyManager(); break;
						case Context.WindowService: service = new WindowManagerImpl(); break;
					}
					services[name] = service;
				}
				return service;
			}
		}

		/// <summary>Reads the package, versionName and launcher activity from AndroidManifest.xml.</summary>
		public static void LoadManifest(string file, Assembly app)
		{
			XNamespace android = "http://schemas.android.com/apk/res/android";
			var manifest = XDocument.Load(file).Root;
			Package = (string)manifest.Attribute("package");
			VersionName = (string)manifest.Attribute(android + "versionName");
			VersionCode = int.TryParse((string)manifest.Attribute(android + "versionCode"), out var code) ? code : 1;
			var launcher = manifest.Descendants("activity").FirstOrDefault(a => a.Descendants("category").Any(c => (string)c.Attribute(android + "name") == Intent.CategoryLauncher));
			Launcher = app.GetType((string)launcher?.Attribute(android + "name") ?? "")
				?? app.GetTypes().FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
		}

		/// <summary>Starts the app as Android does: its manifest, its Application, then its launcher activity on the main looper.</summary>
		public static void Boot(Assembly app, string manifest)
		{
			LoadManifest(manifest, app);
			Application.Context = new Application();
			StartActivity(null, null, new Intent(Intent.ActionMain) { Component = Launcher }, -1);
		}

		// the activity manager

		internal static void StartActivity(Activity caller, Fragment fragment, Intent intent, int requestCode)
		{
			if (intent.Component == null)
			{
				Print("open: " + intent);
				return;
			}
			Looper.Post(() => Launch(new Intent(intent), caller, fragment, requestCode, null, null));
		}

		static void Launch(Intent intent, Activity caller, Fragment fragment, int requestCode, Bundle saved, Activity replaced)
		{
			var activity = (Activity)Activator.CreateInstance(intent.Component);
			activity.Intent = intent;
			activity.caller = caller;
			activity.callerFragment = fragment;
			activity.requestCode = requestCode;
			activity.requested = replaced?.requested ?? intent.Component.GetCustomAttribute<ActivityAttribute>()?.ScreenOrientation ?? ScreenOrientation.Unspecified;
			activity.landscape = Landscape(activity.requested);
			if (replaced == null)
			{
				Top?.PerformPause();
				Activities.Add(activity);
			}
			else
			{
				Activities[Activities.IndexOf(replaced)] = activity;
			}
			lock (Windows) Windows.Add(activity.Window);
			activity.PerformCreate(saved);
			if (Top == activity) activity.PerformResume();
		}

		/// <summary>Whether an activity asking for that orientation is shown in landscape: a fixed one, else as the phone is held.</summary>
		static bool Landscape(ScreenOrientation o) => o == ScreenOrientation.Landscape || o == ScreenOrientation.SensorLandscape || o == ScreenOrientation.ReverseLandscape
			|| sideways && o != ScreenOrientation.Portrait && o != ScreenOrientation.SensorPortrait && o != ScreenOrientation.ReversePortrait;

		/// <summary>A new requested orientation: Android recreates the activity with the same intent when the screen turns.</summary>
		internal static void OrientationRequested(Activity activity)
		{
			if (Landscape(activity.requested) == activity.landscape || activity.recreating) return;
			activity.recreating = true;
			Looper.Post(() =>
			{
				if (!Activities.Contains(activity) || activity.IsFinishing) return;
				var top = Top == activity;
				if (top) activity.PerformPause();
				RemoveWindows(activity);
				activity.PerformDestroy();
				Launch(activity.Intent, activity.caller, activity.callerFragment, activity.requestCode, new Bundle(), activity);
			});
		}

		internal static void Finish(Activity activity)
		{
			Looper.Post(() =>
			{
				if (!Activities.Contains(activity)) return;
				var top = Top == activity;
				if (top) activity.PerformPause();
				RemoveWindows(activity);
				Activities.Remove(activity);
				activity.PerformDestroy();
				if (activity.caller != null && activity.requestCode >= 0 && Activities.Contains(activity.caller))
				{
					if (activity.callerFragment != null) activity.callerFragment.OnActivityResult(activity.requestCode, activity.resultCode, activity.resultData);
					else activity.caller.DeliverResult(activity.requestCode, activity.resultCode, activity.resultData);
				}
				if (top) Top?.PerformResume();
				if (Activities.Count == 0) AllFinished?.Invoke();
			});
		}

		static void RemoveWindows(Activity activity)
		{
			List<Window> gone;
			lock (Windows)
			{
				gone = Windows.Where(w => w.Activity == activity).ToList();
				Windows.RemoveAll(w => w.Activity == activity);
			}
			foreach (var w in gone)
			{
				// Android logs the dialogs an activity leaves open when it goes, and removes them
				if (w.Dialog != null) Print("leaked window: " + activity.GetType().Name + " went under the dialog \"" + w.Dialog.Title + "\"");
				w.Detach();
			}
		}

		internal static void AddWindow(Window window)
		{
			lock (Windows)
			{
				var last = Windows.FindLastIndex(w => w.Activity == window.Activity);
				Windows.Insert(last + 1, window);
			}
		}

		internal static void RemoveWindow(Window window)
		{
			lock (Windows) Windows.Remove(window);
			window.Detach();
		}

		/// <summary>The layout pass: measures and lays out every window that asked for it, then tells its observers.</summary>
		public static void LayoutWindows()
		{
			Window[] windows;
			lock (Windows) windows = Windows.ToArray();
			foreach (var w in windows) w.Layout();
		}
	}
}
