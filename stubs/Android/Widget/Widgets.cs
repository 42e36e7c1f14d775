// Stand-in for Mono.Android's Android.Widget: text, buttons, images, layouts, progress, spinner, toasts.
// Each measures its content and draws it, so sizes that the app reads and the host's screenshot are real.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
	public enum Orientation { Horizontal = 0, Vertical = 1 }

	public class TextView : View
	{
		string text = "", hint;
		float textSize;
		Typeface typeface;
		internal Color textColor = Color.Black;

		public TextView(Context context) : base(context) { textSize = TypedValue.ApplyDimension(ComplexUnitType.Sp, 14, context.Resources.DisplayMetrics); }
		/// <summary>
		/// The attributes are ignored here; in this stub the layout inflater sets the supported
		/// ones itself.
		/// </summary>
		public TextView(Context context, IAttributeSet attrs) : this(context) { }

		public string Text
		{
			get => text;
			set { if (text != (value ?? "")) { text = value ?? ""; RequestLayout(); } }
		}
		public string Hint
		{
			get => hint;
			set { hint = value; RequestLayout(); }
		}
		public InputTypes InputType { get; set; }
		public float TextSize => textSize;
		public Typeface Typeface => typeface;
		/// <summary>
		/// Gravity is stored but not used when text is drawn, so text always starts at the top
		/// left, unlike Android.
		/// </summary>
		public GravityFlags Gravity { get; set; }

		public void SetTypeface(Typeface tf, TypefaceStyle style) { typeface = tf; RequestLayout(); }
		public void SetTypeface(Typeface tf) => SetTypeface(tf, TypefaceStyle.Normal);
		public void SetTextSize(ComplexUnitType unit, float size) { textSize = TypedValue.ApplyDimension(unit, size, Resources.DisplayMetrics); RequestLayout(); }
		public void SetTextColor(Color color) { textColor = color; Invalidate(); }

		internal string Shown => text.Length > 0 ? text : hint ?? "";

		internal Paint TextPaint()
		{
			var p = new Paint { TextSize = textSize, AntiAlias = true, Color = text.Length > 0 ? textColor : Color.Gray };
			if (typeface != null) p.SetTypeface(typeface);
			return p;
		}

		/// <summary>The lines of a text wrapped at a width, as Android's layout breaks them at spaces.</summary>
		internal static List<string> Lines(string s, Paint paint, int width)
		{
			var lines = new List<string>();
			foreach (var para in s.Replace("\r", "").Split('\n'))
			{
				var line = "";
				foreach (var word in para.Split(' '))
				{
					var next = line.Length == 0 ? word : line + " " + word;
					// A word wider than the line stays whole on its own line, where Android breaks
					// it inside the word.
					if (line.Length > 0 && width > 0 && paint.MeasureText(next) > width)
					{
						lines.Add(line);
						line = word;
					}
					else line = next;
				}
				lines.Add(line);
			}
			return lines;
		}

		internal override (int width, int height) MeasureContent(int width, int height)
		{
			var paint = TextPaint();
			var lines = Lines(Shown, paint, width);
			return ((int)Math.Ceiling(lines.Max(l => paint.MeasureText(l))), (int)Math.Ceiling(lines.Count * textSize * 1.2f));
		}

		protected override void OnDraw(Canvas canvas)
		{
			var paint = TextPaint();
			var lines = Lines(Shown, paint, Width - PaddingLeft - PaddingRight);
			for (int i = 0; i < lines.Count; i++) canvas.DrawText(lines[i], PaddingLeft, PaddingTop + textSize * (i + 1) * 1.2f - textSize * 0.25f, paint);
		}

		internal override string Describe()
		{
			if (Shown.Length == 0) return base.Describe();
			var color = textColor.ToArgb() == Color.Black.ToArgb() ? "" : " color #" + (textColor.ToArgb() & 0xFFFFFF).ToString("X6");
			return (text.Length > 0 ? "\"" + text.Replace("\n", "\\n") + "\"" : "hint \"" + hint.Replace("\n", "\\n") + "\"") + color;
		}
	}

	public class EditText : TextView
	{
		public EditText(Context context) : base(context)
		{
			var p = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 8, context.Resources.DisplayMetrics);
			SetPadding(p, p, p, p);
			Background = new ColorDrawable(Color.Argb(255, 250, 250, 250));
		}
		public EditText(Context context, IAttributeSet attrs) : this(context) { }
	}

	public class Button : TextView
	{
		public Button(Context context) : base(context)
		{
			var p = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 8, context.Resources.DisplayMetrics);
			SetPadding(p, p, p, p);
			Background = new ColorDrawable(Color.LightGray);
			Clickable = true;
		}
		public Button(Context context, IAttributeSet attrs) : this(context) { }
	}

	public abstract class CompoundButton : Button
	{
		bool isChecked;
		protected CompoundButton(Context context) : base(context) { Background = null; }
		public bool Checked
		{
			get => isChecked;
			set { isChecked = value; Invalidate(); }
		}
		public virtual void Toggle() => Checked = !Checked;
		public override bool PerformClick()
		{
			if (!Enabled) return false;
			Toggle();
			base.PerformClick();
			return true;
		}
		internal override (int width, int height) MeasureContent(int width, int height)
		{
			var c = base.MeasureContent(width - (int)TextSize * 2, height);
			return (c.width + (int)TextSize * 2, c.height);
		}
		protected override void OnDraw(Canvas canvas)
		{
			var paint = new Paint { Color = Color.Black, StrokeWidth = 2 };
			paint.SetStyle(Checked ? Paint.Style.Fill : Paint.Style.Stroke);
			canvas.DrawRect(PaddingLeft, PaddingTop + 4, PaddingLeft + TextSize, PaddingTop + 4 + TextSize, paint);
			canvas.Save();
			canvas.Translate(TextSize * 2, 0);
			base.OnDraw(canvas);
			canvas.Restore();
		}
		internal override string Describe() => (Checked ? "[x] " : "[ ] ") + base.Describe();
	}

	public class CheckBox : CompoundButton
	{
		public CheckBox(Context context) : base(context) { }
		public CheckBox(Context context, IAttributeSet attrs) : this(context) { }
	}

	public class RadioButton : CompoundButton
	{
		public RadioButton(Context context) : base(context) { }
		public RadioButton(Context context, IAttributeSet attrs) : this(context) { }
		/// <summary>A radio button only checks; its group unchecks the others.</summary>
		public override void Toggle()
		{
			if (Checked) return;
			if (Parent is RadioGroup group)
			{
				foreach (var other in group.Children.OfType<RadioButton>()) other.Checked = false;
			}
			Checked = true;
		}
	}

	public class ImageView : View
	{
		Drawable drawable;
		internal int imageResource;

		public ImageView(Context context) : base(context) { }
		public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public ImageView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
		public ImageView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
		protected ImageView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public Drawable Drawable => drawable;

		public void SetImageDrawable(Drawable d)
		{
			drawable = d;
			RequestLayout();
		}
		public void SetImageBitmap(Bitmap bm)
		{
			imageResource = 0;
			SetImageDrawable(bm == null ? null : new BitmapDrawable(Resources, bm));
		}
		public void SetImageResource(int resId)
		{
			SetImageBitmap(resId == 0 ? null : BitmapFactory.DecodeResource(Resources, resId));
			imageResource = resId;
		}
		/// <summary>
		/// Ignored in this stub; Android uses it to size the view to the image's aspect ratio.
		/// </summary>
		public void SetAdjustViewBounds(bool adjustViewBounds) { }

		internal override (int width, int height) MeasureContent(int width, int height)
		{
			int w = drawable?.IntrinsicWidth ?? 0, h = drawable?.IntrinsicHeight ?? 0;
			if (w <= 0 || h <= 0) return (0, 0);
			var scale = Math.Min(1f, Math.Min((float)width / w, (float)height / h));
			return ((int)(w * scale), (int)(h * scale));
		}

		/// <summary>The image centred and scaled to fit inside the view (fitCenter).</summary>
		protected override void OnDraw(Canvas canvas)
		{
			int w = drawable?.IntrinsicWidth ?? 0, h = drawable?.IntrinsicHeight ?? 0;
			if (w <= 0 || h <= 0) return;
			int aw = Width - PaddingLeft - PaddingRight, ah = Height - PaddingTop - PaddingBottom;
			var scale = Math.Min((float)aw / w, (float)ah / h);
			int dw = (int)(w * scale), dh = (int)(h * scale), x = PaddingLeft + (aw - dw) / 2, y = PaddingTop + (ah - dh) / 2;
			drawable.SetBounds(x, y, x + dw, y + dh);
			drawable.Draw(canvas);
		}

		internal override string Describe()
		{
			var name = ResourceTable.AnyName(imageResource);
			var image = name != null ? "src " + name : drawable is BitmapDrawable b && b.Bitmap != null ? "image " + b.Bitmap.Width + "x" + b.Bitmap.Height : null;
			var all = string.Join(" ", new[] { image, base.Describe() }.Where(s => s != null));
			return all.Length == 0 ? null : all;
		}
	}

	public class ImageButton : ImageView
	{
		public ImageButton(Context context) : base(context) { Clickable = true; }
		public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs) { Clickable = true; }
		public ImageButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { Clickable = true; }
		public ImageButton(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { Clickable = true; }
		protected ImageButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
	}

	public class FrameLayout : ViewGroup
	{
		public FrameLayout(Context context) : base(context) { }
		public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public class RelativeLayout : ViewGroup
	{
		public new class LayoutParams : MarginLayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height) { }
		}
		public RelativeLayout(Context context) : base(context) { }
		public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public class ScrollView : FrameLayout
	{
		int scrollY;
		public ScrollView(Context context) : base(context) { }
		public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public int ScrollY => scrollY;
		public override void ScrollTo(int x, int y)
		{
			// Only negative offsets are clamped; Android also limits the scroll to the child's
			// height less the view's.
			scrollY = Math.Max(0, y);
			RequestLayout();
		}
		internal override int ScrollOffset => scrollY;
		/// <summary>The child may be as high as it likes: the rest scrolls.</summary>
		internal override (int width, int height) MeasureContent(int width, int height)
		{
			var c = base.MeasureContent(width, 100000);
			return (c.width, Math.Min(c.height, height));
		}
	}

	public class LinearLayout : ViewGroup
	{
		public new class LayoutParams : MarginLayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height) { }
			public LayoutParams(int width, int height, float weight) : base(width, height) { Weight = weight; }
			public float Weight { get; set; }
		}

		GravityFlags gravity;

		public LinearLayout(Context context) : base(context) { }
		public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public Orientation Orientation { get; set; } = Orientation.Vertical;
		public void SetGravity(GravityFlags gravity) { this.gravity = gravity; RequestLayout(); }

		internal override ViewGroup.LayoutParams DefaultLayoutParams() => Orientation == Orientation.Vertical
			? new LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent)
			: new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);

		bool Vertical => Orientation == Orientation.Vertical;
		static float Weight(View v) => v.LayoutParameters is LayoutParams lp ? lp.Weight : 0;

		/// <summary>Children stacked; those with a weight share the room the others leave.</summary>
		internal override (int width, int height) MeasureContent(int width, int height)
		{
			var shown = Children.Where(c => c.Visibility != ViewStates.Gone).ToList();
			int used = 0, across = 0;
			foreach (var c in shown.Where(c => Weight(c) == 0))
			{
				var m = Margins(c);
				if (Vertical)
				{
					c.MeasureView(Math.Max(0, width - m.l - m.r), Math.Max(0, height - used - m.t - m.b));
					used += c.MeasuredHeight + m.t + m.b;
					across = Math.Max(across, c.MeasuredWidth + m.l + m.r);
				}
				else
				{
					c.MeasureView(Math.Max(0, width - used - m.l - m.r), Math.Max(0, height - m.t - m.b));
					used += c.MeasuredWidth + m.l + m.r;
					across = Math.Max(across, c.MeasuredHeight + m.t + m.b);
				}
			}
			var weighted = shown.Where(c => Weight(c) > 0).ToList();
			var total = weighted.Sum(Weight);
			var room = Math.Max(0, (Vertical ? height : width) - used);
			foreach (var c in weighted)
			{
				var share = (int)(room * Weight(c) / total);
				if (Vertical)
				{
					c.MeasureView(width, share);
					c.SetMeasured(c.MeasuredWidth, share);
					across = Math.Max(across, c.MeasuredWidth);
				}
				else
				{
					c.MeasureView(share, height);
					c.SetMeasured(share, c.MeasuredHeight);
					across = Math.Max(across, c.MeasuredHeight);
				}
				used += share;
			}
			return Vertical ? (across, used) : (used, across);
		}

		internal override void LayoutChildren()
		{
			var shown = Children.Where(c => c.Visibility != ViewStates.Gone).ToList();
			int inner = Width - PaddingLeft - PaddingRight;
			int total = shown.Sum(c => c.MeasuredWidth + Margins(c).l + Margins(c).r);
			// Only the Right and CenterHorizontal gravity bits are read, so vertical gravity has
			// no effect here, unlike Android.
			int pos = Vertical ? PaddingTop : PaddingLeft + ((gravity & GravityFlags.Right) == GravityFlags.Right ? inner - total : (gravity & GravityFlags.CenterHorizontal) != 0 ? (inner - total) / 2 : 0);
			foreach (var c in shown)
			{
				var m = Margins(c);
				if (Vertical)
				{
					var x = (gravity & GravityFlags.Right) == GravityFlags.Right ? inner - c.MeasuredWidth : (gravity & GravityFlags.CenterHorizontal) != 0 ? (inner - c.MeasuredWidth) / 2 : m.l;
					c.LayoutView(PaddingLeft + x, pos + m.t, c.MeasuredWidth, c.MeasuredHeight);
					pos += c.MeasuredHeight + m.t + m.b;
				}
				else
				{
					c.LayoutView(pos + m.l, PaddingTop + m.t, c.MeasuredWidth, c.MeasuredHeight);
					pos += c.MeasuredWidth + m.l + m.r;
				}
			}
		}
	}

	public class RadioGroup : LinearLayout
	{
		public RadioGroup(Context context) : base(context) { }
		public RadioGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public class ProgressBar : View
	{
		int max = 100, progress;
		public ProgressBar(Context context) : base(context) { }
		public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public int Max { get => max; set { max = value; Invalidate(); } }
		/// <summary>
		/// Values are capped at Max but not raised to zero, while Android keeps progress between
		/// its minimum and Max.
		/// </summary>
		public int Progress { get => progress; set { progress = Math.Min(value, max); Invalidate(); } }
		internal override (int width, int height) MeasureContent(int width, int height) => (width, 16);
		protected override void OnDraw(Canvas canvas)
		{
			canvas.DrawRect(0, 0, Width, Height, new Paint { Color = Color.LightGray });
			if (max > 0) canvas.DrawRect(0, 0, Width * progress / max, Height, new Paint { Color = Color.Blue });
		}
		internal override string Describe() => progress + "/" + max;
	}

	public interface IAdapter
	{
		int Count { get; }
		long GetItemId(int position);
		View GetView(int position, View convertView, ViewGroup parent);
	}

	public interface ISpinnerAdapter : IAdapter
	{
		View GetDropDownView(int position, View convertView, ViewGroup parent);
	}

	public abstract class BaseAdapter : Java.Lang.Object, ISpinnerAdapter
	{
		public abstract int Count { get; }
		public abstract long GetItemId(int position);
		public abstract View GetView(int position, View convertView, ViewGroup parent);
		public virtual View GetDropDownView(int position, View convertView, ViewGroup parent) => GetView(position, convertView, parent);
	}

	public class ArrayAdapter : BaseAdapter
	{
		readonly IList objects;
		readonly Context context;
		readonly int resource;
		public ArrayAdapter(Context context, int textViewResourceId, IList objects)
		{
			this.context = context;
			resource = textViewResourceId;
			this.objects = objects;
		}
		public override int Count => objects.Count;
		public override long GetItemId(int position) => position;
		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			var view = (TextView)LayoutInflater.From(context).Inflate(resource, parent, false);
			view.Text = objects[position]?.ToString();
			return view;
		}
	}

	public class ItemSelectedEventArgs : EventArgs
	{
		public ItemSelectedEventArgs(int position, long id) { Position = position; Id = id; }
		public int Position { get; }
		public long Id { get; }
	}

	/// <summary>Shows the selected item's view (from the adapter) as its one child.</summary>
	public class Spinner : ViewGroup
	{
		ISpinnerAdapter adapter;
		int position;
		public Spinner(Context context) : base(context) { Clickable = true; }
		public Spinner(Context context, IAttributeSet attrs) : base(context, attrs) { Clickable = true; }

		public ISpinnerAdapter Adapter
		{
			get => adapter;
			set { adapter = value; SetSelection(0); }
		}
		public int SelectedItemPosition => adapter != null && adapter.Count > 0 ? position : -1;
		public long SelectedItemId => SelectedItemPosition < 0 ? long.MinValue : adapter.GetItemId(position);
		public event EventHandler<ItemSelectedEventArgs> ItemSelected;

		public void SetSelection(int index)
		{
			position = index;
			RemoveAllViews();
			if (adapter == null || index < 0 || index >= adapter.Count) return;
			AddView(adapter.GetView(index, null, this));
			// ItemSelected fires at once on every call, even for the same position; Android posts
			// it later and only when the selection changes.
			ItemSelected?.Invoke(this, new ItemSelectedEventArgs(index, adapter.GetItemId(index)));
		}

		internal override string Describe() => adapter == null ? null : "item " + SelectedItemPosition + " of " + adapter.Count;
	}

	public enum ToastLength { Short = 0, Long = 1 }

	public class Toast : Java.Lang.Object
	{
		readonly string text;
		Toast(string text) { this.text = text; }
		/// <summary>
		/// The context and duration are ignored, and Show only prints the text instead of putting a
		/// toast on screen.
		/// </summary>
		public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);
		public void Show() => Phone.Print("toast: " + text);
	}

	public class MediaController : FrameLayout
	{
		/// <summary>
		/// Shows no playback controls, unlike Android's MediaController.
		/// </summary>
		public MediaController(Context context) : base(context) { }
	}
}

namespace Android.Text
{
	[Flags]
	public enum InputTypes { Null = 0, ClassText = 1, ClassNumber = 2, ClassPhone = 3, NumberFlagDecimal = 8192 }
}
