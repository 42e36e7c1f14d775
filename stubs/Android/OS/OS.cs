// Stand-in for Mono.Android's Android.OS: the main looper (one UI thread), bundles, build info, storage.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace Android.OS
{
	/// <summary>The main looper: one UI thread that runs posted work in order; it is that thread's SynchronizationContext.</summary>
	public class Looper
	{
		readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
		int busy;
		public static Looper MainLooper { get; } = new Looper();
		public Thread Thread { get; private set; }

		/// <summary>Runs after each message while the queue is empty (the view system's layout pass).</summary>
		public event Action Idle;

		/// <summary>Any work that escapes a message ends up here (Android would crash the app).</summary>
		public event Action<Exception> Crash;

		public bool IsCurrentThread => Thread == System.Threading.Thread.CurrentThread;

		public void Post(Action action)
		{
			Interlocked.Increment(ref busy);
			queue.Add(action);
		}

		public void PostDelayed(Action action, long millis)
		{
			var timer = default(Timer);
			timer = new Timer(_ =>
			{
				timer.Dispose();
				Post(action);
			}, null, millis, Timeout.Infinite);
		}

		/// <summary>True while work is queued or running.</summary>
		public bool IsBusy => Volatile.Read(ref busy) > 0;

		/// <summary>Makes the calling thread the main thread and runs the queue until Quit.</summary>
		public void Loop()
		{
			Thread = System.Threading.Thread.CurrentThread;
			SynchronizationContext.SetSynchronizationContext(new LooperContext(this));
			foreach (var action in queue.GetConsumingEnumerable())
			{
				try
				{
					action();
					if (queue.Count == 0) Idle?.Invoke();
				}
				catch (Exception e)
				{
					Crash?.Invoke(e);
				}
				finally
				{
					Interlocked.Decrement(ref busy);
				}
			}
		}

		public void Quit() => queue.CompleteAdding();

		class LooperContext : SynchronizationContext
		{
			readonly Looper looper;
			public LooperContext(Looper looper) { this.looper = looper; }
			public override void Post(SendOrPostCallback d, object state) => looper.Post(() => d(state));
			public override void Send(SendOrPostCallback d, object state)
			{
				if (looper.IsCurrentThread) d(state);
				else
				{
					using (var done = new ManualResetEventSlim())
					{
						looper.Post(() => { try { d(state); } finally { done.Set(); } });
						done.Wait();
					}
				}
			}
			public override SynchronizationContext CreateCopy() => this;
		}
	}

	public class Handler : Java.Lang.Object
	{
		readonly Looper looper;
		public Handler() : this(Looper.MainLooper) { }
		public Handler(Looper looper) { this.looper = looper; }
		/// <summary>
		/// The result is always true in this stub, while Android's Handler returns false when the
		/// looper is quitting and the message cannot be queued.
		/// </summary>
		public bool Post(Action action)
		{
			looper.Post(action);
			return true;
		}
		public bool PostDelayed(Action action, long delayMillis)
		{
			looper.PostDelayed(action, delayMillis);
			return true;
		}
	}

	public class Bundle : Java.Lang.Object
	{
		internal readonly Dictionary<string, object> values = new Dictionary<string, object>();
		public Bundle() { }
		public Bundle(Bundle other)
		{
			if (other != null) foreach (var p in other.values) values[p.Key] = p.Value;
		}
		public void PutString(string key, string value) => values[key] = value;
		public void PutInt(string key, int value) => values[key] = value;
		public void PutBoolean(string key, bool value) => values[key] = value;
		public string GetString(string key) => values.TryGetValue(key, out var v) ? v as string : null;
		public int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
		public bool GetBoolean(string key, bool defaultValue = false) => values.TryGetValue(key, out var v) && v is bool b ? b : defaultValue;
		public bool ContainsKey(string key) => values.ContainsKey(key);
		public ICollection<string> KeySet() => values.Keys;
	}

	public enum BuildVersionCodes { Kitkat = 19, Lollipop = 21, M = 23, N = 24, O = 26, P = 28 }

	public static class Build
	{
		public static class VERSION
		{
			/// <summary>
			/// The version is fixed at P (28) and release "9" in this stub, while Android reports
			/// the version of the device it runs on.
			/// </summary>
			public static BuildVersionCodes SdkInt => BuildVersionCodes.P;
			public static string Release => "9";
		}
		public static string Model => "RentaTia stand-in phone";
	}

	/// <summary>External storage: a folder in the phone's data folder ($HOME/sdcard).</summary>
	public static class Environment
	{
		public static string DirectoryPictures => "Pictures";
		public static string DirectoryMovies => "Movies";

		public static Java.IO.File ExternalStorageDirectory
		{
			get
			{
				var dir = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "sdcard");
				Directory.CreateDirectory(dir);
				return new Java.IO.File(dir);
			}
		}

		public static Java.IO.File GetExternalStoragePublicDirectory(string type)
		{
			var dir = new Java.IO.File(ExternalStorageDirectory, type);
			dir.Mkdirs();
			return dir;
		}
	}

	public static class StrictMode
	{
		/// <summary>
		/// The policy is dropped in this stub, while Android installs it for the process.
		/// </summary>
		public static void SetVmPolicy(VmPolicy policy) { }

		public sealed class VmPolicy : Java.Lang.Object
		{
			public sealed class Builder : Java.Lang.Object
			{
				public VmPolicy Build() => new VmPolicy();
			}
		}
	}
}
