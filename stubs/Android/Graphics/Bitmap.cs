// Stand-in for Mono.Android's Android.Graphics.Bitmap and BitmapFactory over SkiaSharp: real decoding, scaling, rotating and encoding.
using System;
using System.IO;
using System.Runtime.InteropServices;
using Android.Content.Res;
using SkiaSharp;

namespace Android.Graphics
{
	/// <summary>Premultiplied 32-bit pixels. Dispose only drops the peer as in Xamarin; Recycle frees the pixels.</summary>
	public sealed class Bitmap : Java.Lang.Object
	{
		public sealed class Config
		{
			public static readonly Config Argb8888 = new Config();

			Config()
			{
			}
		}

		public enum CompressFormat { Jpeg, Png, Webp }

		SKBitmap native;

		internal Bitmap(SKBitmap native)
		{
			this.native = native;
			Width = native.Width;
			Height = native.Height;
		}

		public int Width { get; }
		public int Height { get; }

		/// <summary>The pixels; throws, as Android does, once the bitmap is recycled.</summary>
		internal SKBitmap Pixels() => native ?? throw new InvalidOperationException("Canvas: trying to use a recycled bitmap " + this);

		public static Bitmap CreateBitmap(int width, int height, Config config)
		{
			if (width <= 0 || height <= 0)
			{
				throw new ArgumentException("width and height must be > 0");
			}
			var pixels = new SKBitmap(new SKImageInfo(width, height, SKImageInfo.PlatformColorType, SKAlphaType.Premul));
			pixels.Erase(SKColors.Transparent);
			return new Bitmap(pixels);
		}

		public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height) => CreateBitmap(source, x, y, width, height, null, false);

		/// <summary>The part (x, y, width, height) of source transformed by m; the result is the transformed part's bounding box.</summary>
		public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
		{
			var pixels = source.Pixels();
			if (x < 0 || y < 0 || width <= 0 || height <= 0 || x + width > source.Width || y + height > source.Height)
			{
				throw new ArgumentException("the rectangle must lie inside the bitmap and not be empty");
			}
			var matrix = m?.Native ?? SKMatrix.Identity;
			var bounds = matrix.MapRect(new SKRect(0, 0, width, height));
			var result = CreateBitmap((int)Math.Round(bounds.Width), (int)Math.Round(bounds.Height), Config.Argb8888);
			using (var canvas = new SKCanvas(result.native))
			{
				canvas.Translate(-bounds.Left, -bounds.Top);
				canvas.Concat(matrix);
				canvas.DrawBitmap(pixels, SKRect.Create(x, y, width, height), new SKRect(0, 0, width, height), Sampling(filter));
			}
			return result;
		}

		public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
		{
			var pixels = src.Pixels();
			var result = CreateBitmap(dstWidth, dstHeight, Config.Argb8888);
			using (var canvas = new SKCanvas(result.native))
			{
				canvas.DrawBitmap(pixels, new SKRect(0, 0, src.Width, src.Height), new SKRect(0, 0, dstWidth, dstHeight), Sampling(filter));
			}
			return result;
		}

		/// <summary>
		/// The config and isMutable arguments are ignored, and the copy keeps this bitmap's pixel
		/// format.
		/// </summary>
		public Bitmap Copy(Config config, bool isMutable)
		{
			var copy = Pixels().Copy();
			return copy == null ? null : new Bitmap(copy);
		}

		/// <summary>Encodes the bitmap into the stream (JPEG drops the alpha channel onto black, as Android does).</summary>
		public bool Compress(CompressFormat format, int quality, Stream stream)
		{
			var skFormat = format == CompressFormat.Jpeg ? SKEncodedImageFormat.Jpeg : format == CompressFormat.Png ? SKEncodedImageFormat.Png : SKEncodedImageFormat.Webp;
			return Pixels().Encode(stream, skFormat, quality);
		}

		/// <summary>The unpremultiplied ARGB color of a pixel.</summary>
		public int GetPixel(int x, int y)
		{
			if (x < 0 || y < 0 || x >= Width || y >= Height)
			{
				throw new ArgumentException("x and y must be inside the bitmap");
			}
			return (int)(uint)Pixels().GetPixel(x, y);
		}

