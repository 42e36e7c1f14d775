// Stand-in for Mono.Android's Android.Views.View and ViewGroup: a view tree with ids, visibility, clicks and
// touches, layout parameters, X/Y, rotation and scale, a plain measure and layout pass, and drawing on a canvas.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
	public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

	public enum FocusSearchDirection { Backward = 1, Forward = 2, Left = 17, Up = 33, Right = 66, Down = 130 }

	public class View : Java.Lang.Object
	{
		public interface IOnTouchListener
		{
			bool OnTouch(View v, MotionEvent e);
		}

		public class TouchEventArgs : EventArgs
		{
			public TouchEventArgs(bool handled, MotionEvent e) { Handled = handled; Event = e; }
			public bool Handled { get; set; }
			public MotionEvent Event { get; }
		}

		ViewStates visibility;
		ViewGroup.LayoutParams layoutParams;
		Drawable background;
		IOnTouchListener touchListener;
		ViewTreeObserver observer;
		internal Window window;

		public View(Context context) { Context = context; }
		/// <summary>
		/// The attribute set and the style arguments are ignored in this stub, so attributes
		/// written in layout XML reach no view, unlike Android, which reads them.
		/// </summary>
		public View(Context context, IAttributeSet attrs) : this(context) { }
		public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context) { }
		public View(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context) { }
		protected View(IntPtr javaReference, JniHandleOwnership transfer) { }

		public Context Context { get; }
		public Resources Resources => Context.Resources;
		public virtual int Id { get; set; }
		public ViewGroup Parent { get; internal set; }
		public bool Enabled { get; set; } = true;
		public bool Clickable { get; set; }

		public ViewStates Visibility
		{
			get => visibility;
			set { if (visibility != value) { visibility = value; RequestLayout(); } }
		}

		public ViewGroup.LayoutParams LayoutParameters
		{
			get => layoutParams;
			set { layoutParams = value; RequestLayout(); }
		}

		public Drawable Background
		{
			get => background;
			set { background = value; Invalidate(); }
		}

		internal int backgroundResource;
		public void SetBackgroundResource(int resid)
		{
			backgroundResource = resid;
			Background = resid == 0 ? null : new BitmapDrawable(BitmapFactory.DecodeResource(Resources, resid));
		}
		public virtual void SetBackgroundColor(Color color) => Background = new ColorDrawable(color);
		public void SetBackgroundDrawable(Drawable d) => Background = d;

		// position and size: set by the layout pass; X and Y add the translation
		public int Left { get; private set; }
		public int Top { get; private set; }
		public int Width { get; private set; }
		public int Height { get; private set; }
		public int Right => Left + Width;
		public int Bottom => Top + Height;
		public int MeasuredWidth { get; private set; }
		public int MeasuredHeight { get; private set; }
		public float TranslationX { get; set; }
		public float TranslationY { get; set; }
		public float X { get => Left + TranslationX; set => TranslationX = value - Left; }
		public float Y { get => Top + TranslationY; set => TranslationY = value - Top; }
		public void SetX(float x) { X = x; Invalidate(); }
		public void SetY(float y) { Y = y; Invalidate(); }
		public float Rotation { get; set; }
		public float ScaleX { get; set; } = 1;
		public float ScaleY { get; set; } = 1;

		public int PaddingLeft { get; private set; }
		public int PaddingTop { get; private set; }
		public int PaddingRight { get; private set; }
		public int PaddingBottom { get; private set; }
		public void SetPadding(int left, int top, int right, int bottom)
		{
			PaddingLeft = left;
			PaddingTop = top;
			PaddingRight = right;
			PaddingBottom = bottom;
			RequestLayout();
		}

		public ViewTreeObserver ViewTreeObserver => observer ??= new ViewTreeObserver();

		/// <summary>The window this view is in (through its root), or null while it is not on screen.</summary>
		internal Window Window
		{
			get
			{
				var v = this;
				while (v.Parent != null) v = v.Parent;
				return v.window;
			}
		}

		public Android.OS.IBinder WindowToken => Window;

		public void RequestLayout()
		{
			var w = Window;
			if (w != null) w.dirty = true;
		}

		/// <summary>
		/// This stub treats Invalidate like RequestLayout: it marks the whole window for a new
		/// layout pass, whereas Android redraws only the view and leaves the layout alone.
		/// </summary>
		public void Invalidate() => RequestLayout();
		/// <summary>
		/// The body is empty in this stub, so scrolling moves nothing, unlike Android, which shifts
		/// the view's content by the given offsets.
		/// </summary>
		public virtual void ScrollTo(int x, int y) { }
		public void PostInvalidate() => RequestLayout();

		public bool RequestFocus() => RequestFocus(FocusSearchDirection.Down);
		/// <summary>
		/// Any attached view takes the focus here, whatever its focusability, and the direction is
		/// ignored, whereas Android returns false for a view that cannot take focus.
		/// </summary>
		public bool RequestFocus(FocusSearchDirection direction)
		{
			var w = Window;
			if (w == null) return false;
			w.focus = this;
			return true;
		}

		// clicks and touches

		EventHandler click;
		public event EventHandler Click
		{
			add { click += value; Clickable = true; }
			remove { click -= value; }
		}

		/// <summary>What the view does on a click when the app set no handler (a dialog button closes its dialog).</summary>
		internal Action defaultClick;

		internal bool HasClickHandlers => click != null || defaultClick != null;

		public virtual bool PerformClick()
		{
			if (!Enabled) return false;
			if (click != null) click(this, EventArgs.Empty);
			else if (defaultClick != null) defaultClick();
			else return false;
			return true;
		}

		public bool CallOnClick() => PerformClick();

		public event EventHandler<TouchEventArgs> Touch;

		public void SetOnTouchListener(IOnTouchListener listener) => touchListener = listener;

		public virtual bool DispatchTouchEvent(MotionEvent e)
		{
			if (touchListener != null && Enabled && touchListener.OnTouch(this, e)) return true;
			if (Touch != null)
			{
				var args = new TouchEventArgs(true, e);
				Touch(this, args);
				if (args.Handled) return true;
			}
			return OnTouchEvent(e);
		}

		public virtual bool OnTouchEvent(MotionEvent e)
		{
			if (!Clickable) return false;
			if (e.Action == MotionEventActions.Up) PerformClick();
			return true;
		}

		// finding views

		public View FindViewById(int id) => FindViewTraversal(id);
		public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);
		internal virtual View FindViewTraversal(int id) => Id == id && id != 0 ? this : null;
		internal virtual IEnumerable<View> Descendants() { yield return this; }

		// drawing

		public bool DrawingCacheEnabled { get; set; }
		public void BuildDrawingCache() => BuildDrawingCache(true);
		/// <summary>
		/// The body is empty in this stub: GetDrawingCache lays out and draws the view again on
		/// every call instead of returning a stored bitmap.
		/// </summary>
		public void BuildDrawingCache(bool autoScale) { }

		/// <summary>The view drawn into a bitmap of its size, as it is on screen.</summary>
		public Bitmap GetDrawingCache(bool autoScale)
		{
			Window?.Layout();
			var bmp = Bitmap.CreateBitmap(Math.Max(1, Width), Math.Max(1, Height), Bitmap.Config.Argb8888);
			using (var canvas = new Canvas(bmp)) DrawContent(canvas);
			return bmp;
		}

		public void Draw(Canvas canvas)
		{
			if (Visibility != ViewStates.Visible) return;
			canvas.Save();
			canvas.Translate(X, Y);
			if (Rotation != 0) canvas.Rotate(Rotation, Width / 2f, Height / 2f);
			if (ScaleX != 1 || ScaleY != 1) canvas.Scale(ScaleX, ScaleY, Width / 2f, Height / 2f);
			DrawContent(canvas);
			canvas.Restore();
		}

		void DrawContent(Canvas canvas)
		{
			if (Background != null)
			{
				Background.SetBounds(0, 0, Width, Height);
				Background.Draw(canvas);
			}
			int w = canvas.Width, h = canvas.Height;
			canvas.Width = Width;
			canvas.Height = Height;
			try
			{
				OnDraw(canvas);
			}
			finally
			{
				canvas.Width = w;
				canvas.Height = h;
			}
			DispatchDraw(canvas);
		}

		protected virtual void OnDraw(Canvas canvas) { }
		internal virtual void DispatchDraw(Canvas canvas) { }

		// the layout pass

		internal void MeasureView(int availWidth, int availHeight)
		{
			var lp = LayoutParameters ?? new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
			int w = lp.Width >= 0 ? lp.Width : lp.Width == ViewGroup.LayoutParams.MatchParent ? availWidth : -1;
			int h = lp.Height >= 0 ? lp.Height : lp.Height == ViewGroup.LayoutParams.MatchParent ? availHeight : -1;
			var inner = (w: (w >= 0 ? w : availWidth) - PaddingLeft - PaddingRight, h: (h >= 0 ? h : availHeight) - PaddingTop - PaddingBottom);
			var content = MeasureContent(Math.Max(0, inner.w), Math.Max(0, inner.h));
			if (w < 0) w = Math.Min(content.width + PaddingLeft + PaddingRight, availWidth);
			if (h < 0) h = Math.Min(content.height + PaddingTop + PaddingBottom, availHeight);
			MeasuredWidth = Math.Max(0, w);
			MeasuredHeight = Math.Max(0, h);
		}

		/// <summary>The size of the view's content (text, image, children) within the room it has.</summary>
		internal virtual (int width, int height) MeasureContent(int width, int height) => (0, 0);

		internal void LayoutView(int left, int top, int width, int height)
		{
			Left = left;
			Top = top;
			Width = width;
			Height = height;
			LayoutChildren();
		}

		internal virtual void LayoutChildren() { }

		/// <summary>The size the parent gives the view exactly (a weighted child): its content is measured again within it.</summary>
		internal void SetMeasured(int width, int height)
		{
			MeasuredWidth = width;
			MeasuredHeight = height;
			MeasureContent(Math.Max(0, width - PaddingLeft - PaddingRight), Math.Max(0, height - PaddingTop - PaddingBottom));
		}

		internal void FireGlobalLayout() => observer?.Fire();

		// what the host prints of a view
		internal virtual string Describe() => Clickable ? "clickable" : null;
	}

	public class ViewTreeObserver : Java.Lang.Object
	{
		public event EventHandler GlobalLayout;
		internal void Fire() => GlobalLayout?.Invoke(this, EventArgs.Empty);
	}

	public interface IViewParent { }

	public class ViewGroup : View, IViewParent
	{
		public class LayoutParams : Java.Lang.Object
		{
			public const int MatchParent = -1;
			public const int FillParent = -1;
			public const int WrapContent = -2;
			public LayoutParams(int width, int height)
			{
				Width = width;
				Height = height;
			}
			public int Width { get; set; }
			public int Height { get; set; }
		}

		public class MarginLayoutParams : LayoutParams
		{
			public MarginLayoutParams(int width, int height) : base(width, height) { }
			public int LeftMargin { get; set; }
			public int TopMargin { get; set; }
			public int RightMargin { get; set; }
			public int BottomMargin { get; set; }
		}

		internal readonly List<View> children = new List<View>();

		public ViewGroup(Context context) : base(context) { }
		public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public int ChildCount => children.Count;
		public View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;

		public void AddView(View child) => AddView(child, -1);
		public void AddView(View child, int index)
		{
			if (child.Parent != null) throw new InvalidOperationException("The specified child already has a parent. You must call removeView() on the child's parent first.");
			child.Parent = this;
			if (child.LayoutParameters == null) child.LayoutParameters = DefaultLayoutParams();
			lock (children)
			{
				if (index < 0 || index > children.Count) children.Add(child);
				else children.Insert(index, child);
			}
			RequestLayout();
		}
		public void AddView(View child, LayoutParams lp)
		{
			child.LayoutParameters = lp;
			AddView(child);
		}

		internal virtual LayoutParams DefaultLayoutParams() => new MarginLayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);

		public void RemoveView(View view)
		{
			RequestLayout();
			lock (children)
			{
				if (children.Remove(view)) view.Parent = null;
			}
		}

		public void RemoveAllViews()
		{
			RequestLayout();
			lock (children)
			{
				foreach (var c in children) c.Parent = null;
				children.Clear();
			}
		}

		public void RemoveAllViewsInLayout() => RemoveAllViews();

		public void BringChildToFront(View child)
		{
			lock (children)
			{
				if (children.Remove(child)) children.Add(child);
			}
			RequestLayout();
		}

		internal View[] Children { get { lock (children) return children.ToArray(); } }

		internal override View FindViewTraversal(int id)
		{
			if (id != 0 && Id == id) return this;
			foreach (var c in Children)
			{
				var v = c.FindViewTraversal(id);
				if (v != null) return v;
			}
			return null;
		}

		internal override IEnumerable<View> Descendants()
		{
			yield return this;
			foreach (var c in Children)
			{
				foreach (var v in c.Descendants()) yield return v;
			}
		}

		internal override void DispatchDraw(Canvas canvas)
		{
			foreach (var c in Children) c.Draw(canvas);
		}

		internal static (int l, int t, int r, int b) Margins(View v) => v.LayoutParameters is MarginLayoutParams m ? (m.LeftMargin, m.TopMargin, m.RightMargin, m.BottomMargin) : (0, 0, 0, 0);

		/// <summary>A frame: every child at the top left (plus its margins), the content as big as the biggest child.</summary>
		internal override (int width, int height) MeasureContent(int width, int height)
		{
			int w = 0, h = 0;
			foreach (var c in Children.Where(c => c.Visibility != ViewStates.Gone))
			{
				var m = Margins(c);
				c.MeasureView(Math.Max(0, width - m.l - m.r), Math.Max(0, height - m.t - m.b));
				w = Math.Max(w, c.MeasuredWidth + m.l + m.r);
				h = Math.Max(h, c.MeasuredHeight + m.t + m.b);
			}
			return (w, h);
		}

		internal override void LayoutChildren()
		{
			foreach (var c in Children.Where(c => c.Visibility != ViewStates.Gone))
			{
				var m = Margins(c);
				c.LayoutView(PaddingLeft + m.l, PaddingTop + m.t - ScrollOffset, c.MeasuredWidth, c.MeasuredHeight);
			}
		}

		internal virtual int ScrollOffset => 0;
	}

	public enum MotionEventActions { Down = 0, Up = 1, Move = 2, Cancel = 3, Outside = 4, PointerDown = 5, PointerUp = 6, Mask = 255 }

	public class MotionEvent : Java.Lang.Object
	{
		public MotionEvent(MotionEventActions action, float x, float y, float rawX, float rawY)
		{
			Action = action;
			X = x;
			Y = y;
			RawX = rawX;
			RawY = rawY;
		}
		public MotionEventActions Action { get; }
		public MotionEventActions ActionMasked => Action;
		public int ActionIndex => 0;
		public float X { get; }
		public float Y { get; }
		public float RawX { get; }
		public float RawY { get; }
		/// <summary>
		/// Every event here carries exactly one pointer with id 0, and ActionMasked and ActionIndex
		/// follow from that, while Android reports all fingers that touch the screen.
		/// </summary>
		public int PointerCount => 1;
		public float GetX() => X;
		public float GetY() => Y;
		public int GetPointerId(int pointerIndex) => 0;
		public int FindPointerIndex(int pointerId) => pointerId == 0 ? 0 : -1;
	}

	public class ScaleGestureDetector : Java.Lang.Object
	{
		public interface IOnScaleGestureListener
		{
			bool OnScale(ScaleGestureDetector detector);
			bool OnScaleBegin(ScaleGestureDetector detector);
			void OnScaleEnd(ScaleGestureDetector detector);
		}

		public class SimpleOnScaleGestureListener : Java.Lang.Object, IOnScaleGestureListener
		{
			public virtual bool OnScale(ScaleGestureDetector detector) => false;
			public virtual bool OnScaleBegin(ScaleGestureDetector detector) => true;
			public virtual void OnScaleEnd(ScaleGestureDetector detector) { }
		}

		public ScaleGestureDetector(Context context, IOnScaleGestureListener listener) { }

		/// <summary>1 while no two-finger gesture goes on (the host's touches are one finger).</summary>
		public float ScaleFactor => 1f;
		/// <summary>
		/// The event is accepted but never examined, so the listener's OnScaleBegin, OnScale and
		/// OnScaleEnd are never called in this stub, unlike Android, which calls them during a
		/// two-finger gesture.
		/// </summary>
		public bool OnTouchEvent(MotionEvent e) => true;
	}

	public interface IMenuItem
	{
		int ItemId { get; }
	}

	[Flags]
	public enum GravityFlags { NoGravity = 0, CenterHorizontal = 1, Left = 3, Right = 5, CenterVertical = 16, Top = 48, Bottom = 80, Center = 17 }

	[Flags]
	public enum WindowManagerFlags { KeepScreenOn = 128, Fullscreen = 1024 }

	public enum WindowFeatures { NoTitle = 1, ActionBar = 8 }

	public enum SurfaceOrientation { Rotation0 = 0, Rotation90 = 1, Rotation180 = 2, Rotation270 = 3 }

	public class Display : Java.Lang.Object
	{
		internal Display(SurfaceOrientation rotation) { Rotation = rotation; }
		public SurfaceOrientation Rotation { get; }
	}

	public interface IWindowManager
	{
		Display DefaultDisplay { get; }
	}

	class WindowManagerImpl : Java.Lang.Object, IWindowManager
	{
		readonly bool landscape;
		public WindowManagerImpl(bool landscape = false) { this.landscape = landscape; }
		public Display DefaultDisplay => new Display(landscape ? SurfaceOrientation.Rotation90 : SurfaceOrientation.Rotation0);
	}

	public class Surface : Java.Lang.Object
	{
	}

	public interface ISurfaceHolder
	{
		Surface Surface { get; }
		void AddCallback(ISurfaceHolderCallback callback);
	}

	public interface ISurfaceHolderCallback
	{
		void SurfaceCreated(ISurfaceHolder holder);
		void SurfaceChanged(ISurfaceHolder holder, Format format, int width, int height);
		void SurfaceDestroyed(ISurfaceHolder holder);
	}
}

namespace Android.OS
{
	public interface IBinder { }
}

namespace Android.Views.InputMethods
{
	public enum HideSoftInputFlags { None = 0, ImplicitOnly = 1, NotAlways = 2 }

	public class InputMethodManager : Java.Lang.Object
	{
		/// <summary>
		/// No keyboard is hidden in this stub, the token and flags are ignored, and the result is
		/// always true, unlike Android, whose result depends on whether the request was carried
		/// out.
		/// </summary>
		public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, HideSoftInputFlags flags) => true;
	}
}
