/*
 * Static helpers for files in the Personal folder and in the public Pictures directory, plus a
 * device identifier. Text writes and deletes retry a failing call up to eleven times. They differ
 * in whether they pause between attempts and whether the last failure is thrown or reported as
 * false. Byte loading and saving work on a directory the caller passes in, not the Personal
 * folder. GetDeviceId falls back through two platform sources before using a fixed string.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Telephony;
using Android.Views;
using Android.Widget;
using System;
using System.IO;
using System.Threading;

namespace RentaTia
{
	public class SaveLoad
	{
		public static void SaveStream (string filename, Stream stream) {
			var documentsPath = Path.Combine (System.Environment.GetFolderPath (System.Environment.SpecialFolder.Personal), filename);
			// An existing file is deleted first, so the new file holds only the stream's contents,
			// copied from the stream's current position.
			if (File.Exists (documentsPath)) {
				File.Delete (documentsPath);
			}

			if (!System.IO.File.Exists (documentsPath)) {
				using (var destStream = System.IO.File.Create (documentsPath)) {
					stream.CopyTo (destStream);
				}
			}
		}

		public static void DeleteVideos() {

			// Only the top level of the Personal folder is scanned. Extensions are compared
			// lowercased, so ".JPG" matches too.
			foreach (string file in Directory.EnumerateFiles(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal))) {
				if (Array.IndexOf(new[] { ".jpg", ".png", ".gif", ".m4v", ".mp3", ".mp4", ".avi" }, Path.GetExtension(file).ToLower()) >= 0)
					File.Delete (file);
			}

		}

		public static bool CheckExists(string filename) {
			var documentsPath = Path.Combine (System.Environment.GetFolderPath (System.Environment.SpecialFolder.Personal), filename);
			if (File.Exists (documentsPath)) {			
				return true;
			}
			return false;
		}

		public static string GetPhotoMainDir() {
			var parentFolder = new Java.IO.File (Android.OS.Environment.GetExternalStoragePublicDirectory (Android.OS.Environment.DirectoryPictures), "");

			return parentFolder.AbsolutePath;
		}

		public static string CreatePhotoDir(int gameId) {
			// The subfolder is named by the game id, so 42 gives Pictures/42. Mkdirs also creates
			// any missing parents.
			var parentFolder = new Java.IO.File (Android.OS.Environment.GetExternalStoragePublicDirectory (Android.OS.Environment.DirectoryPictures), "" + gameId);

			if (!parentFolder.Exists ()) {
				parentFolder.Mkdirs();
			}

			return parentFolder.AbsolutePath;
		}

		public static string GetVideoPath(string filename) {
			return Path.Combine (System.Environment.GetFolderPath (System.Environment.SpecialFolder.Personal), filename);
		}

		public static bool DeleteText(string filename) {
			bool success = false;
			int tryes = 0;
			// Each failure waits 100 ms before the count check, so the loop gives up after the
			// eleventh attempt and returns false. File.Delete does not throw for a missing file,
			// so that case counts as success.
			while(!success) {
				try {
					tryes++;
					File.Delete (Path.Combine (System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), filename));
					success = true;
				}
				catch (Exception) {
					Thread.Sleep(100);
					if (tryes > 10) {
						break;
					}
				}
			}
			return success;
		}

		public static void SaveText(string filename, string text) {
			bool success = false;
			int tryes = 0;
			while(!success) {
				try {
					tryes++;
					File.WriteAllText (System.IO.Path.Combine (System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), filename), text);
					success = true;
				}
				catch (Exception) {
					Thread.Sleep(100);
					if (tryes > 10) {
						// After the eleventh failed attempt the last exception is rethrown to the
						// caller.
						throw;
					}

				}
			}

		}

		public static bool SaveTextUnsafe(string filename, string text) {
			bool success = false;
			int tryes = 0;
			// Works like SaveText but with no pause between attempts, and a final failure returns
			// false instead of throwing.
			while(!success) {
				try {
					tryes++;
					File.WriteAllText (System.IO.Path.Combine (System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), filename), text);
					success = true;
				}
				catch (Exception) {

					if (tryes > 10) {
						break;
					}

				}
			}
			return success;

		}

		public static string LoadText(string filename) {
			// Throws if the file is missing; CheckExists can be used to test for it first.
			return File.ReadAllText (Path.Combine (System.Environment.GetFolderPath (System.Environment.SpecialFolder.Personal), filename));;

		}

		public static byte[] LoadBytes(string gameDir, string fileName) {
			try {
				// Any read failure, a missing file included, gives null rather than an exception.
				return File.ReadAllBytes(Path.Combine(gameDir, fileName));
			}
			catch {

			}
			return null;
		}

		/// <summary>
		/// Unlike the other helpers this is an instance method. It creates gameDir when absent and
		/// overwrites any existing file.
		/// </summary>
		public void SaveBytes(string gameDir, string filename, byte[] bytes) {
			try{
				var documentsPath = System.Environment.GetFolderPath (System.Environment.SpecialFolder.Personal);

				if (!Directory.Exists(gameDir))
				{
				    Directory.CreateDirectory(gameDir);
				}

				File.WriteAllBytes (Path.Combine (gameDir, filename), bytes);
			}
			catch(Exception ex) {
				_ = ex.Message; 
				throw;
			}
			    
		}

		public static string GetDeviceId() {
			TelephonyManager telephonyManager = (TelephonyManager)Android.App.Application.Context.GetSystemService(Android.Content.Context.TelephonyService);
			string id = null;
			try {
				// Reading DeviceId can throw or give null; in either case the Android ID is tried
				// next.
				id = telephonyManager.DeviceId;
			}
			catch(Exception ex) {
				_ = ex.Message;
			}
			if (id == null) {
				try{
					id = Android.Provider.Settings.Secure.GetString (Android.App.Application.Context.ContentResolver, Android.Provider.Settings.Secure.AndroidId);
				}
				catch(Exception ex) {
					_ = ex.Message;
				}
			}

			if(id == null){
				id = "12312312312";
			}
			return id;
		}

	}
}
