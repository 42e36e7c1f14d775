// Stand-in for Mono.Android's Android.Media.ExifInterface over SkiaSharp: the orientation of an image file.
using System;
using System.IO;
using SkiaSharp;

namespace Android.Media
{
	/// <summary>Reads only the Orientation tag (1 when the image has none; absent when the file is no image).</summary>
	public class ExifInterface : Java.Lang.Object
	{
		public const string TagOrientation = "Orientation";
		public const int OrientationNormal = 1;
		public const int OrientationRotate90 = 6;
		public const int OrientationRotate180 = 3;
		public const int OrientationRotate270 = 8;

		readonly string orientation;

		public ExifInterface(string filename)
		{
			if (!File.Exists(filename))
			{
				throw new Java.IO.IOException(filename + ": open failed: ENOENT (No such file or directory)");
			}
			try
			{
				using (var codec = SKCodec.Create(filename))
				{
					if (codec != null)
					{
						orientation = ((int)codec.EncodedOrigin).ToString();
					}
				}
			}
			catch (Exception)
			{
			}
		}

		public string GetAttribute(string tag) => tag == TagOrientation ? orientation : null;

		public int GetAttributeInt(string tag, int defaultValue) => int.TryParse(GetAttribute(tag), out var value) ? value : defaultValue;
	}
}
