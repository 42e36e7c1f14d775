/*
 * Shows the game's locations as Google Maps markers, along with the player's own marker and
 * action-radius circle, and opens the matching activity when a tapped marker may be acted on.
 * OnCreateView finds the child map fragment and requests the map; OnMapReady then configures it,
 * subscribes two GameService handlers and draws the first view through ZoomToNext. ZoomToNext
 * clears the map and rebuilds every location marker, while UpdateMap(List) rebuilds only the
 * listed ids. Icons are cached per location id in two dictionaries, one normal and one in-range,
 * and CheckMarkerInRange swaps a marker between them whenever a location fix arrives.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Locations;
using Android.Media;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Graphics;
using Newtonsoft.Json;

namespace RentaTia
{
  /// <summary>
  /// Implements IOnMapReadyCallback so GetMapAsync can hand back the map, and the marker click
  /// listener so OnMarkerClick can consume taps by returning true.
  /// </summary>
  public class MapFragmentCc : Fragment, IOnMapReadyCallback, GoogleMap.IOnMarkerClickListener
  {
    View mapView;
    GoogleMap gMap;
    Marker ownMarker;
    Circle ownCircle;
    MapFragment mapFrag;
    /// <summary>
    /// Normal icons keyed by location id. The cache survives gMap.Clear in ZoomToNext, so rebuilds
    /// reuse the icons instead of redrawing them; only IconChanged or ClearAll empties an entry.
    /// </summary>
    Dictionary<string, BitmapDescriptor> markerBitmaps = new Dictionary<string, BitmapDescriptor>();
    /// <summary>
    /// In-range icons with the same keys as markerBitmaps; CheckMarkerInRange indexes both, so a
    /// location needs an entry in each.
    /// </summary>
    Dictionary<string, BitmapDescriptor> markerBitmapsInRange = new Dictionary<string, BitmapDescriptor>();
    /// <summary>
    /// Pairs each location marker on the map with its location. ZoomToNext replaces the whole list,
    /// and UpdateMap(List) edits single entries.
    /// </summary>
    List<LocationMarker> locationMarkers = new List<LocationMarker>();
    /// <summary>
    /// Kept in fields so OnDestroyView removes the same delegate instances OnMapReady added. If the
    /// map never became ready they stay null, and removing null from an event does nothing.
    /// </summary>
    GameService.CcLocationsUpdatedHandler ccLocationUpdated;
    GameService.LocationUpdatedHandler locationUpdated;

    public override void OnCreate(Bundle savedInstanceState)
    {
      base.OnCreate(savedInstanceState);
    }

    /// <summary>
    /// Clears mapView first; if gMap is still null, its Dispose call throws and the empty catch
    /// ends the method.
    /// </summary>
    public void DisposeAll()
    {
      try
      {
        mapView = null;
        gMap.Dispose();
        gMap = null;
      }
      catch { }
    }

    public override void OnDestroyView()
    {
      base.OnDestroyView();
      GameService.Instance.OnCcLocationUpdated -= ccLocationUpdated;
      GameService.Instance.OnLocationUpdated -= locationUpdated;

      if (mapFrag != null)
      {
        ChildFragmentManager.BeginTransaction().Remove(mapFrag).Commit();
      }
    }

    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
      // The view is not attached here (false), because the fragment manager attaches the returned
      // view itself.
      mapView = inflater.Inflate(Resource.Layout.mapfragment, container, false);

      mapFrag = ChildFragmentManager.FindFragmentById<MapFragment>(Resource.Id.locationmapFragment);
      if (mapFrag != null)
      {
        // OnMapReady runs later; until then gMap is null, which is why ClearAll and OnResume test
        // it.
        mapFrag.GetMapAsync(this);
      }
      return mapView;
    }

    /// <summary>
    /// Removes everything drawn on the map and empties both icon caches, so the next build redraws
    /// every icon. ownMarker and ownCircle keep their references until ZoomToNext nulls them.
    /// </summary>
    public void ClearAll()
    {
      if (gMap != null)
      {
        try
        {
          gMap.Clear();
          markerBitmaps.Clear();
          markerBitmapsInRange.Clear();
        }
        catch {}
      }
    }

    public void OnMapReady(GoogleMap googleMap)
    {
      gMap = googleMap;
      // The built-in location layer is turned off because the location handler below draws the
      // player's marker itself.
      gMap.MyLocationEnabled = false;
      gMap.TrafficEnabled = false;
      gMap.UiSettings.MapToolbarEnabled = false;
      gMap.UiSettings.IndoorLevelPickerEnabled = false;
      gMap.SetOnMarkerClickListener(this);
      gMap.BuildingsEnabled = false;

      // The assignment inside += stores the lambda and subscribes that same instance. The rebuild
      // is posted to the UI thread, where map objects must be touched; false keeps the camera
      // where the user left it.
      GameService.Instance.OnCcLocationUpdated += ccLocationUpdated = () =>
      {
        MainActivity.Instance.RunOnUiThread(() =>
        {
          try
          {
            ZoomToNext(false);
          }
          catch { }
        });
      };
      GameService.Instance.OnLocationUpdated += locationUpdated = (Location location) =>
      {
        if (GameService.Instance.GameData == null)
          return;
        // The own marker is built once and only moved afterwards; ZoomToNext sets it to null after
        // clearing the map, so the next fix builds it again.
        if (ownMarker == null )
        {
          MarkerOptions markerOptions = new MarkerOptions();
          markerOptions.SetPosition(new LatLng(location.Latitude, location.Longitude));
          string icon = GameService.Instance.GameData.Settings.ChosenIcon;
          if (string.IsNullOrEmpty(icon))
            icon = "sherlock2";
          Bitmap orig = BitmapFactory.DecodeFile(SaveLoad.GetVideoPath(icon + ".png"));
          // Size is scaled with DpiToPixels, and the bitmap gets DpiToPixels(6) extra so the icon
          // sits with a DpiToPixels(3) margin on every side.
          float width = MainActivity.Instance.DpiToPixels(orig.Width);
          float height = MainActivity.Instance.DpiToPixels(orig.Height);
          

          Bitmap bmp = Bitmap.CreateBitmap(Convert.ToInt32(width + MainActivity.Instance.DpiToPixels(6)), Convert.ToInt32(height + MainActivity.Instance.DpiToPixels(6)), Bitmap.Config.Argb8888);
          using (Canvas canvas = new Canvas(bmp))
          {
            Paint paint = new Paint();
            paint.AntiAlias = true;
            paint.FilterBitmap = true;
            paint.Dither = true;
            canvas.DrawBitmap(orig,  new Rect(0, 0, orig.Width, orig.Height), new Rect(Convert.ToInt32(MainActivity.Instance.DpiToPixels(3)), Convert.ToInt32(MainActivity.Instance.DpiToPixels(3)), Convert.ToInt32(width + MainActivity.Instance.DpiToPixels(3)), Convert.ToInt32(height + MainActivity.Instance.DpiToPixels(3))), paint);
          }
          markerOptions.SetIcon(BitmapDescriptorFactory.FromBitmap(bmp));
          markerOptions.SetTitle(GameService.Instance.GameData.Settings.ChosenName);
          ownMarker = gMap.AddMarker(markerOptions);
        }

        // A radius of 0 is replaced by 75 and written back to the settings, so the circle,
        // CheckMarkerInRange and OnMarkerClick all use the same value; the circle radius is in
        // meters.
        if (GameService.Instance.GameData.Settings.ActionRadius == 0)
          GameService.Instance.GameData.Settings.ActionRadius = 75;

        // The radius is fixed when the circle is created, so a later ActionRadius change only
        // shows after ZoomToNext clears the map and the circle is built again.
        if (ownCircle == null)
        {
          var circleOptions = new CircleOptions();
          circleOptions.InvokeCenter(new LatLng(location.Latitude, location.Longitude));

          circleOptions.InvokeRadius(GameService.Instance.GameData.Settings.ActionRadius);
          circleOptions.InvokeStrokeWidth(MainActivity.Instance.DpiToPixels(2));
          circleOptions.InvokeStrokeColor(Color.Red);
          ownCircle = gMap.AddCircle(circleOptions);
        }
        // After both move to the new fix, every marker is rechecked so its icon switches as the
        // player enters or leaves the range.
        ownMarker.Position = new LatLng(location.Latitude, location.Longitude);
        ownCircle.Center = new LatLng(location.Latitude, location.Longitude);
        foreach (LocationMarker marker in locationMarkers)
          CheckMarkerInRange(marker);
      };
      googleMap.MapClick += (object sender, GoogleMap.MapClickEventArgs e) =>
      {
        // With the mockgps preference set to 1, tapping the map passes the tapped point to
        // GameService as a location fix.
        if (MainActivity.Instance.preferences.GetInt("mockgps", 0) == 1)
        {
          GameService.Instance.OnLocationChanged(new Android.Locations.Location("gps") { Latitude = e.Point.Latitude, Longitude = e.Point.Longitude });
        }
      };
      // The first build moves the camera to fit the markers.
      ZoomToNext(true);
    }

    /// <summary>
    /// Rebuilds every location marker from GameData and, when doZoom is true, moves the camera. Any
    /// exception ends the rebuild silently, leaving whatever was already drawn.
    /// </summary>
    private void ZoomToNext(bool doZoom)
    {
      try
      {
        CcGameDefinition gameData = GameService.Instance.GameData;
        double zoomLat = 0;
        double zoomLon = 0;
        // Sentinels lie outside any valid latitude or longitude, so the first real coordinate
        // replaces them; if they survive, nothing was counted.
        double minLat = 1000;
        double minLon = 1000;
        double maxLat = -1000;
        double maxLon = -1000;
        // Clear also removes the own marker and circle, so their fields are nulled to let the
        // location handler create them again.
        gMap.Clear();
        ownCircle = null;
        ownMarker = null;
        int locations = 0;
        // A fix with exactly 0 latitude or longitude counts as no fix; otherwise a copy of the
        // last fix is sent to GameService.
        if (GameService.Instance.LastLocation != null && GameService.Instance.LastLocation.Latitude != 0 && GameService.Instance.LastLocation.Longitude != 0) {
          GameService.Instance.OnLocationChanged(new Android.Locations.Location("gps") { Latitude = GameService.Instance.LastLocation.Latitude, Longitude = GameService.Instance.LastLocation.Longitude });
        }

        if (gameData != null && gameData.Locations != null)
        {
          locationMarkers = new List<LocationMarker>();
          // Keeps visible locations that are not done, and also done ones with an "Info" action,
          // so those stay tappable for reading.
          foreach (CcLocation location in gameData.Locations.Where(l =>
            (!l.Done && l.Visible) ||
            (l.Visible && l.Done && l.Actions.Any(a => a.Type == "Info"))
            ))
          {
            // A 0 coordinate means the location has no position; such locations get no marker.
            if (location.Lat != 0 && location.Lon != 0)
            {
              //== at a fixed course a marker is shown only for the current location and in principle for all following ones
              if (!GameService.Instance.GameData.Settings.FixedOrder || location.CurrentLocation || location.LocationKind > LocationKind.Normal)
              {
                MarkerOptions markerOptions = new MarkerOptions();
                markerOptions.SetPosition(new LatLng(location.Lat, location.Lon));
                // A changed icon drops both cached bitmaps so they are redrawn below; the flag is
                // then reset so later rebuilds reuse them.
                if (location.IconChanged)
                {
                  if (markerBitmaps.ContainsKey(location.Id))
                    markerBitmaps.Remove(location.Id);
                  if (markerBitmapsInRange.ContainsKey(location.Id))
                    markerBitmapsInRange.Remove(location.Id);
                  location.IconChanged = false;
                }
                if (!markerBitmaps.ContainsKey(location.Id))
                  markerBitmaps.Add(location.Id, BitmapDescriptorFactory.FromBitmap(CreateMarker(location, false)));
                if (!markerBitmapsInRange.ContainsKey(location.Id))
                  markerBitmapsInRange.Add(location.Id, BitmapDescriptorFactory.FromBitmap(CreateMarker(location, true)));
                // Every marker starts with the normal icon; CheckMarkerInRange below switches it
                // if needed.
                markerOptions.SetIcon(markerBitmaps[location.Id]);
                // A name of "_" leaves the marker without a title; otherwise the title is the
                // name, or IdAlt when the name is empty, or Id when both are empty. Example: Name
                // "", IdAlt "A1" gives "A1".
                if (string.IsNullOrEmpty(location.Name) || location.Name != "_")
                {
                  if (!string.IsNullOrEmpty(location.IdAlt))
                    markerOptions.SetTitle(string.IsNullOrEmpty(location.Name) ? location.IdAlt : location.Name);
                  else
                    markerOptions.SetTitle(string.IsNullOrEmpty(location.Name) ? location.Id : location.Name);
                }
                Marker m = gMap.AddMarker(markerOptions);
                LocationMarker mark = new LocationMarker() { Marker = m, Location = location };
                locationMarkers.Add(mark);

                CheckMarkerInRange(mark);
                
                // Holds the last added marker as a fallback camera target; it is overridden below
                // by the current location or the last fix.
                zoomLat = location.Lat;
                zoomLon = location.Lon;
                if (location.Lat > maxLat)
                  maxLat = location.Lat;
                if (location.Lat < minLat)
                  minLat = location.Lat;
                if (location.Lon > maxLon)
                  maxLon = location.Lon;
                if (location.Lon < minLon)
                  minLon = location.Lon;
                locations++;
              }
            }
          }

          // The bounding box also takes in the player's last fix, so the camera fits both the
          // player and the markers.
          if (GameService.Instance.LastLocation != null)
          {
            Location location = GameService.Instance.LastLocation;
            if (location.Latitude > maxLat)
              maxLat = location.Latitude;
            if (location.Latitude < minLat)
              minLat = location.Latitude;
            if (location.Longitude > maxLon)
              maxLon = location.Longitude;
            if (location.Longitude < minLon)
              minLon = location.Longitude;
          }
          // Target order: the current location if it has coordinates, else the last fix, else the
          // last added marker.
          CcLocation curLocation = gameData.Locations.FirstOrDefault(l => l.CurrentLocation);
          if (curLocation != null && curLocation.Lat != 0 && curLocation.Lon != 0)
          {
            zoomLat = curLocation.Lat;
            zoomLon = curLocation.Lon;
          }
          else if (GameService.Instance.LastLocation != null)
          {
            zoomLat = GameService.Instance.LastLocation.Latitude;
            zoomLon = GameService.Instance.LastLocation.Longitude;
          }

          // A target of 0 or doZoom false leaves the camera untouched.
          if (zoomLat != 0 && zoomLon != 0 && doZoom)
          {
            if (!GameService.Instance.GameData.Settings.FixedOrder)
            {
              // Reached when no marker was added and there is no fix but a target exists (a
              // current location without a marker); the box collapses to that point.
              if (minLat == 1000 && minLon == 1000 && maxLat == -1000 &&
                  maxLon == -1000 && zoomLat != 0 && zoomLon != 0)
              {
                minLat = zoomLat;
                minLon = zoomLon;
                maxLat = zoomLat;
                maxLon = zoomLon;
              }
              CameraUpdate camera;
              // A box of a single point has no extent to fit, so the camera centres there at zoom
              // 17; otherwise it fits the box with 50 pixels of padding.
              if (minLat == maxLat && minLon == maxLon)
                camera = CameraUpdateFactory.NewLatLngZoom(new LatLng(minLat, minLon), 17f);
              else
                camera = CameraUpdateFactory.NewLatLngBounds(new LatLngBounds(new LatLng(minLat, minLon), new LatLng(maxLat, maxLon)), 50);
              gMap.MoveCamera(camera);
            }
            else
            {
              // With a fixed order, a single-point box centres on the target rather than on the
              // box corner.
              CameraUpdate camera;
              if (minLat == maxLat && minLon == maxLon)
                camera = CameraUpdateFactory.NewLatLngZoom(new LatLng(zoomLat, zoomLon), 17f);
              else
                camera = CameraUpdateFactory.NewLatLngBounds(new LatLngBounds(new LatLng(minLat, minLon), new LatLng(maxLat, maxLon)), 50);
              gMap.MoveCamera(camera);
            }
          }
        }
        // For GPS games, the last fix is sent again after the markers exist.
        if (GameService.Instance.GameData.Settings.UsesGps && GameService.Instance.LastLocation != null)
          GameService.Instance.OnLocationChanged(GameService.Instance.LastLocation);
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// Full rebuild that keeps the current camera.
    /// </summary>
    public void UpdateMap()
    {
      ZoomToNext(false);
    }

    /// <summary>
    /// Runs on the UI thread; with ownMarker null, the next location update creates the marker
    /// again.
    /// </summary>
    public void RemoveOwnMarker()
    {
      try
      {
        MainActivity.Instance.RunOnUiThread(() =>
        {
          try
          {
            if (ownMarker != null)
            {
              ownMarker.Remove();
              ownMarker = null;
            }
          }
          catch { }
        });
      }
      catch { }
    }

    /// <summary>
    /// Incremental rebuild: each listed location has its marker removed and, if it still qualifies,
    /// added again, without clearing the map or moving the camera. Ids not found in GameData are
    /// ignored.
    /// </summary>
    public void UpdateMap(List<string> locIds)
    {
      CcGameDefinition gameData = GameService.Instance.GameData;
      if (gameData != null && gameData.Locations != null)
      {
        foreach (CcLocation loc in gameData.Locations.Where(l => locIds.Contains(l.Id)))
        {
          LocationMarker lm = locationMarkers.FirstOrDefault(lma => lma.Location.Id == loc.Id);
          if (lm != null)
          {
            lm.Marker.Remove();
            locationMarkers.Remove(lm);
          }
          // The same filter as ZoomToNext plus the coordinate check, written as a skip. Example:
          // Visible, Done and an "Info" action passes; Done without "Info" is skipped.
          if ((loc.Lat == 0 || loc.Lon == 0 || loc.Done || !loc.Visible) && !(loc.Visible && loc.Done && loc.Actions.Any(a => a.Type == "Info")))
            continue;
          //== at a fixed course a marker is shown only for the current location and in principle for all following ones
          if (!GameService.Instance.GameData.Settings.FixedOrder || loc.CurrentLocation || loc.LocationKind > LocationKind.Normal)
          {
            MarkerOptions markerOptions = new MarkerOptions();
            markerOptions.SetPosition(new LatLng(loc.Lat, loc.Lon));
            if (loc.IconChanged)
            {
              if (markerBitmaps.ContainsKey(loc.Id))
                markerBitmaps.Remove(loc.Id);
              if (markerBitmapsInRange.ContainsKey(loc.Id))
                markerBitmapsInRange.Remove(loc.Id);
              loc.IconChanged = false;
            }
            if (!markerBitmaps.ContainsKey(loc.Id))
              markerBitmaps.Add(loc.Id, BitmapDescriptorFactory.FromBitmap(CreateMarker(loc, false)));
            if (!markerBitmapsInRange.ContainsKey(loc.Id))
              markerBitmapsInRange.Add(loc.Id, BitmapDescriptorFactory.FromBitmap(CreateMarker(loc, true)));
            markerOptions.SetIcon(markerBitmaps[loc.Id]);
            if (string.IsNullOrEmpty(loc.Name) || loc.Name != "_")
            {
              if (!string.IsNullOrEmpty(loc.IdAlt))
                markerOptions.SetTitle(string.IsNullOrEmpty(loc.Name) ? loc.IdAlt : loc.Name);
              else
                markerOptions.SetTitle(string.IsNullOrEmpty(loc.Name) ? loc.Id : loc.Name);
            }
            // If adding fails, the exception is caught and no LocationMarker is recorded for that
            // location.
            try
            {
              Marker m = gMap.AddMarker(markerOptions);
              LocationMarker mark = new LocationMarker() { Marker = m, Location = loc };
              locationMarkers.Add(mark);
              CheckMarkerInRange(mark);
            }
            catch (Exception exc)
            {
              string msg = exc.Message;
            }
          }
        }
      }
    }

    /// <summary>
    /// Builds either an image icon with a margin (green-outlined when inRange) or a drawn pin
    /// showing the location's id. Returns null when the image file cannot be decoded and no bundled
    /// icon matches.
    /// </summary>
    private Bitmap CreateMarker(CcLocation location, bool inRange)
    {
      Bitmap bmp;

      if (!string.IsNullOrEmpty(location.IconFile))
      {
        Bitmap origStd = BitmapFactory.DecodeFile(location.IconFile);
        float width;
        float height;
        // The file did not decode, so a bundled icon is looked up by Icon without ".png", ignoring
        // case; an unmatched name starting with "murderer" falls back to a fixed mipmap.
        if (origStd == null)
        {
          string resName = location.Icon.Replace(".png", "");
          PlayerIconData data = MainActivity.icons.FirstOrDefault(i => i.Name.ToLower() == resName.ToLower());
          int res = -1;
          if (data == null && location.Icon.StartsWith("murderer"))
            res = Resource.Mipmap.murderer;
          else if (data != null)
            res = data.ResourceId;
          if (res != -1)
          {
            origStd = BitmapFactory.DecodeResource(Activity.Resources, res);
            // Resource icons use their decoded size as is, while file icons below are scaled with
            // DpiToPixels.
            width = origStd.Width;
            height = origStd.Height;
          }
          else
            return null;
        }
        else
        {
          width = MainActivity.Instance.DpiToPixels(origStd.Width);
          height = MainActivity.Instance.DpiToPixels(origStd.Height);
        }

        bmp = Bitmap.CreateBitmap(Convert.ToInt32(width + MainActivity.Instance.DpiToPixels(6)), Convert.ToInt32(height + MainActivity.Instance.DpiToPixels(6)), Bitmap.Config.Argb8888);
        using (Canvas canvas = new Canvas(bmp))
        {
          Paint paint = new Paint();
          paint.AntiAlias = true;
          paint.FilterBitmap = true;
          paint.Dither = true;
          // Both multiply and add are green, so red and blue become 0 and green saturates at 255,
          // turning the stretched icon into a solid green silhouette over the whole bitmap while
          // alpha is kept.
          if (inRange)
          {
            //--- first make the icon all green
            ColorFilter gFilter = new LightingColorFilter(Color.Green.ToArgb(), Color.Green.ToArgb());
            paint.SetColorFilter(gFilter);
            canvas.DrawBitmap(origStd, new Rect(0, 0, origStd.Width, origStd.Height), new Rect(0, 0, bmp.Width, bmp.Height), paint);
            //--- Make a new filter by desaturate and colorize the result
            gFilter = new LightingColorFilter(Color.Green.ToArgb(), 0);
            paint.SetColorFilter(gFilter);
            // Redraws the bitmap onto itself with only the green channel kept.
            canvas.DrawBitmap(bmp, new Rect(0, 0, bmp.Width, bmp.Height), new Rect(0, 0, bmp.Width, bmp.Height), paint);
            //--- use a new paint here to clear the color filter
            paint = new Paint();
            paint.AntiAlias = true;
            paint.FilterBitmap = true;
            paint.Dither = true;
          }
          canvas.DrawBitmap(origStd, new Rect(0, 0, origStd.Width, origStd.Height), new Rect(Convert.ToInt32(MainActivity.Instance.DpiToPixels(3)), Convert.ToInt32(MainActivity.Instance.DpiToPixels(3)), Convert.ToInt32(width + MainActivity.Instance.DpiToPixels(3)), Convert.ToInt32(height + MainActivity.Instance.DpiToPixels(3))), paint);
        }
      }
      else
      {
        // Pin of 50 by 60 scaled units: a circle as wide as the bitmap at the top and a triangle
        // pointing to the bottom centre.
        bmp = Bitmap.CreateBitmap(Convert.ToInt32(MainActivity.Instance.DpiToPixels(50)), Convert.ToInt32(MainActivity.Instance.DpiToPixels(60)), Bitmap.Config.Argb8888);
        using (Canvas canvas = new Canvas(bmp))
        {
          Paint paint = new Paint();
          paint.SetStyle(Paint.Style.Fill);
          paint.Flags = PaintFlags.AntiAlias;
          // location.Color is parsed by System.Drawing.ColorConverter and copied channel by
          // channel into an Android color.
          System.Drawing.Color col = (System.Drawing.Color)(new System.Drawing.ColorConverter()).ConvertFromString(location.Color);
          Color color = Color.Argb(col.A, col.R, col.G, col.B);
          // The outer shape is green in range, black otherwise; the inner fill drawn over it is
          // smaller, so that colour remains as a rim.
          paint.Color = inRange ? Color.Green : Color.Black;
          // Centre and radius are both width/2, so the circle touches the top and both sides; the
          // triangle starts at that centre height.
          canvas.DrawCircle(canvas.Width / 2, canvas.Width / 2, canvas.Width / 2, paint);
          Paint paint2 = new Paint();
          paint2.SetStyle(Paint.Style.Fill);
          paint2.Flags = PaintFlags.AntiAlias;
          paint2.Color = inRange ? Color.Green : Color.Black;
          Path path = new Path();
          path.MoveTo(0, canvas.Width / 2);
          path.LineTo(canvas.Width / 2, canvas.Height);
          path.LineTo(canvas.Width, canvas.Width / 2);
          path.LineTo(0, canvas.Width / 2);
          canvas.DrawPath(path, paint2);
          paint.Color = color;
          // Radius 3 pixels smaller leaves a 3-pixel rim of the outer colour.
          canvas.DrawCircle(canvas.Width / 2, canvas.Width / 2, canvas.Width / 2 - 3, paint);
          paint2.Color = color;
          // Insets the inner triangle by 5 pixels so the outer triangle shows around it.
          float IndentX = 5;
          path.Reset();
          path.MoveTo(IndentX, canvas.Width / 2);
          path.LineTo(canvas.Width / 2, canvas.Height - IndentX);
          path.LineTo(canvas.Width - IndentX, canvas.Width / 2);
          path.LineTo(IndentX, canvas.Width / 2);
          canvas.DrawPath(path, paint2);

          paint = new Paint();
          paint.SetStyle(Paint.Style.FillAndStroke);
          paint.Color = Color.Black;
          paint.SetTypeface(Typeface.CreateFromAsset(Android.App.Application.Context.Assets, MainActivity.Font));
          // Starts at half the width and shrinks by 1 until the text fits within the width minus
          // DpiToPixels(18). Example: with a 100-pixel canvas and a 36-pixel margin, the text must
          // be at most 64 pixels wide.
          paint.TextSize = canvas.Width / 2;
          string text = string.IsNullOrEmpty(location.IdAlt) ? location.Id : location.IdAlt;
          Rect rBounds = new Rect();
          paint.GetTextBounds(text, 0, text.Length, rBounds);
          while (rBounds.Width() > canvas.Width - Convert.ToInt32(MainActivity.Instance.DpiToPixels(18)))
          {
            paint.TextSize = paint.TextSize - 1;
            rBounds = new Rect();
            paint.GetTextBounds(text, 0, text.Length, rBounds);
          }
          float width = paint.MeasureText(text);
          // Horizontally centred by the measured width; the baseline sits half the text height
          // below the circle centre, centring the text in the circle.
          canvas.DrawText(text, canvas.Width / 2 - width / 2, canvas.Width / 2 + rBounds.Height() / 2, paint);
        }
      }
      return bmp;
    }

    /// <summary>
    /// A marker is in range in non-GPS games, or when a fix exists and the distance is within
    /// ActionRadius, or when the location was visited. In range and game not ended, the in-range
    /// icon is set and a sound may play; otherwise the normal icon is set. Icon swaps run on the UI
    /// thread, and a missing cache entry throws inside the empty catch.
    /// </summary>
    private void CheckMarkerInRange(LocationMarker marker)
    {
      //--- all locations are potentially in range on no GPS games
      if (!GameService.Instance.GameData.Settings.UsesGps || (GameService.Instance.GameData.Settings.UsesGps && GameService.Instance.LastLocation != null &&
          (GeoFunctions.DistanceTo(new GeoPoint() {Lat = GameService.Instance.LastLocation.Latitude, Lon = GameService.Instance.LastLocation.Longitude}, new GeoPoint() {Lat = marker.Location.Lat, Lon = marker.Location.Lon}) <= GameService.Instance.GameData.Settings.ActionRadius || marker.Location.Visited)))
      {
        //== No more action when game is ended
        if (!GameService.Instance.GameData.Settings.GameEnded)
        {
          // The flag is set before playback, so the sound plays once per location, not on every
          // fix.
          if (!marker.Location.InRangeSounded && GameService.Instance.GameData.Settings.InRangeSoundEnabled)
          {
            marker.Location.InRangeSounded = true;
            MainActivity.Instance.RunOnUiThread(() =>
            {
              try
              {
                MediaPlayer mp = MediaPlayer.Create(MainActivity.Instance, Resource.Raw.inrange);
                // The player releases itself when playback ends.
                mp.Completion += (sender, e) => mp.Release();
                mp.Start();
              }
              catch { }
            });
          }
          MainActivity.Instance.RunOnUiThread(() =>
          {
            try { marker.Marker.SetIcon(markerBitmapsInRange[marker.Location.Id]); } catch { }
          });
          // Returning here keeps the normal-icon reset below from overwriting the in-range icon.
          return;
        }
      }
      MainActivity.Instance.RunOnUiThread(() =>
      {
        try { marker.Marker.SetIcon(markerBitmaps[marker.Location.Id]); } catch { }
      });
    }

    /// <summary>
    /// True consumes the tap, so the map shows no info window for the marker; false leaves the
    /// map's default behaviour. Past a set EndTime, every tap falls through to the default.
    /// </summary>
    public bool OnMarkerClick(Marker marker)
    {
      if (GameService.Instance.GameData.Settings.EndTime != DateTime.MinValue && DateTime.Now > GameService.Instance.GameData.Settings.EndTime)
        return false;
      // Markers are matched by exact position, so of two locations at the same point, the first in
      // the list wins.
      LocationMarker lm = locationMarkers.FirstOrDefault(lma => lma.Marker.Position.Latitude == marker.Position.Latitude &&
                    lma.Marker.Position.Longitude == marker.Position.Longitude);
      if (lm != null && lm.Location.Type != "player")
      {
        //== check if position is OK
        if (!GameService.Instance.GameData.Settings.UsesGps || (GameService.Instance.GameData.Settings.UsesGps && GameService.Instance.LastLocation != null &&
            GeoFunctions.DistanceTo(new GeoPoint() { Lat = GameService.Instance.LastLocation.Latitude, Lon = GameService.Instance.LastLocation.Longitude }, new GeoPoint() { Lat = lm.Location.Lat, Lon = lm.Location.Lon }) <= GameService.Instance.GameData.Settings.ActionRadius))
        {
          //== No more action when game is ended
          if (!GameService.Instance.GameData.Settings.GameEnded)
          {
            // Unlike CheckMarkerInRange, Visited does not count as in range here. An outsider tap
            // clears Sent and PhotoMade and saves before opening OutsiderActivity with the
            // outsider's own Id; a done or missing outsider gets the default behaviour.
            if (lm.Location.Type == "outsider")
            {
              CcOutsider o = GameService.Instance.GameData.Outsiders.FirstOrDefault(o1 => o1.LocationId == lm.Location.Id);
              if (o != null && !o.Done)
              {
                o.Sent = false;
                o.PhotoMade = false;
                GameService.Instance.SaveGameState();
                Intent intent = new Intent(Android.App.Application.Context, typeof(OutsiderActivity));
                intent.PutExtra("locid", o.Id);
                StartActivity(intent);

                return true;
              }
              else
                return false;
            }
            else
            {
              // Every other type opens ActionActivity with the location id.
              Intent intent = new Intent(Android.App.Application.Context, typeof(ActionActivity));
              intent.PutExtra("locid", lm.Location.Id);
              StartActivity(intent);
              return true;
            }
          }
        }
        else if (lm.Location.Visited || (lm.Location.Actions.Any(a => a.Type == "Info") && lm.Location.Done))
        {
          // Out of range, a visited location, or a done one with an "Info" action, still opens
          // ActionActivity for reading.
          Intent intent = new Intent(Android.App.Application.Context, typeof(ActionActivity));
          intent.PutExtra("locid", lm.Location.Id);
          StartActivity(intent);
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Before the map is ready, OnMapReady does the first build; afterwards each resume rebuilds
    /// and refits the camera.
    /// </summary>
    public override void OnResume()
    {
      base.OnResume();
      if (gMap != null)
        ZoomToNext(true);
    }

    /// <summary>
    /// Links a map marker back to its location, for range checks and tap handling.
    /// </summary>
    private class LocationMarker
    {
      public CcLocation Location { get; set; }
      public Marker Marker { get; set; }
    }
  }
}
