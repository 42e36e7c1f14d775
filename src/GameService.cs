/*
 * Keeps one shared game session running on the device. It fetches or restores the game definition,
 * downloads the game's media, tracks the player's position, and repeatedly posts progress to the
 * game server while pulling back messages and location changes. Construction queues a background
 * loop that runs a send pass and then waits up to TimeBetweenUpdates seconds, unless SendNow or
 * _appRunning cut the wait short. GetGameState is meant to run first so that GameData is set,
 * since the send pass reads GameData, its Settings, Outsiders and Locations without null checks.
 * State changes only set a dirty flag through SaveGameState; SaveGameStateDisk writes the JSON to
 * gamestate.txt, and LoadGameState reads it back on the next start.
 */
using System;
using Android.Widget;
using Android.App;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Android.Locations;
using Android.OS;
using System.Security;
using Android.Content;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Gms.Common.Apis;
using Android.Gms.Location;
using System.Net.Http;
using System.Net.Http.Headers;
using MainActivity = RentaTia.MainActivity;
using Environment = System.Environment;
using Android.Net;
using Android.Media.Effect;
using System.IO;
using ZXing.Mobile;

namespace RentaTia
{
    /// <summary>
    /// Acts as its own Google Play services connection callback, failure listener and fused
    /// location listener, so the client built in GetLocation reports back to this object.
    /// </summary>
    public class GameService : Java.Lang.Object,
        Android.Gms.Common.Apis.GoogleApiClient.IConnectionCallbacks,
        Android.Gms.Common.Apis.GoogleApiClient.IOnConnectionFailedListener,
        Android.Gms.Location.ILocationListener
    {
        /// <summary>
        /// Backing store for Instance. It is created on first read and set back to null when the
        /// send loop exits.
        /// </summary>
        private static GameService _gameService;
        /// <summary>
        /// Non-null only while location is wanted. GetLocation builds and connects it, or
        /// disconnects it and drops it.
        /// </summary>
        private GoogleApiClient mGoogleApiClient;
        /// <summary>
        /// True while the background loop runs. It is set again at the start of each pass and
        /// cleared once the loop exits.
        /// </summary>
        public bool isSendingAnswers = false;
        /// <summary>
        /// Progress bar passed in by GetGameState and advanced per location in DownloadMediaFiles.
        /// It must be set before DownloadMediaFiles runs.
        /// </summary>
        private ProgressBar _progBar;
        /// <summary>
        /// Setting this to true ends the loop's current wait at the next one-second check, so the
        /// next send pass starts within about a second. The loop clears it again.
        /// </summary>
        public bool SendNow = false;
        private Android.Locations.Location _lastLocation;
        /// <summary>
        /// Counts consecutive fixes that land more than 200 metres from LastLocation. Such jumps
        /// are dropped until the fourth one in a row.
        /// </summary>
        private int _nrLocIgnore;
        /// <summary>
        /// Guard so that only one SendAnswers pass runs at a time. It is cleared in that method's
        /// finally block.
        /// </summary>
        private bool isSending = false;
        /// <summary>
        /// The send loop keeps running while this is true. Setting it to false lets the current
        /// pass finish, and then the loop exits.
        /// </summary>
        public bool _appRunning = true;
        private static string _code = "";

        /// <summary>
        /// Signature for listeners that want each accepted location fix.
        /// </summary>
        public delegate void LocationUpdatedHandler(Location location);

        /// <summary>
        /// Raised from OnLocationChanged once a fix passes the jump filter and the mock filter.
        /// </summary>
        public event LocationUpdatedHandler OnLocationUpdated;

        public delegate void CcLocationsUpdatedHandler();

        /// <summary>
        /// Raised only through OnCcLocationChanged.
        /// </summary>
        public event CcLocationsUpdatedHandler OnCcLocationUpdated;

        public delegate void MessagesUpdatedHandler();

        /// <summary>
        /// Raised after a sync pass adds messages whose Id was not known yet.
        /// </summary>
        public event MessagesUpdatedHandler OnMessagesUpdated;

        /// <summary>
        /// Raised after a sync pass replaces a message whose text or title changed, and also by
        /// SendOnUpdated.
        /// </summary>
        public event MessagesUpdatedHandler OnMessagesRenewed;

        private object thisLock = new object();

        /// <summary>
        /// Base address for the media folders (BackgroundImages, EnhanceImages, EnhanceTextImages,
        /// Markers, Icons, videos). It picks one of three roots from the stored serverid; any value
        /// other than 1 or 3, including the default -1, takes the last one.
        /// </summary>
        public static string GamePrefixUrl
        {
            get
            {
                if (ServerId == 1) return @"http://www.gameserver.example/cc2/";
                if (ServerId == 3) return @"http://www.gameserver.example/cityadventuretest/";
                return @"http://www.gameserver.example/cc/";
            }
        }

        /// <summary>
        /// Endpoint for every server post. It follows the same serverid rule as GamePrefixUrl, so
        /// changing serverid switches both together.
        /// </summary>
        private string gameServiceUrl
        {
            get
            {
                if (ServerId == 1) return @"http://www.gameserver.example/cityadventure/DataReceiver.aspx";
                if (ServerId == 3) return @"http://www.gameserver.example/cityadventuretest/DataReceiver.aspx";
                return @"http://www.gameserver.example/cc/DataReceiver.aspx";
            }
        }

        /// <summary>
        /// The whole game: settings, locations with their actions, messages and outsiders. It stays
        /// null until it is loaded from disk or fetched.
        /// </summary>
        public CcGameDefinition GameData { get; set; }

        /// <summary>
        /// Last accepted fix. The jump filter compares new fixes against it, and SendAnswers posts
        /// it as the location update.
        /// </summary>
        public Location LastLocation { get; set; }

        /// <summary>
        /// Dirty flag. SaveGameState sets it, and SaveGameStateDisk clears it only after a
        /// successful write.
        /// </summary>
        private bool thingsChanged = false;

        /// <summary>
        /// Device time of the last message check that got a response.
        /// </summary>
        public DateTime LastConnected { get; set; }

        /// <summary>
        /// Every construction queues its own send loop on the thread pool. So when Instance builds
        /// a new object after the old loop has ended, a new loop starts as well.
        /// </summary>
        public GameService()
        {
            System.Threading.ThreadPool.QueueUserWorkItem((o) =>
            {
                SendAnswersThread();
            });
        }

        /// <summary>
        /// Starts or stops location tracking. Turning it on builds a fresh client only when none is
        /// connected; the client's connect callback, OnConnected, then requests the updates.
        /// </summary>
        public void GetLocation(bool locationEnabled)
        {
            if (locationEnabled)
            {
                // A client that exists but has not finished connecting is replaced too, because
                // only IsConnected is checked.
                if (mGoogleApiClient == null || !mGoogleApiClient.IsConnected)
                {
                    mGoogleApiClient = new GoogleApiClient.Builder(Android.App.Application.Context, this, this)
                        .AddApi(LocationServices.API)
                        .Build();

                    // Connecting is asynchronous; the location request happens later, in
                    // OnConnected.
                    mGoogleApiClient.Connect();
                }
            }
            else
            {
                // Only a connected client is disconnected and dropped; a client still connecting
                // is left as it is.
                if (mGoogleApiClient != null && mGoogleApiClient.IsConnected)
                {
                    mGoogleApiClient.Disconnect();
                    mGoogleApiClient = null;
                }
            }
        }

        /// <summary>
        /// Seconds between send passes. A value of 0, or any failure while reading
        /// GameData.Settings (for example before a game is loaded), gives 10.
        /// </summary>
        public int TimeBetweenUpdates
        {
            get
            {
                try
                {
                    int upd = GameData.Settings.TimeBetweenUpdates;
                    if (upd == 0) upd = 10;
                    return upd;
                }
                catch
                {
                }
                return 10;
            }
        }

        /// <summary>
        /// Runs on a pool thread for the life of the service. Each pass calls SendAnswersSync and
        /// then waits in one-second steps; with TimeBetweenUpdates at 10 and no SendNow, the next
        /// pass starts about ten seconds after the previous call returns.
        /// </summary>
        private void SendAnswersThread()
        {
            while (_appRunning)
            {
                isSendingAnswers = true;
                SendAnswersSync();
                // TimeBetweenUpdates is read again on every step, so a new value from the server
                // changes the wait that is already running.
                for (int i = 0; i < TimeBetweenUpdates; i++)
                {
                    if (_appRunning && !SendNow)
                    {
                        Thread.Sleep(1000);
                    }
                    else
                    {
                        // The flag is cleared here so that one request triggers exactly one early
                        // pass.
                        SendNow = false;
                        break;
                    }
                }
            }
            // Once the loop stops, Instance is cleared, so the next read of Instance builds a new
            // service and with it a new loop.
            isSendingAnswers = false;
            Instance = null;
        }

        /// <summary>
        /// Shared service, created on first read. The setter is how the send loop clears it.
        /// </summary>
        public static GameService Instance
        {
            get
            {
                if (_gameService == null)
                {
                    _gameService = new GameService();
                }

                return _gameService;
            }
            set { _gameService = value; }
        }

        public static int ResellerId
        {
            get
            {
                // Read from the activity's preferences on every access, and -1 when never stored.
                // Every request sends it as Reseller.
                return MainActivity.Instance.preferences.GetInt("resellerid", -1);
            }
        }

        public static int ServerId
        {
            get
            {
                // Read on every access, so SetServerId changes the URLs used by the very next
                // request. It is -1 when unset.
                return MainActivity.Instance.preferences.GetInt("serverid", -1);
            }
        }

        /// <summary>
        /// Called once the client connects. It builds a request whose priority follows the haccgps
        /// preference (1, the default, means high accuracy) and whose interval comes from the game
        /// settings.
        /// </summary>
        public void OnConnected(Bundle connectionHint)
        {
            LocationRequest locationRequest = LocationRequest.Create();

            if (MainActivity.Instance.preferences.GetInt("haccgps", 1) == 1)
            {
                locationRequest.SetPriority(LocationRequest.PriorityHighAccuracy);
            }
            else
            {
                locationRequest.SetPriority(LocationRequest.PriorityBalancedPowerAccuracy);
            }

            // TimeBetweenLocationUpdates is in seconds: a setting of 5 becomes 5000 ms, and 0 or
            // no loaded game gives 10000 ms.
            int milisSeconds = 0;
            if (GameService.Instance.GameData != null)
            {
                milisSeconds = GameService.Instance.GameData.Settings.TimeBetweenLocationUpdates * 1000; 
            }
            if (milisSeconds == 0)
            {
                milisSeconds = 10000;
            }

            locationRequest.SetInterval(milisSeconds);
            // The fastest interval equals the normal one, so fixes arrive no more often than the
            // chosen period.
            locationRequest.SetFastestInterval(milisSeconds);

            // Fixes are delivered to this object through OnLocationChanged.
            LocationServices.FusedLocationApi.RequestLocationUpdates(mGoogleApiClient, locationRequest, this);

            LocationManager lm = (LocationManager)Android.App.Application.Context.GetSystemService(Android.Content.Context.LocationService);

            bool statusOfGPS = lm.IsProviderEnabled(LocationManager.GpsProvider);
        }

        public void OnConnectionFailed(Android.Gms.Common.ConnectionResult result)
        {
        }

        public void OnConnectionSuspended(int cause)
        {
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Lets other code raise OnCcLocationUpdated; nothing happens when no listener is attached.
        /// </summary>
        public void OnCcLocationChanged()
        {
            if (OnCcLocationUpdated != null)
            {
                OnCcLocationUpdated();
            }
        }

        /// <summary>
        /// Filters each fix before accepting it. A fix more than 200 metres from the last accepted
        /// one is dropped unless it is the fourth such jump in a row: three far fixes are ignored,
        /// and the fourth is kept and resets the counter.
        /// </summary>
        public void OnLocationChanged(Android.Locations.Location location)
        {
            // Mock mode is on when the stored mockgps value is 1.
            int mockGps = MainActivity.Instance.preferences.GetInt("mockgps", 0);

            // The first fix is never treated as a jump, since there is nothing to compare it with.
            if (LastLocation != null)
            {
                if (LastLocation.DistanceTo(location) > 200)
                {
                    _nrLocIgnore++;
                    if (_nrLocIgnore <= 3) return;
                    _nrLocIgnore = 0;
                }
                else _nrLocIgnore = 0;
            }

            // In mock mode, fixes that carry an accuracy are dropped, so only fixes without one
            // are accepted. The jump counter has already been updated by this point.
            if (mockGps == 1)
            {
                if (location.HasAccuracy)
                {
                    return;
                }
            }



            // Only fixes that pass both filters become LastLocation and reach the listeners.
            LastLocation = location;

            if (OnLocationUpdated != null)
            {
                OnLocationUpdated(location);
            }
        }

        /// <summary>
        /// Returns the game. If saved state exists with locations, that is used; otherwise a new
        /// game is fetched from the server using the device id and the optional code. Media
        /// downloads run in both cases, and a zero ActionRadius becomes 75. A server error code
        /// returns the server's object without storing it, and any exception leaves GameData null.
        /// </summary>
        public async Task<CcGameDefinition> GetGameState(string deviceId, ProgressBar progBar, string code = "")
        {
            _progBar = progBar;

            // Saved state is read first, so a game in progress is reused instead of being
            // requested again.
            LoadGameState();

            if (GameData == null || GameData.Locations == null)
            {
                try
                {
                    string responseStr = "";
                    CcGameDefinition game = null;
                    // A five-character code carries the server number in its last character. For a
                    // code whose fifth character is 3, SetServerId(3) runs, so gameServiceUrl
                    // points at that server before the request; a non-digit is ignored.
                    if (code.Length == 5)
                    {
                        try
                        {
                            MainActivity.Instance.SetServerId(int.Parse(code.Substring(4,1)));
                        }
                        catch {
                        }
                    }
                    // The language defaults to "en" when the locale cannot be read.
                    string lang = "en";
                    try
                    {
                        lang = MainActivity.Instance.Resources.Configuration.Locale.Language;
                    }
                    catch
                    {
                    }

                    // NewGame request. It is sent as the value of a form field named Message.
                    string message =
                        "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Container><RequestType>NewGame</RequestType><Device>" +
                        deviceId + "</Device><Reseller>" + ResellerId + "</Reseller><Code>" + code + "</Code><Language>" + lang + "</Language></Container>";
                    using (var httpClient = new HttpClient())
                    {
                        httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/xml"));
                        var nameValues = new List<KeyValuePair<string, string>>();
                        nameValues.Add(new KeyValuePair<string, string>("Message", message));


                        var content = new FormUrlEncodedContent(nameValues);
                        // Sent as form-encoded content, whereas SendData posts the raw XML as the
                        // body.
                        var response = await httpClient.PostAsync(gameServiceUrl, content);
                        string responseString = await response.Content.ReadAsStringAsync();
                        responseStr = responseString;

                        // The response body is parsed as JSON, even though the request is XML and
                        // asks for XML.
                        game = Json.Deserialize<CcGameDefinition>(responseString);
                        try
                        {
                            // The message collection is created through the UI thread, and any
                            // failure there is ignored.
                            MainActivity.Instance.RunOnUiThread(() =>
                            {
                                try
                                {
                                    game.Messages = new ObservableCollection<CcMessage>();
                                }
                                catch
                                {
                                }

                            });
                        }
                        catch
                        {
                        }

                        // A non-zero ErrorCode hands the server's object back to the caller
                        // without setting GameData or marking state dirty.
                        if (game.ErrorCode != 0)
                        {
                            return game;
                        }
                        // The server choice from the code is applied again once the response has
                        // no error.
                        if(code.Length == 5)
                        {
                            try
                            {
                                MainActivity.Instance.SetServerId(int.Parse(code.Substring(4,1)));
                            }
                            catch {}
                        }
                        // From this point the new game is the shared state that the send loop
                        // works on.
                        GameData = game;

                        // A game without locations is returned without setting a start location,
                        // downloading media or marking state dirty.
                        if (game.Locations == null) return game;
                        // Marks the first Normal location as the current one.
                        SetInitialLocation();

                        // Media is fetched before the save below, so the stored state includes the
                        // local file paths and the MediaDownloaded result.
                        await DownloadMediaFiles(GameData);

                        //check if the game has an endTime (is time controlled)
                        if (game.Settings.EndTime != DateTime.MinValue)
                        {
                            //get it in local time
                            GameData.Settings.TimeDiff = game.Settings.NowTime - DateTime.Now;
                            // Converts the server's end time to device time using the remaining
                            // duration. If the server says it is now 12:00 and the game ends at
                            // 13:30, the end becomes 90 minutes after the device's current time.
                            DateTime endtime = DateTime.Now + (game.Settings.EndTime - game.Settings.NowTime);
                            MainActivity.Instance.SetHeaderValues(endtime, GameData.Settings.GameName);
                            GameData.Settings.EndTime = endtime;
                        }

                        // Only marks the state dirty; the file is written by SaveGameStateDisk.
                        SaveGameState();
                        try
                        {
                             // Refreshes the locations list; any failure, including a missing
                             // fragment, is ignored.
                             LocationsFragment.Instance.UpdateFragment(false);

                        }
                        catch { }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure in the request, the parsing or the download leaves no game
                    // loaded.
                    GameData = null;
                }
            }
            else
            {
                // A restored game still goes through the download step, which returns at once when
                // MediaDownloaded is already true.
                await DownloadMediaFiles(GameData);
                // The fragment refresh runs on a pool thread, and any failure there is ignored.
                System.Threading.ThreadPool.QueueUserWorkItem((o) =>
                {
                    try
                    {
                        LocationsFragment.Instance.UpdateFragment(false);
                    }
                    catch
                    {
                    }
                });
            }

            // A zero action radius, which includes one missing from the JSON, is replaced with 75.
            if (GameData != null)
            {
                if (GameData.Settings != null)
                {
                    if (GameData.Settings.ActionRadius == 0)
                    {
                        GameData.Settings.ActionRadius = 75;
                    }
                }
            }

            return GameData;
        }

        /// <summary>
        /// Marks the first location of kind Normal as the player's current one. It relies on
        /// Locations being present.
        /// </summary>
        private void SetInitialLocation()
        {
            if (GameData != null)
            {
                var loc = GameData.Locations.Where(l => l.LocationKind == LocationKind.Normal).FirstOrDefault();
                loc.CurrentLocation = true;
            }
        }

        /// <summary>
        /// Restores GameData from gamestate.txt when the file has text. A read or parse failure
        /// leaves GameData as it was.
        /// </summary>
        private void LoadGameState()
        {
            try
            {
                string input = SaveLoad.LoadText("gamestate.txt");
                if (!String.IsNullOrEmpty(input))
                {
                    GameData = Json.Deserialize<CcGameDefinition>(input);
                    // When the saved JSON had no outsiders, an empty collection is set through the
                    // UI thread, so later loops over Outsiders find a collection.
                    MainActivity.Instance.RunOnUiThread(() =>
                    {
                        try
                        {
                            if (GameData.Outsiders == null)
                            {
                                GameData.Outsiders = new ObservableCollection<CcOutsider>();
                            }
                        }
                        catch
                        {
                        }

                    });
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Starts one send pass and always returns true. SendAnswers is not awaited, so this
        /// returns when that pass reaches its first await; the isSending flag keeps a second pass
        /// from overlapping it.
        /// </summary>
        public bool SendAnswersSync()
        {
            try
            {
                {
                    SendAnswers();
                }
            }
            catch
            {
            }

            return true;
        }

        /// <summary>
        /// Relative folder for this game's photos. It needs GameData.Settings to be loaded.
        /// </summary>
        public static string GetPhotoPath()
        {
            return "CC/" + Instance.GameData.Settings.GameId;
        }

        public async void DeleteVideos()
        {
            SaveLoad.DeleteVideos();
        }

        /// <summary>
        /// Reads the sticky battery-changed broadcast, which RegisterReceiver returns when given no
        /// receiver. For example, level 45 on scale 100 gives 45; any failure gives -1.
        /// </summary>
        public int GetBatteryPercentage()
        {
            try
            {
                using (var filter = new IntentFilter(Intent.ActionBatteryChanged))
                {
                    using (var batteryStatus = Android.App.Application.Context.RegisterReceiver(null, filter))
                    {
                        var level = batteryStatus.GetIntExtra("level", -1);
                        var scale = batteryStatus.GetIntExtra("scale", -1);
                        return (int)Math.Floor(level * 100D / scale);
                    }
                }
            }
            catch
            {
                return -1;
            }
        }


        /// <summary>
        /// One sync pass with the server, in this order: a location update, then unsent outsiders,
        /// then each location's finished or tried actions, then a message check whose reply updates
        /// messages, score, timers, locations and game status. Sent flags are set only after a post
        /// succeeds, so items that failed are picked up again on the next pass. The method returns
        /// true in every case, and any error ends the pass silently.
        /// </summary>
        public async Task<bool> SendAnswers()
        {
            try
            {
                // A pass already in progress makes this call do nothing.
                if (!isSending)
                {
                    isSending = true;
                    {
                        // Four templates are read from the app assets on every pass. Their
                        // numbered placeholders are filled by String.Format below, so each
                        // argument order must match its template.
                        string xmlQuestionStr = "";
                        using (StreamReader reader = new StreamReader(Android.App.Application.Context.Assets.Open("SendAction.xml")))
                        {
                            xmlQuestionStr = reader.ReadToEnd();
                        }

                        string xmlPhotoStr = "";
                        using (StreamReader reader = new StreamReader(Android.App.Application.Context.Assets.Open("SendPhoto.xml")))
                        {
                            xmlPhotoStr = reader.ReadToEnd();
                        }

                        string xmlVideoStr = "";
                        using (StreamReader reader = new StreamReader(Android.App.Application.Context.Assets.Open("SendVideo.xml")))
                        {
                            xmlVideoStr = reader.ReadToEnd();
                        }

                        string xmlOutsiderStr = "";
                        using (StreamReader reader = new StreamReader(Android.App.Application.Context.Assets.Open("SendOutsider.xml")))
                        {
                            xmlOutsiderStr = reader.ReadToEnd();
                        }

                        // The location update is sent only for GPS games that have a fix.
                        // Coordinates use en-US formatting, so decimals use a dot whatever the
                        // device locale.
                        if (GameData.Settings.UsesGps && LastLocation != null)
                        {
                            CultureInfo info = new CultureInfo("en-US");
                            var mess = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Container><RequestType>LocationUpdate</RequestType><Lat>" +
                                       LastLocation.Latitude.ToString(info) + "</Lat><Lon>" + LastLocation.Longitude.ToString(info) + "</Lon><Device>" + SaveLoad.GetDeviceId() +
                                       "</Device><Accuracy>" + LastLocation.Accuracy.ToString(info) + "</Accuracy><Reseller>" + ResellerId + "</Reseller></Container>";
                            await SendData(mess);
                        }

                        //send outsiders
                        foreach (var outsider in GameData.Outsiders.Where(o => o.Done && !o.Sent))
                        {
                            // Handles outsiders that are done but not yet sent. Their photo is
                            // attached only when SyncPhotos is 1 and the small image exists;
                            // otherwise an empty string is sent.
                            string photoStr = "";
                            if (GameData.Settings.SyncPhotos == 1)
                            {
                                string photoPath = System.IO.Path.Combine(SaveLoad.CreatePhotoDir(GameData.Settings.GameId), "outsider_" + outsider.Id + "_small.jpg");
                                if (File.Exists(photoPath))
                                {
                                    photoStr = Convert.ToBase64String(File.ReadAllBytes(photoPath));
                                }
                            }



                            // Template arguments in order: game id, Unix time, outsider id, code
                            // given, device, reseller, photo.
                            string xmlString = String.Format(xmlOutsiderStr, new object[]
                                {
                                    GameData.Settings.GameId,
                                    UnixDate(DateTime.Now),
                                    outsider.Id,
                                    outsider.CodeGiven,
                                    SaveLoad.GetDeviceId(),
                                    ResellerId,
                                    photoStr
                                });

                            // Sent is set only when the post succeeds; either way the state is
                            // marked dirty.
                            try
                            {
                                await SendData(xmlString);
                                outsider.Sent = true;
                                SaveGameState();
                            }
                            catch
                            {
                                SaveGameState();
                            }
                        }

                        //Alles sturen wat nog niet gestuurd is

                        foreach (var l in GameData.Locations)
                        {
                            //send all done actions
                            foreach (var action in l.Actions.Where(a => (a.Finished || a.NrTriesUsed > 0) && (!a.Sent || !a.DataSent)))
                            {
                                // Each action here is finished or has used at least one try, and
                                // still lacks Sent or DataSent. It is rebuilt and posted again on
                                // every pass until both flags are set.
                                string xmlString = "";
                                string photoStr = "";

                                // Actions whose Type matches none of these cases are skipped and
                                // stay unsent.
                                switch (action.Type)
                                {
                                    case "Info":
                                    case "Question":
                                        {
                                            // For questions, a typed AnswerGiven takes precedence;
                                            // otherwise the chosen AnswerId is sent as text. Info
                                            // actions send an empty answer with joker set to
                                            // "info".
                                            string answer = "";
                                            string joker = "0";
                                            if (action.Type == "Info")
                                            {
                                                joker = "info";
                                            }
                                            else
                                            {
                                                if (!string.IsNullOrEmpty(action.AnswerGiven))
                                                {
                                                    answer = action.AnswerGiven;
                                                }
                                                else
                                                {
                                                    answer = action.AnswerId + "";

                                                }
                                            }

                                            // A joker used at this location replaces both "0" and
                                            // "info".
                                            if (l.JokerUsed)
                                            {
                                                joker = "joker";
                                            }

                                            // Argument order follows the SendAction template:
                                            // location, action, time, game, joker, answer, device,
                                            // reseller, tries used.
                                            xmlString = String.Format(xmlQuestionStr, new object[]
                                                {
                                                    action.LocationId,
                                                    action.Id,
                                                    UnixDate((DateTime.Now)),
                                                    GameData.Settings.GameId,
                                                    joker,
                                                    answer,
                                                    SaveLoad.GetDeviceId(),
                                                    ResellerId,
                                                    action.NrTriesUsed
                                                });
                                            try
                                            {
                                                await SendData(xmlString);
                                                action.Sent = true;
                                                action.DataSent = true;
                                                SaveGameState();
                                            }
                                            catch
                                            {
                                                // NrRetries counts failed posts. The Photo and Video
                                                // cases stop attaching images once it reaches 6.
                                                action.NrRetries++;
                                                SaveGameState();
                                            }

                                            break;
                                        }
                                    case "Photo":
                                        {
                                            photoStr = "";

                                            // The photo is attached when photos sync or the
                                            // location is a Bonus one, and only while fewer than
                                            // six posts have failed. After that an empty photo is
                                            // sent, so the action can still be marked sent.
                                            if (GameData.Settings.SyncPhotos == 1 || l.LocationKind == LocationKind.Bonus)
                                            {
                                                if (action.NrRetries < 6)
                                                {
                                                    var smallPhotoPath = System.IO.Path.Combine(
                                                        SaveLoad.CreatePhotoDir(GameData.Settings.GameId),
                                                        action.Id + "_small.jpg");

                                                    // An _enhance image, when present, is sent in place
                                                    // of the _small one.
                                                    var photoPath = System.IO.Path.Combine(
                                                        SaveLoad.CreatePhotoDir(GameData.Settings.GameId),
                                                        action.Id + "_enhance.jpg");
                                                    if (File.Exists(photoPath))
                                                    {
                                                        smallPhotoPath = photoPath;
                                                    }


                                                    if (File.Exists(smallPhotoPath))
                                                    {
                                                        photoStr = Convert.ToBase64String(File.ReadAllBytes(smallPhotoPath));
                                                    }
                                                }
                                            }

                                            // TIMEREND or SKIPPED replaces any photo data with
                                            // that marker word.
                                            if (action.AnswerGiven != null && action.AnswerGiven == "TIMEREND")
                                            {
                                                photoStr = "TIMEREND";
                                            }

                                            if (action.AnswerGiven != null && action.AnswerGiven == "SKIPPED")
                                            {
                                                photoStr = "SKIPPED";
                                            }

                                            // Photo template arguments: location, action, time,
                                            // game, photo data or marker, device, reseller, kind.
                                            xmlString = String.Format(xmlPhotoStr, new object[]
                                                {
                                                    action.LocationId,
                                                    action.Id,
                                                    UnixDate((DateTime.Now)),
                                                    GameData.Settings.GameId,
                                                    photoStr,
                                                    SaveLoad.GetDeviceId(),
                                                    ResellerId,
                                                    "Photo"
                                                });

                                            try
                                            {
                                                await SendData(xmlString);
                                                action.Sent = true;
                                                action.DataSent = true;
                                                SaveGameState();
                                            }
                                            catch
                                            {
                                                action.NrRetries++;
                                                SaveGameState();
                                            }

                                            break;
                                        }
                                    case "QRCode":
                                        {
                                            // QR code actions send no image. Only SKIPPED or
                                            // TIMEREND goes into the photo field; otherwise it is
                                            // empty.
                                            if (action.AnswerGiven == "SKIPPED" || action.AnswerGiven == "TIMEREND") photoStr = action.AnswerGiven;
                                            xmlString = String.Format(xmlPhotoStr, new object[]
                                                {
                                                    action.LocationId,
                                                    action.Id,
                                                    UnixDate((DateTime.Now)),
                                                    GameData.Settings.GameId,
                                                    photoStr,
                                                    SaveLoad.GetDeviceId(),
                                                    ResellerId,
                                                    "Photo"
                                                });

                                            try
                                            {
                                                await SendData(xmlString);
                                                action.Sent = true;
                                                action.DataSent = true;
                                                SaveGameState();
                                            }
                                            catch
                                            {
                                                action.NrRetries++;
                                                SaveGameState();
                                            }

                                            break;
                                        }
                                    case "Video":
                                        {
                                            // A video is sent as up to three frame images, named
                                            // with the action id and _1 to _3. The action is
                                            // marked sent only when nrFramesSent reaches 3.
                                            var nrFramesSent = 0;
                                            var sentSomething = false;
                                            for (int i = 1; i <= 3; i++)
                                            {
                                                try
                                                {
                                                    photoStr = "";
                                                    var photoPath = System.IO.Path.Combine(
                                                        SaveLoad.CreatePhotoDir(GameData.Settings.GameId),
                                                        action.Id + "_" + i + ".jpg");

                                                    if (GameData.Settings.SyncPhotos == 1 || l.LocationKind == LocationKind.Bonus)
                                                    {
                                                        if (action.NrRetries < 6)
                                                        {
                                                            if (File.Exists(photoPath))
                                                            {
                                                                photoStr = Convert.ToBase64String(File.ReadAllBytes(photoPath));
                                                            }
                                                            else
                                                            {
                                                                // A missing frame counts as sent and is skipped, but
                                                                // only after an earlier frame in this pass went
                                                                // through. If the first frame is missing, an empty
                                                                // frame is posted instead.
                                                                if (sentSomething)
                                                                {
                                                                    nrFramesSent++;
                                                                    continue;
                                                                }
                                                            }
                                                        }
                                                    }

                                                    if (action.AnswerGiven != null && action.AnswerGiven == "TIMEREND")
                                                    {
                                                        photoStr = "TIMEREND";
                                                    }

                                                    if (action.AnswerGiven != null && action.AnswerGiven == "SKIPPED")
                                                    {
                                                        photoStr = "SKIPPED";
                                                    }
                                                    // Same photo template as above, with the kind set to
                                                    // VideoFrame.
                                                    xmlString = String.Format(xmlPhotoStr, new object[]
                                                        {
                                                        action.LocationId,
                                                        action.Id,
                                                        UnixDate((DateTime.Now)),
                                                        GameData.Settings.GameId,
                                                        photoStr,
                                                        SaveLoad.GetDeviceId(),
                                                        ResellerId,
                                                        "VideoFrame"
                                                        });


                                                    try
                                                    {
                                                        await SendData(xmlString);
                                                        nrFramesSent++;
                                                        // With photo sync on, each uploaded frame file is
                                                        // deleted.
                                                        if (GameData.Settings.SyncPhotos == 1)
                                                        {
                                                            System.IO.File.Delete(photoPath);
                                                        }
                                                        SaveGameState();
                                                        sentSomething = true;

                                                        continue;
                                                    }
                                                    catch
                                                    {
                                                        // A failed frame increments NrRetries and moves on,
                                                        // so that pass cannot reach three frames.
                                                        action.NrRetries++;
                                                        SaveGameState();
                                                        continue;
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                }
                                            }

                                            // The total of three includes frames skipped as
                                            // missing.
                                            if (nrFramesSent == 3)
                                            {
                                                action.Sent = true;
                                                action.DataSent = true;
                                                SaveGameState();
                                            }

                                            break;
                                        }
                                }
                            }
                        }

                        //Get messages                                            
                        {
                            // Team name and icon are XML-escaped; an empty icon is sent as
                            // "sherlock2".
                            var teamName = string.IsNullOrEmpty(GameData.Settings.ChosenName) ? "" : SecurityElement.Escape(GameData.Settings.ChosenName);
                            var teamIcon = string.IsNullOrEmpty(GameData.Settings.ChosenIcon) ? "sherlock2" : SecurityElement.Escape(GameData.Settings.ChosenIcon);
                            // LastMessageDate is the server's NowTime from the previous check. The
                            // battery level is sent along as well.
                            var message = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Container><RequestType>CheckMessages</RequestType><gameID>" + GameData.Settings.GameId +
                                          "</gameID><Device>" + SaveLoad.GetDeviceId() + "</Device><Reseller>" + ResellerId + "</Reseller><LastMessageDate>" + GameData.Settings.LastMessageDate
                                          + "</LastMessageDate><TeamName>" + teamName + "</TeamName><TeamIcon>" + teamIcon + "</TeamIcon><Battery>" + GetBatteryPercentage() + "</Battery></Container>";
                            // An exception here or during parsing ends the pass before any of the
                            // updates below.
                            string responseStr = await SendData(message);
                            LastConnected = DateTime.Now;

                            CcMessagesContainer container = Json.Deserialize<CcMessagesContainer>(responseStr);
                            List<CcMessage> msgs = container.Messages;
                            // TimeDiff is server time minus device time at the moment the reply is
                            // handled.
                            GameData.Settings.TimeDiff = container.NowTime - DateTime.Now;
                            if (container.EndTime != DateTime.MinValue)
                            {
                                // Same remaining-duration conversion as in GetGameState.
                                DateTime endtime = DateTime.Now + (container.EndTime - container.NowTime);
                                MainActivity.Instance.SetHeaderValues(endtime, GameData.Settings.GameName);
                                GameData.Settings.EndTime = endtime;
                            }

                            GameData.Settings.Score = container.OwnScore;

                            bool newMsgs = false;
                            bool updatedMsgs = false;
                            // Messages with unknown Ids are appended, and Alert messages are also
                            // shown. Known messages are replaced when their text or title differs,
                            // which moves them to the end of the collection.
                            foreach (var msg in msgs)
                            {
                                if (!GameData.Messages.Any(m => m.Id == msg.Id))
                                {
                                    GameData.Messages.Add(msg);
                                    newMsgs = true;
                                    if (msg.MessageType == "Alert")
                                    {
                                        MainActivity.Instance.ShowAlert(msg.MessageText);
                                    }
                                }
                                else
                                {
                                    var currentMsg = GameData.Messages.First(m => m.Id == msg.Id);
                                    if (currentMsg.MessageText != msg.MessageText || currentMsg.MessageTitle != msg.MessageTitle)
                                    {
                                        GameData.Messages.Remove(currentMsg);
                                        GameData.Messages.Add(msg);
                                        updatedMsgs = true;
                                    }
                                }
                            }

                            // Once the server reports this device as an outsider, the icon
                            // switches to the outsider silhouette, the name becomes "Outsider",
                            // and the player's own map marker is removed. The icon check means
                            // this happens only once.
                            if (container.IsOutsider)
                            {
                                int outsiderIcon = Resource.Drawable.sherlock_silhouette2;
                                if (GameData.Settings.ChosenIconResource != outsiderIcon)
                                {
                                    GameData.Settings.ChosenIconResource = outsiderIcon;
                                    GameData.Settings.ChosenName = "Outsider";
                                    try
                                    {
                                        MainActivity.Instance.map.RemoveOwnMarker();

                                    }
                                    catch
                                    {
                                    }
                                }
                            }

                            var locsUpdated = new List<string>();                          
                            if (container.ExtraLocations != null)
                            {
                                // Extra locations update the name, icon, visibility and
                                // coordinates of known locations, or are added when unknown. An
                                // icon change also sets IconChanged and a local file path.
                                foreach (var xLoc in container.ExtraLocations)
                                {
                                    var updLoc = false;
                                    if(xLoc.Id.StartsWith("outsider"))
                                    {
                                        // For an id such as outsider plus a suffix, the outsider
                                        // whose Id equals that suffix gets the full id as its
                                        // LocationId.
                                        var outsider = GameData.Outsiders.FirstOrDefault(o => o.Id == xLoc.Id.Replace("outsider", ""));
                                        if(outsider != null)
                                        {
                                            outsider.LocationId =xLoc.Id;
                                        }
                                    }

                                    var loc = GameData.Locations.FirstOrDefault(l => l.Id == xLoc.Id);
                                    if (loc != null)
                                    {
                                        if (loc.Name != xLoc.Name)
                                        {
                                            updLoc = true;
                                            loc.Name = xLoc.Name;
                                        }

                                        if (loc.Icon != xLoc.Icon)
                                        {
                                            updLoc = true;
                                            loc.IconChanged = true;
                                            loc.Icon = xLoc.Icon;
                                            loc.IconFile = SaveLoad.GetVideoPath(xLoc.Icon);
                                        }

                                        if (loc.Visible != xLoc.Visible)
                                        {
                                            updLoc = true;
                                            loc.Visible = xLoc.Visible;
                                        }

                                        if (loc.Lat != xLoc.Lat)
                                        {
                                            updLoc = true;
                                            loc.Lat = xLoc.Lat;
                                        }

                                        if (loc.Lon != xLoc.Lon)
                                        {
                                            updLoc = true;
                                            loc.Lon = xLoc.Lon;
                                        }
                                        if (updLoc)
                                        {
                                            locsUpdated.Add(loc.Id);
                                        }
                                    }
                                    else
                                    {
                                        // New locations get a local icon path, but the icon file
                                        // itself is not downloaded here.
                                        xLoc.IconFile = SaveLoad.GetVideoPath(xLoc.Icon);
                                        GameData.Locations.Add(xLoc);
                                        updLoc = true;
                                        locsUpdated.Add(xLoc.Id);
                                    }
                                }
                            }

                            // Status updates set visibility. A latitude or longitude of 0 means
                            // keep the current value: Lat 0 with Lon 4.5 moves only the longitude.
                            foreach (var locUpd in container.LocationStatuses)
                            {
                                var updateMarker = false;
                                var loc = GameData.Locations.FirstOrDefault(l => l.Id == locUpd.Id);
                                if (loc != null)
                                {
                                    // A marker refresh is needed when visibility changes or when a
                                    // non-zero coordinate differs from the stored one.
                                    if (loc.Visible != locUpd.Visible || ((locUpd.Lat != 0) && (locUpd.Lat != loc.Lat)) || ((locUpd.Lon != 0) && (locUpd.Lon != loc.Lon)))
                                    {
                                        updateMarker = true;
                                    }
                                    loc.Visible = locUpd.Visible;
                                    if (locUpd.Lat != 0)
                                    {
                                        loc.Lat = locUpd.Lat;
                                    }
                                    if (locUpd.Lon != 0)
                                    {
                                        loc.Lon = locUpd.Lon;
                                    }

                                    if (updateMarker)
                                    {
                                        locsUpdated.Add(loc.Id);
                                    }
                                }
                            }

                            // Map markers and the location list are refreshed on the UI thread,
                            // only for the changed ids and only when the locations fragment
                            // exists.
                            if (locsUpdated.Any())
                            {
                                try
                                {
                                    if (MainActivity.Instance.locations != null)
                                    {
                                        MainActivity.Instance.RunOnUiThread(() =>
                                        {
                                            try
                                            {
                                                MainActivity.Instance.map.UpdateMap(locsUpdated);
                                                MainActivity.Instance.locations.UpdateFragment(false);
                                            }
                                            catch
                                            {
                                            }

                                        });
                                    }
                                }
                                catch (Exception ex)
                                {
                                }
                            }

                            // The server sets the interval for the waits that follow; a 0 falls
                            // back to 10 in TimeBetweenUpdates.
                            GameData.Settings.TimeBetweenUpdates = container.TimeBetweenUpdates;
                            // Stored so that the next check sends this server time as
                            // LastMessageDate.
                            GameData.Settings.LastMessageDate = container.NowTime;

                            // When both apply, Renewed fires before Updated.
                            if (updatedMsgs && OnMessagesRenewed != null)
                            {
                                OnMessagesRenewed();
                            }

                            if (newMsgs && OnMessagesUpdated != null)
                            {
                                OnMessagesUpdated();
                            }

                            SaveGameState();

                            // Game status 0 or 3 makes the activity reset the game. The state has
                            // already been marked dirty by then.
                            if (container.GameStatus == 0 || container.GameStatus == 3)
                            {
                                MainActivity.Instance.ResetGame();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
            finally
            {
                // Released on every exit, including errors, so the next pass can run.
                isSending = false;
            }

            return true;
        }

        /// <summary>
        /// Lets callers raise OnMessagesRenewed; nothing happens without listeners.
        /// </summary>
        public void SendOnUpdated()
        {
            if (OnMessagesRenewed != null)
            {
                OnMessagesRenewed();
            }
        }

        /// <summary>
        /// True only when the Wi-Fi network info reports that it is connected.
        /// </summary>
        public bool IsConnectedViaWifi()
        {
            var connMgr = (ConnectivityManager)Android.App.Application.Context.GetSystemService(Android.Content.Context.ConnectivityService);
            var wifi = connMgr.GetNetworkInfo(ConnectivityType.Wifi);
            return wifi.IsConnected;
        }

        /// <summary>
        /// Seconds since the Unix epoch. ToLocalTime treats the unspecified-kind 1970-01-01 as UTC
        /// and shifts it to local time, so subtracting it from a local time such as DateTime.Now
        /// gives UTC-based seconds, rounded to a whole number.
        /// </summary>
        private long UnixDate(DateTime date)
        {
            TimeSpan t = date - (new DateTime(1970, 1, 1).ToLocalTime());

            return Convert.ToInt64(t.TotalSeconds);
        }


        /// <summary>
        /// Reverse conversion: adds the seconds to 1970-01-01 treated as UTC and returns the result
        /// in local time.
        /// </summary>
        private DateTime UnixDate(long seconds)
        {
            DateTime dt = new DateTime(1970, 1, 1);
            dt = dt.AddSeconds(seconds).ToLocalTime();
            return dt;
        }

        /// <summary>
        /// Downloads all the media a game needs, giving each file up to four tries: header and main
        /// backgrounds, photo-enhance and text images, player icons, location icons and action
        /// videos. Failures are collected into DownloadReport. MediaDownloaded becomes true only
        /// when every action video succeeded, and once it is true later calls return at once.
        /// </summary>
        private async Task DownloadMediaFiles(CcGameDefinition game)
        {
            if (game.Settings.MediaDownloaded) return;

            var nrLocs = game.Locations.Count;
            var curLocNr = 1;

            // Progress runs from 1 up to the location count plus one, advancing after each
            // location.
            _progBar.Progress = 1;
            _progBar.Max = game.Locations.Count;

            bool allDownloaded = true;

            string dlReport = "";

            bool downloaded = true;

            if (!String.IsNullOrEmpty(game.Settings.BackgroundHeaderImage))
            {
                // Retry pattern used throughout: while fewer than 3 retries have been used, a
                // failed attempt tries again. So one file gets at most four attempts before a line
                // is added to the report.
                bool retry = true;
                int nrRetries = 0;
                while (retry)
                {
                    try
                    {
                        downloaded = false;
                        string clUrlIc = GamePrefixUrl + "BackgroundImages/" +
                                         game.Settings.BackgroundHeaderImage;

                        string phIcPath = SaveLoad.GetVideoPath(game.Settings.BackgroundHeaderImage);
                        string phIcFileName = game.Settings.BackgroundHeaderImage;
                        // Each attempt uses its own client with a 20-second timeout.
                        using var clientIc = new HttpClient()
                        {
                            Timeout = new TimeSpan(0,00,20)
                        };
                        using var streamIc = await clientIc.GetStreamAsync(clUrlIc);

                        // SaveStream is given the bare file name, while the setting stores the
                        // full path returned by GetVideoPath.
                        SaveLoad.SaveStream(phIcFileName, streamIc);
                        game.Settings.BackgroundHeaderImageFile = phIcPath;
                        downloaded = true;
                        SaveGameState();
                    }
                    catch (Exception ex)
                    {
                    }

                    if (!downloaded && nrRetries < 3)
                    {
                        nrRetries++;
                        retry = true;
                    }
                    else
                    {
                        retry = false;
                        if (!downloaded)
                        {
                            // The report gets one line per file that still failed after all its
                            // attempts.
                            dlReport += "Error downloading Background : " + game.Settings.BackgroundHeaderImage + Environment.NewLine;
                        }
                    }
                }
            }

            if (!String.IsNullOrEmpty(game.Settings.BackgroundImage))
            {
                bool retry = true;
                int nrRetries = 0;
                while (retry)
                {
                    try
                    {
                        downloaded = false;
                        string clUrlIc = GamePrefixUrl + "BackgroundImages/" +
                                         game.Settings.BackgroundImage;

                        // The GetVideoPath result goes into the setting and the bare name goes to
                        // SaveStream, the same as for the header image.
                        string phIcFileName = SaveLoad.GetVideoPath(game.Settings.BackgroundImage);
                        string phIcPath = game.Settings.BackgroundImage;
                        using var clientIc = new HttpClient()
                        {
                            Timeout = new TimeSpan(0, 0, 20)
                        };
                        using var streamIc = await clientIc.GetStreamAsync(clUrlIc);

                        SaveLoad.SaveStream(phIcPath, streamIc);
                        game.Settings.BackgroundImageFile = phIcFileName;
                        downloaded = true;
                        SaveGameState();
                    }
                    catch (Exception ex)
                    {
                    }

                    if (!downloaded && nrRetries < 3)
                    {
                        nrRetries++;
                        retry = true;
                    }
                    else
                    {
                        retry = false;
                        if (!downloaded)
                        {
                            dlReport += "Error downloading Background : " + game.Settings.BackgroundImage + Environment.NewLine;
                        }
                    }
                }
            }


            // The lists of local paths are rebuilt on every call, with one entry per image that
            // downloaded or already existed.
            game.Settings.PhotoEnhanceImagesFiles = new List<string>();
            if (game.Settings.PhotoEnhanceImages != null)
            {
                foreach (string phIc in game.Settings.PhotoEnhanceImages)
                {
                    string phIcFileName = "";
                    string phIcPath = phIc;
                    downloaded = true;
                    bool retry = true;
                    int nrRetries = 0;
                    while (retry)
                    {
                        try
                        {
                            downloaded = false;
                            string clUrlIc = GamePrefixUrl + "EnhanceImages/" + phIcPath;

                            phIcFileName = SaveLoad.GetVideoPath(phIcPath);
                            // Only the last path segment names the local file, so a file already
                            // saved under that name is not fetched again.
                            string filename = phIcPath.Split('/').Last();
                            if (!SaveLoad.CheckExists(filename))
                            {
                                using var clientIc = new HttpClient()
                                {
                                    Timeout = new TimeSpan(0, 0, 20)
                                };
                                using var streamIc = await clientIc.GetStreamAsync(clUrlIc);

                                SaveLoad.SaveStream(filename, streamIc);
                            }
                            // A path is added only on success, so this list can be shorter than
                            // the source list.
                            game.Settings.PhotoEnhanceImagesFiles.Add(phIcFileName);
                            downloaded = true;
                            SaveGameState();
                        }
                        catch (Exception ex)
                        {
                            string message = ex.Message;
                        }

                        if (!downloaded && nrRetries < 3)
                        {
                            nrRetries++;
                            retry = true;
                        }
                        else
                        {
                            retry = false;
                            if (!downloaded)
                            {
                                dlReport += "Error downloading Enhance Image : " + phIcPath + Environment.NewLine;
                            }
                        }
                    }
                }
            }

            game.Settings.PhotoEnhanceTextImagesFiles = new List<string>();
            if (game.Settings.PhotoEnhanceTextImages != null)
            {
                foreach (string phIc in game.Settings.PhotoEnhanceTextImages)
                {
                    string phIcPath = phIc;
                    downloaded = true;
                    bool retry = true;
                    int nrRetries = 0;
                    while (retry)
                    {
                        try
                        {
                            downloaded = false;
                            string clUrlIc = GamePrefixUrl + "EnhanceTextImages/" + phIcPath;
                            string phIcFileName = SaveLoad.GetVideoPath(phIcPath);
                            // Same last-segment naming and skip-if-present rule as for enhance
                            // images.
                            string filename = phIcPath.Split('/').Last();
                            if (!SaveLoad.CheckExists(filename))
                            {
                                using var clientIc = new HttpClient()
                                {
                                    Timeout = new TimeSpan(0, 0, 20)
                                };
                                using var streamIc = await clientIc.GetStreamAsync(clUrlIc);

                                SaveLoad.SaveStream(filename, streamIc);
                            }
                            game.Settings.PhotoEnhanceTextImagesFiles.Add(phIcFileName);
                            downloaded = true;
                            SaveGameState();
                        }
                        catch (Exception ex)
                        {
                            string message = ex.Message;
                        }

                        if (!downloaded && nrRetries < 3)
                        {
                            nrRetries++;
                            retry = true;
                        }
                        else
                        {
                            retry = false;
                            if (!downloaded)
                            {
                                dlReport += "Error downloading Enhance Image : " + phIcPath + Environment.NewLine;
                            }
                        }
                    }
                }
            }

            // Player icons are fetched from Markers as the name plus .png; empty names are
            // skipped. PlayerIcons must not be null here.
            foreach (var pIc in game.Settings.PlayerIcons)
            {
                string phIcPath = pIc;
                int nrRetries = 0;
                try
                {
                    if (!string.IsNullOrEmpty(phIcPath))
                    {
                        downloaded = true;
                        bool retry = true;
                        while (retry)
                        {
                            try
                            {
                                downloaded = false;
                                string phIcFileName = phIcPath + ".png";
                                String clUrlIc = GamePrefixUrl + "Markers/" + phIcFileName;

                                SaveGameState();
                                if (!SaveLoad.CheckExists(phIcFileName))
                                {
                                    using var clientIc = new HttpClient()
                                    {
                                        Timeout = new TimeSpan(0, 0, 20)
                                    };
                                    using var streamIc = await clientIc.GetStreamAsync(clUrlIc);

                                    SaveLoad.SaveStream(phIcFileName, streamIc);
                                }

                                downloaded = true;
                            }
                            catch (Exception ex)
                            {
                                string error = ex.Message;
                            }

                            if (!downloaded && nrRetries < 3)
                            {
                                nrRetries++;
                                retry = true;
                            }
                            else
                            {
                                retry = false;
                                if (!downloaded)
                                {
                                    // This report line does not name which icon failed.
                                    dlReport += "Error downloading Icon(s) " + Environment.NewLine;
                                }
                            }
                        }
                    }
                }
                catch
                {
                }
            }

            foreach (var loc in game.Locations)
            {
                int nrRetries = 0;
                try
                {
                    if (!string.IsNullOrEmpty(loc.Icon))
                    {
                        downloaded = true;
                        bool retry = true;
                        while (retry)
                        {
                            try
                            {
                                downloaded = false;
                                String clUrlIc = GamePrefixUrl + "Icons/" + loc.Icon;

                                // IconFile is set before the download, so it points at the
                                // expected file even if the download fails.
                                loc.IconFile = SaveLoad.GetVideoPath(loc.Icon);
                                SaveGameState();
                                if (!SaveLoad.CheckExists(loc.Icon))
                                {
                                    using var clientIc = new HttpClient()
                                    {
                                        Timeout = new TimeSpan(0, 0, 20)
                                    };
                                    using var streamIc = await clientIc.GetStreamAsync(clUrlIc);

                                    SaveLoad.SaveStream(loc.Icon, streamIc);
                                }
                                downloaded = true;
                            }
                            catch (Exception ex)
                            {
                                string error = ex.Message;
                            }

                            if (!downloaded && nrRetries < 3)
                            {
                                nrRetries++;
                                retry = true;
                            }
                            else
                            {
                                retry = false;
                                if (!downloaded)
                                {
                                    dlReport += "Error downloading Loc " + loc.Id + " , Icon : " + loc.Icon + Environment.NewLine;
                                }
                            }
                        }
                    }
                }
                catch
                {
                }



                foreach (CcAction action in loc.Actions)
                {
                    bool retry = true;
                    downloaded = true;
                    nrRetries = 0;
                    while (retry)
                    {
                        try
                        {
                            // Only actions whose video has a MediaUrl download anything. With
                            // OnlineMedia set, the remote URL is stored as the file and counts as
                            // downloaded.
                            if (action.Video != null && !String.IsNullOrEmpty(action.Video.MediaUrl))
                            {
                                string vidUrl = GamePrefixUrl + "videos/" + action.Video.MediaUrl;

                                if (game.Settings.OnlineMedia)
                                {
                                    action.Video.File = vidUrl;
                                }
                                else
                                {
                                    downloaded = false;
                                    action.Video.File = SaveLoad.GetVideoPath(action.Video.MediaUrl);

                                    // A file already stored under the MediaUrl name is not
                                    // downloaded again, but still counts as downloaded.
                                    if (!SaveLoad.CheckExists(action.Video.MediaUrl))
                                    {
                                        using var client = new HttpClient()
                                        {
                                            Timeout = new TimeSpan(0, 0, 20)
                                        };
                                        using var stream = await client.GetStreamAsync(vidUrl);

                                        SaveLoad.SaveStream(action.Video.MediaUrl, stream);
                                    }

                                    downloaded = true;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            string error = ex.Message;
                        }

                        if (!downloaded && nrRetries < 3)
                        {
                            nrRetries++;
                            retry = true;
                        }
                        else
                        {
                            retry = false;
                            if (!downloaded)
                            {
                                dlReport += "Error downloading Loc " + loc.Id + " , MediaFile : " + action.Video.MediaUrl + Environment.NewLine;
                            }
                        }
                    }
                    // Only action video results feed allDownloaded. Failed images and icons appear
                    // in the report but leave the flag true.
                    allDownloaded &= downloaded;
                }

                curLocNr++;

                // Short pause after each location, before the bar advances.
                System.Threading.Thread.Sleep(100);

                _progBar.Progress = curLocNr;
            }

            // The report is stored even when everything succeeded, in which case it is an empty
            // string.
            game.Settings.MediaDownloaded = allDownloaded;
            game.Settings.DownloadReport = dlReport;
            SaveGameState();
        }

        /// <summary>
        /// Asks the Android media scanner to index a single file so it is added to the media store;
        /// any error is ignored.
        /// </summary>
        public void RefreshMedia(string filePath)
        {
            try
            {
                Android.Media.MediaScannerConnection.ScanFile(Android.App.Application.Context,
                    new string[] { filePath }, null, null);
            }
            catch
            {
            }

        }

        /// <summary>
        /// Writes GameData as JSON to gamestate.txt only when it is marked dirty, and returns
        /// whether it saved. Empty JSON, or a game without locations, is not written. A failed
        /// write is retried after 100 ms, up to four attempts in all, and the dirty flag is cleared
        /// only on success.
        /// </summary>
        public bool SaveGameStateDisk()
        {
            if (!thingsChanged) return false;
            if (GameData == null) return false;

            string json = Json.Serialize<CcGameDefinition>(GameData);
            if (json == "" || GameData.Locations == null || GameData.Locations.Count() == 0) return false;

            bool saved = false;
            bool retry = true;
            var nrTries = 0;
            while (retry)
            {
                try
                {
                    saved = SaveLoad.SaveTextUnsafe("gamestate.txt", json);

                    if (!saved) nrTries++;
                    else
                    {
                        retry = false;
                        break;
                    }
                }
                catch (Exception ex)
                {
                    nrTries++;
                }
                // nrTries counts failures; because the check is less than or equal to 3, the
                // fourth failure stops the loop.
                if (!saved && nrTries <= 3)
                {
                    Thread.Sleep(100);
                    retry = true;
                }
                else
                {
                    retry = false;
                }
            }

            if (saved) thingsChanged = false;
            return saved;
        }

        /// <summary>
        /// Marks the state for the next SaveGameStateDisk call; nothing is written here.
        /// </summary>
        public void SaveGameState()
        {
            thingsChanged = true;
        }

        /// <summary>
        /// Posts the raw XML string to gameServiceUrl and returns the response body. The HTTP
        /// status is not checked, so only transport failures throw from here.
        /// </summary>
        private async Task<string> SendData(string data)
        {
            using (var httpClient = new HttpClient())
            {
                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/xml"));
                var content = new StringContent(data);
                var response = await httpClient.PostAsync(gameServiceUrl, content);
                return await response.Content.ReadAsStringAsync();
            }
        }
    }
}
