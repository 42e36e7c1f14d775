/*
 * Feeds a list of icon entries to Android row and drop-down views, drawing each row's image from a
 * PNG file named after the entry. Both view callbacks go through GetCustomView, which inflates a
 * new IconRow layout and decodes the file into its image view.
 */
using System.Collections.Generic;

using Android.Content;
using Android.Widget;
using Android.Views;
using Android.Graphics;

namespace RentaTia
{
	public class PlayerIconData
	{
		public int ResourceId { get; set; }
		public string Name { get; set; }
	}

	public class PlayerIconAdapter : ArrayAdapter
	{
		List<PlayerIconData> _images;
		public PlayerIconAdapter (Context context, int textViewResourceId, List<PlayerIconData> icons)
			: base (context, textViewResourceId, icons)
		{
			_images = icons;
		}


		public View GetCustomView(int position, View convertView, ViewGroup parent) 
		{
			// convertView is not reused, so a fresh row is inflated on every call.
			View v = MainActivity.Instance.LayoutInflater.Inflate(Resource.Layout.IconRow, parent, false);

			ImageView img = (ImageView)v.FindViewById (Resource.Id.imgPlayerIcon);

			img.SetImageBitmap (BitmapFactory.DecodeFile (SaveLoad.GetVideoPath (_images [position].Name + ".png")));
			return v;
		}

		public override View GetDropDownView (int position, View convertView, ViewGroup parent)
		{
			return GetCustomView (position, convertView, parent);
		}

		public override View GetView (int position, View convertView, ViewGroup parent)
		{
			return GetCustomView (position, convertView, parent);
		}
	}
}
