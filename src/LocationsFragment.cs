/*
 * Shows the game's locations of one kind as tappable rows in a scroll view and, on the bonus tab,
 * adds a section of outsider rows. UpdateLocations throws away and rebuilds every row from
 * GameService data and wires the click, skip and joker handlers. It then calls UpdateLocationRows,
 * which refreshes each row's state in place: current location, icons, distance text, highlight and
 * scroll position. LocViews and OutsiderViews map ids to rows and are shared by both methods, so
 * rows must be built before they can be refreshed. OnCreateView must run first, because the build
 * uses the inflater, container and view it stores.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using static Android.Views.ViewGroup;
using System.Linq;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Content;
using Android.Locations;
using System.Net.Http;

namespace RentaTia
{
	public class LocationsFragment : Fragment
	{
		private View _view;
		private LayoutInflater _inflater;
		private ViewGroup _container;

		/// <summary>
		/// Every constructor overwrites this, so Instance returns the most recently constructed
		/// fragment, which need not be the one on screen.
		/// </summary>
		private static LocationsFragment _locFragment;

		public static LocationsFragment Instance
		{
			get
			{
				return _locFragment;
			}
		}

		private ScrollView _svLocs;
		/// <summary>
		/// Keys are location Ids and values are row views. Both maps are replaced on every rebuild.
		/// Dictionary.Add throws on a duplicate Id.
		/// </summary>
		private Dictionary<string, View> LocViews = new Dictionary<string, View>();
		private Dictionary<string, View> OutsiderViews = new Dictionary<string, View>();
		/// <summary>
		/// Section header row that holds the joker counter. It is set while building, because the
		/// separator is always given LocationKind.Normal.
		/// </summary>
		private View _locationHeader;
		/// <summary>
		/// Selects which locations are listed. It is compared with the LocationKind constants, and
		/// the Bonus tab also gets the outsiders section.
		/// </summary>
		private int _locKind;

		private string title;
		/// <summary>
		/// Static, so it is shared by all instances. Holds the last nonzero measured row height,
		/// used to estimate scroll offsets.
		/// </summary>
		private static int lastRowHeight;

		/// <summary>
		/// Limits the GlobalLayout refresh to the first layout pass after each resume. OnResume
		/// clears it.
		/// </summary>
		private bool initialSizeChanged;
		/// <summary>
		/// Makes OnCreateView build the rows only once. OnDestroy clears it so a recreated view is
		/// rebuilt.
		/// </summary>
		private bool initialLocations;

		/// <summary>
		/// Ensures the shared background drawable is assigned to the scroll view at most once.
		/// </summary>
		private bool backgroundInitialized;

		/// <summary>
		/// Every constructor subscribes to the GameService events. OnCreate removes and re-adds the
		/// same handlers, so the net result is one subscription each.
		/// </summary>
		public LocationsFragment(string title)
		{
			this.title = title;

			_locFragment = this;

			this._locKind = LocationKind.Normal;

			GameService.Instance.OnLocationUpdated += GameService_Instance_OnLocationUpdated;
			GameService.Instance.OnCcLocationUpdated += GameService_Instance_OnCcLocationUpdated;
		}

		public LocationsFragment()
		{
			this.title = TextService.GetTexts(Resource.String.tabMain, GameService.Instance.GameData.Settings.Languages);
			this._locKind = LocationKind.Normal;

			_locFragment = this;

			GameService.Instance.OnLocationUpdated += GameService_Instance_OnLocationUpdated;
			GameService.Instance.OnCcLocationUpdated += GameService_Instance_OnCcLocationUpdated;
		}

		public LocationsFragment(int kind)
		{
			this._locKind = kind;

			this.title = TextService.GetTexts(Resource.String.tabMain, GameService.Instance.GameData.Settings.Languages);

			_locFragment = this;

			GameService.Instance.OnLocationUpdated += GameService_Instance_OnLocationUpdated;
			GameService.Instance.OnCcLocationUpdated += GameService_Instance_OnCcLocationUpdated;
		}

		/// <summary>
		/// Refreshes distances and highlights without rebuilding. The default fromLocationUpdate of
		/// true means position updates never trigger auto-scrolling.
		/// </summary>
		private void GameService_Instance_OnLocationUpdated(Android.Locations.Location location)
		{
			this.UpdateLocationRows();
		}

		/// <summary>
		/// Rebuilds the whole list on the UI thread. Any exception from the rebuild is swallowed.
		/// </summary>
		private void GameService_Instance_OnCcLocationUpdated()
		{
			MainActivity.Instance.RunOnUiThread(() =>
			{
				try {
					this.UpdateLocations();
				} catch {}
			});
		}

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			// Removing a handler that is not attached does nothing, so doing -= before += keeps
			// exactly one subscription however often OnCreate runs.
			GameService.Instance.OnLocationUpdated -= GameService_Instance_OnLocationUpdated;
			GameService.Instance.OnLocationUpdated += GameService_Instance_OnLocationUpdated;
			GameService.Instance.OnCcLocationUpdated -= GameService_Instance_OnCcLocationUpdated;
			GameService.Instance.OnCcLocationUpdated += GameService_Instance_OnCcLocationUpdated;
		}

		public override void OnDestroy()
		{
			base.OnDestroy();
			// Detaches from the long-lived GameService so the destroyed fragment is no longer
			// called.
			GameService.Instance.OnLocationUpdated -= GameService_Instance_OnLocationUpdated;
			GameService.Instance.OnCcLocationUpdated -= GameService_Instance_OnCcLocationUpdated;
			this.initialLocations = false;
		}

		public override void OnResume()
		{
			base.OnResume();

			// Lets the next layout pass refresh the rows once more, when their sizes are known
			// again.
			this.initialSizeChanged = false;
		}

		/// <summary>
		/// The default here is false, unlike the private method's true, so outside callers get
		/// auto-scrolling to the current location.
		/// </summary>
		public void UpdateFragment(bool fromLocationUpdate = false)
		{
			this.UpdateLocations(fromLocationUpdate);
		}

		/// <summary>
		/// Returns early before OnCreateView has produced a view. It relies on _inflater and
		/// _container stored there.
		/// </summary>
		private void UpdateLocations(bool fromLocationUpdate = true)
		{
			if (this._view == null)
			{
				return;
			}

			if (GameService.Instance != null && GameService.Instance.GameData != null)
			{
				LinearLayout locs = (LinearLayout)_view.FindViewById(Resource.Id.mainLayout);
				this._svLocs = (ScrollView)_view.FindViewById(Resource.Id.svLocs);

				locs.RemoveAllViews();

				// A pseudo-location rendered as the section header. It carries the tab title and
				// is never tracked in LocViews.
				CcLocation separator = new CcLocation();
				separator.IsSeparator = true;
				separator.Name = this._locKind == LocationKind.Bonus ? TextService.GetTexts(Resource.String.tabExtra, GameService.Instance.GameData.Settings.Languages) : TextService.GetTexts(Resource.String.tabMain, GameService.Instance.GameData.Settings.Languages);
				separator.LocationKind = LocationKind.Normal;

				var locations = GameService.Instance.GameData.Locations.Where(l => l.LocationKind == this._locKind && l.Visible).ToList();
				// The header is only added when at least one visible location of this kind exists.
				// For an empty tab only the outsiders section can appear.
				if (locations.Any())
				{
					locations.Insert(0, separator);
				}

				// The old rows were removed above, so fresh maps keep refreshes from touching
				// detached views.
				this.LocViews = new Dictionary<string, View>();
				this.OutsiderViews = new Dictionary<string, View>();

				foreach (var loc in locations)
				{
					View ll;

					if (!loc.IsSeparator)
					{
						ll = this._inflater.Inflate(Resource.Layout.base_actions_item, this._container, false);
						ll.SetBackgroundResource(Resource.Drawable.gradiant_gray_border_top);
						ll.Click += async (sender, e) =>
						{
							// An EndTime of DateTime.MinValue means no deadline. Otherwise every
							// tap after EndTime is ignored.
							if (GameService.Instance.GameData.Settings.EndTime != DateTime.MinValue && DateTime.Now > GameService.Instance.GameData.Settings.EndTime)
							{
								return;
							}

							// A row is openable if it is the current location, or the order is
							// free and it is not done, or it is an unfinished bonus location.
							// UpdateLocationRows uses the same test to highlight rows.
							if (loc.CurrentLocation || ((!GameService.Instance.GameData.Settings.FixedOrder && !loc.Done) || loc.LocationKind == LocationKind.Bonus && !loc.Done))
							{
								bool canOpen = true;

								// With GPS in use, a location with coordinates cannot be opened
								// before a fix exists. A Lon or Lat of 0 is treated as having no
								// coordinates.
								if (GameService.Instance.GameData.Settings.UsesGps && GameService.Instance.LastLocation == null && loc.Lon != 0 && loc.Lat != 0)
								{
									canOpen = false;
								}

								if (GameService.Instance.GameData.Settings.UsesGps && GameService.Instance.LastLocation != null && loc.Lon != 0 && loc.Lat != 0)
								{
									// The distance is compared with ActionRadius in the same unit.
									// For example, with a radius of 50 and a distance of 80, the
									// location stays closed.
									if (GeoFunctions.DistanceTo(new GeoPoint() { Lat = GameService.Instance.LastLocation.Latitude, Lon = GameService.Instance.LastLocation.Longitude }, new GeoPoint() { Lat = loc.Lat, Lon = loc.Lon }) > GameService.Instance.GameData.Settings.ActionRadius)
									{
										canOpen = false;
									}
								}

								if (GameService.Instance.GameData.Settings.GameEnded)
								{
									canOpen = false;
								}
								// Visited overrides every earlier block, including GPS distance
								// and GameEnded, but not the deadline check, which already
								// returned.
								if (loc.Visited)
								{
									canOpen = true;
								}

								if (canOpen)
								{
									Intent actionActivity = new Intent(Application.Context, typeof(ActionActivity));
									actionActivity.PutExtra("locid", loc.Id);
									StartActivity(actionActivity);
								}
							}
							else
							{
								// Finished locations can only be reopened when they contain an
								// Info action.
								if (loc.Actions != null)
								{
									if (loc.Actions.Any(a => a.Type == "Info") && loc.Done == true)
									{
										Intent actionActivity = new Intent(Application.Context, typeof(ActionActivity));
										actionActivity.PutExtra("locid", loc.Id);
										StartActivity(actionActivity);
									}
								}
							}
						};

						var locLocation = (LocationView)ll.FindViewById(Resource.Id.locationNavActions);
						var tvDistance = (TextView)ll.FindViewById(Resource.Id.tvNavOutsiderTitle);
						var tvTitle = (TextView)ll.FindViewById(Resource.Id.tvNavOutsiderTitlex);

						var imgSkip = (ImageView)ll.FindViewById(Resource.Id.imgSkip);
						// The skip handler is only attached in fixed-order games.
						// UpdateLocationRows decides whether the icon is visible.
						if (GameService.Instance.GameData.Settings.FixedOrder)
						{
							imgSkip.Click += delegate {
								if (GameService.Instance.GameData.Settings.EndTime != DateTime.MinValue && DateTime.Now > GameService.Instance.GameData.Settings.EndTime)
								{
									return;
								}

								AlertDialog alert = new AlertDialog.Builder(MainActivity.Instance).Create();
								alert.SetTitle(TextService.GetTexts(Resource.String.askSkipTitle, GameService.Instance.GameData.Settings.Languages));
								alert.SetMessage(TextService.GetTexts(Resource.String.askSkip, GameService.Instance.GameData.Settings.Languages));
								alert.SetButton(TextService.GetTexts(Resource.String.yes, GameService.Instance.GameData.Settings.Languages), 
									(snd, de) => {
										if (loc.Actions != null)
										{
											foreach (var action in loc.Actions)
											{
												// Skipping finishes every action without adding
												// points. The state is saved and the list rebuilt so
												// the next location becomes current.
												action.AnswerGiven = "SKIPPED";
												action.Finished = true;
											}
										}
										loc.Done = true;
										GameService.Instance.SaveGameState();
										UpdateLocations();
									});
								alert.SetButton2(TextService.GetTexts(Resource.String.no, GameService.Instance.GameData.Settings.Languages), (snd, de) =>
								{
									return;
								});
								alert.Show();
							};
						}

						var imgJoker = (ImageView)ll.FindViewById(Resource.Id.imgJoker);
						// Using a joker costs one joker and credits each action's Points. For
						// example, jokers go from 2 to 1 and actions worth 10 and 5 add 15 to
						// Score. Sent is cleared on each action, then state is saved and the list
						// rebuilt.
						imgJoker.Click += delegate {
							if (GameService.Instance.GameData.Settings.EndTime != DateTime.MinValue && DateTime.Now > GameService.Instance.GameData.Settings.EndTime)
							{
								return;
							}

							AlertDialog alert = new AlertDialog.Builder(MainActivity.Instance).Create();
							alert.SetTitle(TextService.GetTexts(Resource.String.askSkipQuestionTitle, GameService.Instance.GameData.Settings.Languages));
							alert.SetMessage(TextService.GetTexts(Resource.String.askSkipQuestion, GameService.Instance.GameData.Settings.Languages));
							alert.SetButton(TextService.GetTexts(Resource.String.yes, GameService.Instance.GameData.Settings.Languages), 
								(snd, de) => {
									GameService.Instance.GameData.Settings.NrJokers -= 1;
									loc.JokerUsed = true;
									loc.Done = true;
									if (loc.Actions != null)
									{
										foreach (var action in loc.Actions)
										{
											action.Sent = false;
											action.Finished = true;
											GameService.Instance.GameData.Settings.Score += action.Points;
										}
									}

									GameService.Instance.SaveGameState();
									UpdateLocations();
								});
							alert.SetButton2(TextService.GetTexts(Resource.String.no, GameService.Instance.GameData.Settings.Languages), (snd, de) =>
							{
								return;
							});
							alert.Show();
						};

						// These icons start hidden in the layout and are only revealed here. A
						// rebuild inflates fresh rows, so none carry over.
						if (!string.IsNullOrEmpty(loc.QrCode))
						{
							var imgQr = (ImageView)ll.FindViewById(Resource.Id.imgQrCode);
							imgQr.Visibility = ViewStates.Visible;
						}

						if (loc.AvailableTime > 0)
						{
							var imgLimit = (ImageView)ll.FindViewById(Resource.Id.imgLimit);
							imgLimit.Visibility = ViewStates.Visible;
						}

						if (loc.Actions != null)
						{
							// Each action type reveals its icon. Several actions of the same type
							// show that icon once.
							foreach (var action in loc.Actions)
							{
								if (action.Type == "Question")
								{
									var imgQuestion = (ImageView)ll.FindViewById(Resource.Id.imgQuestion);
									imgQuestion.Visibility = ViewStates.Visible;
								}
								if (action.Type == "Info")
								{
									var imgInfo = (ImageView)ll.FindViewById(Resource.Id.imgInfo);
									imgInfo.Visibility = ViewStates.Visible;
								}
								if (action.Type == "Photo")
								{
									var imgPhoto = (ImageView)ll.FindViewById(Resource.Id.imgPhoto);
									imgPhoto.Visibility = ViewStates.Visible;
								}
								if (action.Type == "Video")
								{
									var imgVideo = (ImageView)ll.FindViewById(Resource.Id.imgVideo);
									imgVideo.Visibility = ViewStates.Visible;
								}
							}
						}

						// Circle label: IdAlt when present, otherwise Id.
						locLocation.CircleText = string.IsNullOrEmpty(loc.IdAlt) ? loc.Id : loc.IdAlt;
						locLocation.Location = loc;

						locLocation.CircleColor = loc.Color;

						tvDistance.Text = "";
						tvDistance.SetTypeface(Typeface.CreateFromAsset(Application.Context.Assets, MainActivity.Font), TypefaceStyle.Normal);
						tvDistance.SetTextSize(Android.Util.ComplexUnitType.Dip, 16);

						tvTitle.SetTypeface(Typeface.CreateFromAsset(Application.Context.Assets, MainActivity.Font), TypefaceStyle.Normal);
						tvTitle.SetTextSize(Android.Util.ComplexUnitType.Dip, 20);
						// A name of "_" or an empty name hides the title entirely.
						if (!string.IsNullOrEmpty(loc.Name) && loc.Name != "_")
						{
							tvTitle.Text = loc.Name;
						}
						else
						{
							tvTitle.Visibility = ViewStates.Gone;
						}

						locs.AddView(ll);
						// Rows with a null Id are shown but never tracked, so UpdateLocationRows
						// leaves them as built.
						if (loc.Id != null)
						{
							LocViews.Add(loc.Id, ll);
						}
					}
					else
					{
						// Separator branch: a section header row instead of a location row.
						ll = this._inflater.Inflate(Resource.Layout.section_item, this._container, false);

						var tvTitle = (TextView)ll.FindViewById(Resource.Id.tvNavOutsiderTitlex);
						tvTitle.Text = loc.Name;

						tvTitle.SetTypeface(Typeface.CreateFromAsset(Application.Context.Assets, MainActivity.Font), TypefaceStyle.Normal);
						tvTitle.SetTextSize(Android.Util.ComplexUnitType.Dip, 20);

						if (loc.LocationKind == LocationKind.Normal)
						{
							this._locationHeader = ll;
						}

						locs.AddView(ll);
					}

					// A one-pixel divider follows every row, including the header.
					var ln = new View(Application.Context);
					ln.LayoutParameters = new ViewGroup.LayoutParams(LayoutParams.MatchParent, 1);
					ln.SetBackgroundResource(Resource.Drawable.gradiant_gray_border_top);
					locs.AddView(ln);
				}

				// The outsiders section appears only on the Bonus tab and only when there is at
				// least one outsider.
				if (this._locKind == LocationKind.Bonus && GameService.Instance.GameData.Outsiders != null && GameService.Instance.GameData.Outsiders.Count > 0)
				{
					View llOutsiderHeader = this._inflater.Inflate(Resource.Layout.section_item, this._container, false);

					var tvTitle = (TextView)llOutsiderHeader.FindViewById(Resource.Id.tvNavOutsiderTitlex);
					tvTitle.Text = TextService.GetTexts(Resource.String.sectionOutsiders, GameService.Instance.GameData.Settings.Languages);

					tvTitle.SetTypeface(Typeface.CreateFromAsset(Application.Context.Assets, MainActivity.Font), TypefaceStyle.Normal);
					tvTitle.SetTextSize(Android.Util.ComplexUnitType.Dip, 20);

					locs.AddView(llOutsiderHeader);

					foreach (var outsider in GameService.Instance.GameData.Outsiders)
					{
						View ll = this._inflater.Inflate(Resource.Layout.base_actions_item, this._container, false);
						ll.SetBackgroundResource(Resource.Drawable.gradiant_gray_border_top);
						ll.Click += async (sender, e) =>
						{
							if (GameService.Instance.GameData.Settings.EndTime != DateTime.MinValue && DateTime.Now > GameService.Instance.GameData.Settings.EndTime)
							{
								return;
							}

							// Before opening, Sent and PhotoMade are reset and saved, so each
							// opening of an unfinished outsider starts over. Finished outsiders
							// ignore taps.
							if (!outsider.Done)
							{
								outsider.Sent = false;
								outsider.PhotoMade = false;
								GameService.Instance.SaveGameState();

								Intent outsiderActivity = new Intent(Application.Context, typeof(OutsiderActivity));
								outsiderActivity.PutExtra("locid", outsider.Id);
								StartActivity(outsiderActivity);
							}
						};

						var locLocation = (LocationView)ll.FindViewById(Resource.Id.locationNavActions);
						var tvNavOutsiderDistance = (TextView)ll.FindViewById(Resource.Id.tvNavOutsiderTitle);
						var tvNavOutsiderTitle = (TextView)ll.FindViewById(Resource.Id.tvNavOutsiderTitlex);

						// An outsider's map position comes from the Outsider-kind location with Id
						// "outsider" plus the outsider's Id. If there is none, the view gets no
						// Location.
						var locLoc = GameService.Instance.GameData.Locations.FirstOrDefault(l => l.LocationKind == LocationKind.Outsider && l.Id == "outsider" + outsider.Id);
						if (locLoc != null)
						{
							locLocation.Location = locLoc;
						}

						locLocation.CircleText = "!";
						locLocation.CircleColor = "#FFFFFF";

						tvNavOutsiderTitle.SetTypeface(Typeface.CreateFromAsset(Application.Context.Assets, MainActivity.Font), TypefaceStyle.Normal);
						tvNavOutsiderTitle.SetTextSize(Android.Util.ComplexUnitType.Dip, 20);
						tvNavOutsiderTitle.Text = outsider.Name;

						tvNavOutsiderDistance.Text = "";
						tvNavOutsiderDistance.SetTypeface(Typeface.CreateFromAsset(Application.Context.Assets, MainActivity.Font), TypefaceStyle.Normal);
						tvNavOutsiderDistance.SetTextSize(Android.Util.ComplexUnitType.Dip, 16);

						locs.AddView(ll);

						// Throws on a duplicate outsider Id, which would stop the rebuild partway.
						this.OutsiderViews.Add(outsider.Id, ll);
					}
				}

				
				// Row state is applied immediately after the rows exist.
				this.UpdateLocationRows(fromLocationUpdate);
			}
		}

		/// <summary>
		/// Updates rows in place through LocViews and OutsiderViews. Locations with no row are
		/// skipped.
		/// </summary>
		private void UpdateLocationRows(bool fromLocationUpdate = true)
		{
			if (this._view == null)
			{
				return;
			}

			if (GameService.Instance == null || GameService.Instance.GameData == null)
			{
				return;
			}

			// Checks locations of every kind, not just this tab, to decide whether the QR button
			// in MainActivity is shown.
			var hasOpenQrCodes = GameService.Instance.GameData.Locations.Any(l => !l.Done && !string.IsNullOrEmpty(l.QrCode));
			MainActivity.Instance.SetQrVisibility(hasOpenQrCodes);

			// The current location is the first visible, not done location of this kind in list
			// order. For example, with A done and B hidden, C becomes current. The flag is saved
			// so clicks and other screens agree.
			foreach (var loc in GameService.Instance.GameData.Locations.Where(l => l.LocationKind == this._locKind))
			{
				loc.CurrentLocation = false;
			}
			var currentLocation = GameService.Instance.GameData.Locations.FirstOrDefault(l => !l.Done && l.LocationKind == this._locKind && l.Visible);
			if (currentLocation != null)
			{
				currentLocation.CurrentLocation = true;
			}
			GameService.Instance.SaveGameState();

			if (this._locationHeader != null)
			{
				var ldJocker = (RelativeLayout)this._locationHeader.FindViewById(Resource.Id.ldJocker);
				// The joker counter shows only on the Normal tab while jokers remain, e.g. ": 2".
				if (this._locKind == LocationKind.Normal && GameService.Instance.GameData.Settings.NrJokers > 0)
				{
					ldJocker.Visibility = ViewStates.Visible;
					var tvJockers = (TextView)this._locationHeader.FindViewById(Resource.Id.tvJockers);
					tvJockers.Text = string.Format(": {0}", GameService.Instance.GameData.Settings.NrJokers);
					tvJockers.SetTypeface(Typeface.CreateFromAsset(Application.Context.Assets, MainActivity.Font), TypefaceStyle.Normal);
					tvJockers.SetTextSize(Android.Util.ComplexUnitType.Dip, 20);
				}
				else
				{
					ldJocker.Visibility = ViewStates.Gone;
				}
			}

			// Without GPS or a fix, the point stays at zero coordinates, which the distance checks
			// below treat as unknown. This constructor takes longitude first.
			GeoPoint deviceLocation = new GeoPoint();
			if (GameService.Instance.GameData.Settings.UsesGps && GameService.Instance.LastLocation != null)
			{
				deviceLocation = new GeoPoint(GameService.Instance.LastLocation.Longitude, GameService.Instance.LastLocation.Latitude);
			}

			// Counts tracked rows in list order and serves as the row position for the scroll
			// estimate. Header and dividers are not counted.
			int index = 0;
			foreach (var loc in GameService.Instance.GameData.Locations.Where(l => l.Id != null))
			{
				if (LocViews.ContainsKey(loc.Id))
				{
					var view = LocViews[loc.Id];
					var tvDistance = (TextView)view.FindViewById(Resource.Id.tvNavOutsiderTitle);

					// A zero width means the row has not been laid out yet. After layout, right
					// padding reserves room for the icon column.
					if (((LocationView)view.FindViewById(Resource.Id.locationNavActions)).Width != 0)
					{
						var ldActions = (LinearLayout)view.FindViewById(Resource.Id.ldIcons);
						((LinearLayout)view.FindViewById(Resource.Id.ldNavOutsiderLeft)).SetPadding(0, 0, ldActions.Width, 0);
					}

					// The joker icon appears on Normal-tab rows while jokers remain, except for
					// timed, bonus or already-jokered locations and the "extra_action" and
					// "enter_location" types.
					if (this._locKind == LocationKind.Normal && GameService.Instance.GameData.Settings.NrJokers > 0 && loc.AvailableTime <= 0 && loc.LocationKind != LocationKind.Bonus && !loc.JokerUsed && loc.Type != "extra_action" && loc.Type != "enter_location")
					{
						((ImageView)view.FindViewById(Resource.Id.imgJoker)).Visibility = ViewStates.Visible;
					}
					else
					{
						((ImageView)view.FindViewById(Resource.Id.imgJoker)).Visibility = ViewStates.Gone;
					}

					// The skip icon is only ever shown here. A rebuild hides it again by inflating
					// fresh rows.
					if (GameService.Instance.GameData.Settings.FixedOrder && !loc.Done && loc.CurrentLocation && this._locKind == LocationKind.Normal)
					{
						((ImageView)view.FindViewById(Resource.Id.imgSkip)).Visibility = ViewStates.Visible;
					}

					// Example: 1534 gives "1.5 km" (N1 follows the current culture), while 742.6
					// gives "743 m". Green means visited or within ActionRadius, red means
					// outside.
					if (GameService.Instance.GameData.Settings.UsesGps && GameService.Instance.LastLocation != null)
					{
						GeoPoint locLocation = new GeoPoint(loc.Lon, loc.Lat);
						if (locLocation.Lon != 0 && locLocation.Lat != 0 && deviceLocation.Lon != 0 && deviceLocation.Lat != 0 && !loc.Done)
						{
							var distance = GeoFunctions.DistanceTo(deviceLocation, locLocation);
							string distanceText = "";
							if (distance > 1000)
							{
								distanceText = string.Format("{0:N1} km", (distance / 1000));
							}
							else
							{
								distanceText = Convert.ToInt32(distance) + " m";
							}
							tvDistance.Text = distanceText;
							tvDistance.Visibility = ViewStates.Visible;

							if (loc.Visited)
							{
								tvDistance.SetTextColor(Android.Graphics.Color.ForestGreen);
							}
							else if (distance > GameService.Instance.GameData.Settings.ActionRadius)
							{
								tvDistance.SetTextColor(Android.Graphics.Color.Red);
							}
							else
							{
								tvDistance.SetTextColor(Android.Graphics.Color.ForestGreen);
							}
						}
						else
						{
							tvDistance.Visibility = ViewStates.Gone;
						}
					}
					else if (GameService.Instance.GameData.Settings.UsesGps && loc.Lon != 0 && loc.Lat != 0)
					{
						tvDistance.Visibility = ViewStates.Visible;
						tvDistance.Text = "? m";
						tvDistance.SetTextColor(Android.Graphics.Color.Red);
					}
					else
					{
						tvDistance.Visibility = ViewStates.Gone;
					}

					// Rows measure zero height until laid out, so only real measurements replace
					// the stored height.
					if (view.Height > 0)
					{
						lastRowHeight = view.Height;
					}

					// Same openable test as the click handler. Scrolling happens only for rebuilds
					// or layout passes in fixed-order games once a height is known. For example,
					// with the current row at index 3 and a height of 120, it scrolls to 360.
					if (loc.CurrentLocation || ((!GameService.Instance.GameData.Settings.FixedOrder && !loc.Done) || loc.LocationKind == LocationKind.Bonus && !loc.Done))
					{
						view.SetBackgroundResource(Resource.Drawable.gradiant_gray_border_topsel);
						if ((!fromLocationUpdate && lastRowHeight > 0 && GameService.Instance.GameData.Settings.FixedOrder))
						{
							_svLocs.ScrollTo(0, index * lastRowHeight);
						}
					}
					index++;
				}
			}

			// Outsider rows use the same distance and colour rules, but their distance is hidden
			// by default. It becomes Invisible, keeping its space, when the linked location is not
			// visible.
			if (GameService.Instance.GameData.Outsiders != null)
			{
				foreach (var outsider in GameService.Instance.GameData.Outsiders)
				{
					if (this.OutsiderViews.ContainsKey(outsider.Id))
					{
						var view = this.OutsiderViews[outsider.Id];
						var tvNavOutsiderDistance = (TextView)view.FindViewById(Resource.Id.tvNavOutsiderTitle);

						if (((LocationView)view.FindViewById(Resource.Id.locationNavActions)).Width != 0)
						{
							var ldActions = (LinearLayout)view.FindViewById(Resource.Id.ldIcons);
							((LinearLayout)view.FindViewById(Resource.Id.ldNavOutsiderLeft)).SetPadding(0, 0, ldActions.Width, 0);
						}

						tvNavOutsiderDistance.Visibility = ViewStates.Gone;

						if (view.Height > 0)
						{
							lastRowHeight = view.Height;
						}

						// Unfinished outsiders are always highlighted, regardless of ordering.
						if (!outsider.Done)
						{
							view.SetBackgroundResource(Resource.Drawable.gradiant_gray_border_topsel);
						}

						var locLoc = GameService.Instance.GameData.Locations.FirstOrDefault(l => l.LocationKind == LocationKind.Outsider && l.Id == "outsider" + outsider.Id);
						if (locLoc != null)
						{
							if (GameService.Instance.GameData.Settings.UsesGps && GameService.Instance.LastLocation != null)
							{
								GeoPoint locLocation = new GeoPoint(locLoc.Lon, locLoc.Lat);
								if (locLocation.Lon != 0 && locLocation.Lat != 0 && deviceLocation.Lon != 0 && deviceLocation.Lat != 0 && !locLoc.Done)
								{
									var distance = GeoFunctions.DistanceTo(deviceLocation, locLocation);
									string distanceText = "";
									if (distance > 1000)
									{
										distanceText = string.Format("{0:N1} km", (distance / 1000));
									}
									else
									{
										distanceText = Convert.ToInt32(distance) + " m";
									}
									tvNavOutsiderDistance.Text = distanceText;
									if (locLoc.Visible)
									{
										tvNavOutsiderDistance.Visibility = ViewStates.Visible;
									}
									else
									{
										tvNavOutsiderDistance.Visibility = ViewStates.Invisible;
									}

									if (locLoc.Visited)
									{
										tvNavOutsiderDistance.SetTextColor(Android.Graphics.Color.ForestGreen);
									}
									else if (distance > GameService.Instance.GameData.Settings.ActionRadius)
									{
										tvNavOutsiderDistance.SetTextColor(Android.Graphics.Color.Red);
									}
									else
									{
										tvNavOutsiderDistance.SetTextColor(Android.Graphics.Color.ForestGreen);
									}
								}
								else
								{
									tvNavOutsiderDistance.Visibility = ViewStates.Gone;
								}
							}
							else if (GameService.Instance.GameData.Settings.UsesGps && locLoc.Lon != 0 && locLoc.Lat != 0)
							{
								tvNavOutsiderDistance.Visibility = ViewStates.Visible;
								tvNavOutsiderDistance.Text = "? m";
								tvNavOutsiderDistance.SetTextColor(Android.Graphics.Color.Red);
							}
							else
							{
								tvNavOutsiderDistance.Visibility = ViewStates.Gone;
							}
						}
					}
					index++;
				}
			}
		}

		/// <summary>
		/// The view is inflated only once and reused when the fragment's view is recreated. The
		/// inflater and container are refreshed on every call for use by later rebuilds.
		/// </summary>
		public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			this._inflater = inflater;
			this._container = container;

			if (this._view == null)
			{
				this._view = inflater.Inflate(Resource.Layout.my_layout, container, false);
				((LinearLayout)this._view.FindViewById(Resource.Id.mainLayout)).ViewTreeObserver.GlobalLayout += delegate {
					if (!this.initialSizeChanged)
					{
						this.UpdateLocationRows(false);
						this.initialSizeChanged = true;
					}
				};
			}

			ScrollView sv = (ScrollView)this._view.FindViewById(Resource.Id.svLocs);
			// The activity's background drawable is applied once, if available when the view is
			// first created.
			if (MainActivity.Instance.BackgroundImage != null && backgroundInitialized == false)
			{
				backgroundInitialized = true;
				sv.Background = MainActivity.Instance.BackgroundImage;
			}

			// The first build passes false, so a fixed-order list scrolls to the current location.
			if (this.initialLocations == false)
			{
				this.initialLocations = true;
				this.UpdateLocations(false);
			}

			return this._view;
		}
	}
}
