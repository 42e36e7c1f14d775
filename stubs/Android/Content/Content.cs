// Stand-in for Mono.Android's Android.Content and Android.Content.PM: contexts, intents, shared preferences
// (saved in the phone's data folder), the package manager (from the app's manifest).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;

namespace Android.Content
{
	public abstract class Context : Java.Lang.Object
	{
		public const string LocationService = "location";
		public const string AudioService = "audio";
		public const string ConnectivityService = "connectivity";
		public const string InputMethodService = "input_method";
		public const string TelephonyService = "phone";
		public const string WindowService = "window";

		public virtual Resources Resources => Phone.Resources;
		public virtual AssetManager Assets => Phone.Assets;
		public virtual ContentResolver ContentResolver => Phone.ContentResolver;
		public virtual PackageManager PackageManager => Phone.PackageManager;
		public virtual string PackageName => Phone.Package;
		public virtual Context ApplicationContext => Application.Context;

		public virtual object GetSystemService(string name) => Phone.GetSystemService(name);

		public virtual void StartActivity(Intent intent) => Phone.StartActivity(null, null, intent, -1);

		/// <summary>A sticky broadcast: the battery's state, as the device has it.</summary>
		public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
		{
			// The receiver is never kept or called in this stub; Android also registers it for
			// later broadcasts. The sticky intent here carries only level and scale.
			if (!filter.Actions.Contains(Intent.ActionBatteryChanged)) return null;
			return new Intent(Intent.ActionBatteryChanged).PutExtra("level", Phone.Battery).PutExtra("scale", 100);
		}
	}

	public class ContextWrapper : Context
	{
	}

	public class ContextThemeWrapper : ContextWrapper
	{
	}

	public abstract class BroadcastReceiver : Java.Lang.Object
	{
		public abstract void OnReceive(Context context, Intent intent);
	}

	public class ContentResolver : Java.Lang.Object
	{
	}

	public class ComponentName : Java.Lang.Object
	{
		public ComponentName(Context context, Type type)
		{
			PackageName = context.PackageName;
			ClassName = type.FullName;
		}
		public string PackageName { get; }
		public string ClassName { get; }
	}

	public class IntentFilter : Java.Lang.Object
	{
		public IntentFilter(string action) { Actions.Add(action); }
		internal List<string> Actions { get; } = new List<string>();
	}

	public class Intent : Java.Lang.Object
	{
		public const string ActionMain = "android.intent.action.MAIN";
		public const string ActionView = "android.intent.action.VIEW";
		public const string ActionGetContent = "android.intent.action.GET_CONTENT";
		public const string ActionChooser = "android.intent.action.CHOOSER";
		public const string ActionBatteryChanged = "android.intent.action.BATTERY_CHANGED";
		public const string CategoryDefault = "android.intent.category.DEFAULT";
		public const string CategoryLauncher = "android.intent.category.LAUNCHER";
		public const string ExtraIntent = "android.intent.extra.INTENT";
		public const string ExtraTitle = "android.intent.extra.TITLE";

		public Intent() { }
		public Intent(string action) { Action = action; }
		public Intent(Context context, Type type) { Component = type; }
		public Intent(Intent other)
		{
			Action = other.Action;
			Component = other.Component;
			Data = other.Data;
			Type = other.Type;
			Extras = new Bundle(other.Extras);
		}

		public string Action { get; set; }
		/// <summary>The activity class this intent names, or null for an implicit intent.</summary>
		public Type Component { get; set; }
		public Android.Net.Uri Data { get; set; }
		public string Type { get; set; }
		public Bundle Extras { get; private set; } = new Bundle();

		public Intent PutExtra(string name, string value) { Extras.PutString(name, value); return this; }
		public Intent PutExtra(string name, int value) { Extras.PutInt(name, value); return this; }
		public Intent PutExtra(string name, bool value) { Extras.PutBoolean(name, value); return this; }
		public Intent PutExtras(Bundle extras)
		{
			foreach (var p in extras.values) Extras.values[p.Key] = p.Value;
			return this;
		}
		public string GetStringExtra(string name) => Extras.GetString(name);
		public int GetIntExtra(string name, int defaultValue) => Extras.GetInt(name, defaultValue);
		public bool GetBooleanExtra(string name, bool defaultValue) => Extras.GetBoolean(name, defaultValue);
		public Intent SetDataAndType(Android.Net.Uri data, string type)
		{
			Data = data;
			Type = type;
			return this;
		}

		public static Intent CreateChooser(Intent target, string title)
		{
			var chooser = new Intent(ActionChooser);
			chooser.Extras.values[ExtraIntent] = target;
			chooser.Extras.PutString(ExtraTitle, title);
			return chooser;
		}

		public override string ToString()
		{
			if (Action == ActionChooser) return "chooser \"" + Extras.GetString(ExtraTitle) + "\" for " + Extras.values[ExtraIntent];
			return (Action ?? Component?.FullName) + (Data != null ? " " + Data : "") + (Type != null ? " (" + Type + ")" : "");
		}
	}

