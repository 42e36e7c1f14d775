// Stand-in for Mono.Android's Android.Hardware.Camera and the surface views (TextureView, SurfaceView, VideoView):
// two cameras (0 back with flash, 1 front) that see the image the host set with `camera FILE`.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Hardware
{
	public class Camera : Java.Lang.Object
	{
		public interface IPictureCallback
		{
			void OnPictureTaken(byte[] data, Camera camera);
		}

		public interface IShutterCallback
		{
			void OnShutter();
		}

		public interface IAutoFocusCallback
		{
			void OnAutoFocus(bool success, Camera camera);
		}

		public enum CameraFacing { Back = 0, Front = 1 }

		public class CameraInfo : Java.Lang.Object
		{
			public CameraFacing Facing;
			public int Orientation;
		}

		public class Size : Java.Lang.Object
		{
			public Size(int width, int height)
			{
				Width = width;
				Height = height;
			}
			public int Width;
			public int Height;
		}

		public class Parameters : Java.Lang.Object
		{
			public const string FocusModeAuto = "auto";
			public const string FocusModeContinuousPicture = "continuous-picture";
			public const string FocusModeContinuousVideo = "continuous-video";
			public const string FlashModeOff = "off";
			public const string FlashModeOn = "on";
			public const string FlashModeTorch = "torch";

			internal readonly Dictionary<string, string> values = new Dictionary<string, string>();
			internal Parameters(bool back)
			{
				SupportedPreviewSizes = new List<Size> { new Size(1920, 1080), new Size(1280, 720), new Size(640, 480) };
				SupportedPictureSizes = new List<Size> { new Size(4032, 3024), new Size(2048, 1536), new Size(1600, 1200), new Size(640, 480) };
				SupportedFocusModes = back ? new List<string> { FocusModeAuto, FocusModeContinuousPicture, FocusModeContinuousVideo } : new List<string> { FocusModeAuto };
				PreviewSize = SupportedPreviewSizes[1];
				PictureSize = SupportedPictureSizes[1];
				FocusMode = FocusModeAuto;
				FlashMode = FlashModeOff;
			}
			internal Parameters Copy()
			{
				var p = (Parameters)MemberwiseClone();
				foreach (var v in values) p.values[v.Key] = v.Value;
				return p;
			}

			public IList<Size> SupportedPreviewSizes { get; }
			public IList<Size> SupportedPictureSizes { get; }
			public IList<string> SupportedFocusModes { get; }
			public Size PreviewSize { get; private set; }
			public Size PictureSize { get; private set; }
			public string FocusMode { get; set; }
			public string FlashMode { get; set; }
			public int Rotation { get; private set; }
			public void SetPreviewSize(int width, int height) => PreviewSize = new Size(width, height);
			public void SetPictureSize(int width, int height) => PictureSize = new Size(width, height);
			public void SetRotation(int rotation) => Rotation = rotation;
			/// <summary>
			/// Keyed values are stored and carried through Copy, but nothing here reads them, so
			/// they change nothing; Android passes them to the camera driver.
			/// </summary>
			public void Set(string key, string value) => values[key] = value;
		}

		internal static readonly List<Camera> open = new List<Camera>();
		readonly int id;
		Parameters parameters;
		internal object target;
		internal bool previewing;

		Camera(int id)
		{
			this.id = id;
			parameters = new Parameters(id == 0);
		}

		public static int NumberOfCameras => 2;
		public static Camera Open() => Open(0);
		/// <summary>Opens a camera; one that another holds and has not released is busy, as on a phone.</summary>
		public static Camera Open(int cameraId)
		{
			// Any id is accepted, including ids at or past NumberOfCameras, which get the front
			// camera's parameters; Android's Open fails for an id it has no camera for.
			var camera = new Camera(cameraId);
			lock (open)
			{
				if (open.Any(c => c.id == cameraId)) throw new Exception("Fail to connect to camera service");
				open.Add(camera);
			}
			return camera;
		}

		public static void GetCameraInfo(int cameraId, CameraInfo info)
		{
			info.Facing = cameraId == 0 ? CameraFacing.Back : CameraFacing.Front;
			info.Orientation = cameraId == 0 ? 90 : 270;
		}

		public Parameters GetParameters() => parameters.Copy();
		/// <summary>
		/// Any parameters are accepted, even a preview or picture size outside the supported lists,
		/// whereas Android's SetParameters throws when the camera rejects them.
		/// </summary>
		public void SetParameters(Parameters p) => parameters = p.Copy();
		/// <summary>
		/// This is ignored here, so the TextureView preview is never turned; Android rotates the
		/// preview by these degrees.
		/// </summary>
		public void SetDisplayOrientation(int degrees) { }
		public void SetPreviewTexture(SurfaceTexture surfaceTexture) => target = surfaceTexture;
		public void SetPreviewDisplay(ISurfaceHolder holder) => target = holder;
		public void StartPreview() => previewing = true;
		public void StopPreview() => previewing = false;
		/// <summary>
		/// Focus always reports success here, while a real camera can report a failed focus.
		/// </summary>
		public void AutoFocus(IAutoFocusCallback callback) => Looper.MainLooper.Post(() => callback?.OnAutoFocus(true, this));

		public void Release()
		{
			previewing = false;
			lock (open) open.Remove(this);
		}

		/// <summary>The JPEG of what the camera sees, at the picture size, turned as the parameters' rotation says; handed on the main thread.</summary>
		public void TakePicture(IShutterCallback shutter, IPictureCallback raw, IPictureCallback jpeg)
		{
			// The raw callback is never called here; Android calls it, with null data when no raw
			// buffer was added.
			previewing = false;
			var size = parameters.PictureSize;
			var turned = parameters.Rotation % 180 != 0;
			var frame = Frame(turned ? size.Height : size.Width, turned ? size.Width : size.Height);
			var data = new MemoryStream();
			frame.Compress(Bitmap.CompressFormat.Jpeg, 90, data);
			Looper.MainLooper.Post(() =>
			{
				shutter?.OnShutter();
				jpeg?.OnPictureTaken(data.ToArray(), this);
			});
		}

		internal string State => "camera " + id + (previewing ? " preview" : "") + ", flash " + parameters.FlashMode;

		/// <summary>What the camera sees (the host's image, black when none), cropped to fill width x height.</summary>
		internal static Bitmap Frame(int width, int height)
		{
			var bmp = Bitmap.CreateBitmap(Math.Max(1, width), Math.Max(1, height), Bitmap.Config.Argb8888);
			using (var canvas = new Canvas(bmp))
			{
				canvas.DrawColor(Color.Black);
				var scene = Phone.CameraImage == null ? null : BitmapFactory.DecodeFile(Phone.CameraImage);
				if (scene != null)
				{
					var scale = Math.Max((float)width / scene.Width, (float)height / scene.Height);
					int w = (int)(width / scale), h = (int)(height / scale), x = (scene.Width - w) / 2, y = (scene.Height - h) / 2;
					canvas.DrawBitmap(scene, new Rect(x, y, x + w, y + h), new Rect(0, 0, width, height), new Paint { FilterBitmap = true });
				}
			}
			return bmp;
		}

		/// <summary>The open camera that sends its preview to the texture or surface holder (a stopped preview keeps its last frame).</summary>
		internal static Camera On(object surface)
		{
			lock (open) return open.LastOrDefault(c => surface != null && c.target == surface);
		}
	}
}

