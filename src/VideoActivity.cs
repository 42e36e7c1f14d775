/*
 * Plays a video full screen, taking its path from the "videopath" intent extra that
 * QuestionInfoFragment sets. The activity closes itself when playback completes or the home icon
 * is tapped, returning to the previous screen. Header and background images come from the game
 * settings when game data exists.
 */
using Android.App;
using Android.Content.PM;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Graphics.Drawables;
using Android.Graphics;
namespace RentaTia
{
	[Activity(Label = "VideoActivity")]			
	public class VideoActivity : Activity, Android.Media.MediaPlayer.IOnCompletionListener, Android.Media.MediaPlayer.IOnPreparedListener
    {
		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			ActionBar.SetDisplayShowTitleEnabled(false);
			ActionBar.SetDisplayShowHomeEnabled(true);
			ActionBar.SetIcon(Resource.Drawable.UIlogoHandler);
			ActionBar.SetHomeButtonEnabled(true);
			// Create your application here
			SetContentView(Resource.Layout.Video);
			// Hides the status bar so the video uses the whole screen.
			Window.SetFlags(WindowManagerFlags.Fullscreen,
					WindowManagerFlags.Fullscreen);
			// Without game data or a configured header image, the bundled action bar background is
			// used.
			if (GameService.Instance.GameData != null && !string.IsNullOrEmpty(GameService.Instance.GameData.Settings.BackgroundHeaderImageFile))
		        ActionBar.SetBackgroundDrawable(new BitmapDrawable(BitmapFactory.DecodeFile(GameService.Instance.GameData.Settings.BackgroundHeaderImageFile)));
			else
				ActionBar.SetBackgroundDrawable(new BitmapDrawable(BitmapFactory.DecodeResource(Android.App.Application.Context.Resources, Resource.Drawable.actionBarBackground)));

			// Retrieve video path from previous Intent
			var videopath = Intent.GetStringExtra("videopath");

			var layout = (LinearLayout)FindViewById(Resource.Id.linearLayout1);
			if (GameService.Instance.GameData != null && !string.IsNullOrEmpty(GameService.Instance.GameData.Settings.BackgroundImageFile))
				layout.Background = new BitmapDrawable(BitmapFactory.DecodeFile(GameService.Instance.GameData.Settings.BackgroundImageFile));
			var video = (VideoView)FindViewById(Resource.Id.videoView);
			// The media controller gives the player play, pause and seek controls.
			video.SetMediaController(new MediaController(this));
            video.SetVideoPath(videopath);
			// Registering the activity as completion listener makes OnCompletion close it when the
			// video ends.
			video.SetOnCompletionListener(this);
			video.SetOnPreparedListener(this);
			video.Start();
		}

		public void OnCompletion(Android.Media.MediaPlayer mp)
		{
			Finish();
		}

		public void OnPrepared(Android.Media.MediaPlayer mp)
		{
		}
		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch (item.ItemId)
			{
				// Tapping the home icon closes the video before it ends.
				case Android.Resource.Id.Home:
					Finish();
					return true;

				default:
					return base.OnOptionsItemSelected(item);
			}
		}
    }
}
