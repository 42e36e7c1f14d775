/*
 * Shows how much time a location allows and starts that countdown when the clock icon is tapped,
 * recording start and end times on the location and saving the game state. The location's id is
 * also stored in Arguments, so a fragment recreated through the parameterless constructor can look
 * the location up again in OnCreate.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.App;
using System;
using System.Linq;
using Android.Graphics;

namespace RentaTia
{
	public class TimerFragment : Fragment
	{
		private View _view;
		private  CcLocation _location;

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			// Recovers the location by its locid argument; FirstOrDefault yields null when no
			// location has that id.
			if (_location == null)
				_location = GameService.Instance.GameData.Locations.FirstOrDefault(l => l.Id == Arguments.GetString("locid"));
		}

		public TimerFragment (CcLocation location)
		{
			_location = location;
			Arguments = new Bundle();
			Arguments.PutString("locid", location.Id);
		}

		public TimerFragment() { }

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{

			_view = inflater.Inflate(Resource.Layout.layout_timer, container, false);
			var tvTimer = (TextView) _view.FindViewById(Resource.Id.tvTimer);
			tvTimer.SetTypeface(Typeface.CreateFromAsset(Application.Context.Assets, MainActivity.Font), TypefaceStyle.Normal);
			tvTimer.SetTextSize(Android.Util.ComplexUnitType.Dip, 20f);
			
			// Fills the |TIME| placeholder with AvailableTime, the same value used as seconds when
			// the timer starts.
			tvTimer.Text = TextService.GetTexts(Resource.String.has_time,
					GameService.Instance.GameData.Settings.Languages, true)
					.Replace("|TIME|", _location.AvailableTime.ToString());
			var imgClockIcon = (ImageView) _view.FindViewById(Resource.Id.imgClockIcon);

			imgClockIcon.Click += (sender, e) =>
			{
				//start the timer, then show the text
				_location.TimeStarted = DateTime.Now;
				//calculate the time end
				_location.TimeEnd = DateTime.Now.AddSeconds(_location.AvailableTime);
				GameService.Instance.SaveGameState();
				ActionActivity.Instance.StartTimer ();
				ActionActivity.Instance.UpdateLocation();
			};
			return _view;
		}
	}
}
