// Stand-in for Google Play services (Android.Gms.*): the API client, fused location (the host's GPS fixes,
// delivered on the main thread at the requested interval) and a GoogleMap that keeps its markers, circles
// and camera, with marker taps and map clicks from the host.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Gms.Common.Apis;
using Android.Gms.Maps.Model;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.Gms.Common
{
	public class ConnectionResult : Java.Lang.Object
	{
		public int ErrorCode { get; set; }
	}
}

namespace Android.Gms.Common.Apis
{
	public class Api : Java.Lang.Object { }

	public class GoogleApiClient : Java.Lang.Object
	{
		public interface IConnectionCallbacks
		{
			void OnConnected(Bundle connectionHint);
			void OnConnectionSuspended(int cause);
		}

		public interface IOnConnectionFailedListener
		{
			void OnConnectionFailed(Android.Gms.Common.ConnectionResult result);
		}

		public class Builder : Java.Lang.Object
		{
			readonly IConnectionCallbacks callbacks;
			/// <summary>
			/// The context and the failure listener are dropped, so OnConnectionFailed is never
			/// called. Connect always succeeds one main-looper turn later, unlike Play services,
			/// which can report a failed connection.
			/// </summary>
			public Builder(Context context, IConnectionCallbacks callbacks, IOnConnectionFailedListener failed) { this.callbacks = callbacks; }
			public Builder AddApi(Api api) => this;
			public GoogleApiClient Build() => new GoogleApiClient(callbacks);
		}

		readonly IConnectionCallbacks callbacks;
		GoogleApiClient(IConnectionCallbacks callbacks) { this.callbacks = callbacks; }

		public bool IsConnected { get; private set; }
		public bool IsConnecting { get; private set; }

		public void Connect()
		{
			IsConnecting = true;
			Looper.MainLooper.Post(() =>
			{
				if (!IsConnecting) return;
				IsConnecting = false;
				IsConnected = true;
				callbacks?.OnConnected(null);
			});
		}

		public void Disconnect()
		{
			IsConnecting = IsConnected = false;
			Android.Gms.Location.LocationServices.FusedLocationApi.RemoveAll(this);
		}
	}
}

namespace Android.Gms.Location
{
	public interface ILocationListener
	{
		void OnLocationChanged(Android.Locations.Location location);
	}

	public class LocationRequest : Java.Lang.Object
	{
		public const int PriorityHighAccuracy = 100;
		public const int PriorityBalancedPowerAccuracy = 102;
		public static LocationRequest Create() => new LocationRequest();
		public int Priority { get; private set; } = PriorityBalancedPowerAccuracy;
		public long Interval { get; private set; } = 3600000;
		public LocationRequest SetPriority(int priority) { Priority = priority; return this; }
		public LocationRequest SetInterval(long millis) { Interval = millis; return this; }
		/// <summary>
		/// The fastest interval is ignored, whereas Play services stores it on the request.
		/// </summary>
		public LocationRequest SetFastestInterval(long millis) => this;
	}

	public static class LocationServices
	{
		public static readonly Api API = new Api();
		public static readonly IFusedLocationProviderApi FusedLocationApi = new FusedLocation();
	}

	public interface IFusedLocationProviderApi
	{
		object RequestLocationUpdates(GoogleApiClient client, LocationRequest request, ILocationListener listener);
		object RemoveLocationUpdates(GoogleApiClient client, ILocationListener listener);
		void RemoveAll(GoogleApiClient client);
	}

	/// <summary>One request per listener, as Google keeps them: each gets the device's fix at once and then every interval.</summary>
	class FusedLocation : IFusedLocationProviderApi
	{
		readonly Dictionary<ILocationListener, (GoogleApiClient client, Timer timer)> requests = new Dictionary<ILocationListener, (GoogleApiClient, Timer)>();

		public FusedLocation()
		{
			Phone.FixChanged += () => { lock (requests) foreach (var l in requests.Keys) Deliver(l); };
		}

		public object RequestLocationUpdates(GoogleApiClient client, LocationRequest request, ILocationListener listener)
		{
			lock (requests)
			{
				if (requests.TryGetValue(listener, out var old)) old.timer.Dispose();
				requests[listener] = (client, new Timer(_ => Deliver(listener), null, request.Interval, request.Interval));
			}
			Phone.Print("location updates: " + (request.Priority == LocationRequest.PriorityHighAccuracy ? "high accuracy" : "balanced power") + ", every " + request.Interval / 1000 + " s");
			Deliver(listener);
			// Null is returned here, while Play services returns a PendingResult for the request.
			return null;
		}

		public object RemoveLocationUpdates(GoogleApiClient client, ILocationListener listener)
		{
			lock (requests)
			{
				if (requests.Remove(listener, out var old)) old.timer.Dispose();
			}
			return null;
		}

		public void RemoveAll(GoogleApiClient client)
		{
			lock (requests)
			{
				foreach (var l in requests.Where(r => r.Value.client == client).Select(r => r.Key).ToList()) RemoveLocationUpdates(client, l);
			}
		}