namespace Android.Views
{
	/// <summary>Shows the camera preview that is sent to its SurfaceTexture.</summary>
	public class TextureView : View, ISurfaceView
	{
		public interface ISurfaceTextureListener
		{
			void OnSurfaceTextureAvailable(SurfaceTexture surface, int width, int height);
			bool OnSurfaceTextureDestroyed(SurfaceTexture surface);
			void OnSurfaceTextureSizeChanged(SurfaceTexture surface, int width, int height);
			void OnSurfaceTextureUpdated(SurfaceTexture surface);
		}

		public TextureView(Context context) : base(context) { }
		public TextureView(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public ISurfaceTextureListener SurfaceTextureListener { get; set; }
		public SurfaceTexture SurfaceTexture { get; private set; }
		public bool IsAvailable => SurfaceTexture != null;

		void ISurfaceView.SurfaceAvailable(bool available)
		{
			if (available)
			{
				SurfaceTexture = new SurfaceTexture(0);
				SurfaceTextureListener?.OnSurfaceTextureAvailable(SurfaceTexture, Width, Height);
			}
			else if (SurfaceTexture != null)
			{
				SurfaceTextureListener?.OnSurfaceTextureDestroyed(SurfaceTexture);
				SurfaceTexture = null;
			}
		}

		/// <summary>The current preview frame drawn into the bitmap.</summary>
		public Bitmap GetBitmap(Bitmap bitmap)
		{
			using (var canvas = new Canvas(bitmap)) DrawPreview(canvas, bitmap.Width, bitmap.Height);
			return bitmap;
		}

		void DrawPreview(Canvas canvas, int width, int height)
		{
			if (Android.Hardware.Camera.On(SurfaceTexture) == null) canvas.DrawRect(0, 0, width, height, new Paint { Color = Color.Black });
			else canvas.DrawBitmap(Android.Hardware.Camera.Frame(width, height), 0, 0, null);
		}

		protected override void OnDraw(Canvas canvas) => DrawPreview(canvas, Width, Height);

		internal override string Describe() => Android.Hardware.Camera.On(SurfaceTexture)?.State ?? (IsAvailable ? "no preview" : null);
	}

