/*
 * Computes distances in metres between GeoPoints on a sphere and moves a point toward a target.
 * DistanceTo uses the spherical law of cosines on latitude and longitude in degrees. The
 * horizontal and vertical variants call it on a point that shares one coordinate with the start.
 * CalculateNextPoint calls DistanceTo to scale the raw degree difference to a step of about speed
 * metres.
 */
using System;

namespace RentaTia
{
	public class GeoFunctions
	{
		public static double DistanceTo(GeoPoint from, GeoPoint to)
		{
			if ((from.Lat == to.Lat) && (from.Lon == to.Lon))
			{
				return 0;
			}
			else
			{
				double theta = from.Lon - to.Lon;
				// Clamp keeps the Acos argument inside [-1, 1], since rounding for nearly
				// identical points can push it just past 1 and Acos would then return NaN.
				double dist = Math.Acos(Math.Clamp(Math.Sin(deg2rad(from.Lat)) * Math.Sin(deg2rad(to.Lat)) + Math.Cos(deg2rad(from.Lat)) * Math.Cos(deg2rad(to.Lat)) * Math.Cos(deg2rad(theta)), -1, 1));
				dist = rad2deg(dist);
				// One degree of arc is 60 nautical miles, and 1.1515 converts those to statute
				// miles; 1 degree gives 60 * 1.1515 * 1.609344 * 1000 ≈ 111,190 m.
				dist = (dist * 60) * 1.1515;//in miles
				dist = dist * 1.609344;//in Kilometers
				dist = dist * 1000; //in meter
				return (dist);
			}
		}

		public static double DistanceToHorizontal(GeoPoint from, GeoPoint to)
		{
			// Builds a point from to.Lon and from.Lat so that only one coordinate differs from the
			// start.
			return DistanceTo(from, new GeoPoint(to.Lon, from.Lat));
		}

		public static double DistanceToVertical(GeoPoint from, GeoPoint to)
		{
			return DistanceTo(from, new GeoPoint(from.Lon, to.Lat));
		}

		/// <summary>
		/// Performs a conversion from degrees to radian
		/// </summary>
		/// <param name="deg">Degrees</param>
		/// <returns>Returns the radian of the degrees</returns>
		public static double deg2rad(double deg)
		{
			return (deg * Math.PI / 180.0);
		}

		/// <summary>
		/// Performs a conversion from radian into degrees
		/// </summary>
		/// <param name="rad">Radian</param>
		/// <returns>Returns degrees</returns>
		private static double rad2deg(double rad)
		{
			return (rad / Math.PI * 180.0);
		}

		public static GeoPoint CalculateNextPoint(GeoPoint nextPoint, GeoPoint currentPoint, double speed)
		{
			GeoPoint clone = new GeoPoint()
			{
				Lat = currentPoint.Lat,
				Lon = currentPoint.Lon
			};
			double distance = DistanceTo(currentPoint, nextPoint);
			// A zero distance returns the copy unchanged, which avoids dividing by zero below.
			if (distance == 0)
				return clone;
			var result = new GeoPoint()
			{
				Lat = nextPoint.Lat - currentPoint.Lat,
				Lon = nextPoint.Lon - currentPoint.Lon
			};

			// Dividing the degree delta by the metre distance and multiplying by speed gives a
			// step of about speed metres; a 0.001° latitude delta is ≈111.19 m, so speed 10 moves
			// ≈0.00009°.
			result.Lon /= distance;
			result.Lat /= distance;
			result.Lon *= speed;
			result.Lat *= speed;

			clone.Lat += result.Lat;
			clone.Lon += result.Lon;
			return clone;
		}
	}
}
