// Stand-in for Mono.Android's device services: locations and the GPS setting, connectivity, telephony, system
// settings, the Support v4 compat helpers, and namespaces the app names without calling.
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.Locations
{
	public class Location : Java.Lang.Object
	{
		float accuracy;
		public Location(string provider) { Provider = provider; }
		public string Provider { get; }
		public double Latitude { get; set; }
		public double Longitude { get; set; }
		public long Time { get; set; }
		public bool HasAccuracy { get; private set; }
		public float Accuracy
		{
			get => accuracy;
			set { accuracy = value; HasAccuracy = true; }
		}

		/// <summary>Metres between two fixes on the earth's sphere (haversine).</summary>
		public float DistanceTo(Location dest)
		{
			double r = 6371008.8, f1 = Latitude * Math.PI / 180, f2 = dest.Latitude * Math.PI / 180;
			double df = f2 - f1, dl = (dest.Longitude - Longitude) * Math.PI / 180;
			double a = Math.Sin(df / 2) * Math.Sin(df / 2) + Math.Cos(f1) * Math.Cos(f2) * Math.Sin(dl / 2) * Math.Sin(dl / 2);
			return (float)(2 * r * Math.Asin(Math.Min(1, Math.Sqrt(a))));
		}
	}

	public class LocationManager : Java.Lang.Object
	{
		public const string GpsProvider = "gps";
		public const string NetworkProvider = "network";
		/// <summary>
		/// Every provider other than GPS reports enabled in this stub; Android checks each
		/// provider's own setting.
		/// </summary>
		public bool IsProviderEnabled(string provider) => provider != GpsProvider || Phone.GpsEnabled;
		public bool SendExtraCommand(string provider, string command, Bundle extras) => true;
	}
}

namespace Android.Net
{
	public class Uri : Java.Lang.Object
	{
		readonly string value;
		Uri(string value) { this.value = value; }
		public static Uri Parse(string uriString) => new Uri(uriString);
		public string Path => value.StartsWith("file://") ? value.Substring(7) : value;
		public override string ToString() => value;
	}

	public enum ConnectivityType { Mobile = 0, Wifi = 1 }

	public class NetworkInfo : Java.Lang.Object
	{
		internal NetworkInfo(ConnectivityType type, bool connected)
		{
			Type = type;
			IsConnected = connected;
		}
		public ConnectivityType Type { get; }
		public bool IsConnected { get; }
	}

	/// <summary>Wifi and the network as the host set them (`wifi on|off`, `net on|off`).</summary>
	public class ConnectivityManager : Java.Lang.Object
	{
		public NetworkInfo GetNetworkInfo(ConnectivityType networkType) => new NetworkInfo(networkType, Phone.Network && (networkType == ConnectivityType.Wifi ? Phone.Wifi : !Phone.Wifi));
		public NetworkInfo ActiveNetworkInfo => Phone.Network ? new NetworkInfo(Phone.Wifi ? ConnectivityType.Wifi : ConnectivityType.Mobile, true) : null;
	}
}

namespace Android.Telephony
{
	public class TelephonyManager : Java.Lang.Object
	{
		public string DeviceId => Phone.DeviceId;
	}
}

namespace Android.Provider
{
	public static class Settings
	{
		public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";

		public static class System
		{
			public const string AccelerometerRotation = "accelerometer_rotation";
			public static bool PutInt(ContentResolver cr, string name, int value)
			{
				lock (Phone.SystemSettings) Phone.SystemSettings[name] = value;
				return true;
			}
		}

		public static class Secure
		{
			public const string AndroidId = "android_id";
			public static string GetString(ContentResolver resolver, string name) => name == AndroidId ? Phone.DeviceId : null;
		}
	}
}

namespace Android.Support.V4.Content
{
	public static class ContextCompat
	{
		public static Permission CheckSelfPermission(Context context, string permission) => Phone.Granted.Contains(permission) ? Permission.Granted : Permission.Denied;
	}
}

namespace Android.Support.V4.App
{
	public static class ActivityCompat
	{
		/// <summary>The user allows what the app asks for.</summary>
		public static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
		{
			// The request code is ignored and no result reaches the activity in this stub; Android
			// answers through the activity's OnRequestPermissionsResult.
			foreach (var p in permissions)
			{
				if (Phone.Granted.Add(p)) Phone.Print("permission granted: " + p);
			}
		}
	}
}

namespace Android.Support.V4.View
{
	public static class MotionEventCompat
	{
		public static MotionEventActions GetActionMasked(MotionEvent e) => e.ActionMasked;
		public static int GetActionIndex(MotionEvent e) => e.ActionIndex;
		public static int GetPointerId(MotionEvent e, int pointerIndex) => e.GetPointerId(pointerIndex);
		public static int FindPointerIndex(MotionEvent e, int pointerId) => e.FindPointerIndex(pointerId);
	}
}

// Namespaces the app names in a using without calling anything in them.
namespace Android.Nfc
{
	public class NfcAdapter : Java.Lang.Object { }
}

namespace Android.Text.Style
{
	public class StyleSpan : Java.Lang.Object { }
}

namespace Android.Views.Animations
{
	public class Animation : Java.Lang.Object { }
}
