/*
 * Runs a photo-decoration screen: it shows a captured photo, offers a strip of balloon and sticker
 * thumbnails, and lets the user place one item at a time on the photo and then zoom, rotate, flip
 * or raise it. The placed item being edited is held in the static txtBalloon, which thumbnail
 * clicks and SetTextBalloon set and every edit button reads. Confirming the create dialog, also
 * reached with the back key, renders the photo container to a JPEG, marks the current action
 * finished and adds its points. Any exception in OnCreate still awards the points and closes the
 * screen.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

using Android.Support.V4.View;

namespace RentaTia
{
	[Activity (Label = "PhotoEditActivity", ScreenOrientation = ScreenOrientation.Portrait)]			
	public class PhotoEditActivity : Activity
	{
		RelativeLayout relPhoto;
		Context context;
		LinearLayout llPhotoElements;
		bool firstClick =true;
		private static PhotoEditActivity _instance;
		ImageView btnCreate;
		/// <summary>
		/// Thumbnails built by InitPhotoElements; their bitmaps are cleared and disposed when the
		/// photo is saved.
		/// </summary>
		private List<ImageView> createdImages = new List<ImageView> ();
		/// <summary>
		/// Every item placed on the photo, released together with relPhoto after saving.
		/// </summary>
		private List<TextBalloon> createdBalloons = new List<TextBalloon> ();

		/// <summary>
		/// Static, so it survives the activity being recreated after RequestedOrientation is
		/// changed in OnCreate.
		/// </summary>
		private static bool isLandscape = false;
		private bool added = false;
		/// <summary>
		/// Static so the static SetTextBalloon can change it; null means nothing is selected and
		/// the edit buttons do nothing.
		/// </summary>
		private static TextBalloon txtBalloon=null;

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
			try
			{
				context = this;
				_instance = this;
				ActionBar.SetDisplayShowTitleEnabled(false);
				ActionBar.SetDisplayShowHomeEnabled(false);
				ActionBar.SetHomeButtonEnabled(false);
				ActionBar.Hide();
			    string photoImagePath =Intent.Extras.GetString ("photo");
				// The caller picks the layout through the isPortrait extra; the activity attribute
				// fixes portrait, so landscape has to be requested here.
				if(Intent.Extras.GetBoolean("isPortrait"))
				{
					SetContentView (Resource.Layout.PhotoEdit);

				}
				else
				{
					SetContentView (Resource.Layout.PhotoEditLand);
					RequestedOrientation = ScreenOrientation.Landscape;
					// Setting a landscape orientation against the portrait default makes Android
					// recreate the activity. The first pass sets the static flag and returns
					// before any view is wired, and the recreated instance, seeing the flag, goes
					// on to build the screen.
					if (isLandscape==false) 
					{
						isLandscape = true;
						return;
					}
				}

			Window.SetFlags(WindowManagerFlags.Fullscreen,WindowManagerFlags.Fullscreen);		

			 llPhotoElements = (LinearLayout)FindViewById (Resource.Id.llPhotoElements);
				InitPhotoElements ();
				ImageView view = (ImageView)FindViewById (Resource.Id.imgPhoto);
				Bitmap imageBitmap = BitmapFactory.DecodeFile (photoImagePath);
				view.SetImageBitmap (imageBitmap);

				relPhoto = (RelativeLayout)FindViewById (Resource.Id.relPhoto);
			 btnCreate =(ImageView)FindViewById (Resource.Id.btnCreate);

				// Saving happens only after the user confirms in this dialog, which has yes and no
				// buttons.
				btnCreate.Click += (object sender, EventArgs e) => 
			{
			 	var alert = new AlertDialog.Builder(this).Create();
				alert.SetTitle(TextService.GetTexts(Resource.String.pct,GameService.Instance.GameData.Settings.Languages));
				alert.SetMessage (TextService.GetTexts(Resource.String.lastChanceMsg,GameService.Instance.GameData.Settings.Languages));
			   alert.SetButton (TextService.GetTexts(Resource.String.yes,GameService.Instance.GameData.Settings.Languages), (snd, de) => 
				{
					// Uses the drawing cache so the saved image holds the photo together with
					// every placed item in its current size, rotation and flip.
					relPhoto.DrawingCacheEnabled = true;
					relPhoto.BuildDrawingCache ();
					try
					{
						var path = Android.OS.Environment.ExternalStorageDirectory.AbsolutePath;

						using FileStream fs = new FileStream(photoImagePath.Replace("_small","_enhance"), FileMode.Create);
						relPhoto.GetDrawingCache(true).Compress(Bitmap.CompressFormat.Jpeg, 100, fs);   //quality being 0 - 100
						fs.Close();
					}catch(Exception ex)
					{
					}
					// Runs even if the save above threw, since that exception is swallowed, so the
					// action is always credited once the user confirms.
					TakePhotoFragment._action.Finished = true;
					GameService.Instance.GameData.Settings.Score += TakePhotoFragment._action.Points;
					GameService.Instance.SaveGameState();
					ActionActivity.Instance.UpdateLocation ();

					// Views are released one by one and each failure is ignored, so one bad view
					// does not stop the rest from being released.
					foreach(var iv in createdImages)
					{
						try
						{
							iv.SetImageBitmap(null);
							iv.Dispose();
						}
						catch(Exception ex)
						{
						}
					}

					createdImages.Clear ();

					foreach(var item in createdBalloons)
					{
						try
						{
							item.SetImageBitmap(null);
							item.Dispose();
						}
						catch(Exception ex)
						{
						}
					}

					try
					{
						createdBalloons.Clear ();
						relPhoto.RemoveAllViews ();
						relPhoto.Dispose ();
					}catch(Exception ex)
					{
					}

					Finish();
				});
				alert.SetButton2 (TextService.GetTexts(Resource.String.no,GameService.Instance.GameData.Settings.Languages), (snd, de) => 
					{
					}
				);
				alert.Show();
			};

				ImageView btnRemove =(ImageView)FindViewById (Resource.Id.btnRemove);
				btnRemove.Click += (object sender, EventArgs e) => 
				{
					// Only detaches the view from the photo; it stays in createdBalloons and is
					// disposed on save.
					if(txtBalloon!=null)
					{
						relPhoto.RemoveView(txtBalloon);
						txtBalloon=null;
						firstClick = true;
					}
				};

				ImageView btnZoomIn =(ImageView)FindViewById (Resource.Id.btnZoomIn);
				btnZoomIn.Click += (object sender, EventArgs e) => 
				{
					if(txtBalloon!=null)
					{

						// LayoutParameters may still hold a wrap-content value rather than pixels,
						// so on the first zoom after a selection the measured size is copied in.
						// Example: measured 300x200 becomes 315x210 after one zoom in.
						if (firstClick) 
						{
							firstClick = false;
							txtBalloon.LayoutParameters.Width = txtBalloon.Width;
							txtBalloon.LayoutParameters.Height = txtBalloon.Height;
						}
						txtBalloon.LayoutParameters.Width  = Convert.ToInt32( txtBalloon.LayoutParameters.Width * 1.05);
						txtBalloon.LayoutParameters.Height  = Convert.ToInt32(txtBalloon.LayoutParameters.Height*1.05);						
						txtBalloon.RequestLayout();
					}
				};

				ImageView btnZoomOut =(ImageView)FindViewById (Resource.Id.btnZoomOut);
				btnZoomOut.Click += (object sender, EventArgs e) => 
				{
					if(txtBalloon!=null)
					{
						if (firstClick) 
						{
							firstClick = false;
							txtBalloon.LayoutParameters.Width = txtBalloon.Width;
							txtBalloon.LayoutParameters.Height = txtBalloon.Height;
						}
						// Dividing undoes a zoom in, for example 315/1.05 = 300; from 300, one
						// zoom out gives 285.71, which Convert.ToInt32 rounds to 286.
						txtBalloon.LayoutParameters.Width  = Convert.ToInt32(txtBalloon.LayoutParameters.Width /1.05);
						txtBalloon.LayoutParameters.Height  = Convert.ToInt32(txtBalloon.LayoutParameters.Height /1.05);
						
						txtBalloon.RequestLayout();
					}
				};

				ImageView btnRotateRight =(ImageView)FindViewById (Resource.Id.btnRotateRight);
				btnRotateRight.Click += (object sender, EventArgs e) => 
				{
					if(txtBalloon!=null)
					{
						// Rotates three degrees clockwise per click around the view's pivot.
						txtBalloon.Rotation += 3;
						txtBalloon.RequestLayout();
					}

				};

				ImageView btnRotateLeft =(ImageView)FindViewById (Resource.Id.btnRotateLeft);
				btnRotateLeft.Click += (object sender, EventArgs e) => 
				{
					if(txtBalloon!=null)
					{
						txtBalloon.Rotation -= 3;
						txtBalloon.RequestLayout();
					}

				};

				ImageView btnFlipX =(ImageView)FindViewById (Resource.Id.btnFlipX);
				btnFlipX.Click += (object sender, EventArgs e) => 
				{
					if(txtBalloon!=null)
					{
						// Multiplying by -1 mirrors the item and a second click restores it, while
						// any other scale factor is kept.
						txtBalloon.ScaleX *= -1;
						txtBalloon.RequestLayout();
					}

				};

				ImageView btnFlipY =(ImageView)FindViewById (Resource.Id.btnFlipY);
				btnFlipY.Click += (object sender, EventArgs e) => 
				{
					if(txtBalloon!=null)
					{
						txtBalloon.ScaleY *= -1;
						txtBalloon.RequestLayout();
					}

				};

				ImageView btnSend =(ImageView)FindViewById (Resource.Id.btnSend);
				btnSend.Click += (object sender, EventArgs e) => 
				{
					if(txtBalloon!=null)
					{
						// Moves the selected item above the others in relPhoto so it draws on top
						// and is saved on top.
						relPhoto.BringChildToFront(txtBalloon);
						txtBalloon.RequestLayout ();
						relPhoto.RequestLayout ();
					}

				};
			}catch(Exception ex)
			{
				// The same completion steps as a confirmed save are run, so a failure while
				// building the screen still finishes the action with its points.
				string msg = ex.Message;
				TakePhotoFragment._action.Finished = true;
				GameService.Instance.GameData.Settings.Score += TakePhotoFragment._action.Points;
				GameService.Instance.SaveGameState();
				ActionActivity.Instance.UpdateLocation ();
				Finish ();
			}
		}

		/// <summary>
		/// Changes which placed item the edit buttons act on and sets firstClick again so the next
		/// zoom reads the new item's measured size. It needs an activity instance to exist, because
		/// it reads _instance.
		/// </summary>
		public static void SetTextBalloon(TextBalloon balloon)
		{
			_instance.firstClick = true;
			txtBalloon = balloon;

		}

		/// <summary>
		/// Builds the thumbnail strip in three groups: drawable balloons that take user text,
		/// drawable stickers from otherElements, and image files listed in the game settings. Each
		/// thumbnail is decoded downsampled, and its click handler creates a TextBalloon with
		/// TextBalloonCreator, decodes the returned bytes and adds it to relPhoto as the new
		/// selection.
		/// </summary>
		public void InitPhotoElements()
		{
			var balloons = new int[]
			{
				Resource.Drawable.balon_4v,
				Resource.Drawable.balon_3v,
				Resource.Drawable.balon_big_v,
				Resource.Drawable.text_square_1_1080x567,
				Resource.Drawable.text_ballon_9_1080x520,
				Resource.Drawable.text_ballon_4_1080x768,
				Resource.Drawable.text_ballon_10_1080x520,
				Resource.Drawable.text_ballon_6_1080x767,
				Resource.Drawable.text_ballon_1_1080x363,
				Resource.Drawable.rmk
			};
			var otherElements = new int[0];
			bool adding = false;
			// Converts 70 dp to pixels for the thumbnail size, for example 210 px at a density of
			// 3.
			var size = (int)Android.Util.TypedValue.ApplyDimension( Android.Util.ComplexUnitType.Dip,	70 , base.Resources.DisplayMetrics) ;

			// One LayoutParams object is shared by all thumbnails, so each one has the same square
			// size.
			LinearLayout.LayoutParams lp = new LinearLayout.LayoutParams (size,size);
			ImageResizer imgResizer = new ImageResizer ();
			foreach (var textBalloon in balloons) 
			{
				ImageView img = new ImageView (context);
				BitmapFactory.Options options = new BitmapFactory.Options ()
				{
					InJustDecodeBounds = true
				};
				// With InJustDecodeBounds set, only the image's width and height are read into
				// options and no bitmap is allocated.
				BitmapFactory.DecodeResource (Android.App.Application.Context.Resources, textBalloon, options);

				// Asks for a fifth of the source size, for example 1080x520 gives 216x104, passed
				// to ImageResizer for the sample size.
				var reqWidth = options.OutWidth / 5;
				var reqHeight = options.OutHeight / 5;

				// Calculate InSampleSize
				options.InSampleSize = imgResizer.CalculateInSampleSize (options, reqWidth, reqHeight);

				// Decode bitmap with InSampleSize set
				options.InJustDecodeBounds = false;
				img.SetImageBitmap(BitmapFactory.DecodeResource (Android.App.Application.Context.Resources, textBalloon,options));
				img.LayoutParameters = lp;
				llPhotoElements.AddView (img);
				createdImages.Add (img);
				img.Click+= delegate 
				{
					firstClick = true;
					// Each balloon click opens a non-cancelable dialog with a text field; only the
					// yes button creates a balloon.
					View textBalloonLayout = LayoutInflater.From (context).
						Inflate (Resource.Layout.TextBalloonLayout, null);

					AlertDialog.Builder alert = new AlertDialog.Builder (context);
					alert.SetView (textBalloonLayout);

					var edit = (EditText)textBalloonLayout.FindViewById (Resource.Id.textText);

					alert.SetCancelable (false);
					alert.SetPositiveButton (TextService.GetTexts (Resource.String.yes, GameService.Instance.GameData.Settings.Languages), delegate(object sndr, DialogClickEventArgs args) 
						{
							string text = edit.Text;
							txtBalloon = new TextBalloon(context);
							TextBalloonCreator txtCreator = new TextBalloonCreator();
							int width,height;
							int texturedResourceID = textBalloon;
							// The rmk thumbnail stands for a different drawable, kpa1, which is
							// what gets rendered with the text.
							if(textBalloon== Resource.Drawable.rmk)
							{
								texturedResourceID = Resource.Drawable.kpa1;
							}
							var balloonByteArray = txtCreator.CreateTextBalloon(text, texturedResourceID, 0, 0, out width, out height,"");
							txtBalloon.SetImageBitmap(BitmapFactory.DecodeByteArray(balloonByteArray, 0, balloonByteArray.Length));
							relPhoto.AddView(txtBalloon);
							createdBalloons.Add(txtBalloon);
							(sndr as AlertDialog).Dismiss();
						});

					alert.SetNegativeButton (TextService.GetTexts (Resource.String.no, GameService.Instance.GameData.Settings.Languages), delegate(object sndr, DialogClickEventArgs args) 
						{
							(sndr as AlertDialog).Dismiss();
						});
					Dialog dialog = alert.Create ();
					dialog.Show ();
				};
			}

			// adding blocks a second placement for 500 ms after a click; a thread-pool thread
			// clears it after sleeping.
			adding = false;
			foreach (var otherElement in otherElements) 
			{
				ImageView img = new ImageView (context);
				BitmapFactory.Options options = new BitmapFactory.Options ()
				{
					InJustDecodeBounds = true
				};
				BitmapFactory.DecodeResource (Android.App.Application.Context.Resources, otherElement, options);

				var reqWidth = options.OutWidth / 5;
				var reqHeight = options.OutHeight / 5;

				// Calculate InSampleSize
				options.InSampleSize = imgResizer.CalculateInSampleSize (options, reqWidth, reqHeight);

				// Decode bitmap with InSampleSize set
				options.InJustDecodeBounds = false;
				img.SetImageBitmap(BitmapFactory.DecodeResource (Android.App.Application.Context.Resources, otherElement,options));
				img.LayoutParameters = lp;
				llPhotoElements.AddView (img);
				createdImages.Add (img);
				img.Click+= delegate {

					if(!adding)
					{
						firstClick = true;
						adding= true;
						
								txtBalloon = new TextBalloon(context);
								TextBalloonCreator txtCreator = new TextBalloonCreator();
								int width,height;
								var balloonByteArray = txtCreator.CreateTextBalloon("", otherElement, 0, 0, out width, out height,"");
								txtBalloon.SetImageBitmap(BitmapFactory.DecodeByteArray(balloonByteArray, 0, balloonByteArray.Length));
								relPhoto.AddView(txtBalloon);
						createdBalloons.Add(txtBalloon);
						ThreadPool.QueueUserWorkItem(o => 
							{
								Thread.Sleep(500);
								adding = false;
							});
					}
				};
			}

			foreach (var otherElement in GameService.Instance.GameData.Settings.PhotoEnhanceImagesFiles) 
			{
				ImageView img = new ImageView (context);
				BitmapFactory.Options options = new BitmapFactory.Options ()
				{
					InJustDecodeBounds = true
				};
				BitmapFactory.DecodeFile (otherElement, options);

				var reqWidth = options.OutWidth / 5;
				var reqHeight = options.OutHeight / 5;

				// Calculate InSampleSize
				options.InSampleSize = imgResizer.CalculateInSampleSize (options, reqWidth, reqHeight);

				// Decode bitmap with InSampleSize set
				options.InJustDecodeBounds = false;
				img.SetImageBitmap(BitmapFactory.DecodeFile (otherElement,options));
				img.LayoutParameters = lp;
				llPhotoElements.AddView (img);
				createdImages.Add (img);
				img.Click+= delegate {

					if(!adding)
					{
						firstClick = true;
						adding= true;

						txtBalloon = new TextBalloon(context);
						TextBalloonCreator txtCreator = new TextBalloonCreator();
						int width,height;
						// For file-based items the resource id is -1 and the file path is passed
						// instead, with empty text.
						var balloonByteArray = txtCreator.CreateTextBalloon("", -1, 0, 0, out width, out height,otherElement);
						txtBalloon.SetImageBitmap(BitmapFactory.DecodeByteArray(balloonByteArray, 0, balloonByteArray.Length));
						relPhoto.AddView(txtBalloon);
						createdBalloons.Add(txtBalloon);
						ThreadPool.QueueUserWorkItem(o => 
							{
								Thread.Sleep(500);
								adding = false;
							});
					}
				};
			}


		}

		/// <summary>
		/// Releases the thumbnail views when the managed wrapper is disposed; each failure is
		/// ignored so the loop reaches every item.
		/// </summary>
		protected override void Dispose (bool disposing)
		{
			base.Dispose (disposing);
			foreach (var item in createdImages) 
			{
				try
				{
					item.Dispose();
				}
				catch
				{
				}

			}
		}

		/// <summary>
		/// The back key opens the same save confirmation as the create button instead of leaving
		/// the screen.
		/// </summary>
		public override void OnBackPressed ()
		{
			btnCreate.CallOnClick ();
		}



		/// <summary>
		/// Passes touches straight to the base activity; dragging of placed items is not handled
		/// here.
		/// </summary>
		public override bool OnTouchEvent(MotionEvent e)
		{
			return base.OnTouchEvent(e);
		}
	}
}
