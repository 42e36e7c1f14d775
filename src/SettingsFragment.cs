/*
 * Implements a settings screen that stays hidden behind a PIN prompt and, once unlocked, lets the
 * user reset the game, browse, delete or upload stored media, edit the client key and toggle two
 * GPS preferences. The inflated view is built once and cached in _view, so the click handlers
 * wired in OnCreateView are attached only on the first call, while OnResume relocks the screen
 * each time it is shown. DeleteMedia and UploadMedia both walk the numerically named subfolders of
 * the photo directory and swap the upload button for a progress bar while they run. Deletion ends
 * by clearing game data and reloading the game; upload deletes each file the server answered with
 * an OK status.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using Application = Android.App.Application;

namespace RentaTia
{
	public class SettingsFragment : Fragment
	{
		private View _view;
		private LayoutInflater _inflater;
		private ViewGroup _container;
		/// <summary>
		/// Static reference set by the constructor, so Instance returns the most recently
		/// constructed fragment.
		/// </summary>
		private  static SettingsFragment _settingsFragment;

		/// <summary>
		/// Counts failed uploads during one UploadMedia run; both UploadMedia and DeleteMedia reset
		/// it to zero at their start.
		/// </summary>
		private  int _uploadErrors;
        
		public SettingsFragment()
		{
			_settingsFragment = this;

		}

		public static SettingsFragment Instance
		{
			get { return _settingsFragment; }
		}

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
		}

		/// <summary>
		/// Never shows the key itself: the only check is whether the resellerid preference exists,
		/// with -1 as the absent marker. Requires _view to be inflated, and is also passed as the
		/// callback to ClientKeyHandler so the label refreshes after editing.
		/// </summary>
		private void ShowClientKey()
		{
			TextView tvClientKey = (TextView) _view.FindViewById(Resource.Id.tvClientKey);
			if (MainActivity.Instance.preferences.GetInt("resellerid", -1) == -1)
			{
				tvClientKey.Text = "No client key set";
			}
			else
				tvClientKey.Text = "****";

		}
		/// <summary>
		/// Relocks on every resume by showing the login row and hiding the settings panel, so the
		/// PIN must be entered again whenever the fragment returns. Relies on _view already having
		/// been inflated by OnCreateView.
		/// </summary>
		public override void OnResume()
		{
			base.OnResume();

			var llLogin = (LinearLayout)_view.FindViewById(Resource.Id.llLogin);
			var llSettings = (LinearLayout)_view.FindViewById(Resource.Id.llSettings);

			llLogin.Visibility = ViewStates.Visible;
			llSettings.Visibility = ViewStates.Gone;
		}

		/// <summary>
		/// Inflates only when _view is null and otherwise returns the cached view, which keeps the
		/// handlers below from being attached a second time. attachToRoot is false so the fragment
		/// framework does the attaching.
		/// </summary>
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			_inflater = inflater;
			_container = container;
			if (_view == null)
			{
				_view = inflater.Inflate(Resource.Layout.layout_settings, container, false);
				var llLogin = (LinearLayout)_view.FindViewById(Resource.Id.llLogin);
				var llSettings = (LinearLayout)_view.FindViewById(Resource.Id.llSettings);
				var scrollSettings = (ScrollView)_view.FindViewById(Resource.Id.scrollSettings);
				if (MainActivity.Instance.BackgroundImage != null)
					scrollSettings.Background = MainActivity.Instance.BackgroundImage;
				ShowClientKey();

				Button btnRestartGame = (Button) _view.FindViewById(Resource.Id.btnRestartGame);
				btnRestartGame.Click += (sender, e) =>
				{
					var alert = new AlertDialog.Builder(MainActivity.Instance).Create();
					alert.SetTitle("Reset game");
					alert.SetMessage("Do you want to reset the game? All current game progress will be deleted.");
					alert.SetButton("OK", (snd, de) =>
					{
						//restart the game

						GameService.Instance.GameData = null;
						// Clears the header with DateTime.MinValue and an empty string once the
						// in-memory game data is dropped.
						MainActivity.Instance.SetHeaderValues(DateTime.MinValue, "");
						bool savedState = false;
						int errors = 0;
						// Retries deleting and recreating an empty gamestate.txt. An exception
						// waits 100 ms and retries, and the loop breaks on the eleventh failure.
						// savedState keeps the last assigned result, so a successful DeleteText
						// followed by a throwing SaveTextUnsafe also ends the loop.
						while (!savedState)
						{
							try
							{
								errors = errors + 1;
											
								savedState = SaveLoad.DeleteText("gamestate.txt");
								savedState = SaveLoad.SaveTextUnsafe("gamestate.txt", "");
							}
							catch
							{
								Thread.Sleep(100);
								if (errors > 10)
									break;
							}
						}

						// Runs after the retry loop whether or not the empty state file was
						// written.
						MainActivity.Instance.ResetGame();
					});
					alert.SetButton2("Cancel", (snd, de) =>
					{
					});
					alert.Show();
                  
				};
                Button btnOpenMediaFolder = (Button)_view.FindViewById(Resource.Id.btnOpenMediaFolder);
                btnOpenMediaFolder.Click += (sender, e) =>
				{
					// Offers a chooser of apps handling ActionGetContent for any MIME type, with
					// the photo main directory path parsed as the data Uri.
					var intent = new Intent(Intent.ActionGetContent);
					var uri = Android.Net.Uri.Parse(SaveLoad.GetPhotoMainDir());

					intent.SetDataAndType(uri, "*/*");
					StartActivity(Intent.CreateChooser(intent, "Open folder"));
				};
                Button btnDeletMedia = (Button)_view.FindViewById(Resource.Id.btnDeleteMedia);
                btnDeletMedia.Click += (sender, e) =>
				{
					var alert = new AlertDialog.Builder(MainActivity.Instance).Create();
					alert.SetTitle("Delete all media");
					alert.SetMessage("Do you want to delete all the media from the device? This includes all photos, movies and icons. After this action the game will be reset.");
					alert.SetButton("OK", (snd, de) =>
					{
						// Runs the deletion on the UI thread and blocks on it with Wait. Any
						// exception, including one wrapped by Wait, produces one alert rather than
						// a report per file.
						MainActivity.Instance.RunOnUiThread(() =>
						{
							try
							{
								DeleteMedia().Wait();
							}
							catch
							{
								MainActivity.Instance.ShowAlert("Not all media could be deleted.");
							}
						});
						 
					});
					alert.SetButton2("Cancel", (snd, de) =>
					{
					});
					alert.Show();
					
				};
				Button btnPinCode = (Button) _view.FindViewById(Resource.Id.btnPinCode);
				btnPinCode.Click += (sender, e) =>
				{
					//show a prompt before login in

					var alert = new AlertDialog.Builder(MainActivity.Instance);
					var input = new EditText(MainActivity.Instance);
					var lp = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
					input.LayoutParameters = lp;
					input.InputType = InputTypes.ClassPhone;
					alert.SetView(input);
                
					alert.SetTitle("Enter PIN");
					alert.SetPositiveButton("Login", (sndr, de) =>
					{
						// Unlocks only when the typed text equals the settingsPin string resource.
						// A wrong entry closes the dialog without a message and leaves the panel
						// hidden.
						if (input.Text == Resources.GetString(Resource.String.settingsPin))
						{
							llLogin.Visibility = ViewStates.Gone;
							llSettings.Visibility = ViewStates.Visible;
						}
					});
					alert.Show();

				};
				Button btnEditClientKey = (Button) _view.FindViewById(Resource.Id.btnEditClientKey);
				btnEditClientKey.Click += (sender, e) =>
				{
					// ShowClientKey is handed over as a callback so the masked label can be
					// refreshed after the key changes.
					MainActivity.Instance.ClientKeyHandler(ShowClientKey);
				};
                Button btnUploadMedia = (Button)_view.FindViewById(Resource.Id.btnUploadMedia);
                btnUploadMedia.Click += (sender, e) =>
				{

					// On Wifi the upload starts at once; otherwise a confirmation dialog must be
					// accepted first. In both paths UploadMedia is started without awaiting it, so
					// the surrounding catch only sees exceptions thrown before its first await.
					if (MainActivity.Instance.IsOnWifi())
					{
						MainActivity.Instance.RunOnUiThread(() =>
						{
							try
							{
								UploadMedia();
							}
							catch { }
						});

						
					}
					else
					{
						var alert = new AlertDialog.Builder(MainActivity.Instance).Create();
						alert.SetTitle("Not on Wifi");
						alert.SetMessage("You are currently not on Wifi. Do you still want to upload all media files?");
						alert.SetButton("OK", (snd, de) =>
						{
							MainActivity.Instance.RunOnUiThread(() =>
							{
								try
								{
									UploadMedia();
								}
								catch { }
							});
						});
						alert.SetButton2("Cancel", (snd, de) =>
						{
						});
						alert.Show();
					}
				};
				CheckBox chkMock = (CheckBox) _view.FindViewById(Resource.Id.chkMock);
				// mockgps defaults to 0, so the box starts unchecked until the preference has been
				// set to 1. Each click writes the box's new state with Apply.
				if (MainActivity.Instance.preferences.GetInt("mockgps", 0) == 1)
					chkMock.Checked = true;
				chkMock.Click += (sender, e) =>
				{
					var editor = MainActivity.Instance.preferences.Edit();
					if (chkMock.Checked)
						editor.PutInt("mockgps", 1);
					else
					{
						editor.PutInt("mockgps", 0);
					}
					editor.Apply();
				};
				CheckBox chkHighAccuracy = (CheckBox) _view.FindViewById(Resource.Id.chkHighAccuracy);
				// Unlike mockgps, haccgps defaults to 1, so high accuracy is on for a fresh
				// install. The box is set explicitly in both branches.
				if (MainActivity.Instance.preferences.GetInt("haccgps", 1) == 1)
					chkHighAccuracy.Checked = true;
				else
				{
					chkHighAccuracy.Checked = false;
				}
				chkHighAccuracy.Click += (sender, e) =>
				{
					var editor = MainActivity.Instance.preferences.Edit();
					if (chkHighAccuracy.Checked)
						editor.PutInt("haccgps", 1);
					else 
						{
						editor.PutInt("haccgps", 0);
					}
					editor.Apply();

					// The new value is already saved above; this dialog only informs, and its OK
					// handler does nothing.
					var alert = new AlertDialog.Builder(MainActivity.Instance).Create();
					alert.SetTitle("GPS Accuracy");
					alert.SetMessage("Changes will only take effect after restarting the app.");
					alert.SetButton("OK", (snd, de) =>
					{
						
					});
					alert.Show();

				};
				// Appends " (version X )" with the package VersionName to the text textView6
				// already has. Because this runs only on first inflation, the suffix is not
				// repeated.
				var versionName = Application.Context.PackageManager.GetPackageInfo(Application.Context.PackageName, 0).VersionName;
				var tvVersion = (TextView) _view.FindViewById(Resource.Id.textView6);
				tvVersion.Text += " (version " + versionName + " )";

			}

			return _view;
		}

		/// <summary>
		/// Deletes media from the video path and from every numerically named subfolder of the
		/// photo main directory, then clears game data, writes an empty gamestate.txt and reloads
		/// the game. The progress maximum first set from the location count is replaced by the
		/// recursive file count under the photo directory before any file is removed.
		/// </summary>
		private async Task DeleteMedia()
		{
			this._uploadErrors = 0;
			var btnUploadMedia = (Button)_view.FindViewById(Resource.Id.btnUploadMedia);
			btnUploadMedia.Visibility = ViewStates.Gone;
			
			var progBar = (ProgressBar)_view.FindViewById(Resource.Id.progressUploadMedia);
			progBar.Visibility = ViewStates.Visible;
			if (GameService.Instance.GameData != null && GameService.Instance.GameData.Locations != null)
				progBar.Max = GameService.Instance.GameData.Locations.Count;
			progBar.Progress = 0;
			string photodir = SaveLoad.GetPhotoMainDir();

			var paths = Directory.EnumerateDirectories(photodir);
			var count = Directory.EnumerateFiles(photodir, "*.*", SearchOption.AllDirectories).Count();
			progBar.Max = count;

            foreach (string videoFile in Directory.EnumerateFiles(SaveLoad.GetVideoPath("")).ToList())
            {
                // Only the lower-cased file name after the last '/' is tested against the seven
                // extensions; files with any other extension stay in place.
                string file = videoFile.Split('/').Last().ToLower(); ;
                if (file.EndsWith(".jpg") || file.EndsWith(".png") || file.EndsWith(".gif") ||
                        file.EndsWith(".m4v") || file.EndsWith(".mp3") || file.EndsWith(".mp4") || file.EndsWith(".avi"))
                {  
                    File.Delete(videoFile);
					progBar.Progress++;

                }
            }

			foreach (string gameDir in paths)
			{
				int gameId;
				// Folders whose name does not parse as an int are skipped entirely. For example, a
				// folder named 42 is emptied and removed, and one named temp is left alone.
				var isGameId = Int32.TryParse(gameDir.Split('/').Last(), out gameId);
				if (isGameId)
				{
					//delete files
					var files = Directory.EnumerateFiles(gameDir).ToList();
					// An empty folder is removed at once. Otherwise its top-level files are
					// deleted first, because the non-recursive Directory.Delete throws on a folder
					// that is not empty.
					if (files.Count == 0)
						Directory.Delete(gameDir);
					else
					{
						foreach (string file in files.ToList())
						{
							var filename = file.Split('/').Last();
							var actionIdstr = filename.Split('.').First();


							File.Delete(file);
							progBar.Progress++;
							
						}
						
						Directory.Delete(gameDir);
					}
				}

			}
			progBar.Visibility = ViewStates.Gone;
			btnUploadMedia.Visibility = ViewStates.Visible;
			GameService.Instance.GameData = null;
			MainActivity.Instance.SetHeaderValues(DateTime.MinValue, "");
			// A failure writing the empty state file is ignored, and LoadGame runs regardless.
			try
			{
				SaveLoad.SaveText("gamestate.txt", "");
			}
			catch
			{
			}
			MainActivity.Instance.LoadGame();
		}

		/// <summary>
		/// Posts each file in every numerically named subfolder of the photo main directory to
		/// UploadMediaHandler.ashx as multipart form data, with gameid, deviceid and actionid
		/// fields. Each file is deleted only after an OK response. Nothing happens unless game data
		/// with a locations list is loaded.
		/// </summary>
		public async Task UploadMedia()
		{
			this._uploadErrors = 0;
			if (GameService.Instance != null && GameService.Instance.GameData != null && GameService.Instance.GameData.Locations != null)
			{
				var btnUploadMedia = (Button) _view.FindViewById(Resource.Id.btnUploadMedia);
				btnUploadMedia.Visibility = ViewStates.Gone;

				var progBar = (ProgressBar) _view.FindViewById(Resource.Id.progressUploadMedia);
				progBar.Visibility = ViewStates.Visible;
				progBar.Max = GameService.Instance.GameData.Locations.Count;
				progBar.Progress = 0;
				string photodir = SaveLoad.GetPhotoMainDir();

				var paths = Directory.EnumerateDirectories(photodir);
				var count = Directory.EnumerateFiles(photodir, "*.*", SearchOption.AllDirectories).Count();
				// Replaces the location count set above with the total file count under the photo
				// directory, subfolders included.
				progBar.Max = count;

				foreach (string gameDir in paths)
				{
					var gameIdstr = gameDir.Split('/').Last();
					int gameId;
					var isGameId = Int32.TryParse(gameIdstr, out gameId);
					if (isGameId)
					{
						var files = Directory.EnumerateFiles(gameDir).ToList();
						if (files.Count == 0)
							Directory.Delete(gameDir);
						else
						{
							foreach (string file in files.ToList())
							{
								try
								{
									var uploadError = false;
									var filename = file.Split('/').Last();
									var actionIdstr = filename.Split('.').First();
									// When a photo has an enhanced copy, only the copy is sent.
									// For 7.jpg the code looks for 7_enhance.jpg in the same
									// folder and, if found, skips 7.jpg and leaves it on disk.
									// Non-jpg names are unchanged by Replace, so they fail the
									// EndsWith test.
									var enhancedFile = file.Replace(".jpg", "_enhance.jpg");
									if (enhancedFile.EndsWith(".jpg") && files.Contains(enhancedFile))
										continue;

									using (var client = new HttpClient())
									{
										var requestContent = new MultipartFormDataContent();
										var filestream = new FileStream(file, FileMode.Open);
										requestContent.Add(new StreamContent(filestream), "file", filename);
										requestContent.Add(new StringContent(gameIdstr), "gameid");
										requestContent.Add(new StringContent(SaveLoad.GetDeviceId()), "deviceid");
										// The action id is the file name before its first dot with
										// _enhance removed, so 7.jpg and 7_enhance.jpg both report
										// action id 7.
										requestContent.Add(new StringContent(actionIdstr.Replace("_enhance", "")), "actionid");
										try
										{
											var response =
												await client.PostAsync(
													GameService.GamePrefixUrl + "UploadMediaHandler.ashx", requestContent);

											// Any status other than OK counts as an error and
											// keeps the file. The response body is read but not
											// used.
											if (response.StatusCode == System.Net.HttpStatusCode.OK)
											{
												var resultstr = response.Content.ReadAsStringAsync().Result;
											}
											else
											{
												uploadError = true;
												this._uploadErrors++;
											}
										}
										catch (Exception ex)
										{
											this._uploadErrors++;
											uploadError = true;
											var message = ex.Message;
										}
										finally
										{
											// Closing the stream in finally releases the file
											// before the delete below, whether the post succeeded
											// or failed.
											filestream.Close();
										}
									}
									// Only files with a successful upload are removed, so a later
									// run re-sends just the ones that failed.
									if (uploadError == false)
										File.Delete(file);
								}
								catch (Exception)
								{
								}
								// Advances once per attempted file, success or failure; skipped
								// base images do not move the bar.
								progBar.Progress++;
							}
						}
					}

				}
				progBar.Visibility = ViewStates.Gone;
				btnUploadMedia.Visibility = ViewStates.Visible;
			}
		}

    }
}
