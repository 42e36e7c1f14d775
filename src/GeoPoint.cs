/*
 * Holds a mutable latitude/longitude pair and does component-wise addition, subtraction and scalar
 * division, each returning a new point.
 */
namespace RentaTia
{
	public class GeoPoint
	{
		public double Lat { get; set; }
		public double Lon { get; set; }

		public GeoPoint()
		{ }

		/// <summary>
		/// Longitude comes first, so new GeoPoint(10, 50) gives Lon 10 and Lat 50.
		/// </summary>
		public GeoPoint(double lon, double lat)
		{
			Lat = lat;
			Lon = lon;
		}

		public GeoPoint Clone()
		{
			return new GeoPoint(this.Lon, this.Lat);
		}

		public static GeoPoint operator +(GeoPoint p1, GeoPoint p2)
		{
			return new GeoPoint()
			{
				Lat = p1.Lat + p2.Lat,
				Lon = p1.Lon + p2.Lon,
			};
		}
		public static GeoPoint operator -(GeoPoint p1, GeoPoint p2)
		{
			return new GeoPoint()
			{
				Lat = p1.Lat - p2.Lat,
				Lon = p1.Lon - p2.Lon,
			};
		}
		/// <summary>
		/// Division applies per component, so (Lat 4, Lon 2) / 2 gives (2, 1); f of zero yields
		/// infinities or NaN rather than an exception.
		/// </summary>
		public static GeoPoint operator /(GeoPoint p1, double f)
		{
			return new GeoPoint()
			{
				Lat = p1.Lat / f,
				Lon = p1.Lon / f,
			};
		}
	}
}
