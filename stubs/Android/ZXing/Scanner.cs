// Stand-in for ZXing.Net.Mobile's scanner: decodes a QR code in what the phone's camera sees, with ZXing.Net.
using System.Threading.Tasks;
using Android.Graphics;
using Android.Runtime;

namespace ZXing.Mobile
{
	public class MobileBarcodeScanner
	{
		/// <summary>The code in the camera's picture, or null when there is none (the user backs out).</summary>
		public Task<ZXing.Result> Scan()
		{
			var picture = Phone.CameraImage == null ? null : BitmapFactory.DecodeFile(Phone.CameraImage);
			ZXing.Result result = null;
			if (picture != null)
			{
				var pixels = new int[picture.Width * picture.Height];
				picture.GetPixels(pixels, 0, picture.Width, 0, 0, picture.Width, picture.Height);
				var bytes = new byte[pixels.Length * 4];
				System.Buffer.BlockCopy(pixels, 0, bytes, 0, bytes.Length);
				var source = new RGBLuminanceSource(bytes, picture.Width, picture.Height, RGBLuminanceSource.BitmapFormat.BGRA32);
				result = new BarcodeReaderGeneric { Options = { TryHarder = true } }.Decode(source);
			}
			Phone.Print("scanner: " + (result?.Text ?? "no code"));
			return Task.FromResult(result);
		}

		public void Cancel() { }
	}

	/// <summary>The scanner library's resource ids, which the app's Resource.UpdateIdValues sets.</summary>
	public class Resource
	{
		public class Id
		{
			public static int contentFrame;
		}

		public class Layout
		{
			public static int zxingscanneractivitylayout;
			public static int zxingscannerfragmentlayout;
		}
	}
}