		/// <summary>Unpremultiplied ARGB colors of the rectangle (x, y, width, height), row by row, into pixels[offset + row * stride + column].</summary>
		public void GetPixels(int[] pixels, int offset, int stride, int x, int y, int width, int height)
		{
			if (width == 0 || height == 0)
			{
				return;
			}
			if (x < 0 || y < 0 || width < 0 || height < 0 || x + width > Width || y + height > Height)
			{
				throw new ArgumentException("the rectangle must lie inside the bitmap");
			}
			if (stride < width || offset < 0 || offset + (long)(height - 1) * stride + width > pixels.Length)
			{
				throw new ArgumentException("the pixels array is too small for offset, stride, width and height");
			}
			var info = new SKImageInfo(width, height, SKColorType.Bgra8888, SKAlphaType.Unpremul);
			var handle = GCHandle.Alloc(pixels, GCHandleType.Pinned);
			try
			{
				using (var pixmap = Pixels().PeekPixels())
				{
					pixmap.ReadPixels(info, handle.AddrOfPinnedObject() + offset * 4, stride * 4, x, y);
				}
			}
			finally
			{
				handle.Free();
			}
		}

		public void Recycle()
		{
			native?.Dispose();
			native = null;
		}

		static SKSamplingOptions Sampling(bool filter) => new SKSamplingOptions(filter ? SKFilterMode.Linear : SKFilterMode.Nearest);
	}

	/// <summary>Decodes images; like Android it returns null (never throws) when the data is missing or not an image.</summary>
	public class BitmapFactory : Java.Lang.Object
	{
		public class Options : Java.Lang.Object
		{
			public bool InJustDecodeBounds { get; set; }
			public int InSampleSize { get; set; }
			public int OutWidth { get; set; }
			public int OutHeight { get; set; }
		}

		public static Bitmap DecodeFile(string pathName) => DecodeFile(pathName, null);

		public static Bitmap DecodeFile(string pathName, Options opts)
		{
			try
			{
				using (var stream = File.OpenRead(pathName))
				{
					return DecodeStream(stream, null, opts);
				}
			}
			catch (Exception)
			{
				return null;
			}
		}

		public static Bitmap DecodeResource(Resources res, int id) => DecodeResource(res, id, null);

		/// <summary>
		/// The image is decoded at its file size, with no density scaling, unlike Android, which
		/// scales drawable resources from their folder density to the screen density.
		/// </summary>
		public static Bitmap DecodeResource(Resources res, int id, Options opts)
		{
			try
			{
				using (var stream = res.OpenRawResource(id))
				{
					return DecodeStream(stream, null, opts);
				}
			}
			catch (Exception)
			{
				return null;
			}
		}

		public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
		{
			try
			{
				return DecodeStream(new MemoryStream(data, offset, length), null, null);
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>Fills OutWidth/OutHeight (-1 on failure) with the size after InSampleSize (rounded down to a power of 2); InJustDecodeBounds returns null.</summary>
		public static Bitmap DecodeStream(Stream stream, Rect outPadding, Options opts)
		{
			if (opts != null)
			{
				opts.OutWidth = -1;
				opts.OutHeight = -1;
			}
			if (outPadding != null)
			{
				outPadding.Left = outPadding.Top = outPadding.Right = outPadding.Bottom = -1;
			}
			try
			{
				var memory = new MemoryStream();
				stream.CopyTo(memory);
				using (var data = SKData.CreateCopy(memory.ToArray()))
				using (var codec = SKCodec.Create(data))
				{
					if (codec == null)
					{
						return null;
					}
					var sample = 1;
					while (sample * 2 <= (opts?.InSampleSize ?? 1))
					{
						sample *= 2;
					}
					var width = Math.Max(1, codec.Info.Width / sample);
					var height = Math.Max(1, codec.Info.Height / sample);
					if (opts != null)
					{
						opts.OutWidth = width;
						opts.OutHeight = height;
						if (opts.InJustDecodeBounds)
						{
							return null;
						}
					}
					var pixels = SKBitmap.Decode(codec, new SKImageInfo(codec.Info.Width, codec.Info.Height, SKImageInfo.PlatformColorType, SKAlphaType.Premul));
					if (pixels != null && sample > 1)
					{
						var full = pixels;
						pixels = full.Resize(new SKImageInfo(width, height, SKImageInfo.PlatformColorType, SKAlphaType.Premul), new SKSamplingOptions(SKFilterMode.Linear));
						full.Dispose();
					}
					if (pixels == null && opts != null)
					{
						opts.OutWidth = -1;
						opts.OutHeight = -1;
					}
					return pixels == null ? null : new Bitmap(pixels);
				}
			}
			catch (Exception)
			{
				return null;
			}
		}
	}
}
