// Stand-in for Mono.Android's Android.Media: players that print what plays and complete, a recorder that records
// what the host's camera sees and its microphone hears, frames of a recorded video, the audio manager.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.Media
{
	public enum Stream { VoiceCall = 0, System = 1, Ring = 2, Music = 3, Alarm = 4, Notification = 5 }

	[Flags]
	public enum VolumeNotificationFlags { None = 0, ShowUi = 1, PlaySound = 4 }

	public enum AudioSource { Default = 0, Mic = 1, Camcorder = 5 }
	public enum VideoSource { Default = 0, Camera = 1 }
	public enum OutputFormat { Default = 0, ThreeGpp = 1, Mpeg4 = 2 }
	public enum AudioEncoder { Default = 0, AmrNb = 1, Aac = 3 }
	public enum MediaRecorderInfo { Unknown = 1, MaxDurationReached = 800, MaxFilesizeReached = 801 }
	public enum CamcorderQuality { Low = 0, High = 1 }
	public enum Option { PreviousSync = 0, NextSync = 1, ClosestSync = 2, Closest = 3 }

	public class AudioManager : Java.Lang.Object
	{
		readonly Dictionary<Stream, int> volumes = new Dictionary<Stream, int>();
		/// <summary>
		/// Every stream reports the same fixed maximum of 15 and starts at 5 here; on Android both
		/// depend on the stream and the device.
		/// </summary>
		public int GetStreamMaxVolume(Stream streamType) => 15;
		public int GetStreamVolume(Stream streamType) => volumes.TryGetValue(streamType, out var v) ? v : 5;
		public void SetStreamVolume(Stream streamType, int index, VolumeNotificationFlags flags) => volumes[streamType] = index;
	}

	public class MediaScannerConnection : Java.Lang.Object
	{
		public interface IOnScanCompletedListener
		{
			void OnScanCompleted(string path, Android.Net.Uri uri);
		}
		/// <summary>
		/// This does nothing, so the callback is never invoked; Android scans the files and calls
		/// OnScanCompleted for each path.
		/// </summary>
		public static void ScanFile(Context context, string[] paths, string[] mimeTypes, IOnScanCompletedListener callback) { }
	}

	/// <summary>Plays a raw resource or a file: prints what plays and completes after a second.</summary>
	public class MediaPlayer : Java.Lang.Object
	{
		public interface IOnCompletionListener
		{
			void OnCompletion(MediaPlayer mp);
		}

		public interface IOnPreparedListener
		{
			void OnPrepared(MediaPlayer mp);
		}

		string source;
		public bool IsPlaying { get; private set; }
		public event EventHandler Completion;

		public static MediaPlayer Create(Context context, int resid) => new MediaPlayer { source = ResourceTable.Name("raw", resid) ?? resid.ToString() };

		/// <summary>Null when the file can't be played, as on Android.</summary>
		public static MediaPlayer Create(Context context, Android.Net.Uri uri) => File.Exists(uri.Path) ? new MediaPlayer { source = System.IO.Path.GetFileName(uri.Path) } : null;

		public void SetDataSource(string path) => source = System.IO.Path.GetFileName(path);
		public void Prepare() { }

		public void Start()
		{
			IsPlaying = true;
			Phone.Print("sound: " + source);
			Looper.MainLooper.PostDelayed(() =>
			{
				if (!IsPlaying) return;
				IsPlaying = false;
				Completion?.Invoke(this, EventArgs.Empty);
			}, 1000);
		}

		public void Stop() => IsPlaying = false;
		public void Reset() => IsPlaying = false;
		public void Release() => IsPlaying = false;
	}

	public class CamcorderProfile : Java.Lang.Object
	{
		public int VideoFrameWidth = 1280;
		public int VideoFrameHeight = 720;
		public int VideoFrameRate = 30;
		public static CamcorderProfile Get(CamcorderQuality quality) => quality == CamcorderQuality.High ? new CamcorderProfile() : new CamcorderProfile { VideoFrameWidth = 320, VideoFrameHeight = 240 };
	}

	/// <summary>Records the microphone (the host's `mic FILE`) and, with a video source, what the camera sees.</summary>
	public class MediaRecorder : Java.Lang.Object
	{
		public interface IOnInfoListener
		{
			void OnInfo(MediaRecorder mr, [GeneratedEnum] MediaRecorderInfo what, int extra);
		}

		enum State { Initial, Prepared, Recording }
		State state;
		bool video;
		string output;
		int maxDuration;
		IOnInfoListener info;
		Timer timer;
		RecordedVideo recording;
		CamcorderProfile profile;

		/// <summary>
		/// Sources, format and encoder may be set in any order and are ignored here; Android's
		/// recorder throws IllegalStateException when these are called out of order.
		/// </summary>
		public void SetAudioSource(AudioSource source) { }
		public void SetVideoSource(VideoSource source) => video = true;
		public void SetOutputFormat(OutputFormat format) { }
		public void SetAudioEncoder(AudioEncoder encoder) { }
		public void SetProfile(CamcorderProfile profile) => this.profile = profile;
		public void SetOutputFile(string path) => output = path;
		public void SetMaxDuration(int maxDurationMs) => maxDuration = maxDurationMs;
		public void SetPreviewDisplay(Surface surface) { }
		public void SetOnInfoListener(IOnInfoListener listener) => info = listener;

		public void Prepare()
		{
			if (output == null) throw new InvalidOperationException("No output file set");
			state = State.Prepared;
		}

		public void Start()
		{
			if (state != State.Prepared) throw new InvalidOperationException("start called in an invalid state");
			state = State.Recording;
			if (video) recording = new RecordedVideo(profile ?? CamcorderProfile.Get(CamcorderQuality.High));
			if (maxDuration > 0)
			{
				timer = new Timer(_ => Looper.MainLooper.Post(() =>
				{
					if (state != State.Recording) return;
					Finish();
					info?.OnInfo(this, MediaRecorderInfo.MaxDurationReached, 0);
				}), null, maxDuration, Timeout.Infinite);
			}
		}

		public void Stop()
		{
			if (state != State.Recording) throw new InvalidOperationException("stop called in an invalid state");
			Finish();
		}

		void Finish()
		{
			timer?.Dispose();
			state = State.Initial;
			if (recording != null) recording.Save(output);
			else File.WriteAllBytes(output, Phone.MicFile != null && File.Exists(Phone.MicFile) ? File.ReadAllBytes(Phone.MicFile) : new byte[0]);
			recording = null;
			Phone.Print("recorded: " + output);
		}

		public void Reset()
		{
			timer?.Dispose();
			state = State.Initial;
			recording = null;
			video = false;
			output = null;
			maxDuration = 0;
		}

		public void Release() => Reset();
	}

	/// <summary>The stand-in's video file: the camera's frames with their times, then the microphone's sound.</summary>
	class RecordedVideo
	{
		const string Magic = "RENTATIA-VIDEO";
		readonly DateTime start = DateTime.Now;
		readonly List<(long ms, byte[] jpeg)> frames = new List<(long, byte[])>();
		readonly CamcorderProfile profile;
		string seen;

		public RecordedVideo(CamcorderProfile profile)
		{
			this.profile = profile;
			Capture();
			Phone.CameraChanged += Capture;
		}

		void Capture()
		{
			if (frames.Count > 0 && seen == Phone.CameraImage) return;
			seen = Phone.CameraImage;
			var data = new MemoryStream();
			Android.Hardware.Camera.Frame(profile.VideoFrameWidth, profile.VideoFrameHeight).Compress(Bitmap.CompressFormat.Jpeg, 85, data);
			lock (frames) frames.Add(((long)(DateTime.Now - start).TotalMilliseconds, data.ToArray()));
		}

		public void Save(string path)
		{
			Phone.CameraChanged -= Capture;
			using (var w = new BinaryWriter(File.Create(path)))
			{
				w.Write(Magic);
				w.Write((long)(DateTime.Now - start).TotalMilliseconds);
				w.Write(frames.Count);
				foreach (var (ms, jpeg) in frames)
				{
					w.Write(ms);
					w.Write(jpeg.Length);
					w.Write(jpeg);
				}
				var sound = Phone.MicFile != null && File.Exists(Phone.MicFile) ? File.ReadAllBytes(Phone.MicFile) : new byte[0];
				w.Write(sound.Length);
				w.Write(sound);
			}
		}

		/// <summary>Length in milliseconds and frames of a recorded video, or null for another file.</summary>
		public static (long length, List<(long ms, byte[] jpeg)> frames)? Read(string path)
		{
			try
			{
				using (var r = new BinaryReader(File.OpenRead(path)))
				{
					if (r.ReadString() != Magic) return null;
					var length = r.ReadInt64();
					var frames = new List<(long, byte[])>();
					for (int i = r.ReadInt32(); i > 0; i--) frames.Add((r.ReadInt64(), r.ReadBytes(r.ReadInt32())));
					return (length, frames);
				}
			}
			catch
			{
				return null;
			}
		}

		public static int? Length(string path) => path == null ? null : (int?)Read(path)?.length;
	}

	/// <summary>Frames of a recorded video: the last one the camera saw at or before the time asked.</summary>
	public class MediaMetadataRetriever : Java.Lang.Object
	{
		(long length, List<(long ms, byte[] jpeg)> frames)? video;

		/// <summary>
		/// Only files in the format RecordedVideo writes are accepted, so ordinary video files
		/// throw here; Android reads them.
		/// </summary>
		public void SetDataSource(string path) => video = RecordedVideo.Read(path) ?? throw new ArgumentException("Invalid data source " + path);

		public Bitmap GetFrameAtTime(long timeUs, Option option)
		{
			// The option is ignored here: the frame is always the last one at or before timeUs, or
			// the first when timeUs comes before all of them. On Android the option picks the
			// frame, so NextSync gives one at or after the time.
			var frame = video?.frames.LastOrDefault(f => f.ms * 1000 <= timeUs).jpeg ?? video?.frames.FirstOrDefault().jpeg;
			return frame == null ? null : BitmapFactory.DecodeByteArray(frame, 0, frame.Length);
		}

		public string ExtractMetadata(MetadataKey keyCode) => keyCode == MetadataKey.Duration ? video?.length.ToString() : null;

		public void Release() => video = null;
	}

	public enum MetadataKey { Duration = 9 }
}

namespace Android.Media.Effect
{
	/// <summary>Named by a using in the app; nothing of it is called.</summary>
	public class EffectFactory : Java.Lang.Object { }
}