	public class DialogClickEventArgs : EventArgs
	{
		public DialogClickEventArgs(int which) { Which = which; }
		public int Which { get; }
	}

	public interface IDialogInterface
	{
		void Dismiss();
		void Cancel();
	}

	public interface ISharedPreferences
	{
		int GetInt(string key, int defValue);
		string GetString(string key, string defValue);
		bool GetBoolean(string key, bool defValue);
		ISharedPreferencesEditor Edit();
	}

	public interface ISharedPreferencesEditor
	{
		ISharedPreferencesEditor PutInt(string key, int value);
		ISharedPreferencesEditor PutString(string key, string value);
		ISharedPreferencesEditor PutBoolean(string key, bool value);
		void Apply();
		bool Commit();
	}

	/// <summary>Preferences kept in a JSON file in the app's data folder, as Android keeps its XML file.</summary>
	class SharedPreferences : ISharedPreferences, ISharedPreferencesEditor
	{
		readonly string file;
		readonly Dictionary<string, JsonElement> values;

		public SharedPreferences(string file)
		{
			this.file = file;
			values = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file)) : new Dictionary<string, JsonElement>();
		}

		public int GetInt(string key, int defValue) { lock (values) return values.TryGetValue(key, out var v) ? v.GetInt32() : defValue; }
		public string GetString(string key, string defValue) { lock (values) return values.TryGetValue(key, out var v) ? v.GetString() : defValue; }
		public bool GetBoolean(string key, bool defValue) { lock (values) return values.TryGetValue(key, out var v) ? v.GetBoolean() : defValue; }
		/// <summary>
		/// The editor is the preferences object itself, so each Put is visible to readers before
		/// Commit or Apply; Android's editor holds changes until one of them is called.
		/// </summary>
		public ISharedPreferencesEditor Edit() => this;

		ISharedPreferencesEditor Put(string key, object value)
		{
			lock (values) values[key] = JsonSerializer.SerializeToElement(value);
			return this;
		}
		public ISharedPreferencesEditor PutInt(string key, int value) => Put(key, value);
		public ISharedPreferencesEditor PutString(string key, string value) => Put(key, value);
		public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, value);
		/// <summary>
		/// Writes the file at once on the calling thread; Android's Apply updates memory now and
		/// writes to disk in the background.
		/// </summary>
		public void Apply() => Commit();
		public bool Commit()
		{
			lock (values)
			{
				Directory.CreateDirectory(Path.GetDirectoryName(file));
				File.WriteAllText(file, JsonSerializer.Serialize(values));
			}
			return true;
		}
	}
}

namespace Android.Content.PM
{
	public enum Permission { Granted = 0, Denied = -1 }

	public enum ScreenOrientation
	{
		Unspecified = -1, Landscape = 0, Portrait = 1, User = 2, Behind = 3, Sensor = 4, Nosensor = 5,
		SensorLandscape = 6, SensorPortrait = 7, ReverseLandscape = 8, ReversePortrait = 9, FullSensor = 10
	}

	public class ActivityInfo : Java.Lang.Object
	{
		public string Name { get; set; }
		public ScreenOrientation ScreenOrientation { get; set; }
	}

	public class PackageInfo : Java.Lang.Object
	{
		public string PackageName { get; set; }
		public string VersionName { get; set; }
		public int VersionCode { get; set; }
	}

	/// <summary>What the app's manifest says, and the phone's features (a back camera with flash, a front one).</summary>
	public class PackageManager : Java.Lang.Object
	{
		public const string FeatureCameraFlash = "android.hardware.camera.flash";
		public const string FeatureCamera = "android.hardware.camera";
		public const string FeatureLocationGps = "android.hardware.location.gps";

		/// <summary>
		/// Only the class name is set here, so ScreenOrientation stays at its default, Landscape;
		/// Android fills in the manifest's orientation and other attributes.
		/// </summary>
		public ActivityInfo GetActivityInfo(ComponentName component, PackageInfoFlags flags) => new ActivityInfo { Name = component.ClassName };

		public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
		{
			// Any package name gets the app's own version in this stub; Android throws
			// NameNotFoundException for a package that is not installed.
			return new PackageInfo { PackageName = packageName, VersionName = Phone.VersionName, VersionCode = Phone.VersionCode };
		}

		public bool HasSystemFeature(string name) => name == FeatureCameraFlash || name == FeatureCamera || name == FeatureLocationGps;
	}

	[Flags]
	public enum PackageInfoFlags { None = 0, Activities = 1 }
}

namespace Android.Preferences
{
	public static class PreferenceManager
	{
		static readonly Dictionary<string, Android.Content.ISharedPreferences> open = new Dictionary<string, Android.Content.ISharedPreferences>();

		public static Android.Content.ISharedPreferences GetDefaultSharedPreferences(Android.Content.Context context)
		{
			var file = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "shared_prefs", context.PackageName + "_preferences.json");
			lock (open)
			{
				if (!open.TryGetValue(file, out var prefs)) open[file] = prefs = new Android.Content.SharedPreferences(file);
				return prefs;
			}
		}
	}
}
