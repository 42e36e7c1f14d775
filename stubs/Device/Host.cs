// The host's phone: the data folder as the app's storage, the network through the standard proxy setting, the
// UI looper on the main thread, and the user's and device's commands run on it one at a time.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using Android.App;

using Android.Locations;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;

namespace Device
{
	public class Host
	{
		readonly TextWriter output;
		readonly string data;

		public Host(string data, TextWriter output)
		{
			this.data = data;
			this.output = output;
		}

		void Print(string line)
		{
			lock (output)
			{
				output.WriteLine(line);
				output.Flush();
			}
		}

		/// <summary>Boots the app and runs the commands; returns when they end or the app has no activity left.</summary>
		public void Run(TextReader commands)
		{
			// the app's private files folder (SpecialFolder.Personal, the user's documents folder in .NET) is the data folder
			Directory.CreateDirectory(Path.Combine(data, "sdcard"));
			Directory.CreateDirectory(Path.Combine(data, ".config"));
			File.WriteAllText(Path.Combine(data, ".config", "user-dirs.dirs"), "XDG_DOCUMENTS_DIR=\"" + data + "\"\n");
			System.Environment.SetEnvironmentVariable("HOME", data);
			// each data folder is one phone, with its own device id
			var id = Path.Combine(data, ".device-id");
			if (!File.Exists(id)) File.WriteAllText(id, "35" + Random.Shared.NextInt64(1000000000000, 9999999999999));
			Phone.DeviceId = File.ReadAllText(id).Trim();
			PointSdcard();
			HttpClient.DefaultProxy = new DeviceProxy(HttpClient.DefaultProxy);
			Phone.Output += Print;
			Looper.MainLooper.Idle += Phone.LayoutWindows;
			Looper.MainLooper.Crash += e => Print("crash: " + e);
			Phone.AllFinished += () =>
			{
				Print("app finished");
				Looper.MainLooper.Quit();
			};
			var app = Assembly.Load("RentaTia");
			Phone.Boot(app, Path.Combine(AppContext.BaseDirectory, "Properties", "AndroidManifest.xml"));
			var reader = new Thread(() =>
			{
				Settle();
				string line;
				while ((line = commands.ReadLine()) != null && line.Trim() != "quit")
				{
					if (line.Trim().Length == 0 || line.StartsWith("#")) continue;
					Print("> " + line);
					try
					{
						Command(line.Trim());
					}
					catch (Exception e)
					{
						Print("error: " + (e is TargetInvocationException t ? t.InnerException : e).Message);
					}
					Settle();
				}
				Looper.MainLooper.Quit();
			}) { IsBackground = true };
			reader.Start();
			Looper.MainLooper.Loop();
		}

		/// <summary>/sdcard is the phone's external storage: a link to the data folder's sdcard (where the system lets us).</summary>
		void PointSdcard()
		{
			try
			{
				var link = new FileInfo("/sdcard");
				if (link.LinkTarget != null || !link.Exists && !Directory.Exists("/sdcard"))
				{
					if (link.LinkTarget != null) link.Delete();
					File.CreateSymbolicLink("/sdcard", Path.Combine(data, "sdcard"));
				}
			}
			catch (Exception e)
			{
				Print("note: /sdcard not linked (" + e.Message + ")");
			}
		}

		/// <summary>Waits until the main thread has nothing left to do.</summary>
		static void Settle()
		{
			for (int quiet = 0, i = 0; quiet < 3 && i < 100; i++)
			{
				Thread.Sleep(30);
				quiet = Looper.MainLooper.IsBusy ? 0 : quiet + 1;
			}
		}

		/// <summary>Runs work on the main thread and waits for it; its exception comes back here.</summary>
		static void OnUi(Action action)
		{
			Exception error = null;
			using (var done = new ManualResetEventSlim())
			{
				Looper.MainLooper.Post(() =>
				{
					try { action(); }
					catch (Exception e) { error = e; }
					finally { done.Set(); }
				});
				done.Wait();
			}
			if (error != null) throw error;
		}

