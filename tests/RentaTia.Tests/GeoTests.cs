using Xunit;

namespace RentaTia.Tests
{
	public class GeoTests
	{
		/// <summary>The distance that decides whether a location is within the action radius.</summary>
		[Fact]
		public void DistanceIsInMetres()
		{
			var dam = new GeoPoint(4.8924, 52.3731);
			Assert.Equal(0, GeoFunctions.DistanceTo(dam, dam.Clone()));
			// 0.001 degree of latitude is about 111 m
			Assert.InRange(GeoFunctions.DistanceTo(dam, new GeoPoint(4.8924, 52.3741)), 110, 112);
			Assert.InRange(GeoFunctions.DistanceTo(new GeoPoint(4.8924, 52.3731), new GeoPoint(2.3522, 48.8566)), 429000, 433000);
			// so close that the rounded cosine comes out above 1
			Assert.InRange(GeoFunctions.DistanceTo(new GeoPoint(122.3818, 78.8069), new GeoPoint(122.381801, 78.8069)), 0, 1);
		}

		/// <summary>A mover that has reached its target stays there.</summary>
		[Fact]
		public void NextPointAtTarget()
		{
			var next = GeoFunctions.CalculateNextPoint(new GeoPoint(4.8924, 52.3731), new GeoPoint(4.8924, 52.3731), 5);
			Assert.Equal(52.3731, next.Lat);
			Assert.Equal(4.8924, next.Lon);
		}
	}
}
