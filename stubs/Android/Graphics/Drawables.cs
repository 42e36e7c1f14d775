// Stand-in for Mono.Android's Android.Graphics.Drawables over SkiaSharp: bitmap and color drawables drawn into their bounds.
using Android.Content.Res;

namespace Android.Graphics.Drawables
{
	public abstract class Drawable : Java.Lang.Object
	{
		readonly Rect bounds = new Rect();

		/// <summary>Where the drawable draws; setting it copies the rectangle, as Android's setBounds does.</summary>
		public Rect Bounds
		{
			get => bounds;
			set => SetBounds(value.Left, value.Top, value.Right, value.Bottom);
		}

		public void SetBounds(int left, int top, int right, int bottom)
		{
			bounds.Left = left;
			bounds.Top = top;
			bounds.Right = right;
			bounds.Bottom = bottom;
		}

		/// <summary>The natural size, -1 when the drawable has none.</summary>
		public virtual int IntrinsicWidth => -1;
		public virtual int IntrinsicHeight => -1;

		public abstract void Draw(Canvas canvas);
	}

	/// <summary>A bitmap stretched over the bounds; a null bitmap draws nothing.</summary>
	public class BitmapDrawable : Drawable
	{
		readonly Paint paint = new Paint { Dither = true };

		public BitmapDrawable(Bitmap bitmap)
		{
			Bitmap = bitmap;
		}

		public BitmapDrawable(Resources res, Bitmap bitmap) : this(bitmap)
		{
		}

		public Bitmap Bitmap { get; }

		public override int IntrinsicWidth => Bitmap?.Width ?? -1;
		public override int IntrinsicHeight => Bitmap?.Height ?? -1;

		public override void Draw(Canvas canvas)
		{
			if (Bitmap != null)
			{
				canvas.DrawBitmap(Bitmap, null, Bounds, paint);
			}
		}
	}

	/// <summary>A solid color filling the bounds.</summary>
	public class ColorDrawable : Drawable
	{
		public ColorDrawable(Color color)
		{
			Color = color;
		}

		public Color Color { get; set; }

		public override void Draw(Canvas canvas)
		{
			if (Color.A != 0)
			{
				canvas.DrawRect(Bounds, new Paint { Color = Color });
			}
		}
	}
}
