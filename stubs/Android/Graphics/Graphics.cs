// Stand-in for Mono.Android's Android.Graphics over SkiaSharp: colors, rects, matrices, paths, paints, typefaces and the canvas.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Android.Content.Res;
using SkiaSharp;

namespace Android.Graphics
{
	/// <summary>A 32-bit ARGB color, as Xamarin's struct.</summary>
	public struct Color
	{
		static readonly Dictionary<string, uint> names = new Dictionary<string, uint>
		{
			{ "black", 0xFF000000 }, { "darkgray", 0xFF444444 }, { "gray", 0xFF888888 }, { "lightgray", 0xFFCCCCCC },
			{ "white", 0xFFFFFFFF }, { "red", 0xFFFF0000 }, { "green", 0xFF00FF00 }, { "blue", 0xFF0000FF },
			{ "yellow", 0xFFFFFF00 }, { "cyan", 0xFF00FFFF }, { "magenta", 0xFFFF00FF }, { "aqua", 0xFF00FFFF },
			{ "fuchsia", 0xFFFF00FF }, { "darkgrey", 0xFF444444 }, { "grey", 0xFF888888 }, { "lightgrey", 0xFFCCCCCC },
			{ "lime", 0xFF00FF00 }, { "maroon", 0xFF800000 }, { "navy", 0xFF000080 }, { "olive", 0xFF808000 },
			{ "purple", 0xFF800080 }, { "silver", 0xFFC0C0C0 }, { "teal", 0xFF008080 },
		};

		readonly int color;

		public Color(int argb)
		{
			color = argb;
		}

		Color(uint argb)
		{
			color = (int)argb;
		}

		public byte A => (byte)(color >> 24);
		public byte R => (byte)(color >> 16);
		public byte G => (byte)(color >> 8);
		public byte B => (byte)color;

		public int ToArgb() => color;

		public static Color Argb(int alpha, int red, int green, int blue) => new Color((alpha << 24) | (red << 16) | (green << 8) | blue);

		public static Color Rgb(int red, int green, int blue) => Argb(255, red, green, blue);

		/// <summary>"#RRGGBB", "#AARRGGBB" or one of Android's color names; anything else throws, as on Android.</summary>
		public static Color ParseColor(string colorString)
		{
			if (colorString != null && colorString.StartsWith("#"))
			{
				var hex = colorString.Substring(1);
				if ((hex.Length == 6 || hex.Length == 8) && uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var value))
				{
					return new Color(hex.Length == 6 ? value | 0xFF000000 : value);
				}
			}
			else if (colorString != null && names.TryGetValue(colorString.ToLowerInvariant(), out var named))
			{
				return new Color(named);
			}
			throw new ArgumentException("Unknown color: " + colorString);
		}

		public static implicit operator int(Color c) => c.color;

		internal SKColor ToSK() => new SKColor((uint)color);

