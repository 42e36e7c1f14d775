/*
 * The main Android activity of a location-based game. It loads the game state through GameService
 * behind a full-screen loading dialog, then builds ActionBar tabs whose fragments show locations,
 * bonus locations, a map, messages, a manual and settings. A background loop started by
 * CreateHeader ticks every 100 ms while GameService keeps the app running: it updates the
 * countdown and score, marks the game ended once the end time passes, offers the media upload and
 * saves state to disk at most every ten seconds. After the game, UploadMedia posts the recorded
 * photos and videos of each game directory to the server; on full success the game is cleared and
 * the loading dialog comes back. The static Instance and GameService.Instance are the shared state
 * through which other code reaches this activity, and the activity also handles client keys, QR
 * scanning and push-to-talk audio sent over a SignalR hub.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Linq;
using Android.App;
using Android.Views;
using Android.Views.InputMethods;
using Android.Graphics;
using Android.Widget;
using Android.OS;
using Android.Preferences;
using Android.Locations;
using Android.Content;
using Android.Net;
using System.Threading.Tasks;
using Android.Content.PM;
using System.Runtime.CompilerServices;
using ZXing.Mobile;
using Android.Provider;
using Android.Graphics.Drawables;
using Android.Util;
using System.Security.Cryptography;
using System.Text;
using Android.Media;
using Newtonsoft.Json;
using System.IO;
using System.Net.Http;
using Microsoft.AspNet.SignalR.Client;
using Android;
using Android.Support.V4.Content;
using Android.Support.V4.App;
using RentaTia.Processes;

namespace RentaTia
{
	/// <summary>
	/// Launcher activity locked to portrait; the intent filter also lets it be started by that
	/// explicit action in the default category.
	/// </summary>
	[Activity(Label = "RentaTia", Icon = "@drawable/cityAdventuresIcon", MainLauncher = true, ScreenOrientation = ScreenOrientation.Portrait)]
	[IntentFilter(new[] { "net.ralvavio.rentatia.main" }, Categories = new[] { Intent.CategoryDefault })]

	public class MainActivity : Activity, View.IOnTouchListener
	{
		// Asset name of the font that Typeface.CreateFromAsset loads for each header, dialog text
		// and button styled in this class.
		public static string Font = "cf.otf";

		// Static, so the GPS aiding-data commands in SetupTabs run once per process rather than
		// once per activity instance.
		static bool gpsHasReset;

		// Only created in CreateTabs when null, so the same map fragment is reused across tab
		// rebuilds and cleared with ClearAll instead of being replaced.
		public MapFragmentCc map;
		SettingsFragment settings;
		ManualFragment manual;
		MessagesFragment messages;
		public LocationsFragment locations;
		LocationsFragment bonusLocations;
		HtmlFragment htmlFragment;
		Android.App.Dialog dialog;

		int count = 1;

		// Assigned in OnCreate, so it refers to the most recently created activity; lambdas and
		// dialogs in this class go through it as well.
		public static MainActivity Instance;

		// Default shared preferences; ClientKeyHandler and SetServerId write the "resellerid" and
		// "serverid" integers here.
		public ISharedPreferences preferences;
		// When set, OnCreate uses these instead of the bundled drawables; SetupTabs fills them
		// from the background image files named in the game settings.
		public BitmapDrawable BackgroundImage;
		public BitmapDrawable BackgroundHeader;
		public LinearLayout llMediaUpload;
		public Button btnUploadMedia;
		public ProgressBar progUpload;
		public TextView txtUpload;

		// True while UploadMedia runs, so the clock loop does not show the upload button again in
		// the middle of an upload.
		private bool isUploading;
		private Android.App.ActionBar.Tab messagesTab;
		private Android.App.ActionBar.Tab locationsTab;
		private Android.App.ActionBar.Tab mapTab;
		private Android.App.ActionBar.Tab manualTab;
		private Android.App.ActionBar.Tab settingsTab;
		private Android.App.ActionBar.Tab htmlTab;

		private TextView headerText;
		private TextView headerTextRight;
		private TextView headerScore;
		// DateTime.MinValue means "no end time": the clock loop then hides the timer instead of
		// reporting that game time is over.
		private DateTime _endTime = DateTime.MinValue;
		// Starts ten minutes in the past so the very first clock tick already passes the
		// ten-second disk-save check.
		private DateTime _lastSaveTime = DateTime.Now.AddMinutes(-10);

		// Guards the QR button so a second tap while the scanner is open does not start another
		// scan.
		private bool isScanning;
		// Set before the clock loop is queued; nothing in this class clears it, so later
		// CreateHeader calls never start a second loop.
		private bool isClockUpdating;

		public bool GameEnded;
		private Thread progUpdateThread;
		private bool isRecording;

		// Player icons whose png file exists locally; rebuilt by GetGame and offered in the name
		// and icon picker.
		public static List<PlayerIconData> icons = new List<PlayerIconData>();

		ImageButton btnMic;
		MediaRecorder _recorder;
		MediaPlayer _player;

		// Replaced on each SetupTabs call; StopRecord sends push-to-talk audio through adminProxy
		// only while this connection is Connected.
		HubConnection hubConnection;
		IHubProxy adminProxy;

		// Reloads when there is no game, rebuilds the tabs when game data exists but the ActionBar
		// has none, recreates the audio objects, restarts location updates and asks again for any
		// missing permission.
		protected override void OnResume()
		{
			base.OnResume();
			// LoadGame only shows the dialog; the game arrives later through GetGame, so GameData
			// may still be null in the checks below.
			if (GameService.Instance == null || GameService.Instance.GameData == null)
			{
				LoadGame();
			}
			// On a resume with game data but no tabs, the map is cleared first because CreateTabs
			// reuses the same map fragment.
			if (GameService.Instance.GameData != null && this.ActionBar.TabCount == 0)
			{

				if (map != null)
				{
					try
					{
						this.map.ClearAll();
					}
					catch { }
				}

				this.RunOnUiThread(() => {
					this.CreateTabs();
					this.SetupTabs();
				});

			}
			var activity = this.PackageManager.GetActivityInfo(this.ComponentName, 0);
			string thisActivityName = activity.Name;
			InitAudio();

			if (GameService.Instance.GameData != null)
			{
				GameService.Instance.GetLocation(GameService.Instance.GameData.Settings.UsesGps);
			}
			try
			{
				// Writing this system setting can throw when the app may not change system
				// settings, so the failure is ignored.
				Settings.System.PutInt(this.ContentResolver, Settings.System.AccelerometerRotation, 1);
			}
			catch (System.Exception) { }
			this.CheckAllPermissions();
		}

		private static int MY_PERMISSIONS_REQUEST_READ_FINE_LOCATION = 111;
		// The non-short-circuit &= calls CheckPermission for all five permissions even after one
		// fails, so every missing permission is requested; true only if all were already granted.
		public bool CheckAllPermissions()
		{
			bool allPermissions = true;
			allPermissions &= CheckPermission(Android.Manifest.Permission.AccessFineLocation, 112);
			allPermissions &= CheckPermission(Android.Manifest.Permission.Camera, 113);
			allPermissions &= CheckPermission(Android.Manifest.Permission.RecordAudio, 115);
			allPermissions &= CheckPermission(Android.Manifest.Permission.WriteExternalStorage, 114);
			allPermissions &= CheckPermission(Android.Manifest.Permission.ReadPhoneState, 116);
			return allPermissions;
		}

		// Returns false as soon as the request is made, since the user's answer arrives later;
		// callers such as the Get Game button simply do nothing on that tap.
		protected bool CheckPermission(string permission, int internalCode)
		{
			if (ContextCompat.CheckSelfPermission(this, permission) !=
						Permission.Granted)
			{
				ActivityCompat.RequestPermissions(this, new String[] { permission }, internalCode);
				return false;
			}
			return true;
		}

		protected override void OnPause()
		{
			base.OnPause();
			// Recreating the recorder and player releases the ones held while the activity is in
			// the background.
			InitAudio();
		}
		// Release frees the native media resources before Dispose drops the managed wrappers; both
		// fields must be non-null, which holds once InitAudio has run.
		private void ResetAudio()
		{
			_player.Release();
			_recorder.Release();
			_player.Dispose();
			_recorder.Dispose();
			_player = null;
			_recorder = null;
		}

		private void InitAudio()
		{
			// The first call finds both null and skips the reset; later calls release the old pair
			// before replacing it.
			if (_player != null) ResetAudio();
			_recorder = new MediaRecorder();
			_player = new MediaPlayer();
			// Resets the player after each playback so it returns to the idle state and can take a
			// new data source.
			_player.Completion += (sender, e) => { _player.Reset(); };
		}

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			Instance = this;
			// Tab navigation has to be on before CreateTabs and SetupTabs add tabs to the
			// ActionBar.
			this.ActionBar.NavigationMode = ActionBarNavigationMode.Tabs;
			this.ActionBar.SetDisplayShowTitleEnabled(false);

			SetContentView(Resource.Layout.Main);
			ActionBar.SetHomeButtonEnabled(false);
			ActionBar.SetDisplayShowHomeEnabled(false);
			ActionBar.SetDisplayHomeAsUpEnabled(false);

			ActionBar.SetStackedBackgroundDrawable(new BitmapDrawable(BitmapFactory.DecodeResource(Application.Context.Resources, Resource.Drawable.header0)));

			headerText = (TextView)(FindViewById(Resource.Id.txtTime));
			headerText.SetTypeface(Typeface.CreateFromAsset(Application.Context.Assets, Font), TypefaceStyle.Normal);
			headerText.SetTextSize(ComplexUnitType.Dip, 20);

			headerScore = (TextView)(FindViewById(Resource.Id.txtScore));
			headerScore.SetTypeface(Typeface.CreateFromAsset(Application.Context.Assets, Font), TypefaceStyle.Normal);
			headerScore.SetTextSize(ComplexUnitType.Dip, 20);

			headerTextRight = (TextView)(FindViewById(Resource.Id.txtTimeRight));
			headerTextRight.SetTypeface(Typeface.CreateFromAsset(Application.Context.Assets, Font), TypefaceStyle.Normal);
			headerTextRight.SetTextSize(ComplexUnitType.Dip, 20);

			llMediaUpload = (LinearLayout)FindViewById(Resource.Id.llUploadMedia);
			btnUploadMedia = (Button)FindViewById(Resource.Id.btnMediaUpload);
			progUpload = (ProgressBar)FindViewById(Resource.Id.progUpload);
			txtUpload = (TextView)FindViewById(Resource.Id.txtupload);
			txtUpload.SetTypeface(Typeface.CreateFromAsset(Application.Context.Assets, Font), TypefaceStyle.Normal);
			txtUpload.SetTextSize(ComplexUnitType.Dip, 20);

			Window.SetFlags(WindowManagerFlags.Fullscreen, WindowManagerFlags.Fullscreen);

			LinearLayout main = (LinearLayout)FindViewById(Resource.Id.activityMain);
			// Falls back to the bundled drawables when no custom background or header image has
			// been set.
			if (BackgroundImage != null)
			{
				main.Background = BackgroundImage;
			}
			else
			{
				main.Background = new BitmapDrawable(BitmapFactory.DecodeResource(Application.Context.Resources, Resource.Drawable.clouds));
			}
			LinearLayout header = (LinearLayout)FindViewById(Resource.Id.header);
			if (BackgroundHeader != null)
			{
				header.Background = BackgroundHeader;
			}
			else
            {
				header.Background = new BitmapDrawable(BitmapFactory.DecodeResource(Application.Context.Resources, Resource.Drawable.shinytitle));
			}
			preferences = PreferenceManager.GetDefaultSharedPreferences(this);

			btnUploadMedia.Click += BtnMediaUpload_Click;
			btnMic = (ImageButton)FindViewById(Resource.Id.btnMic);
			btnMic.SetOnTouchListener(this);

			// CreateTabs only builds the tab objects; they are added to the ActionBar by SetupTabs
			// once a game is loaded.
			this.RunOnUiThread(() =>
			{
				this.CreateTabs();
			});
			// Also raises the music volume when low and subscribes NewMessages to GameService
			// message updates.
			InitVarious();
		}

		// Only an upload with zero errors clears the game, empties the saved game state file,
		// hides the upload panel and returns to the loading dialog through ResetGame; any error
		// leaves the data in place and asks the player to try again.
		private async void BtnMediaUpload_Click(object sender, EventArgs e)
		{
			int errors = await this.UploadMedia();
			if (errors == 0)
			{
				GameService.Instance.GameData = null;
				Instance.SetHeaderValues(DateTime.MinValue, "");
				try
				{
					SaveLoad.SaveText("gamestate.txt", "");
				}
				catch { }
				this.RunOnUiThread(() =>
				{
					try
					{
						this.llMediaUpload.Visibility = ViewStates.Gone;
					}
					catch { }
				});

				this.ResetGame();
			}
			else
			{
				AlertDialog alertDialog = new AlertDialog.Builder(this).Create();
				alertDialog.SetTitle("Upload media");
				alertDialog.SetMessage($"Something went wrong during the upload of photos and videos files. Please try again.");
				alertDialog.SetButton("OK", (s, evt) =>
				{
				});
				alertDialog.Show();
			}
		}

		// Walks each numeric subdirectory of the photo directory, posts every file not yet listed
		// in UploadedFiles as multipart form data, and repeats the whole pass while errors remain;
		// returns the error count of the last pass, or 0 when there is no game data.
		public async Task<int> UploadMedia()
		{
			int _uploadErrors = 0;
			isUploading = true;
			if (GameService.Instance != null && GameService.Instance.GameData != null && GameService.Instance.GameData.Locations != null)
			{
				if (GameService.Instance.GameData.UploadedFiles == null)
				{
					GameService.Instance.GameData.UploadedFiles = new List<string>();
				}

				Button buttonUploadMedia = this.btnUploadMedia;
				buttonUploadMedia.Visibility = Android.Views.ViewStates.Gone;
				ProgressBar progBar = this.progUpload;
				progBar.Visibility = Android.Views.ViewStates.Visible;
				// Overwritten a few lines below by the number of files found under the photo
				// directory.
				progBar.Max = GameService.Instance.GameData.Locations.Count;
				progBar.Progress = 0;


				var photoMainDirectory = SaveLoad.GetPhotoMainDir();
				var subDirs = Directory.EnumerateDirectories(photoMainDirectory);

				// Counts files in all subdirectories, including ones that are skipped below, so
				// the bar may not reach Max.
				var count = Directory.EnumerateFiles(photoMainDirectory, "*.*", SearchOption.AllDirectories).Count();
				progBar.Max = count;

				// nrTries is raised before the check nrTries <= maxTries, so a failing upload runs
				// passes 1 to 4 and then stops, four passes in all, with a 2 s pause after each
				// failing pass.
				int maxTries = 3;
				int nrTries = 0;
				do
				{
					_uploadErrors = 0;
					nrTries++;
					progBar.Progress = 0;

					foreach (var subDir in subDirs)
					{
						// The last path segment must parse as an integer; it is both the filter
						// and the gameid form field.
						var gameId = subDir.Split('/').Last();
						if (Int32.TryParse(gameId, out int _))
						{

							var files = Directory.EnumerateFiles(subDir).ToList();
							if (files.Count == 0)
							{
								// Empty game directories are removed; a non-recursive
								// Directory.Delete only succeeds on an empty directory, which the
								// check above ensures.
								Directory.Delete(subDir);
							}
							else
							{
								// Iterates a copy of the list taken before any upload, so files
								// added meanwhile wait for the next call.
								foreach (var file in files.ToList())
								{
									try
									{
										var uploadError = false;
										var fileName = file.Split('/').Last();
										// The part of the file name before the first dot becomes
										// the action id after "_enhance" is removed, so
										// "12_enhance.jpg" and "12.jpg" both report action "12".
										var actionType = fileName.Split('.').First();
										// skip the original jpg when an enhanced version exists
										if (File.Exists(file.Replace(".jpg", "_enhance.jpg")) && fileName.EndsWith(".jpg"))
										{
											// This continue also skips the progress step at the
											// end of the loop, so skipped originals do not advance
											// the bar.
											continue;
										}
										// already uploaded, skip
										if (!GameService.Instance.GameData.UploadedFiles.Contains(fileName))
										{
											// A fresh client with a three-minute timeout per file;
											// the using blocks close the stream even if the post
											// throws.
											using (var client = new System.Net.Http.HttpClient() { Timeout = new TimeSpan(0, 3, 0) })
											using (FileStream filestream = new FileStream(file, FileMode.Open))
											{
												var content = new MultipartFormDataContent();
												content.Add(new StreamContent(filestream), "file", fileName);
												content.Add(new StringContent(gameId), "gameid");
												content.Add(new StringContent(SaveLoad.GetDeviceId()), "deviceid");
												content.Add(new StringContent(actionType.Replace("_enhance", "")), "actionid");

												try
												{
													// Only a 200 response counts: the name goes into
													// UploadedFiles so later passes and later calls skip
													// the file, and any other status or exception counts
													// one error.
													var response = await client.PostAsync(GameService.GamePrefixUrl + "UploadMediaHandler.ashx", content);
													if (response.StatusCode == System.Net.HttpStatusCode.OK)
													{
														var contents = await response.Content.ReadAsStringAsync();
														GameService.Instance.GameData.UploadedFiles.Add(fileName);
													}
													else
													{
														uploadError = true;
														_uploadErrors++;
													}
												}
												catch (Exception ex)
												{
													_uploadErrors++;
													uploadError = true;
													var msg = ex.Message;
												}
												finally
												{
													filestream.Close();
												}
											}
										}
									}
									catch (Exception ex)
									{
										_uploadErrors++;
									}
									// Advances for uploaded, failed and already-uploaded files
									// alike; it is reset to 0 at the start of each pass.
									progBar.Progress++;
								}
							}
						}
					}
					// Waits two seconds before the next pass so a brief network drop has time to
					// clear.
					if (_uploadErrors > 0) await Task.Delay(2000);
				}
				while (_uploadErrors > 0 && nrTries <= maxTries);

				progBar.Visibility = Android.Views.ViewStates.Gone;
				// The upload button comes back only when the last pass still had errors, letting
				// the player retry by hand.
				if (_uploadErrors == 0)
				{
					buttonUploadMedia.Visibility = Android.Views.ViewStates.Gone;
				}
				else
				{
					buttonUploadMedia.Visibility = Android.Views.ViewStates.Visible;
				}
			}
			this.isUploading = false;
			// Saving game state persists UploadedFiles, so files sent in a failed run are not sent
			// again on retry.
			GameService.Instance.SaveGameState();
			return _uploadErrors;
		}

		// Shows the non-cancelable full-screen loading dialog unless one is already showing, and
		// queues DoUpdateProgressBar, which waits for the dialog to appear before wiring its
		// buttons and calling GetGame.
		public void LoadGame()
		{
			if (this.dialog == null || !this.dialog.IsShowing)
			{
				this.dialog = new Dialog(this, Android.Resource.Style.ThemeLightNoTitleBarFullscreen);
				this.dialog.SetContentView(Resource.Layout.LoadGame);
				ThreadPool.QueueUserWorkItem(o => DoUpdateProgressBar());
				this.dialog.SetCancelable(false);
				this.dialog.Show();
			}
		}

		public void ShowAlert(string message)
		{
			this.RunOnUiThread(() =>
			{
				AlertDialog alertDialog = new AlertDialog.Builder(this).Create();
				alertDialog.SetTitle("Alert");
				alertDialog.SetMessage(message);
				alertDialog.SetButton("OK", (s, evt) =>
				{
				});
				alertDialog.Show();
			});
		}

		// Clearing _appRunning ends the clock loop started in CreateHeader; the map is disposed
		// before the activity finishes.
		public override void OnBackPressed()
		{
			AlertDialog alertDialog = new AlertDialog.Builder(this).Create();
			alertDialog.SetTitle("Exit application");
			alertDialog.SetMessage(String.Format("Do you want to exit the application?"));
			alertDialog.SetButton("OK", (s, evt) =>
			{
				GameService.Instance._appRunning = false;
				if (map != null)
				{
					try
					{
						map.DisposeAll();
						map.Dispose();
					}
					catch { }
				}
				map = null;
				this.Finish();
			});

			alertDialog.SetButton2("Cancel", (s, evt) =>
			{

			});
			alertDialog.Show();
		}

		public void UpdateLocations()
		{
			// Two separate UI posts, so a failure refreshing the location list does not stop the
			// map refresh.
			this.RunOnUiThread(() =>
			{
				try
				{
					this.locations.UpdateFragment(false);
				}
				catch { }
			});

			this.RunOnUiThread(() =>
			{
				try
				{
					this.map.UpdateMap();
				}
				catch { }
			});
		}

		// Runs on the UI thread: clears the game data and the saved game state, removes every tab,
		// clears the map, rebuilds the tab objects and shows the loading dialog again; the inner
		// try blocks let the rebuild continue when the header or file step fails.
		public void ResetGame()
		{
			this.RunOnUiThread(() =>
			{
				try
				{
					GameService.Instance.GameData = null;
					try
					{
						Instance.SetHeaderValues(DateTime.MinValue, "");
					}
					catch { }
					try
					{
						SaveLoad.SaveText("gamestate.txt", "");
					}
					catch { }
					this.ActionBar.RemoveAllTabs();
					this.ActionBar.NavigationMode = ActionBarNavigationMode.Tabs;
					if (map != null)
					{
						map.ClearAll();
					}
					CreateTabs();

					Instance.LoadGame();
				}
				catch { }
			});
		}

		// Runs on a pool thread queued by LoadGame before Show, so it polls every 100 ms until the
		// dialog is showing; view changes are posted to the UI thread, while the click handlers it
		// attaches run there anyway.
		private async void DoUpdateProgressBar()
		{
			while (dialog == null || !this.dialog.IsShowing) { Thread.Sleep(100); }

			var ll = (LinearLayout)this.dialog.FindViewById(Resource.Id.llErr);
			var errorText = (TextView)this.dialog.FindViewById(Resource.Id.txtErr);
			var dlText = (TextView)this.dialog.FindViewById(Resource.Id.txtDl);
			var gameCodeText = (TextView)this.dialog.FindViewById(Resource.Id.txtGameCode);
			this.RunOnUiThread(() =>
			{
				try
				{
					errorText.SetTypeface(Typeface.CreateFromAsset(Application.Context.Assets, Font), TypefaceStyle.Normal);
					errorText.SetTextSize(ComplexUnitType.Dip, 16);
					dlText.SetTypeface(Typeface.CreateFromAsset(Application.Context.Assets, Font), TypefaceStyle.Normal);
					dlText.SetTextSize(ComplexUnitType.Dip, 18);
					gameCodeText.SetTypeface(Typeface.CreateFromAsset(Application.Context.Assets, Font), TypefaceStyle.Normal);
					gameCodeText.SetTextSize(ComplexUnitType.Dip, 16);
				}
				catch { }
			});

			try
			{
				var btn = (Button)this.dialog.FindViewById(Resource.Id.btnErrorRetry);
				this.RunOnUiThread(() =>
				{
					try
					{
						ll.Visibility = ViewStates.Gone;
					}
					catch { }
				});
				// Retry clears the error and asks again without a game code, relying on the device
				// id alone.
				btn.Click += (object sender, EventArgs e) =>
				{
					((TextView)this.dialog.FindViewById(Resource.Id.txtErr)).Text = "";
					ll.Visibility = ViewStates.Gone;
					GetGame();
				};
				var btnSetKey = (Button)this.dialog.FindViewById(Resource.Id.btnSetKey);
				btnSetKey.Click += (sender, e) =>
				{
					ClientKeyHandler(null);
				};
				try
				{
					// When the app name resource equals the string compared here, the retry and
					// set-key buttons are hidden, leaving only the game code entry.
					var resname = this.Resources.GetString(Resource.String.app_name);
					if (resname == "City Adventure")
					{
						RunOnUiThread(() =>
						{
							try
							{
								btn.Visibility = ViewStates.Gone;
								btnSetKey.Visibility = ViewStates.Gone;
							}
							catch { }
						});
					}
				}
				catch { }
				((Button)this.dialog.FindViewById(Resource.Id.btnErrorContinue)).Click += delegate
				{
					this.dialog.Dismiss();
				};
				var txtCode = (EditText)this.dialog.FindViewById(Resource.Id.txtGameCode);
				((Button)this.dialog.FindViewById(Resource.Id.btnGetGame)).Click += (sender, e) =>
				{
					// While any permission is missing, a tap only triggers the permission requests
					// and no game is fetched.
					if (CheckAllPermissions())
					{
						var code = txtCode.Text;
						if (!String.IsNullOrEmpty(code))
						{
							((TextView)this.dialog.FindViewById(Resource.Id.txtErr)).Text = "";
							ll.Visibility = ViewStates.Gone;
							// The code is trimmed before use; an empty field does nothing.
							GetGame(code.Trim());
							try
							{
								InputMethodManager inputManager = MainActivity.Instance.GetSystemService(Context.InputMethodService) as InputMethodManager;
								inputManager.HideSoftInputFromWindow(MainActivity.Instance.CurrentFocus.WindowToken, Android.Views.InputMethods.HideSoftInputFlags.NotAlways);
							}
							catch { }
						}
					}
				};
				// The first attempt runs without a code, so a device that already has a game on
				// the server resumes it straight away.
				GetGame();
			}
			catch (Exception ex)
			{
				var msg = ex.Message;
			}
		}

		// True only when a Wi-Fi network info exists and reports connected.
		public bool IsOnWifi()
		{
			var connectivityManager = (ConnectivityManager)this.GetSystemService(Context.ConnectivityService);
			NetworkInfo wifiNetworkInfo = connectivityManager.GetNetworkInfo(ConnectivityType.Wifi);
			return wifiNetworkInfo != null && wifiNetworkInfo.IsConnected;
		}

		// Used to choose between the "no internet" and "invalid code" messages when no game comes
		// back.
		private bool IsNetworkAvailable()
		{
			var connectivityManager = (ConnectivityManager)this.GetSystemService(Context.ConnectivityService);
			var activeConnection = connectivityManager.ActiveNetworkInfo;
			return (activeConnection != null) && activeConnection.IsConnected;
		}

		// Fetches the game for this device, optionally by code, and picks one outcome: incomplete
		// media with ErrorCode 0 shows the download report with a Continue button; null shows a
		// network or code hint; a non-zero ErrorCode shows the server's message; otherwise the
		// game starts.
		private async void GetGame(string code = "")
		{
			var errorText = (TextView)this.dialog.FindViewById(Resource.Id.txtErr);
			var dlText = (TextView)this.dialog.FindViewById(Resource.Id.txtDl);
			var progbar = (ProgressBar)this.dialog.FindViewById(Resource.Id.loader);
			CcGameDefinition game = await GameService.Instance.GetGameState(SaveLoad.GetDeviceId(), progbar, code);
			if (game != null && game.Settings != null && !game.Settings.MediaDownloaded && game.ErrorCode == 0)
			{
				this.RunOnUiThread(() =>
				{
					try
					{
						ShowError("Not all media files were downloaded" + System.Environment.NewLine + game.Settings.DownloadReport, true);
					}
					catch { }
				});
			}
			else if (game == null || game.ErrorCode != 0)
			{
				if (game == null)
				{
					this.RunOnUiThread(() =>
					{
						try
						{
							if (!IsNetworkAvailable())
							{
								ShowError("Please check if your internet connection is active.");
							}
							else
							{
								ShowError("Please enter a valid Game Code or set your Client Key.");
							}
						}
						catch { }
					});
				}
				else
				{
					this.RunOnUiThread(() =>
					{
						try
						{
							ShowError(game.ErrorMessage);
						}
						catch { }
					});
				}
			}
			else
			{
				GameService.Instance.SendNow = true;
				icons = new List<PlayerIconData>();

				foreach (var icon in game.Settings.PlayerIcons)
				{
					// Only icon names with a downloaded png are offered to the picker; their
					// ResourceId stays 0.
					if (File.Exists(SaveLoad.GetVideoPath(icon + ".png"))) { 
						icons.Add(new PlayerIconData { ResourceId = 0, Name = icon });
					}
				}
				// A player without a chosen name first sees the name and icon picker inside the
				// same dialog; the tabs are built only after Continue.
				if (string.IsNullOrEmpty(game.Settings.ChosenName))
				{
					this.RunOnUiThread(() =>
					{
						try
						{
							((TextView)this.dialog.FindViewById(Resource.Id.agreetxt)).Visibility = ViewStates.Gone;
							((ProgressBar)this.dialog.FindViewById(Resource.Id.loader)).Visibility = ViewStates.Gone;
							((LinearLayout)this.dialog.FindViewById(Resource.Id.llErr)).Visibility = ViewStates.Gone;
							((LinearLayout)this.dialog.FindViewById(Resource.Id.llSelectUsernameCode)).Visibility = ViewStates.Visible;
							var gameName = ((TextView)this.dialog.FindViewById(Resource.Id.txtSelectUsernameCode));
							if (!string.IsNullOrEmpty(game.Settings.GameName))
							{
								gameName.Text = game.Settings.GameName;
								gameName.SetTypeface(Typeface.CreateFromAsset(Application.Context.Assets, Font), TypefaceStyle.Normal);
								gameName.SetTextSize(ComplexUnitType.Dip, 20);
							}

							var description = ((TextView)this.dialog.FindViewById(Resource.Id.txtNameDesc));
							description.SetTypeface(Typeface.CreateFromAsset(Application.Context.Assets, Font), TypefaceStyle.Normal);
							description.SetTextSize(ComplexUnitType.Dip, 16);

							var textNameText = ((TextView)this.dialog.FindViewById(Resource.Id.txtnametext));
							textNameText.SetTypeface(Typeface.CreateFromAsset(Application.Context.Assets, Font), TypefaceStyle.Normal);
							textNameText.SetTextSize(ComplexUnitType.Dip, 16);
							var textName = (EditText)this.dialog.FindViewById(Resource.Id.txtname);

							textName.Text = game.Settings.NickName;
							textName.RequestFocus(Android.Views.FocusSearchDirection.Up);

							icons.Shuffle();
							icons.Shuffle();
							var lIcons = icons;
							var spinIcons = (Spinner)this.dialog.FindViewById(Resource.Id.spinIcons);

							PlayerIconAdapter adapter = new PlayerIconAdapter(this, Resource.Layout.IconSpinnerItem, lIcons);
							spinIcons.Adapter = adapter;

							var okButton = ((Button)this.dialog.FindViewById(Resource.Id.btnNameContinue));
							okButton.SetTypeface(Typeface.CreateFromAsset(Application.Context.Assets, Font), TypefaceStyle.Normal);
							okButton.SetTextSize(ComplexUnitType.Dip, 16);
							okButton.Click += (sender, e) =>
							{
								// Icon, icon resource and name are stored in the game settings and
								// saved before the dialog closes and the tabs are set up, so the
								// choice survives a restart.
								GameService.Instance.GameData.Settings.ChosenIcon = lIcons[(int)spinIcons.SelectedItemId].Name;
								GameService.Instance.GameData.Settings.ChosenIconResource = lIcons[(int)spinIcons.SelectedItemId].ResourceId;
								GameService.Instance.GameData.Settings.ChosenName = textName.Text;
								GameService.Instance.SaveGameState();
								this.dialog.Dismiss();
								Instance.RunOnUiThread(() =>
								{
									SetupTabs();
								});
							};
							var closeButton = ((Button)this.dialog.FindViewById(Resource.Id.btnNameClose));
							closeButton.SetTypeface(Typeface.CreateFromAsset(Application.Context.Assets, Font), TypefaceStyle.Normal);
							closeButton.SetTextSize(ComplexUnitType.Dip, 16);
							closeButton.Click += delegate
							{
								this.dialog.Dismiss();
							};
						}
						catch { }
					});
				}
				else
				{
					// A returning player who already has a chosen name goes straight to the tabs.
					this.dialog.Dismiss();
					this.RunOnUiThread(() =>
					{
						try
						{
							SetupTabs();
						}
						catch (Exception ex)
						{
							var m = ex.Message;
						}
					});
				}
			}
		}

		// Must run on the UI thread; all callers post it through RunOnUiThread. The Continue
		// button appears only for the incomplete-media case, letting the player dismiss the dialog
		// and play anyway.
		private void ShowError(string msg, bool showContinue = false)
		{
			var errorText = (TextView)this.dialog.FindViewById(Resource.Id.txtErr);
			errorText.Text = msg;
			var ll = (LinearLayout)this.dialog.FindViewById(Resource.Id.llErr);
			ll.Visibility = ViewStates.Visible;
			var btncontinue = (Button)this.dialog.FindViewById(Resource.Id.btnErrorContinue);
			if (showContinue)
			{
				btncontinue.Visibility = ViewStates.Visible;
			}
			else
			{
				btncontinue.Visibility = ViewStates.Gone;
			}
		}

		public void SetupEdit()
		{
		}

		public delegate void ShowKey();
		// A client key has five characters: the first four must equal GetEncodedHash of some
		// reseller id from 1 to 99, and the fifth must be a digit, the server id. For a key ending
		// in "3", serverId is 3 and resellerId is the first i whose hash matches the first four
		// characters.
		public void ClientKeyHandler(ShowKey showKey)
		{
			AlertDialog.Builder editAlert = new AlertDialog.Builder(MainActivity.Instance);
			LinearLayout ll = new LinearLayout(MainActivity.Instance);
			EditText input = new EditText(MainActivity.Instance);
			LinearLayout.LayoutParams lp = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
			input.LayoutParameters = lp;
			TextView txtMsg = new TextView(MainActivity.Instance);
			txtMsg.LayoutParameters = lp;
			ll.LayoutParameters = lp;
			ll.AddView(input);
			ll.AddView(txtMsg);

			editAlert.SetView(ll);

			editAlert.SetPositiveButton("Set key", (sndr, args) => { });
			editAlert.SetNegativeButton("Cancel", (sndr, args) =>
			{
				(sndr as AlertDialog).Dismiss();
			});

			var keyDialog = editAlert.Create();

			keyDialog.Show();
			// Buttons exist only after Show; the Click handlers attached here take over the
			// buttons, so a wrong key leaves the dialog open with an error line instead of closing
			// it.
			var positiveButton = keyDialog.GetButton((int)DialogButtonType.Positive);
			var negativeButton = keyDialog.GetButton((int)DialogButtonType.Negative);
			positiveButton.Click += (sendr, args) =>
			{
				bool found = false;
				int resellerId = -1;
				int serverId = -1;
				if (input.Text.Length == 5)
				{
					if (Int32.TryParse(input.Text.Substring(4, 1), out serverId))
					{
						var hash = input.Text.Substring(0, 4);
						for (int i = 1; i < 100; i++)
						{
							if (GetEncodedHash($"{i}", "cc") == hash)
							{
								resellerId = i;
								found = true;
								break;
							}
						}
					}
				}

				// Any other length, a non-digit fifth character or no matching id from 1 to 99 all
				// end here.
				if (!found)
				{
					txtMsg.Text = "Wrong client key";
					return;
				}
				var editor = Instance.preferences.Edit();
				editor.PutInt("resellerid", resellerId);
				editor.Apply();
				editor.PutInt("serverid", serverId);
				editor.Apply();
				keyDialog.Dismiss();
				Toast.MakeText(MainActivity.Instance, "Client key saved", ToastLength.Short).Show();
				// showKey, when given, runs after either a saved key or Cancel.
				showKey?.Invoke();
			};
			negativeButton.Click += (sendr, args) =>
			{
				keyDialog.Dismiss();
				showKey?.Invoke();
			};
		}

		// Stores the server id in the same preference key that ClientKeyHandler writes.
		public void SetServerId(int serverId)
		{
			var editor = Instance.preferences.Edit();
			editor.PutInt("serverid", serverId);
			editor.Apply();
		}

		// Hashes the UTF-8 bytes of encodeString followed by salt with MD5 and Base64-encodes the
		// 16-byte digest; the first four Base64 characters cover the first 3 bytes (24 bits) of
		// the digest.
		public string GetEncodedHash(string encodeString, string salt)
		{
			MD5 md5 = new MD5CryptoServiceProvider();

			//compute hash from the bytes of text
			md5.ComputeHash(Encoding.UTF8.GetBytes(encodeString + salt));

			//get hash result after compute it
			byte[] result = md5.Hash;

			string strResult = Convert.ToBase64String(result);
			return strResult.Substring(0, 4);
		}

		// Adds the bonus tab only when some location is of kind Bonus or there is at least one
		// outsider; bonusTab must already exist from CreateTabs.
		public void CreateBonusTab()
		{
			if (GameService.Instance.GameData != null && GameService.Instance.GameData.Locations != null)
			{
				var hasBonusLocs = GameService.Instance.GameData.Locations.Any(l => l.LocationKind == LocationKind.Bonus);
				var hasOutsiders = GameService.Instance.GameData.Outsiders != null && GameService.Instance.GameData.Outsiders.Count > 0;
				if (hasBonusLocs || hasOutsiders)
				{
					//bonus locations
					ActionBar.AddTab(bonusTab);
				}
			}
		}

		// Stores the end time read by the clock loop; passing DateTime.MinValue stops the
		// countdown display.
		public void SetHeaderValues(DateTime endTime, string title)
		{
			this._endTime = endTime;
			this.RunOnUiThread(() =>
			{
				try
				{
					headerTextRight.Text = title;
				}
				catch { }
			});
		}

		// Replaces all tabs with a single settings tab that creates a new SettingsFragment each
		// time it is selected.
		private void CreateSettings()
		{
			try
			{
				this.ActionBar.RemoveAllTabs();
				this.ActionBar.NavigationMode = ActionBarNavigationMode.Tabs;
				var tab4 = this.ActionBar.NewTab();
				tab4.SetIcon(Resource.Drawable.img14);
				tab4.TabSelected += delegate (object sender, Android.App.ActionBar.TabEventArgs e)
				{
					{
						settings = new SettingsFragment();
						e.FragmentTransaction.Replace(Resource.Id.fragmentContainer, settings);
					}
				};

				ActionBar.AddTab(tab4);
			}
			catch { }
		}

		// Takes the end time from the game settings unless that is MinValue, which keeps the
		// current _endTime, sets the game name in the header, then starts the clock loop once.
		private void CreateHeader()
		{
			if (GameService.Instance.GameData != null && GameService.Instance.GameData.Settings.EndTime != DateTime.MinValue)
			{
				_endTime = GameService.Instance.GameData.Settings.EndTime;
			}
			if (GameService.Instance.GameData != null)
			{
				this.RunOnUiThread(() =>
				{
					try
					{
						headerTextRight.Text = GameService.Instance.GameData.Settings.GameName;
					}
					catch { }
				});
			}
			if (isClockUpdating) return;
			isClockUpdating = true;
			// The loop reads shared fields and game data from a pool thread and posts every view
			// change to the UI thread.
			ThreadPool.QueueUserWorkItem(o =>
			{
				var locTime = this.headerText;
				var locScore = this.headerScore;
				while (GameService.Instance._appRunning)
				{
					isClockUpdating = true;
					// While time remains: countdown and score are shown and the upload panel
					// hidden; with the end at 14:30:00 and now 13:15:20 the timer shows
					// "01:15:20".
					if (DateTime.Now <= this._endTime)
					{
						var timeLeft = _endTime - DateTime.Now;
						this.RunOnUiThread(() =>
						{
							try
							{
								locTime.Text = string.Format("{0:hh\\:mm\\:ss}", timeLeft);
							}
							catch { }
						});
						if (GameService.Instance.GameData != null && GameService.Instance.GameData.Settings != null)
						{
							this.RunOnUiThread(() =>
							{
								try
								{
									locScore.Text = "Score : " + GameService.Instance.GameData.Settings.Score;
									locTime.Visibility = ViewStates.Visible;
								}
								catch { }
							});
						}
						this.RunOnUiThread(() =>
						{
							try
							{
								llMediaUpload.Visibility = ViewStates.Gone;
							}
							catch { }
						});

					}
					else if (_endTime != DateTime.MinValue && GameService.Instance.GameData != null && GameService.Instance.GameData.Settings != null)
					{
						if (GameService.Instance.GameData.Settings.GameEnded == false && GameService.Instance.GameData.Settings.FixedOrder == true)
						{
							//hide and complete every location except the one with the highest order
							var maxOrder = GameService.Instance.GameData.Locations.OrderBy(l => l.Order).Last<CcLocation>();
							// OrderBy is stable, so among equal Order values the location listed
							// last is the one kept.
							foreach (var item in GameService.Instance.GameData.Locations.OrderBy(l => l.Order))
							{
								if (maxOrder != item)
								{
									item.Visible = false;
									item.Done = true;
								}
							}
							GameService.Instance.SaveGameState();
							//force the map to refresh
							GameService.Instance.OnCcLocationChanged();
						}
						// GameEnded is set once and saved, so the fixed-order closing above runs
						// only on the first tick after the end time.
						if (GameService.Instance.GameData.Settings.GameEnded == false)
						{
							GameService.Instance.GameData.Settings.GameEnded = true;
							GameService.Instance.SaveGameState();
						}
						this.RunOnUiThread(() =>
						{
							try
							{
								locTime.Text = "Game time is over";
								locTime.Visibility = ViewStates.Visible;
							}
							catch { }
						});
						this.RunOnUiThread(() =>
						{
							try
							{
								// The upload panel appears only for games loaded from a code.
								if(GameService.Instance.GameData.Settings.FromCode){
									llMediaUpload.Visibility = ViewStates.Visible;
								}
							}
							catch { }
						});
						// The upload button is offered only on Wi-Fi and never during an upload;
						// off Wi-Fi it is hidden and the text asks the player to switch.
						if (GameService.Instance.IsConnectedViaWifi())
						{
							if (!isUploading)
							{
								this.RunOnUiThread(() =>
								{
									try
									{
										if (GameService.Instance.GameData.Settings.FromCode)
										{
											txtUpload.Text = "Upload";
											btnUploadMedia.Visibility = ViewStates.Visible;
										}
									}
									catch { }
								});
							}
						}
						else
						{
							this.RunOnUiThread(() =>
							{
								try
								{
									if (GameService.Instance.GameData.Settings.FromCode)
									{
										txtUpload.Text = "Go on Wifi to upload photos and videos";
									}
									btnUploadMedia.Visibility = ViewStates.Gone;
								}
								catch { }
							});
						}
					}
					else
					{
						// No end time: the timer is hidden, but the score keeps updating.
						this.RunOnUiThread(() =>
						{
							try
							{
								locTime.Text = "";
								locTime.Visibility = ViewStates.Gone;
							}
							catch { }
						});
						if (GameService.Instance.GameData != null && GameService.Instance.GameData.Settings != null)
						{
							this.RunOnUiThread(() =>
							{
								try
								{
									locScore.Text = "Score : " + GameService.Instance.GameData.Settings.Score;
								}
								catch { }
							});
							this.RunOnUiThread(() =>
							{
								try
								{
									llMediaUpload.Visibility = ViewStates.Gone;
								}
								catch { }
							});
						}
					}
					try
					{
						// Disk saves are throttled to one every 10 s; _lastSaveTime moves only on
						// success, so a failed save is tried again on the next tick 100 ms later.
						if ((DateTime.Now - _lastSaveTime).TotalSeconds > 10)
						{
							if (GameService.Instance.SaveGameStateDisk())
							{
								_lastSaveTime = DateTime.Now;
							}
						}
					}
					catch { }
					// 100 ms between ticks keeps the seconds display current without a dedicated
					// timer.
					Thread.Sleep(100);
				}
			});
		}

		// Handler for GameService message updates: switches the messages tab to its new-message
		// icon and plays a sound; each player releases itself when playback completes.
		private void NewMessages()
		{
			this.RunOnUiThread(() =>
			{
				try
				{
					this.messagesTab.SetIcon(Resource.Drawable.img18MessagesIconNew);
					var p = MediaPlayer.Create(this, Resource.Raw.newmsg);
					p.Completion += (sender, e) => p.Release();
					p.Start();
				}
				catch (Exception ex)
				{

				}
			});
		}

		// Plays the alarm sound once on the UI thread with a self-releasing player, like
		// NewMessages.
		public void SoundAlarm()
        {
			this.RunOnUiThread(() =>
			{
				try
				{
					var p = MediaPlayer.Create(this, Resource.Raw.alarm);
					p.Completion += (sender, e) => p.Release();
					p.Start();
				}
				catch (Exception ex)
				{

				}
			});
		}

		// Restores the plain messages icon; the messages tab calls it when selected.
		public void NormalMessages()
		{
			this.RunOnUiThread(() =>
			{
				try
				{
					this.messagesTab.SetIcon(Resource.Drawable.img18MessagesIcon);
				}
				catch { }
			});
		}

		// Converts dp to pixels with the display density; at density 2.0, 16 dp gives 32 px.
		public float DpiToPixels(float dpi)
		{
			return TypedValue.ApplyDimension(ComplexUnitType.Dip, dpi, Resources.DisplayMetrics);
		}

		// Shows or hides the QR scan button; posted to the UI thread so it can be called from any
		// thread.
		public void SetQrVisibility(bool visible)
        {
			this.RunOnUiThread(() =>
			{
				try
				{
					var btnQrScan = (ImageView)FindViewById(Resource.Id.scanQR);
					if (visible)
					{
						btnQrScan.Visibility = ViewStates.Visible;
					}
					else
					{
						btnQrScan.Visibility = ViewStates.Gone;
					}
				}
				catch { }
			});
		}

		// Fixed recording path, overwritten by each push-to-talk recording.
		string fileName = "/sdcard/test.3gpp";
		// Stops the recording, reads the whole file, Base64-encodes it and invokes "SendPttMsg"
		// with the game's "CC_" channel and the device id; any failure, including an unconnected
		// hub, rebuilds the audio objects and shows a toast.
		public void StopRecord()
		{
			try
			{
				_recorder.Stop();
				// Reset returns the recorder to its initial state so StartRecord can configure it
				// again for the next press.
				_recorder.Reset();
				var fileLength = new System.IO.FileInfo(fileName).Length;

				var state = hubConnection.State;
				if (state != ConnectionState.Connected) throw new InvalidOperationException("The hub is not connected");
				var bytes = System.IO.File.ReadAllBytes(fileName);
				var base64String = Convert.ToBase64String(bytes);

				var channelId = "CC_" + GameService.Instance.GameData.Settings.GameId;
				adminProxy.Invoke("SendPttMsg", base64String, channelId, SaveLoad.GetDeviceId());
			}
			catch
			{
				ResetAudio();
				InitAudio();
				Toast.MakeText(this, "The message could not be sent", ToastLength.Short).Show();
			}
			finally
			{
				// Cleared whether or not the send worked.
				isRecording = false;
				RunOnUiThread(() =>
				{
				});
			}

		}

		// MediaRecorder needs this order: source, output format, encoder, output file, Prepare,
		// then Start; any failure rebuilds the recorder and player.
		public void StartRecord()
		{
			try
			{
				isRecording = true;
				_recorder.SetAudioSource(AudioSource.Mic);
				_recorder.SetOutputFormat(OutputFormat.ThreeGpp);
				_recorder.SetAudioEncoder(AudioEncoder.AmrNb);
				_recorder.SetOutputFile(fileName);
				_recorder.Prepare();
				_recorder.Start();
			}
			catch
			{
				ResetAudio();
				InitAudio();
			}
		}

        private void BtnSetKey_Click(object sender, EventArgs e)
        {
			ClientKeyHandler(null);
		}

        private void BtnError_Click(object sender, EventArgs e)
        {
			dialog.Dismiss();
		}

        // Pressing the mic button starts recording and releasing it sends the message; returning
        // true consumes the Down event, which is what lets the view receive the matching Up.
        public bool OnTouch(View v, MotionEvent e)
		{
			if (e.Action == MotionEventActions.Down) StartRecord();
			if (e.Action == MotionEventActions.Up) StopRecord();
			return true;
		}

		private Android.App.ActionBar.Tab bonusTab;

		// Builds the tab objects and their selection handlers without adding them to the
		// ActionBar; fragments are created on first selection and then reused. Locations,
		// messages, manual and bonus fragments are reset to null so a rebuild gets fresh ones,
		// while map and settings fragments are kept.
		public void CreateTabs()
		{
			this.locations = null;
			var tab1 = this.ActionBar.NewTab();
			tab1.SetIcon(Resource.Drawable.img2LocationsIcon);
			tab1.TabSelected += delegate (object sender, Android.App.ActionBar.TabEventArgs e)
			{
				if (locations == null)
				{
					this.locations = new LocationsFragment("Locations");
				}

				e.FragmentTransaction.Replace(Resource.Id.fragmentContainer, locations);
			};
			this.locationsTab = tab1;

			if (this.map == null)
			{
				this.map = new MapFragmentCc();
			}
			var tab2 = this.ActionBar.NewTab();
			this.mapTab = tab2;
			tab2.SetIcon(Resource.Drawable.img3LocationsMapIcon);
			tab2.TabSelected += delegate (object sender, Android.App.ActionBar.TabEventArgs e)
			{
				e.FragmentTransaction.Replace(Resource.Id.fragmentContainer, map);
			};
			var tab3 = this.ActionBar.NewTab();
			tab3.SetIcon(Resource.Drawable.img18MessagesIcon);
			this.messagesTab = tab3;
			this.messages = null;
			tab3.TabSelected += delegate (object sender, Android.App.ActionBar.TabEventArgs e)
			{
				if (messages == null)
				{
					this.messages = new MessagesFragment();
				}
				e.FragmentTransaction.Replace(Resource.Id.fragmentContainer, messages);
				// Opening the messages tab restores the normal icon.
				this.NormalMessages();
			};

			var tab4 = this.ActionBar.NewTab();
			tab4.SetIcon(Resource.Drawable.img14);
			this.settingsTab = tab4;
			tab4.TabSelected += delegate (object sender, Android.App.ActionBar.TabEventArgs e)
			{
				if (settings == null)
				{
					this.settings = new SettingsFragment();
				}
				e.FragmentTransaction.Replace(Resource.Id.fragmentContainer, settings);
			};

			this.manual = null;

			var tab5 = this.ActionBar.NewTab();
			tab5.SetIcon(Resource.Drawable.img4ManualIcon);
			this.manualTab = tab5;
			tab5.TabSelected += delegate (object sender, Android.App.ActionBar.TabEventArgs e)
			{
				if (manual == null)
				{
					this.manual = new ManualFragment();
				}
				e.FragmentTransaction.Replace(Resource.Id.fragmentContainer, manual);
			};

			this.bonusLocations = null;
			this.bonusTab = this.ActionBar.NewTab();
			bonusTab.SetIcon(Resource.Drawable.img13LocationsIcon);

			bonusTab.TabSelected += delegate (object sender, Android.App.ActionBar.TabEventArgs e)
			{
				if (bonusLocations == null)
				{
					this.bonusLocations = new LocationsFragment(LocationKind.Bonus);
				}
				e.FragmentTransaction.Replace(Resource.Id.fragmentContainer, bonusLocations);
			};

		}

		// Replaces all tabs with a single locations tab, raising the volume and warning about
		// disabled GPS first.
		public void ShowTabs()
		{
			try
			{
				this.ActionBar.RemoveAllTabs();
				this.ActionBar.NavigationMode = ActionBarNavigationMode.Tabs;

				Android.App.ActionBar.Tab tab1;
				try
				{
					AudioManager audioManager = (AudioManager)GetSystemService(Context.AudioService);
					var maxValue = audioManager.GetStreamMaxVolume(Android.Media.Stream.Music);
					if (audioManager.GetStreamVolume(Android.Media.Stream.Music) < maxValue / 2)
					{
						audioManager.SetStreamVolume(Android.Media.Stream.Music, (maxValue / 2) + 1, VolumeNotificationFlags.PlaySound);
					}
				}
				catch { }

				try
				{
					if (GameService.Instance.GameData != null && GameService.Instance.GameData.Settings.UsesGps && !((LocationManager)GetSystemService(Context.LocationService)).IsProviderEnabled(LocationManager.GpsProvider))
					{
						var alert = new AlertDialog.Builder(this).Create();
						alert.SetTitle("GPS");
						alert.SetMessage("GPS is turned off. In order to play the game, you need to enable GPS");
						alert.SetButton(TextService.GetTexts(Resource.String.gpsSetup, GameService.Instance.GameData.Settings.Languages, withEmoticons: true), (snd, de) =>
						{
							StartActivity(new Intent(Android.Provider.Settings.ActionLocationSourceSettings));
						});
						alert.Show();
					}
				}
				catch { }

				// A new locations fragment is created every call, unlike CreateTabs, which reuses
				// one once made.
				this.locations = new LocationsFragment("Locations");

				tab1 = this.ActionBar.NewTab();
				tab1.SetIcon(Resource.Drawable.img2LocationsIcon);
				tab1.TabSelected += delegate (object sender, Android.App.ActionBar.TabEventArgs e)
				{
					e.FragmentTransaction.Replace(Resource.Id.fragmentContainer, locations);
				};

				ActionBar.AddTab(tab1);
			}
			catch { }


		}

		// Runs from OnCreate; each new instance subscribes NewMessages to GameService messages
		// once.
		public void InitVarious()
		{

			try
			{
				AudioManager audioManager = (AudioManager)GetSystemService(Context.AudioService);
				var maxValue = audioManager.GetStreamMaxVolume(Android.Media.Stream.Music);
				// Raises the music volume to just over half when below half: with a maximum of 15,
				// any level below 7 becomes 8.
				if (audioManager.GetStreamVolume(Android.Media.Stream.Music) < maxValue / 2)
				{
					audioManager.SetStreamVolume(Android.Media.Stream.Music, (maxValue / 2) + 1, VolumeNotificationFlags.PlaySound);
				}
			}
			catch { }
			GameService.Instance.OnMessagesUpdated += new GameService.MessagesUpdatedHandler(this.NewMessages);
		}

		// Rebuilds the ActionBar from the tab objects made by CreateTabs: locations (selected),
		// bonus when applicable, map when MapVisible, messages, manual when ManualHtml is set,
		// then settings; afterwards it starts the header clock, wires the QR button, applies the
		// game backgrounds and reconnects the hub.
		public void SetupTabs()
		{
			try
			{
				this.ActionBar.RemoveAllTabs();
				this.ActionBar.NavigationMode = ActionBarNavigationMode.Tabs;

				try
				{
					if (GameService.Instance.GameData != null && GameService.Instance.GameData.Settings.UsesGps)
					{

						LocationManager manager = (LocationManager)GetSystemService(Context.LocationService);
						// When the game uses GPS but the provider is off, the alert's button opens
						// the system location settings.
						if (!manager.IsProviderEnabled(LocationManager.GpsProvider))
						{
							var alert = new AlertDialog.Builder(this).Create();
							alert.SetTitle("GPS");
							alert.SetMessage("GPS is turned off. In order to play the game, you need to enable GPS");
							alert.SetButton(TextService.GetTexts(Resource.String.gpsSetup, GameService.Instance.GameData.Settings.Languages, withEmoticons: true), (snd, de) =>
							{
								StartActivity(new Intent(Android.Provider.Settings.ActionLocationSourceSettings));
							});
							alert.Show();
						}

						// The GPS provider commands are sent once per process because of the
						// static flag; their results are not used.
						if (!gpsHasReset)
						{
							gpsHasReset = true;
							var t1 = manager.SendExtraCommand("gps", "delete_aiding_data", null);
							Bundle bundle = new Bundle();
							var t2 = manager.SendExtraCommand("gps", "force_xtra_injection", bundle);
							var t3 = manager.SendExtraCommand("gps", "force_time_injection", bundle);
						}
					}
				}
				catch { }

				this.ActionBar.AddTab(this.locationsTab, true);
				this.CreateBonusTab();
				if (GameService.Instance.GameData != null && GameService.Instance.GameData.Settings.MapVisible)
				{
					this.ActionBar.AddTab(this.mapTab);
				}
				this.ActionBar.AddTab(this.messagesTab);
				// Location updates follow the game's UsesGps setting, or non-GPS updates when
				// there is no game data.
				if (GameService.Instance.GameData != null && GameService.Instance.GameData.Settings.UsesGps)
				{
					GameService.Instance.GetLocation(true);
				}
				else
				{
					GameService.Instance.GetLocation(false);
				}

				if (GameService.Instance.GameData != null && !string.IsNullOrEmpty(GameService.Instance.GameData.Settings.ManualHtml))
                {
					ActionBar.AddTab(this.manualTab);
				}
				ActionBar.AddTab(this.settingsTab);
				CreateHeader();

				ImageView qrScanBtn = (ImageView)FindViewById(Resource.Id.scanQR);
				// Scanned text is matched against the QR codes of locations not yet done; a match
				// opens ActionActivity with the location id and code, otherwise the alert says
				// whether a done location has that code or the code is invalid.
				qrScanBtn.Click += async (sender, e) =>
				{
					if (!isScanning)
					{
						isScanning = true;
						MobileBarcodeScanner scanner = new MobileBarcodeScanner();

						global::ZXing.Result result = await scanner.Scan();

						if (result != null)
						{
							var loc = GameService.Instance.GameData.Locations.FirstOrDefault(l => !l.Done && l.QrCode == result.Text);
							if (loc != null)
							{
								scanner.Cancel();
								var intent = new Intent(Application.Context, typeof(ActionActivity));
								intent.PutExtra("locid", loc.Id);
								intent.PutExtra("qrcode", result.Text);
								StartActivity(intent);
							}
							else
							{
								loc = GameService.Instance.GameData.Locations.FirstOrDefault(l => l.Done && l.QrCode == result.Text);
								var alert = new AlertDialog.Builder(MainActivity.Instance).Create();
								alert.SetTitle("QR");
								alert.SetButton("OK", (snd, de) =>
								{
								});
								if (loc != null)
								{
									alert.SetMessage(TextService.GetTexts(Resource.String.actionAlreadyCompleted, GameService.Instance.GameData.Settings.Languages, withEmoticons: true));
								}
								else
								{
									alert.SetMessage(TextService.GetTexts(Resource.String.qrNotValid, GameService.Instance.GameData.Settings.Languages, withEmoticons: true));
								}
								alert.Show();
							}
						}
						// Cleared after the scan returns, with or without a result, so the button
						// works again.
						isScanning = false;
					}
				};

			}
			catch (Exception xc)
			{
				var msg = xc.Message;
			}
			try
			{
				var header = (LinearLayout)FindViewById(Resource.Id.header);
				// Header background comes from the game's header image file when set, else the
				// bundled drawable; the main background is only replaced when the game names an
				// image file.
				if (GameService.Instance.GameData != null && !string.IsNullOrEmpty(GameService.Instance.GameData.Settings.BackgroundHeaderImageFile))
				{
					BackgroundHeader = new BitmapDrawable(BitmapFactory.DecodeFile(GameService.Instance.GameData.Settings.BackgroundHeaderImageFile));
				}
				else
				{
					BackgroundHeader = new BitmapDrawable(BitmapFactory.DecodeResource(Application.Context.Resources, Resource.Drawable.shinytitle));
				}
				header.Background = BackgroundHeader;
				if (GameService.Instance.GameData != null && !string.IsNullOrEmpty(GameService.Instance.GameData.Settings.BackgroundImageFile))
				{
					BackgroundImage = new BitmapDrawable(BitmapFactory.DecodeFile(GameService.Instance.GameData.Settings.BackgroundImageFile));
				}
				if (GameService.Instance.GameData != null && !string.IsNullOrEmpty(GameService.Instance.GameData.Settings.BackgroundHeaderImageFile))
				{
					ActionBar.SetStackedBackgroundDrawable(new BitmapDrawable(BitmapFactory.DecodeFile(GameService.Instance.GameData.Settings.BackgroundHeaderImageFile)));
					ActionBar.SetBackgroundDrawable(new BitmapDrawable(BitmapFactory.DecodeFile(GameService.Instance.GameData.Settings.BackgroundHeaderImageFile)));
				}
			}
			catch { }
			//register this device for push-to-talk on the admin hub

			try
			{
				// Stops any earlier connection at once before creating a new one, so only the
				// latest connection is used.
				hubConnection?.Stop(TimeSpan.Zero);
				hubConnection = new HubConnection(GameService.GamePrefixUrl);
				adminProxy = hubConnection.CreateHubProxy("AdminHub");
				// Runs only when Start completes successfully; logs into the "CC_" game channel
				// with the device id, the same channel StopRecord sends to.
				hubConnection.Start().ContinueWith(t =>
				{
					var chanId = "CC_" + GameService.Instance.GameData.Settings.GameId;
					adminProxy.Invoke("LoginPtt", chanId, SaveLoad.GetDeviceId());
				}, TaskContinuationOptions.OnlyOnRanToCompletion);
			}
			catch { }

		}
	}
}