		static void Deliver(ILocationListener listener)
		{
			var fix = Phone.Fix;
			if (fix == null || !Phone.GpsEnabled) return;
			Looper.MainLooper.Post(() => listener.OnLocationChanged(fix));
		}
	}
}

namespace Android.Gms.Maps.Model
{
	public class LatLng : Java.Lang.Object
	{
		/// <summary>
		/// Values are stored as given, with no clamping of latitude to ±90 or wrapping of longitude
		/// as the Maps LatLng does.
		/// </summary>
		public LatLng(double latitude, double longitude)
		{
			Latitude = latitude;
			Longitude = longitude;
		}
		public double Latitude { get; }
		public double Longitude { get; }
		/// <summary>
		/// The text is "lat,lng" with six decimals, unlike the Maps LatLng, which prints "lat/lng:
		/// (lat,lng)".
		/// </summary>
		public override string ToString() => Latitude.ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture) + "," + Longitude.ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture);
	}

	public class LatLngBounds : Java.Lang.Object
	{
		public LatLngBounds(LatLng southwest, LatLng northeast)
		{
			Southwest = southwest;
			Northeast = northeast;
		}
		public LatLng Southwest { get; }
		public LatLng Northeast { get; }
	}

	public class BitmapDescriptor : Java.Lang.Object
	{
		internal Bitmap Bitmap;
	}

	public static class BitmapDescriptorFactory
	{
		public static BitmapDescriptor FromBitmap(Bitmap image) => new BitmapDescriptor { Bitmap = image };
	}

	public class MarkerOptions : Java.Lang.Object
	{
		internal LatLng position;
		internal BitmapDescriptor icon;
		internal string title;
		public MarkerOptions SetPosition(LatLng latlng) { position = latlng; return this; }
		public MarkerOptions SetIcon(BitmapDescriptor icon) { this.icon = icon; return this; }
		public MarkerOptions SetTitle(string title) { this.title = title; return this; }
	}

	public class Marker : Java.Lang.Object
	{
		internal GoogleMapOwner map;
		internal BitmapDescriptor icon;
		public LatLng Position { get; set; }
		public string Title { get; set; }
		public void SetIcon(BitmapDescriptor icon) => this.icon = icon;
		public void Remove() => map?.Remove(this);

		/// <summary>What a user sees: a marker drawn mostly green is one in range.</summary>
		internal bool Green
		{
			// Every second pixel in each direction is sampled, and pixels with alpha under 128 are
			// skipped. For example, if 40 pixels are shown and 4 of them have green above 160 with
			// red and blue under 100, then 4 * 10 >= 40 and the marker counts as green.
			get
			{
				var bmp = icon?.Bitmap;
				if (bmp == null) return false;
				int green = 0, shown = 0;
				for (int y = 0; y < bmp.Height; y += 2)
				{
					for (int x = 0; x < bmp.Width; x += 2)
					{
						var c = bmp.GetPixel(x, y);
						int a = (c >> 24) & 255, r = (c >> 16) & 255, g = (c >> 8) & 255, b = c & 255;
						if (a < 128) continue;
						shown++;
						if (g > 160 && r < 100 && b < 100) green++;
					}
				}
				return shown > 0 && green * 10 >= shown;
			}
		}
	}

	public class CircleOptions : Java.Lang.Object
	{
		internal LatLng center;
		internal double radius;
		public CircleOptions InvokeCenter(LatLng center) { this.center = center; return this; }
		public CircleOptions InvokeRadius(double radius) { this.radius = radius; return this; }
		/// <summary>
		/// Stroke width and colour are accepted but not kept, so they never appear in drawing or in
		/// Describe.
		/// </summary>
		public CircleOptions InvokeStrokeWidth(float width) => this;
		public CircleOptions InvokeStrokeColor(int color) => this;
	}

	public class Circle : Java.Lang.Object
	{
		internal GoogleMapOwner map;
		public LatLng Center { get; set; }
		public double Radius { get; set; }
		public void Remove() => map?.Remove(this);
	}

	internal interface GoogleMapOwner
	{
		void Remove(object item);
	}
}

namespace Android.Gms.Maps
{
	public interface IOnMapReadyCallback
	{
		void OnMapReady(GoogleMap googleMap);
	}

	public class UiSettings : Java.Lang.Object
	{
		public bool MapToolbarEnabled { get; set; } = true;
		public bool IndoorLevelPickerEnabled { get; set; } = true;
	}

	public class CameraUpdate : Java.Lang.Object
	{
		internal LatLng target;
		internal LatLngBounds bounds;
		internal float zoom;
	}

	public static class CameraUpdateFactory
	{
		public static CameraUpdate NewLatLngZoom(LatLng latLng, float zoom) => new CameraUpdate { target = latLng, zoom = zoom };
		/// <summary>
		/// The padding is ignored, unlike the Maps factory, which insets the bounds by it.
		/// </summary>
		public static CameraUpdate NewLatLngBounds(LatLngBounds bounds, int padding) => new CameraUpdate { bounds = bounds };
	}