	public class SurfaceView : View, ISurfaceView, ISurfaceHolder
	{
		readonly List<ISurfaceHolderCallback> callbacks = new List<ISurfaceHolderCallback>();
		public SurfaceView(Context context) : base(context) { }
		public SurfaceView(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public ISurfaceHolder Holder => this;
		public Surface Surface { get; private set; }
		public void AddCallback(ISurfaceHolderCallback callback) => callbacks.Add(callback);

		void ISurfaceView.SurfaceAvailable(bool available)
		{
			if (available)
			{
				Surface = new Surface();
				foreach (var c in callbacks.ToList())
				{
					c.SurfaceCreated(this);
					c.SurfaceChanged(this, Format.Rgba8888, Width, Height);
				}
			}
			else
			{
				foreach (var c in callbacks.ToList()) c.SurfaceDestroyed(this);
				Surface = null;
			}
		}

		internal override string Describe() => Android.Hardware.Camera.On(this)?.State;
	}
}

namespace Android.Widget
{
	/// <summary>Plays a video: prints it, and completes after the video's length (a recorded one's, else 5 s).</summary>
	public class VideoView : SurfaceView
	{
		string path;
		bool playing;
		MediaPlayer.IOnCompletionListener completion;
		MediaPlayer.IOnPreparedListener prepared;

		public VideoView(Context context) : base(context) { }
		public VideoView(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public void SetVideoPath(string path) => this.path = path;
		/// <summary>
		/// This is ignored, so no playback controls appear, unlike Android's VideoView, which shows
		/// the controller.
		/// </summary>
		public void SetMediaController(MediaController controller) { }
		public void SetOnCompletionListener(MediaPlayer.IOnCompletionListener listener) => completion = listener;
		public void SetOnPreparedListener(MediaPlayer.IOnPreparedListener listener) => prepared = listener;
		public bool IsPlaying => playing;

		public void Start()
		{
			playing = true;
			Phone.Print("video: " + path);
			var player = new MediaPlayer();
			Looper.MainLooper.Post(() => prepared?.OnPrepared(player));
			Looper.MainLooper.PostDelayed(() =>
			{
				if (!playing) return;
				playing = false;
				completion?.OnCompletion(player);
			}, RecordedVideo.Length(path) ?? 5000);
		}

		public void StopPlayback() => playing = false;

		protected override void OnDraw(Canvas canvas)
		{
			canvas.DrawRect(0, 0, Width, Height, new Paint { Color = Color.Black });
			if (playing) canvas.DrawText("playing " + System.IO.Path.GetFileName(path ?? ""), 16, Height / 2f, new Paint { Color = Color.White, TextSize = 28 });
		}

		internal override string Describe() => path == null ? base.Describe() : (playing ? "playing " : "stopped ") + path;
	}
}