		void Command(string line)
		{
			var parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			string Rest(int from) => string.Join(" ", parts.Skip(from));
			double Number(int i) => double.Parse(parts[i], CultureInfo.InvariantCulture);
			switch (parts[0])
			{
				case "screen": OnUi(() => Print(Screen.Describe())); break;
				case "snap": OnUi(() => Screen.Snap(parts[1])); break;
				case "tap": OnUi(() => Tap(Screen.Find(Rest(1)))); break;
				case "type": OnUi(() => Type(Screen.Find(parts[1]), Rest(2))); break;
				case "select": OnUi(() => ((Spinner)Screen.Find(parts[1])).SetSelection(int.Parse(parts[2]))); break;
				case "tab": OnUi(() => { var bar = Phone.Top.ActionBar; bar.SelectTab(bar.tabs[int.Parse(parts[1])]); }); break;
				case "touch": OnUi(() => Touch(Screen.Find(parts[1]), parts.Skip(2).ToArray())); break;
				case "back": OnUi(Back); break;
				case "home": OnUi(() => Phone.Top.OnOptionsItemSelected(new MenuItem(Android.Resource.Id.Home))); break;
				case "lock": OnUi(() => Phone.Top.PerformPause()); break;
				case "unlock": OnUi(() => Phone.Top.PerformResume()); break;
				case "gps":
					if (parts[1] == "on" || parts[1] == "off") Phone.GpsEnabled = parts[1] == "on";
					else
					{
						var fix = new Location(LocationManager.GpsProvider) { Latitude = Number(1), Longitude = Number(2), Time = DateTimeOffset.Now.ToUnixTimeMilliseconds() };
						if (parts.Length > 3) fix.Accuracy = (float)Number(3);
						Phone.Fix = fix;
					}
					break;
				case "camera": Phone.CameraImage = Path.GetFullPath(Rest(1)); break;
				case "mic": Phone.MicFile = Path.GetFullPath(Rest(1)); break;
				case "turn": OnUi(() => Phone.Sideways = parts[1] == "landscape"); break;
				case "wifi": Phone.Wifi = parts[1] == "on"; break;
				case "net": Phone.Network = parts[1] == "on"; break;
				case "battery": Phone.Battery = int.Parse(parts[1]); break;
				case "js": OnUi(() => Js(parts[1], line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries).ElementAtOrDefault(2) ?? "")); break;
				case "marker": OnUi(() => Screen.Map().TapMarker(Rest(1))); break;
				case "mapclick": OnUi(() => Screen.Map().TapMap(Number(1), Number(2))); break;
				case "wait": Thread.Sleep(TimeSpan.FromSeconds(Number(1))); break;
				default: throw new ArgumentException("unknown command " + parts[0]);
			}
		}

		/// <summary>A tap goes to the view under the finger that takes clicks: the view itself or the row around it.</summary>
		static void Tap(View view)
		{
			var v = view;
			while (v != null && !v.HasClickHandlers && !v.Clickable) v = v.Parent;
			if (v == null) throw new InvalidOperationException("nothing to click there");
			var (x, y) = Screen.Position(v);
			v.DispatchTouchEvent(new MotionEvent(MotionEventActions.Down, v.Width / 2f, v.Height / 2f, x + v.Width / 2f, y + v.Height / 2f));
			if (v.Clickable) v.DispatchTouchEvent(new MotionEvent(MotionEventActions.Up, v.Width / 2f, v.Height / 2f, x + v.Width / 2f, y + v.Height / 2f));
			else v.PerformClick();
		}

		static void Type(View view, string text)
		{
			var edit = (TextView)view;
			edit.RequestFocus();
			edit.Text = text;
		}

		static (float x, float y) lastTouch;

		/// <summary>Raw touches: `down` at the view's centre, `move X Y` to a point on the screen, `up` where the finger is.</summary>
		static void Touch(View view, string[] args)
		{
			var (x, y) = Screen.Position(view);
			var action = args[0] == "down" ? MotionEventActions.Down : args[0] == "move" ? MotionEventActions.Move : MotionEventActions.Up;
			if (action == MotionEventActions.Down) lastTouch = (x + view.Width / 2f, y + view.Height / 2f);
			if (action == MotionEventActions.Move) lastTouch = (float.Parse(args[1], CultureInfo.InvariantCulture), float.Parse(args[2], CultureInfo.InvariantCulture));
			view.DispatchTouchEvent(new MotionEvent(action, lastTouch.x - x, lastTouch.y - y, lastTouch.x, lastTouch.y));
		}

		static void Back()
		{
			var top = Phone.TopWindow;
			if (top?.Dialog != null)
			{
				if (top.Dialog.cancelable) top.Dialog.Cancel();
				return;
			}
			Phone.Top?.OnBackPressed();
		}

		/// <summary>The page in the WebView on top calls NAME.METHOD with the rest of the line as its arguments (split at spaces, the last takes what remains).</summary>
		static void Js(string target, string args)
		{
			var dot = target.IndexOf('.');
			var name = target.Substring(0, dot);
			var web = Screen.Views().OfType<WebView>().LastOrDefault(w => w.interfaces.ContainsKey(name)) ?? throw new InvalidOperationException("no page with " + name);
			var method = web.interfaces[name].GetType().GetMethods().First(m => m.Name == target.Substring(dot + 1));
			var count = method.GetParameters().Length;
			var values = count == 0 ? new string[0] : args.Split(' ', count, StringSplitOptions.RemoveEmptyEntries);
			web.CallInterface(name, target.Substring(dot + 1), values);
		}

		class MenuItem : Java.Lang.Object, IMenuItem
		{
			public MenuItem(int id) { ItemId = id; }
			public int ItemId { get; }
		}

		/// <summary>The phone's network: the standard proxy setting while the network is on, nowhere while it is off.</summary>
		class DeviceProxy : IWebProxy
		{
			readonly IWebProxy proxy;
			public DeviceProxy(IWebProxy proxy) { this.proxy = proxy; }
			public ICredentials Credentials { get; set; }
			public Uri GetProxy(Uri destination) => Phone.Network ? proxy.GetProxy(destination) : new Uri("http://127.0.0.1:9");
			public bool IsBypassed(Uri host) => Phone.Network && proxy.IsBypassed(host);
		}
	}
}
