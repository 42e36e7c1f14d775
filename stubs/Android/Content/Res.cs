// Stand-in for Android.Content.Res: strings by the configuration's locale, raw resource files, assets.
using System;
using System.IO;
using Android.Runtime;
using Android.Util;

namespace Android.Content.Res
{
	public class Configuration : Java.Lang.Object
	{
		public Java.Util.Locale Locale { get; set; } = Java.Util.Locale.Default;
	}

	public class Resources : Java.Lang.Object
	{
		public class NotFoundException : Exception
		{
			public NotFoundException(string message) : base(message) { }
		}

		public static Resources System { get; } = new Resources();

		public Configuration Configuration { get; } = new Configuration();

		public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();

		public void UpdateConfiguration(Configuration config, DisplayMetrics metrics)
		{
			// Only the locale is copied, and the metrics argument is ignored, unlike Android,
			// which also updates the display metrics from it.
			Configuration.Locale = config.Locale;
		}

		public string GetString(int id) => ResourceTable.String(id, Configuration.Locale?.Language);

		public Stream OpenRawResource(int id)
		{
			var file = ResourceTable.File(id) ?? throw new NotFoundException("Resource ID #0x" + id.ToString("x"));
			return File.OpenRead(file);
		}
	}

	public class AssetManager : Java.Lang.Object
	{
		public Stream Open(string fileName) => File.OpenRead(Path.Combine(ResourceTable.AssetFolder, fileName));
	}
}

namespace Android.Util
{
	public enum ComplexUnitType { Px = 0, Dip = 1, Sp = 2, Pt = 3, In = 4, Mm = 5 }

	/// <summary>The phone's screen: 720 x 1280 pixels at density 2 (320 dpi).</summary>
	public class DisplayMetrics : Java.Lang.Object
	{
		public float Density { get; set; } = 2f;
		public float ScaledDensity { get; set; } = 2f;
		public int WidthPixels { get; set; } = 720;
		public int HeightPixels { get; set; } = 1280;
		public int DensityDpi { get; set; } = 320;
	}

	public class TypedValue : Java.Lang.Object
	{
		public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics)
		{
			switch (unit)
			{
				case ComplexUnitType.Dip: return value * metrics.Density;
				case ComplexUnitType.Sp: return value * metrics.ScaledDensity;
				// Points, inches and millimetres are scaled here by DensityDpi, while Android
				// scales them by the metrics' xdpi.
				case ComplexUnitType.Pt: return value * metrics.DensityDpi / 72f;
				case ComplexUnitType.In: return value * metrics.DensityDpi;
				case ComplexUnitType.Mm: return value * metrics.DensityDpi / 25.4f;
				default: return value;
			}
		}
	}

	public interface IAttributeSet { }
}