	public class GoogleMap : Java.Lang.Object, GoogleMapOwner
	{
		public interface IOnMarkerClickListener
		{
			bool OnMarkerClick(Marker marker);
		}

		public class MapClickEventArgs : EventArgs
		{
			public MapClickEventArgs(LatLng point) { Point = point; }
			public LatLng Point { get; }
		}

		internal readonly List<Marker> markers = new List<Marker>();
		internal readonly List<Circle> circles = new List<Circle>();
		internal CameraUpdate camera;
		IOnMarkerClickListener markerClick;

		public bool MyLocationEnabled { get; set; }
		public bool TrafficEnabled { get; set; }
		public bool BuildingsEnabled { get; set; }
		public UiSettings UiSettings { get; } = new UiSettings();
		public event EventHandler<MapClickEventArgs> MapClick;

		public void SetOnMarkerClickListener(IOnMarkerClickListener listener) => markerClick = listener;

		public Marker AddMarker(MarkerOptions options)
		{
			var m = new Marker { map = this, Position = options.position, Title = options.title, icon = options.icon };
			lock (markers) markers.Add(m);
			return m;
		}

		public Circle AddCircle(CircleOptions options)
		{
			var c = new Circle { map = this, Center = options.center, Radius = options.radius };
			lock (circles) circles.Add(c);
			return c;
		}

		public void Clear()
		{
			lock (markers) markers.Clear();
			lock (circles) circles.Clear();
		}

		/// <summary>
		/// The update is only stored, and drawing never uses it.
		/// </summary>
		public void MoveCamera(CameraUpdate update) => camera = update;

		void GoogleMapOwner.Remove(object item)
		{
			lock (markers) markers.Remove(item as Marker);
			lock (circles) circles.Remove(item as Circle);
		}

		/// <summary>The user taps a marker (found by its title).</summary>
		public bool TapMarker(string title)
		{
			Marker m;
			lock (markers) m = markers.LastOrDefault(x => x.Title == title) ?? throw new InvalidOperationException("no marker " + title);
			return markerClick?.OnMarkerClick(m) ?? false;
		}

		/// <summary>The user taps the map elsewhere.</summary>
		public void TapMap(double latitude, double longitude) => MapClick?.Invoke(this, new MapClickEventArgs(new LatLng(latitude, longitude)));

		internal string Describe()
		{
			var lines = new List<string>();
			lock (markers) lines.AddRange(markers.Select(m => "marker \"" + m.Title + "\" at " + m.Position + (m.Green ? " green" : "")));
			lock (circles) lines.AddRange(circles.Select(c => "circle at " + c.Center + " radius " + c.Radius + " m"));
			return string.Join("\n", lines);
		}
	}

	public class MapFragment : Fragment
	{
		MapView view;
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => view = new MapView(Activity);

		/// <summary>The map is ready later, on the main thread.</summary>
		public void GetMapAsync(IOnMapReadyCallback callback) => Looper.MainLooper.Post(() => callback.OnMapReady(view.Map));
	}

	/// <summary>The map on screen: its markers and circles, placed around them.</summary>
	public class MapView : View
	{
		public MapView(Context context) : base(context) { }
		public GoogleMap Map { get; } = new GoogleMap();

		internal override (int width, int height) MeasureContent(int width, int height) => (width, height);

		protected override void OnDraw(Canvas canvas)
		{
			canvas.DrawRect(0, 0, Width, Height, new Paint { Color = Color.Argb(255, 230, 240, 220) });
			List<Marker> markers;
			lock (Map.markers) markers = Map.markers.ToList();
			if (markers.Count == 0) return;
			double minLat = markers.Min(m => m.Position.Latitude), maxLat = markers.Max(m => m.Position.Latitude);
			double minLon = markers.Min(m => m.Position.Longitude), maxLon = markers.Max(m => m.Position.Longitude);
			// The camera and the circles are ignored here. The markers' bounding box is stretched
			// to the view minus a 40 px margin, with spans of at least 0.001 degrees. For example,
			// a single marker has zero span, so its span becomes 0.001 and it lands at the
			// top-left point (40, 40).
			double spanLat = Math.Max(maxLat - minLat, 0.001), spanLon = Math.Max(maxLon - minLon, 0.001);
			foreach (var m in markers)
			{
				float x = (float)(40 + (m.Position.Longitude - minLon) / spanLon * (Width - 80));
				float y = (float)(40 + (maxLat - m.Position.Latitude) / spanLat * (Height - 80));
				if (m.icon?.Bitmap != null) canvas.DrawBitmap(m.icon.Bitmap, x - m.icon.Bitmap.Width / 2f, y - m.icon.Bitmap.Height, null);
				else canvas.DrawCircle(x, y, 8, new Paint { Color = Color.Red });
			}
		}

		internal override string Describe() => Map.Describe();
	}
}
