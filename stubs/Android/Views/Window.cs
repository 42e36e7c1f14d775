// Stand-in for Mono.Android's Android.Views.Window and LayoutInflater: a window per activity or dialog, on the
// phone's screen, and layouts inflated from the app's Resources/layout with ids from its Resource class.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace Android.Views
{
	public class Window : Java.Lang.Object, Android.OS.IBinder
	{
		internal readonly Activity Activity;
		internal readonly Dialog Dialog;
		internal readonly FrameLayout Decor;
		internal volatile bool dirty = true;
		internal View focus;
		readonly HashSet<View> surfaces = new HashSet<View>();

		internal Window(Context context, Activity activity, Dialog dialog)
		{
			Activity = activity;
			Dialog = dialog;
			Decor = new FrameLayout(context) { window = this };
			Decor.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, dialog == null || dialog.fullscreen ? ViewGroup.LayoutParams.MatchParent : ViewGroup.LayoutParams.WrapContent);
			if (dialog != null) Decor.SetBackgroundColor(Color.White);
		}

		public View DecorView => Decor;
		public View CurrentFocus => focus ?? Decor;
		public WindowManagerFlags Flags { get; private set; }

		public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask) => Flags = (Flags & ~mask) | (flags & mask);
		public void AddFlags(WindowManagerFlags flags) => Flags |= flags;

		internal void SetContentView(View view)
		{
			Decor.RemoveAllViews();
			Decor.AddView(view);
		}

		internal View FindViewById(int id) => Decor.FindViewById(id);

		internal bool Landscape => (Activity ?? Dialog?.Context as Activity)?.landscape == true;

		/// <summary>Where the window is on the 720 x 1280 screen (1280 x 720 when its activity is landscape).</summary>
		internal (int x, int y, int width, int height) Frame
		{
			get
			{
				// The screen is fixed at 720 x 1280 (swapped in landscape) whatever the device. A
				// dialog that is not fullscreen gets the screen width less 96, with 48 at each
				// side. Android takes both of these from the display and the dialog's theme.
				int sw = Landscape ? 1280 : 720, sh = Landscape ? 720 : 1280;
				if (Dialog == null || Dialog.fullscreen) return (0, 0, sw, sh);
				int w = sw - 96, h = Math.Min(Decor.MeasuredHeight, sh - 96);
				return (48, (sh - h) / 2, w, h);
			}
		}

		/// <summary>The layout pass of this window: measure, lay out, then the global layout observers and new surfaces.</summary>
		internal void Layout()
		{
			if (!dirty) return;
			dirty = false;
			int sw = Landscape ? 1280 : 720, sh = Landscape ? 720 : 1280;
			var width = Dialog == null || Dialog.fullscreen ? sw : sw - 96;
			Decor.MeasureView(width, sh - (Dialog == null || Dialog.fullscreen ? 0 : 96));
			Decor.LayoutView(0, 0, Decor.MeasuredWidth, Decor.MeasuredHeight);
			var views = Decor.Descendants().ToList();
			foreach (var v in views) v.FireGlobalLayout();
			foreach (var v in views.OfType<ISurfaceView>().Cast<View>().Where(v => v.Width > 0 && v.Height > 0 && !surfaces.Contains(v)))
			{
				surfaces.Add(v);
				((ISurfaceView)v).SurfaceAvailable(true);
			}
		}

		/// <summary>The window left the screen: its surfaces are destroyed.</summary>
		internal void Detach()
		{
			foreach (var v in surfaces) ((ISurfaceView)v).SurfaceAvailable(false);
			surfaces.Clear();
		}

		/// <summary>Draws this window where it is on the screen.</summary>
		internal void DrawOn(Canvas canvas)
		{
			Layout();
			var f = Frame;
			canvas.Save();
			canvas.Translate(f.x, f.y);
			Decor.Draw(canvas);
			canvas.Restore();
		}
	}

	/// <summary>A view with a surface (TextureView, VideoView): told when its window shows it and when it goes.</summary>
	internal interface ISurfaceView
	{
		void SurfaceAvailable(bool available);
	}

	public class LayoutInflater : Java.Lang.Object
	{
		static readonly XNamespace android = "http://schemas.android.com/apk/res/android";
		static readonly Dictionary<string, string> fragmentClasses = new Dictionary<string, string>
		{
			["com.google.android.gms.maps.MapFragment"] = "Android.Gms.Maps.MapFragment",
		};

		readonly Context context;
		readonly FragmentManager fragments;

		internal LayoutInflater(Context context, FragmentManager fragments)
		{
			this.context = context;
			this.fragments = fragments;
		}

		public static LayoutInflater From(Context context) => new LayoutInflater(context, (context as Activity)?.FragmentManager);

		public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

		public View Inflate(int resource, ViewGroup root, bool attachToRoot)
		{
			var name = ResourceTable.Name("layout", resource);
			var file = name == null ? null : System.IO.Path.Combine(ResourceTable.Folder, "layout", name + ".axml");
			// a layout may be .xml too: video.xml beside Video.axml, which MSBuild (ignoring case) would not copy as video.axml
			if (file != null && !File.Exists(file)) file = System.IO.Path.ChangeExtension(file, ".xml");
			if (file == null || !File.Exists(file)) throw new Android.Content.Res.Resources.NotFoundException("Layout resource ID #0x" + resource.ToString("x"));
			// The layout is read as plain XML from the resource folder at run time, where Android
			// inflates binary XML compiled into the app.
			var view = Create(XDocument.Load(file).Root, root);
			if (root != null && attachToRoot)
			{
				root.AddView(view);
				return root;
			}
			return view;
		}

		View Create(XElement e, ViewGroup parent)
		{
			View view;
			if (e.Name.LocalName == "fragment")
			{
				view = InflateFragment(e, parent);
			}
			else
			{
				var type = ViewType(e.Name.LocalName) ?? throw new InvalidOperationException("Binary XML: Error inflating class " + e.Name.LocalName);
				var attrs = new XmlAttributes(e);
				view = (View)(type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) }) != null
					? Activator.CreateInstance(type, context, attrs)
					: Activator.CreateInstance(type, context));
				Apply(view, e);
			}
			view.LayoutParameters = Params(e, parent);
			// A Spinner's child elements are silently skipped, while Android throws on them
			// because an AdapterView does not support AddView.
			if (view is ViewGroup group && !(view is Spinner))
			{
				foreach (var child in e.Elements()) group.AddView(Create(child, group));
			}
			return view;
		}

		View InflateFragment(XElement e, ViewGroup parent)
		{
			var className = (string)e.Attribute(android + "name") ?? (string)e.Attribute("class");
			fragmentClasses.TryGetValue(className, out var mapped);
			var type = ViewType(mapped ?? className) ?? throw new InvalidOperationException("Error inflating class fragment " + className);
			var fragment = (Fragment)Activator.CreateInstance(type);
			var id = Id((string)e.Attribute(android + "id"));
			var view = fragments.AddFromLayout(fragment, id, parent, this);
			view.Id = id;
			return view;
		}

		static Type ViewType(string name)
		{
			foreach (var ns in new[] { "Android.Widget.", "Android.Views.", "Android.Webkit.", "" })
			{
				var type = typeof(View).Assembly.GetType(ns + name);
				if (type != null) return type;
			}
			return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null);
		}

		static int Id(string value) => value == null ? 0 : ResourceTable.Id("id", value.Substring(value.IndexOf('/') + 1));

		int Dimension(string value)
		{
			switch (value)
			{
				// A missing layout_width or layout_height becomes wrap_content here, where Android
				// throws for the missing attribute.
				case null: return ViewGroup.LayoutParams.WrapContent;
				case "match_parent":
				case "fill_parent": return ViewGroup.LayoutParams.MatchParent;
				case "wrap_content": return ViewGroup.LayoutParams.WrapContent;
			}
			var unit = value.EndsWith("dp") || value.EndsWith("dip") ? ComplexUnitType.Dip : value.EndsWith("sp") ? ComplexUnitType.Sp : ComplexUnitType.Px;
			var number = float.Parse(value.TrimEnd('d', 'i', 'p', 's', 'x'), System.Globalization.CultureInfo.InvariantCulture);
			return (int)TypedValue.ApplyDimension(unit, number, context.Resources.DisplayMetrics);
		}

		string Text(string value)
		{
			if (value != null && value.StartsWith("@string/")) return context.Resources.GetString(ResourceTable.Id("string", value.Substring(8)));
			return value;
		}

		ViewGroup.LayoutParams Params(XElement e, ViewGroup parent)
		{
			int w = Dimension((string)e.Attribute(android + "layout_width")), h = Dimension((string)e.Attribute(android + "layout_height"));
			if (parent is LinearLayout)
			{
				var weight = (string)e.Attribute(android + "layout_weight");
				return new LinearLayout.LayoutParams(w, h) { Weight = weight == null ? 0 : float.Parse(weight, System.Globalization.CultureInfo.InvariantCulture) };
			}
			return parent is RelativeLayout ? new RelativeLayout.LayoutParams(w, h) : new ViewGroup.MarginLayoutParams(w, h);
		}

		void Apply(View view, XElement e)
		{
			string A(string name) => (string)e.Attribute(android + name);
			// Only the attributes handled below are applied. Android applies every attribute the
			// view class declares, such as per-side padding, margins and gravity.
			view.Id = Id(A("id"));
			switch (A("visibility"))
			{
				case "invisible": view.Visibility = ViewStates.Invisible; break;
				case "gone": view.Visibility = ViewStates.Gone; break;
			}
			if (A("padding") is string padding)
			{
				var p = Dimension(padding);
				view.SetPadding(p, p, p, p);
			}
			var background = A("background");
			if (background != null && background.StartsWith("@drawable/")) view.SetBackgroundResource(ResourceTable.Id("drawable", background.Substring(10)));
			else if (background != null && background.StartsWith("#")) view.SetBackgroundColor(Color.ParseColor(background));
			if (view is LinearLayout ll && A("orientation") == "horizontal") ll.Orientation = Orientation.Horizontal;
			if (view is ImageView iv && A("src") is string src) iv.SetImageResource(ResourceTable.Id(src.StartsWith("@mipmap/") ? "mipmap" : "drawable", src.Substring(src.IndexOf('/') + 1)));
			if (view is TextView tv)
			{
				if (A("text") is string text) tv.Text = Text(text);
				if (A("hint") is string hint) tv.Hint = Text(hint);
				if (A("textSize") is string size) tv.SetTextSize(ComplexUnitType.Px, Dimension(size));
				if (A("textColor") is string color) tv.SetTextColor(Color.ParseColor(color));
				if (tv is CompoundButton cb && A("checked") == "true") cb.Checked = true;
			}
		}

		class XmlAttributes : IAttributeSet
		{
			public XmlAttributes(XElement element) { Element = element; }
			public XElement Element { get; }
		}
	}
}
