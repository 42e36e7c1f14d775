/*
 * Shows one QR task at a location: title and instructions, an optional attached image or video, a
 * scan button and a skip button. A scan with the ZXing MobileBarcodeScanner is compared with the
 * location's QR code; a match finishes the action, adds its points, saves the game and updates the
 * location screen, while any other outcome only shows a message. A confirmed skip marks every
 * action at the location as skipped and finished and the location as done. videoShown decides
 * whether OnResume reveals the buttons.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Locations;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using ZXing.Mobile;

namespace RentaTia
{
	public class TakeQrFragment : Fragment
	{
		/// <summary>
		/// Both static: shared by all instances, set by the two-argument constructor and left as
		/// they were by the parameterless one.
		/// </summary>
		private static CcAction _action;
		private static CcLocation _location;
		private View _view;
		private string _photoPath;
		private bool videoShown = false;

		public TakeQrFragment(CcLocation location, CcAction action)
		{
			_action = action;
			_location = location;
		}

		public TakeQrFragment() { }

		public override void OnResume()
		{
			if (_view != null)
			{
				var btnCamera = _view.FindViewById<ImageView>(Resource.Id.imgTakePhoto);
				// The shared layout's camera button is given the QR icon on every resume.
				btnCamera.SetImageResource(Resource.Drawable.qr);
				var btnSkip = _view.FindViewById<ImageView>(Resource.Id.imgSkip);
				// The skip button appears together with the scan button, only once videoShown is
				// set.
				if (videoShown)
				{
					btnCamera.Visibility = ViewStates.Visible;
					btnSkip.Visibility = ViewStates.Visible;
					var textInstr = _view.FindViewById<TextView>(Resource.Id.textInstr);
					textInstr.Visibility = ViewStates.Visible;
				}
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

			var imgSkip = view.FindViewById<ImageView>(Resource.Id.imgSkip);
			imgSkip.Click += (sender, e) =>
			{
				AlertDialog alert = new AlertDialog.Builder(ActionActivity.Instance).Create();
				alert.SetTitle(TextService.GetTexts(Resource.String.locationAnswerTitle, GameService.Instance.GameData.Settings.Languages));
				alert.SetMessage(TextService.GetTexts(Resource.String.locationAnswerAnswer, GameService.Instance.GameData.Settings.Languages));
				// Confirming marks each action of the location with the answer "SKIPPED" and as
				// finished; no points are added.
				alert.SetButton(TextService.GetTexts(Resource.String.locAnswerOk, GameService.Instance.GameData.Settings.Languages), (snd, de) => {
					foreach (var locAction in _location.Actions)
					{
						locAction.AnswerGiven = "SKIPPED";
						locAction.Finished = true;
					}
					_location.Done = true;
					GameService.Instance.SaveGameState();
					ActionActivity.Instance.UpdateLocation();
				});
				// The second button only closes the dialog.
				alert.SetButton2(TextService.GetTexts(Resource.String.locAnswerMoreTime, GameService.Instance.GameData.Settings.Languages), (snd, de) => {
				}); // nothing
				alert.Show();
			};

			var imgTakePhoto = view.FindViewById<ImageView>(Resource.Id.imgTakePhoto);
			imgTakePhoto.Click += async (sender, e) =>
			{
				// With no QR code set on the location, a tap does nothing.
				if (!string.IsNullOrEmpty(_location.QrCode))
				{
					var scanner = new MobileBarcodeScanner();
					var result = await scanner.Scan();
					// A null result, meaning no code was read, is handled like a mismatch; the
					// text must equal the location's code exactly, including case.
					if (result != null && result.Text == _location.QrCode)
					{
						// The action is finished and scored right after the dialog is shown,
						// without waiting for the user to close it.
						_action.Finished = true;

						AlertDialog alert = new AlertDialog.Builder(ActionActivity.Context).Create();
						alert.SetTitle(TextService.GetTexts(Resource.String.qrActionValidTitle, GameService.Instance.GameData.Settings.Languages));
						alert.SetMessage(TextService.GetTexts(Resource.String.qrActionValidDescription, GameService.Instance.GameData.Settings.Languages));
						alert.SetButton(TextService.GetTexts(Resource.String.locAnswerOk, GameService.Instance.GameData.Settings.Languages), (snd, de) => {
						});
						alert.Show();

						GameService.Instance.GameData.Settings.Score += _action.Points;
						GameService.Instance.SaveGameState();

						ActionActivity.Instance.UpdateLocation();
					}
					else
					{ 
						AlertDialog alert = new AlertDialog.Builder(ActionActivity.Context).Create();
						alert.SetTitle(TextService.GetTexts(Resource.String.qrActionInvalidTitle, GameService.Instance.GameData.Settings.Languages));
						alert.SetMessage(TextService.GetTexts(Resource.String.qrActionInvalidDescription, GameService.Instance.GameData.Settings.Languages));
						alert.SetButton(TextService.GetTexts(Resource.String.locAnswerOk, GameService.Instance.GameData.Settings.Languages), (snd, de) => {
						});
						alert.Show();
					}
				}
			};

			var imgVideo = view.FindViewById<ImageView>(Resource.Id.imgVideo);
			if (_action.Video != null && !string.IsNullOrEmpty(_action.Video.File))
			{
				var video = _action.Video.File.ToLower();
				// Image media needs no viewing, so videoShown is set at once; any other file, an
				// .mp3 included, is treated as a video and the flag waits until it is opened.
				if (video.EndsWith(".jpg") || video.EndsWith(".gif") || video.EndsWith(".png"))
				{
					videoShown = true;
					// use normal image
					var imgMedia = _view.FindViewById<ImageView>(Resource.Id.imgMedia);
					Bitmap imgBmp = BitmapFactory.DecodeFile(_action.Video.File);
					imgMedia.SetImageBitmap(imgBmp);
					imgMedia.Visibility = ViewStates.Visible;

					bool imgScaleSet = false;
					// Runs once after the first layout, when the view width is known; a bitmap 400
					// px wide in a 1200 px view gives factor 3 and triples the view height.
					_view.ViewTreeObserver.GlobalLayout += (sender, args) =>
					{
						if (!imgScaleSet && imgBmp != null)
						{
							imgScaleSet = true;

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
				else
				{
					imgVideo.Visibility = ViewStates.Visible;
					imgVideo.Click += (sender, e) =>
					{
						videoShown = true;

						var playVideoIntent = new Intent(Application.Context, typeof(VideoActivity));
						playVideoIntent.PutExtra("videopath", _action.Video.File);
						StartActivity(playVideoIntent);
					};
				}
			}
			else
			{
				// No media: the buttons can appear on the first OnResume.
				videoShown = true;
			}

			return view;
		}
	}
}