		public static Color Transparent => new Color(0x00000000);
		public static Color Black => new Color(0xFF000000);
		public static Color White => new Color(0xFFFFFFFF);
		public static Color Red => new Color(0xFFFF0000);
		public static Color Green => new Color(0xFF00FF00);
		public static Color Blue => new Color(0xFF0000FF);
		public static Color Yellow => new Color(0xFFFFFF00);
		public static Color Gray => new Color(0xFF888888);
		public static Color LightGray => new Color(0xFFCCCCCC);
		public static Color ForestGreen => new Color(0xFF228B22);
	}

	/// <summary>An integer rectangle; Width() and Height() are methods as on Android.</summary>
	public class Rect : Java.Lang.Object
	{
		public Rect()
		{
		}

		public Rect(int left, int top, int right, int bottom)
		{
			Left = left;
			Top = top;
			Right = right;
			Bottom = bottom;
		}

		public int Left { get; set; }
		public int Top { get; set; }
		public int Right { get; set; }
		public int Bottom { get; set; }

		public int Width() => Right - Left;
		public int Height() => Bottom - Top;
		public int CenterX() => (Left + Right) >> 1;
		public int CenterY() => (Top + Bottom) >> 1;

		internal SKRect ToSK() => new SKRect(Left, Top, Right, Bottom);
	}

	/// <summary>A 3x3 transform; Post* applies after the current transform, Pre* before, as on Android.</summary>
	public class Matrix : Java.Lang.Object
	{
		internal SKMatrix Native = SKMatrix.Identity;

		public bool PostRotate(float degrees)
		{
			Native = Native.PostConcat(SKMatrix.CreateRotationDegrees(degrees));
			return true;
		}

		public bool PostScale(float sx, float sy)
		{
			Native = Native.PostConcat(SKMatrix.CreateScale(sx, sy));
			return true;
		}

		public bool PostTranslate(float dx, float dy)
		{
			Native = Native.PostConcat(SKMatrix.CreateTranslation(dx, dy));
			return true;
		}

		public bool PreScale(float sx, float sy)
		{
			Native = Native.PreConcat(SKMatrix.CreateScale(sx, sy));
			return true;
		}
	}

	public class Path : Java.Lang.Object
	{
		internal readonly SKPathBuilder Native = new SKPathBuilder();

		public void MoveTo(float x, float y) => Native.MoveTo(x, y);
		public void LineTo(float x, float y) => Native.LineTo(x, y);
		public void Close() => Native.Close();
		public void Reset() => Native.Reset();
	}

	public class ColorFilter : Java.Lang.Object
	{
		internal SKColorFilter Native;
	}

	/// <summary>Multiplies the RGB channels by mul and adds add (alpha is left alone).</summary>
	public class LightingColorFilter : ColorFilter
	{
		public LightingColorFilter(int mul, int add)
		{
			Native = SKColorFilter.CreateLighting(new SKColor((uint)mul), new SKColor((uint)add));
		}
	}

	public enum TypefaceStyle { Normal = 0, Bold = 1, Italic = 2, BoldItalic = 3 }

	/// <summary>A font face; styles the face lacks are synthesized (emboldened, skewed) as Android does.</summary>
	public class Typeface : Java.Lang.Object
	{
		static readonly Dictionary<string, Typeface> assets = new Dictionary<string, Typeface>();

		internal readonly SKTypeface Native;
		internal readonly TypefaceStyle Style;

		Typeface(SKTypeface native, TypefaceStyle style)
		{
			Native = native;
			Style = style;
		}

		public static Typeface Default { get; } = new Typeface(SKTypeface.Default, TypefaceStyle.Normal);

		public static Typeface Create(Typeface family, TypefaceStyle style) => new Typeface((family ?? Default).Native, style);

		/// <summary>The font file of the app's assets; a missing or unreadable file gives the default face.</summary>
		public static Typeface CreateFromAsset(AssetManager mgr, string path)
		{
			lock (assets)
			{
				if (!assets.TryGetValue(path ?? "", out var face))
				{
					// An asset that can't be opened or read falls back to the default face here,
					// and that fallback is cached under the path, so it is never retried;
					// Android's CreateFromAsset throws a RuntimeException for a font asset it
					// can't find.
					face = Default;
					try
					{
						using (var stream = mgr.Open(path))
						using (var memory = new MemoryStream())
						{
							stream.CopyTo(memory);
							var native = SKTypeface.FromData(SKData.CreateCopy(memory.ToArray()));
							if (native != null)
							{
								face = new Typeface(native, TypefaceStyle.Normal);
							}
						}
					}
					catch (Exception)
					{
					}
					assets[path ?? ""] = face;
				}
				return face;
			}
		}
	}

	[Flags]
	public enum PaintFlags { AntiAlias = 1, FilterBitmap = 2, Dither = 4 }

	public class Paint : Java.Lang.Object
	{
		public sealed class Style
		{
			public static readonly Style Fill = new Style(SKPaintStyle.Fill);
			public static readonly Style Stroke = new Style(SKPaintStyle.Stroke);
			public static readonly Style FillAndStroke = new Style(SKPaintStyle.StrokeAndFill);

			internal readonly SKPaintStyle Native;

			Style(SKPaintStyle native)
			{
				Native = native;
			}
		}

		Style style = Style.Fill;
		Typeface typeface;
		ColorFilter colorFilter;

		public Color Color { get; set; } = Color.Black;
		public float TextSize { get; set; } = 12f;
		public float StrokeWidth { get; set; }

		/// <summary>Bitmap filtering is on by default, as on Android 9 and later.</summary>
		public PaintFlags Flags { get; set; } = PaintFlags.FilterBitmap;

		public bool AntiAlias
		{
			get => (Flags & PaintFlags.AntiAlias) != 0;
			set => Flags = value ? Flags | PaintFlags.AntiAlias : Flags & ~PaintFlags.AntiAlias;
		}

		public bool FilterBitmap
		{
			get => (Flags & PaintFlags.FilterBitmap) != 0;
			set => Flags = value ? Flags | PaintFlags.FilterBitmap : Flags & ~PaintFlags.FilterBitmap;
		}

		public bool Dither
		{
			get => (Flags & PaintFlags.Dither) != 0;
			set => Flags = value ? Flags | PaintFlags.Dither : Flags & ~PaintFlags.Dither;
		}

		public void SetStyle(Style style)
		{
			this.style = style ?? Style.Fill;
		}

		public Typeface SetTypeface(Typeface typeface)
		{
			this.typeface = typeface;
			return typeface;
		}

		public ColorFilter SetColorFilter(ColorFilter filter)
		{
			colorFilter = filter;
			return filter;
		}

		/// <summary>The advance width of the text.</summary>
		public float MeasureText(string text)
		{
			using (var font = ToSKFont())
			{
				// Null text is measured as an empty string here and gives 0, whereas Android's
				// MeasureText throws for null text.
				return font.MeasureText(text ?? "");
			}
		}

		/// <summary>The bounds of text[start..end] drawn at (0,0), rounded outwards.</summary>
		public void GetTextBounds(string text, int start, int end, Rect bounds)
		{
			using (var font = ToSKFont())
			{
				font.MeasureText(text.Substring(start, end - start), out var r);
				bounds.Left = (int)Math.Floor(r.Left);
				bounds.Top = (int)Math.Floor(r.Top);
				bounds.Right = (int)Math.Ceiling(r.Right);
				bounds.Bottom = (int)Math.Ceiling(r.Bottom);
			}
		}

		internal SKSamplingOptions Sampling => FilterBitmap ? new SKSamplingOptions(SKFilterMode.Linear) : new SKSamplingOptions(SKFilterMode.Nearest);

		internal SKPaint ToSK()
		{
			return new SKPaint
			{
				Color = Color.ToSK(),
				IsAntialias = AntiAlias,
				IsDither = Dither,
				Style = style.Native,
				StrokeWidth = StrokeWidth,
				ColorFilter = colorFilter?.Native,
			};
		}

		internal SKFont ToSKFont()
		{
			var face = typeface ?? Typeface.Default;
			var bold = (face.Style & TypefaceStyle.Bold) != 0 && !face.Native.IsBold;
			var italic = (face.Style & TypefaceStyle.Italic) != 0 && !face.Native.IsItalic;
			return new SKFont(face.Native, TextSize)
			{
				Edging = AntiAlias ? SKFontEdging.Antialias : SKFontEdging.Alias,
				Embolden = bold,
				SkewX = italic ? -0.25f : 0f,
			};
		}
	}

	/// <summary>Draws into a bitmap. Width and Height are the bitmap's; the view system sets them to a view's size while it draws.</summary>
	public class Canvas : Java.Lang.Object
	{
		internal readonly SKCanvas Native;

		public Canvas(Bitmap bitmap)
		{
			Native = new SKCanvas(bitmap.Pixels());
			Width = bitmap.Width;
			Height = bitmap.Height;
		}

		public int Width { get; internal set; }
		public int Height { get; internal set; }

		public int Save() => Native.Save();
		public void Restore() => Native.Restore();
		public void Translate(float dx, float dy) => Native.Translate(dx, dy);
		public void Rotate(float degrees, float px, float py) => Native.RotateDegrees(degrees, px, py);
		public void Scale(float sx, float sy, float px, float py) => Native.Scale(sx, sy, px, py);

		public bool ClipRect(int left, int top, int right, int bottom)
		{
			Native.ClipRect(new SKRect(left, top, right, bottom));
			return !Native.IsClipEmpty;
		}

		public void DrawColor(Color color) => Native.DrawColor(color.ToSK(), SKBlendMode.SrcOver);

		public void DrawRect(float left, float top, float right, float bottom, Paint paint)
		{
			using (var p = paint.ToSK())
			{
				Native.DrawRect(new SKRect(left, top, right, bottom), p);
			}
		}

		public void DrawRect(Rect r, Paint paint) => DrawRect(r.Left, r.Top, r.Right, r.Bottom, paint);

		public void DrawCircle(float cx, float cy, float radius, Paint paint)
		{
			using (var p = paint.ToSK())
			{
				Native.DrawCircle(cx, cy, radius, p);
			}
		}

		public void DrawPath(Path path, Paint paint)
		{
			using (var p = paint.ToSK())
			using (var skPath = path.Native.Snapshot())
			{
				Native.DrawPath(skPath, p);
			}
		}

		public void DrawText(string text, float x, float y, Paint paint)
		{
			using (var p = paint.ToSK())
			using (var font = paint.ToSKFont())
			{
				Native.DrawText(text, x, y, SKTextAlign.Left, font, p);
			}
		}

		public void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint)
		{
			using (var p = paint?.ToSK())
			{
				Native.DrawBitmap(bitmap.Pixels(), left, top, Sampling(paint), p);
			}
		}

		/// <summary>Draws the src part of the bitmap (all of it when src is null) scaled into dst.</summary>
		public void DrawBitmap(Bitmap bitmap, Rect src, Rect dst, Paint paint)
		{
			var pixels = bitmap.Pixels();
			using (var p = paint?.ToSK())
			{
				Native.DrawBitmap(pixels, src?.ToSK() ?? new SKRect(0, 0, pixels.Width, pixels.Height), dst.ToSK(), Sampling(paint), p);
			}
		}

		public void DrawBitmap(Bitmap bitmap, Matrix matrix, Paint paint)
		{
			var m = matrix?.Native ?? SKMatrix.Identity;
			Native.Save();
			Native.Concat(m);
			DrawBitmap(bitmap, 0, 0, paint);
			Native.Restore();
		}

		static SKSamplingOptions Sampling(Paint paint) => paint?.Sampling ?? new SKSamplingOptions(SKFilterMode.Linear);

		protected override void Dispose(bool disposing)
		{
			Native.Dispose();
			base.Dispose(disposing);
		}
	}

	/// <summary>The camera preview's surface; the camera stand-in keeps its own state.</summary>
	public class SurfaceTexture : Java.Lang.Object
	{
		/// <summary>
		/// texName is ignored and no OpenGL ES texture is attached, unlike Android, where frames
		/// sent to the surface stream into that texture.
		/// </summary>
		public SurfaceTexture(int texName)
		{
		}
	}

	public enum Format { Unknown = 0, Rgba8888 = 1, Rgbx8888 = 2, Rgb888 = 3, Rgb565 = 4, Jpeg = 256 }
}
