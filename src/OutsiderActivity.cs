/*
 * Shows one outsider, chosen by the "locid" intent extra. First the player takes a photo through
 * CameraActivity. Once the photo exists, the player unlocks the outsider by typing a code or
 * scanning a barcode. A matching code marks the outsider done, adds its points and jokers to the
 * game settings and saves the game state, and confirming the dialog closes the screen.
 * OnActivityResult records the photo and calls UpdateOutsider again to switch the layout from the
 * camera button to the code inputs.
 */
using System;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Webkit;
using ZXing.Mobile;
using Android.Nfc;
using Android.Widget;
using Android.Content.Res;
using Android.Util;

using Java.Util;
using Android.Views;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace RentaTia
{
	[Activity (Label = "OutsiderActivity", ScreenOrientation = ScreenOrientation.Portrait)]			
	public class OutsiderActivity : Activity
	{
		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);

			try
			{
				// Any failure during setup, including a missing GameData, shows a toast and closes
				// the activity.
				ActionBar.SetDisplayShowTitleEnabled(false);
				ActionBar.SetDisplayShowHomeEnabled(true);
				ActionBar.SetIcon(Resource.Drawable.icon_white);
				ActionBar.SetHomeButtonEnabled(true);

				Window.SetFlags (WindowManagerFlags.Fullscreen, WindowManagerFlags.Fullscreen);

				// The settings' header image file is used when set. Otherwise the bundled header
				// drawable is used.
				if (GameService.Instance.GameData != null && !String.IsNullOrEmpty (GameService.Instance.GameData.Settings.BackgroundHeaderImageFile))
					ActionBar.SetBackgroundDrawable (new BitmapDrawable (Android.Graphics.BitmapFactory.DecodeFile(GameService.Instance.GameData.Settings.BackgroundHeaderImageFile)));
				else
					ActionBar.SetBackgroundDrawable (new BitmapDrawable(Android.Graphics.BitmapFactory.DecodeResource (Application.Context.Resources, Resource.Drawable.header_without_symbol)));

				SetContentView (Resource.Layout.outsider);

				// The circle marker for an outsider shows "!" on white.
				var circle = FindViewById<LocationView> (Resource.Id.locationView1);
				circle.CircleText = "!";
				circle.CircleColor = "#FFFFFF";

				UpdateOutsider ();

			}
			catch (Exception ex)
			{
				var message = ex.Message;
				Toast.MakeText(this, "This outsider could not be opened", ToastLength.Short).Show();
				Finish();
			}
		}

		/// <summary>
		/// Loaded once from GameData and then reused by every later UpdateOutsider call.
		/// </summary>
		CcOutsider _outsider;
		string _photoPath;
		/// <summary>
		/// Finds the outsider and switches the views according to PhotoMade. Before the photo, the
		/// description and camera button are shown. After it, the photo and barcode views are
		/// shown, which open the code entry and the scanner. It runs from OnCreate and again after
		/// a successful photo.
		/// </summary>
		private void UpdateOutsider ()
		{
			var outsiderId = Intent.GetStringExtra ("locid");
			// The lookup happens only while nothing is loaded, so a second call keeps the same
			// object and its changed flags.
			if (!String.IsNullOrEmpty(outsiderId) && _outsider == null)
			{
				_outsider = GameService.Instance.GameData.Outsiders.FirstOrDefault (l => l.Id == outsiderId);
			}


			// With a missing or unknown id, the views keep their layout defaults.
			if (_outsider == null)
				return;

			var tvLoc = FindViewById<TextView> (Resource.Id.textView8);	
			var tvDone = FindViewById<TextView> (Resource.Id.tvDone);

			tvLoc.SetTypeface(Typeface.CreateFromAsset(Application.Context.Assets, MainActivity.Font), TypefaceStyle.Normal);
			tvLoc.SetTextSize (ComplexUnitType.Sp, 20);

			tvDone.SetTypeface(Typeface.CreateFromAsset(Application.Context.Assets, MainActivity.Font), TypefaceStyle.Normal);
			tvDone.SetTextSize (ComplexUnitType.Sp, 20);

			// The translated default text is replaced by the settings' OutsiderPhotoDesc when that
			// is non-empty.
			tvLoc.Text = TextService.GetTexts (Resource.String.outsider_text1, GameService.Instance.GameData.Settings.Languages);

			var descr = GameService.Instance.GameData.Settings.OutsiderPhotoDesc;
			if (!string.IsNullOrEmpty (descr))
				tvLoc.Text = descr;
			
			tvDone.Text = TextService.GetTexts (Resource.String.outsider_done, GameService.Instance.GameData.Settings.Languages);

			var img = FindViewById<ImageView> (Resource.Id.photoView);
			var nfc = FindViewById<ImageView> (Resource.Id.nfcView);
			var btn = FindViewById<ImageView> (Resource.Id.button1);

			if (!_outsider.PhotoMade)
			{
				tvLoc.Visibility = ViewStates.Visible;
				tvDone.Visibility = ViewStates.Gone;
				btn.Visibility = ViewStates.Visible;
				img.Visibility = ViewStates.Gone;
				nfc.Visibility = ViewStates.Gone;
				btn.Click += delegate {
					var photoDir = SaveLoad.CreatePhotoDir (GameService.Instance.GameData.Settings.GameId);
					// Names come from the outsider id: id "7" gives outsider_7.jpg and
					// outsider_7_small.jpg in the game's photo directory.
					_photoPath = System.IO.Path.Combine (photoDir, "outsider_" + _outsider.Id + ".jpg");
					var smallPhotoPath = System.IO.Path.Combine (photoDir, "outsider_" + _outsider.Id + "_small.jpg");
					var file = new Java.IO.File (_photoPath);
					var intent = new Intent (Application.Context, typeof(CameraActivity));
					intent.PutExtra ("smallPhotoPath", smallPhotoPath);
					intent.PutExtra ("fullPhotoPath", _photoPath);
					// OnActivityResult acts on any request code as long as the result is Ok.
					StartActivityForResult (intent, 0);
				};
			} else
			{
				tvLoc.Visibility = ViewStates.Gone;
				tvDone.Visibility = ViewStates.Visible;
				btn.Visibility = ViewStates.Gone;
				img.Visibility = ViewStates.Visible;
				// Tapping the photo opens a dialog for typing a code by hand.
				img.Click += delegate {
					
					{
						var builder = new Android.App.AlertDialog.Builder(this);
						var input = new EditText (this);
						var lp = new LinearLayout.LayoutParams(
							LinearLayout.LayoutParams.MatchParent,
							LinearLayout.LayoutParams.WrapContent);
						input.LayoutParameters = lp;
						builder.SetView(input);
						builder.SetTitle("Enter Code");
						builder.SetPositiveButton("Check code", (sndr, args) => { 
							// The match is trimmed and case-insensitive, so " AbC " matches code
							// "abc". The first matching code in the list wins.
							var code = _outsider.Codes.FirstOrDefault(c => c.Code.Trim().ToLower() == input.Text.Trim().ToLower());
							bool codeFound = false;
							if (code != null)
							{
								codeFound = true;
								_outsider.Done = true;
								_outsider.CodeGiven = code.Code;
								var alert = new AlertDialog.Builder(this).Create();
								alert.SetTitle(TextService.GetTexts (Resource.String.alert_code_solved_correctly, GameService.Instance.GameData.Settings.Languages));
								var pntsAndJkrs = TextService.GetTexts (Resource.String.text_points_jokers, GameService.Instance.GameData.Settings.Languages);
								pntsAndJkrs = pntsAndJkrs.Replace ("|POINTS|", "" + code.NrPoints);
								pntsAndJkrs = pntsAndJkrs.Replace ("|JOKERS|", "" + code.NrJokers);
								alert.SetMessage (pntsAndJkrs);
								alert.SetButton (TextService.GetTexts (Resource.String.alert_btn1, GameService.Instance.GameData.Settings.Languages), (s,d) =>
									{
										Finish();
									});
								// Not cancelable, so the only way out is the button, which
								// finishes the activity.
								alert.SetCancelable(false);
								alert.Show();
								// The reward is added to the running score and jokers. Listeners
								// are then notified and the state is saved, so the change persists
								// even if the dialog is never confirmed.
								GameService.Instance.GameData.Settings.Score += code.NrPoints;
								GameService.Instance.GameData.Settings.NrJokers += code.NrJokers;
								GameService.Instance.OnCcLocationChanged();
								GameService.Instance.SaveGameState();
							}
							// A wrong code shows a dialog whose button only closes it, so the
							// player can tap the photo and try again.
							if (!codeFound)
							{
								var alert = new AlertDialog.Builder(this).Create();
								alert.SetTitle(TextService.GetTexts (Resource.String.alert_code_solved_wrongly, GameService.Instance.GameData.Settings.Languages));
								alert.SetMessage (TextService.GetTexts (Resource.String.alert_code_solved_wrongly_message, GameService.Instance.GameData.Settings.Languages));
								alert.SetButton (TextService.GetTexts (Resource.String.alert_btn1, GameService.Instance.GameData.Settings.Languages), (s,d) =>
									{
										
									});
								alert.Show();
							}
						} );
						builder.Show();
					}
				};

				nfc.Visibility = ViewStates.Visible;
				// The scan icon opens the barcode scanner as an alternative to typing.
				nfc.Click += async delegate {
					if (_outsider != null)
					{
						var scanner = new MobileBarcodeScanner();
						// When no result comes back, codeFound stays false and the wrong-code
						// dialog appears.
						var result = await scanner.Scan();
                        
						bool codeFound = false;
						if (result != null)
						{
							// Unlike typed input, scanned text must equal a code exactly,
							// including case and whitespace.
							var code = _outsider.Codes.FirstOrDefault(c => c.Code == result.Text);
							if (code != null)
							{
								codeFound = true;
								_outsider.Done = true;
						_outsider.CodeGiven = code.Code;
						var alert = new AlertDialog.Builder(this).Create();
						alert.SetTitle(TextService.GetTexts (Resource.String.alert_code_solved_correctly, GameService.Instance.GameData.Settings.Languages));
								var pntsAndJkrs = TextService.GetTexts (Resource.String.text_points_jokers, GameService.Instance.GameData.Settings.Languages);
								pntsAndJkrs = pntsAndJkrs.Replace ("|POINTS|", "" + code.NrPoints);
								pntsAndJkrs = pntsAndJkrs.Replace ("|JOKERS|", "" + code.NrJokers);
								alert.SetMessage (pntsAndJkrs);
								alert.SetButton (TextService.GetTexts (Resource.String.alert_btn1, GameService.Instance.GameData.Settings.Languages), (s,d) =>
									{
										Finish();
									});
								alert.SetCancelable(false);
								alert.Show();
								GameService.Instance.GameData.Settings.Score += code.NrPoints;
								GameService.Instance.GameData.Settings.NrJokers += code.NrJokers;
								GameService.Instance.SaveGameState();
							}
						}
						if (!codeFound)
						{
						var alert = new AlertDialog.Builder(this).Create();
						alert.SetTitle(TextService.GetTexts (Resource.String.alert_code_solved_wrongly, GameService.Instance.GameData.Settings.Languages));
						alert.SetMessage (TextService.GetTexts (Resource.String.alert_code_solved_wrongly_message, GameService.Instance.GameData.Settings.Languages));
						alert.SetButton (TextService.GetTexts (Resource.String.alert_btn1, GameService.Instance.GameData.Settings.Languages), (s,d) =>
									{

							});
						alert.Show();
						}
					}
				};
			}
		}

		/// <summary>
		/// Called when CameraActivity returns. Only Result.Ok is handled, so a cancelled camera
		/// leaves the outsider unchanged.
		/// </summary>
		protected override async void OnActivityResult (int requestCode, [GeneratedEnum] Result resultCode, Intent data)
		{
			base.OnActivityResult (requestCode, resultCode, data);

			if (resultCode == Result.Ok)
			{
				try
				{
					var resizer = new ImageResizer ();
					var photoDir = SaveLoad.CreatePhotoDir (GameService.Instance.GameData.Settings.GameId);
					// The path is rebuilt from the outsider id exactly as in the button handler,
					// so it names the same file.
					_photoPath = System.IO.Path.Combine (photoDir, "outsider_" + _outsider.Id + ".jpg");
					GameService.Instance.RefreshMedia(_photoPath);
					// Setting PhotoMade and saving before UpdateOutsider makes the redraw take the
					// code-entry branch.
					_outsider.PhotoMade = true;
					GameService.Instance.SaveGameState ();
					UpdateOutsider();

				}
				catch (Exception ex)
				{
					// Any failure here is swallowed, and the screen stays in the photo state.
					var message = ex.Message;

				}
			}
		}

		public override bool OnOptionsItemSelected (IMenuItem item)
		{
			var id = item.ItemId;
			// The action-bar home icon closes this screen.
			if (id == Android.Resource.Id.Home) {
				Finish ();
				return true;
			}
			return base.OnOptionsItemSelected (item);
		}
	}
}
