/*
 * Shows one photo task: title and instructions, an optional attached image, sound or video, and a
 * camera button that opens CameraActivity with full and small output paths. On an Ok result,
 * OnActivityResult either hands the small photo to PhotoEditActivity, or marks the action
 * finished, adds its points, saves the game and refreshes the media file; in both cases it then
 * updates the location screen. The videoShown flag ties OnCreateView to OnResume, which reveals
 * the camera button and instructions only once no media viewing is pending.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Locations;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace RentaTia
{
	public class TakePhotoFragment : Fragment
	{
		/// <summary>
		/// Static and public, so every instance and OnActivityResult share the action last passed
		/// to a constructor; the parameterless constructor leaves it unchanged.
		/// </summary>
		public static CcAction _action;
		private View _view;
		private string _photoPath;
		private bool videoShown = false;

		public TakePhotoFragment(CcAction action)
		{
			_action = action;
		}

		public TakePhotoFragment() { }

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
		}

		public override void OnResume()
		{
			if (_view != null)
			{
				var btnCamera = _view.FindViewById<ImageView>(Resource.Id.imgTakePhoto);
				if (videoShown)
					btnCamera.Visibility = ViewStates.Visible;
				var textInstr = _view.FindViewById<TextView>(Resource.Id.textInstr);
				if (videoShown)
					textInstr.Visibility = ViewStates.Visible;
			}

			base.OnResume();
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			View view = inflater.Inflate(Resource.Layout.action, container, false);

			_view = view;

			var textTitle = view.FindViewById<TextView>(Resource.Id.textTitle);
			textTitle.Text = _action.Title;
			textTitle.SetTypeface(Typeface.CreateFromAsset(Application.Context.Assets, MainActivity.Font), TypefaceStyle.Normal);
			textTitle.SetTextSize(Android.Util.ComplexUnitType.Sp, 20f);

			var textInstr = view.FindViewById<TextView>(Resource.Id.textInstr);
			textInstr.Text = _action.Description;
			textInstr.SetTypeface(Typeface.CreateFromAsset(Application.Context.Assets, MainActivity.Font), TypefaceStyle.Normal);
			textInstr.SetTextSize(Android.Util.ComplexUnitType.Sp, 20f);

			if (string.IsNullOrEmpty(_action.Title))
			{
				textInstr.Visibility = ViewStates.Visible;
			}

			var imgTakePhoto = view.FindViewById<ImageView>(Resource.Id.imgTakePhoto);
			imgTakePhoto.Click += (sender, e) =>
			{
				// Hidden while the camera is open; OnActivityResult shows it again if the result
				// is not Ok.
				imgTakePhoto.Visibility = ViewStates.Invisible;

				var directory = SaveLoad.CreatePhotoDir(GameService.Instance.GameData.Settings.GameId);
				// Both files sit in the game's photo directory and are named after the action id,
				// e.g. id 7 gives 7.jpg and 7_small.jpg.
				_photoPath = System.IO.Path.Combine(directory, _action.Id + ".jpg");

				var smallPhotoPath = System.IO.Path.Combine(directory, _action.Id + "_small.jpg");

				var takePictureIntent = new Intent(Application.Context, typeof(CameraActivity));
				takePictureIntent.PutExtra("smallPhotoPath", smallPhotoPath);
				takePictureIntent.PutExtra("fullPhotoPath", _photoPath);
				StartActivityForResult(takePictureIntent, 0);
			};

			var imgSound = view.FindViewById<ImageView>(Resource.Id.imgSound);
			var imgVideo = view.FindViewById<ImageView>(Resource.Id.imgVideo);

			if (_action.Video != null && !string.IsNullOrEmpty(_action.Video.File))
			{
				var video = _action.Video.File.ToLower();
				// The lower-cased file extension picks the media kind: .jpg, .gif or .png show
				// inline, .mp3 gets a play button, and anything else is treated as a video.
				if (video.EndsWith(".jpg") || video.EndsWith(".gif") || video.EndsWith(".png"))
				{
					videoShown = true;

					try
					{
						// use normal image
						var imgMedia = _view.FindViewById<ImageView>(Resource.Id.imgMedia);
						Bitmap imgBmp = BitmapFactory.DecodeFile(_action.Video.File);

						imgMedia.SetImageBitmap(imgBmp);
						imgMedia.Visibility = ViewStates.Visible;
						imgMedia.RequestLayout();

						bool imgScaleSet = false;
						// The view width is only known after layout, so scaling waits for a global
						// layout pass, and imgScaleSet limits it to the first one.
						_view.ViewTreeObserver.GlobalLayout += (sender, args) =>
						{
							if (!imgScaleSet && imgBmp != null)
							{
								imgScaleSet = true;

								// Example: a view 1080 px wide and a bitmap 540 px wide give
								// factor 2, so a 300 px high view becomes 600 px; a factor of 1 or
								// less leaves the size alone.
								var ffactor = (double)imgMedia.Width / (double)imgBmp.Width;
								if (ffactor > 1)
								{
									imgMedia.LayoutParameters.Height = Convert.ToInt32(imgMedia.Height * ffactor);
									imgMedia.SetAdjustViewBounds(true);
									imgMedia.RequestLayout();
								}
							}
						};
					}
					catch { }
				}
				else
				if (video.EndsWith(".mp3"))
				{
					imgSound.Visibility = ViewStates.Visible;
					videoShown = true;
					// soundPlaying ignores taps while a clip plays; it is cleared and the player
					// released when playback completes, and cleared if creation fails.
					bool soundPlaying = false;
					imgSound.Click += (sender, e) =>
					{
						if (!soundPlaying)
						{
							try
							{
								var Player = MediaPlayer.Create(ActionActivity.Instance, Android.Net.Uri.Parse(_action.Video.File));
								soundPlaying = true;
								Player.Start();
								Player.Completion += delegate (object sendera, EventArgs ea)
								{
									soundPlaying = false;
									Player.Release();
								};
							}
							catch (Exception ex)
							{
								soundPlaying = false;
							}
						}
					};
				}
				else
				{
					imgVideo.Visibility = ViewStates.Visible;
					imgVideo.Click += (sender, e) =>
					{
						// The flag is set only when the video is opened, so the camera button
						// appears on the next OnResume after the user returns from VideoActivity.
						videoShown = true;

						var playVideoIntent = new Intent(Application.Context, typeof(VideoActivity));
						playVideoIntent.PutExtra("videopath", _action.Video.File);
						StartActivity(playVideoIntent);
					};
				}
			}
			else
			{
				videoShown = true;
			}

			return view;
		}

		public async override void OnActivityResult(int requestCode, Result resultCode, Intent data)
		{
			try
			{
				base.OnActivityResult(requestCode, resultCode, data);
			}
			catch { }

			try
			{
				if (resultCode == Result.Ok)
				{
					try
					{
						var directory = SaveLoad.CreatePhotoDir(GameService.Instance.GameData.Settings.GameId);

						_photoPath = System.IO.Path.Combine(directory, _action.Id + ".jpg");
						if (TakePhotoFragment._action.EnhancePhoto)
						{
							// With enhancement the action is not finished or scored here;
							// PhotoEditActivity gets the small photo path and the orientation
							// CameraActivity reported, false when absent.
							bool isPortrait = data.GetBooleanExtra("isPortrait", false);
							var smallPhotoPath = System.IO.Path.Combine(directory, _action.Id + "_small.jpg");
							var picEnhanceIntent = new Intent(Application.Context, typeof(PhotoEditActivity));
							Bundle b = new Bundle();
							b.PutString("photo", smallPhotoPath);
							b.PutBoolean("isPortrait", isPortrait);
							picEnhanceIntent.PutExtras(b);
							StartActivity(picEnhanceIntent);
						}
						else
						{
							TakePhotoFragment._action.Finished = true;
							GameService.Instance.GameData.Settings.Score += TakePhotoFragment._action.Points;
							GameService.Instance.SaveGameState();

							GameService.Instance.RefreshMedia(_photoPath);
						}

						Task.Run(() => {
							try
							{
								ActionActivity.Instance.RunOnUiThread(() => {
									ActionActivity.Instance.UpdateLocation();
								});
							}
							catch { }
						});
					}
					catch (Exception ex)
					{
						var m = ex.Message;
					}
				}
				else
				{
					// Cancelled or failed capture: the camera button hidden by the click handler
					// is shown again.
					ActionActivity.Instance.RunOnUiThread(() => {
						try
						{
							_view.FindViewById<ImageView>(Resource.Id.imgTakePhoto).Visibility = ViewStates.Visible;
						}
						catch { }
					});
				}
			}
			finally { }
		}
	}
}
