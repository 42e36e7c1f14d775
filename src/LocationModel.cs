/*
 * Plain mutable model of a place with identifiers, text, coordinates, image reference and
 * background color.
 */
using System.Drawing;

namespace RentaTia
{
	public class LocationModel
	{
		public LocationModel()
		{
		}

		public string Id { get; set; }
		public string Name { get; set; }

		public string Description { get; set; }

		/// <summary>
		/// Lat and Lon accept any double; nothing here checks their range.
		/// </summary>
		public double Lat { get; set; }
		public double Lon { get; set; }

		public string ImageUri { get; set; }

		public Color BackgroundColor { get; set; }
	}
}
