/*
 * Shows one game location's next pending action as a fragment. OnCreate reads the "locid" and
 * "qrcode" extras, finds the matching location in the GameService game data and calls
 * UpdateLocation. UpdateLocation takes the unfinished actions in Order, skips conditional ones
 * that don't match the last answer, and swaps the right fragment into fragment_container. When no
 * action is left it marks the location Done, applies the visibility rules and closes. A timed
 * location runs a background countdown, started from OnResume, which force-finishes the location
 * at TimeEnd. QuestionFragment only inflates a fixed layout.
 */
using System;
using System.Linq;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Graphics.Drawables;
using Newtonsoft.Json;
using System.Threading;
using Android.Media;

using Android.Hardware;

namespace RentaTia
{
    /// <summary>
    /// The manifest locks the activity to portrait, but UpdateLocation switches
    /// RequestedOrientation to landscape while a Video action is shown.
    /// </summary>
    [Activity(Label = "ActionActivity", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class ActionActivity : Activity
    {
        /// <summary>
        /// Set in OnCreate and never cleared here, so Instance returns the most recently created
        /// ActionActivity.
        /// </summary>
        private static ActionActivity _instance;
        /// <summary>
        /// Stays null when no "locid" extra is given or no location has that Id; StartTimer and
        /// CheckSetVisible need it to be set.
        /// </summary>
        private CcLocation _location;
        /// <summary>
        /// The code passed in by the caller; UpdateLocation compares it exactly with the location's
        /// QrCode.
        /// </summary>
        private String _qrcode;
        /// <summary>
        /// The fragment last committed to fragment_container; it is disposed just before the next
        /// one replaces it.
        /// </summary>
        private Android.App.Fragment _oldFragment;
        /// <summary>
        /// Set once by StartTimer and not reset, so each activity instance runs at most one
        /// countdown loop.
        /// </summary>
        private bool timerRunning;
        public static ActionActivity Instance { get { return _instance; } }
        public static Context Context { get; set; }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // Any exception during setup, including a location lookup when no game data is loaded,
            // ends in a short toast and closes the activity.
            try
            {
                ActionActivity.Context = this;
                _instance = this;
                ActionBar.SetDisplayShowTitleEnabled(false);
                ActionBar.SetDisplayShowHomeEnabled(true);
                ActionBar.SetIcon(Resource.Drawable.abs);

                ActionBar.SetHomeButtonEnabled(true);

                // Uses the header image file from the game settings when game data is loaded and
                // the path is non-empty, otherwise the bundled header resource.
                if (GameService.Instance.GameData != null && !String.IsNullOrEmpty(GameService.Instance.GameData.Settings.BackgroundHeaderImageFile))
                {
                    ActionBar.SetBackgroundDrawable(new BitmapDrawable(BitmapFactory.DecodeFile(GameService.Instance.GameData.Settings.BackgroundHeaderImageFile)));
                }
                else
                {
                    ActionBar.SetBackgroundDrawable(new BitmapDrawable(BitmapFactory.DecodeResource(Android.App.Application.Context.Resources, Resource.Drawable.HeaderBackGammel)));
                }

                SetContentView(Resource.Layout.ActivityAction);

                string locationId = Intent.GetStringExtra("locid");
                string qrcode = "";
                try
                {
                    // GetStringExtra gives null when the extra is absent; UpdateLocation treats
                    // null and empty alike as "no code scanned".
                    qrcode = Intent.GetStringExtra("qrcode");
                }
                catch { }
                _qrcode = qrcode;
                this.Window.SetFlags(Android.Views.WindowManagerFlags.Fullscreen, Android.Views.WindowManagerFlags.Fullscreen);
                
                // Without a location id nothing is loaded, so no fragment is shown and the timer
                // never starts.
                if (!String.IsNullOrEmpty(locationId))
                {
                    var parentButton = FindViewById<Button>(Resource.Id.location_parent_button);
                    _location = GameService.Instance.GameData.Locations.FirstOrDefault(l => l.Id == locationId);
                    UpdateLocation();
                }

                var backgroundLayout = FindViewById<LinearLayout>(Resource.Id.location_description);
                if(GameService.Instance.GameData != null && !String.IsNullOrEmpty(GameService.Instance.GameData.Settings.BackgroundImageFile))
                {
                    backgroundLayout.Background = new BitmapDrawable(BitmapFactory.DecodeFile(GameService.Instance.GameData.Settings.BackgroundImageFile));
                }
            }
            catch(Exception ex)
            {
                var msg = ex.Message;
                Toast.MakeText(this, "This location could not be opened", ToastLength.Short).Show();
                Finish();
            }
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            // Always call the superclass first.
            base.OnSaveInstanceState(outState);
        }

        protected override void OnResume()
        {
            // The countdown only restarts after TimerFragment has set TimeStarted; before that,
            // UpdateLocation shows the timer screen instead. The timerRunning guard keeps repeated
            // resumes from starting a second loop.
            base.OnResume();
            //if timer, need to start timer
            if (_location != null && _location.AvailableTime > 0)
            {
                if (_location.TimeStarted.HasValue)
                {
                    this.StartTimer();
                }
            }
        }

        /// <summary>
        /// Contains no await: it queues the countdown on a thread-pool thread and returns at once.
        /// All view changes are posted back with RunOnUiThread.
        /// </summary>
        public async void StartTimer()
        {
            if (timerRunning) return;
            timerRunning = true;
            ThreadPool.QueueUserWorkItem((o) => {
                // The view is looked up once and reused for every tick of the loop.
                var locTime = FindViewById<TextView>(Resource.Id.timeView);

                RunOnUiThread(() =>
                {
                    try
                    {
                        locTime.SetTypeface(Android.Graphics.Typeface.CreateFromAsset(Android.App.Application.Context.Assets, MainActivity.Font),TypefaceStyle.Normal);
                        locTime.SetTextSize(Android.Util.ComplexUnitType.Dip, 30);
                    } catch { }
                }
                );
                
                // Polls every 100 ms until the clock passes TimeEnd. timeLeft is a new local each
                // pass, so each posted lambda shows its own value. The format shows only minutes
                // and seconds, so 1:05:30 left displays as 05:30.
                while (DateTime.Now <= _location.TimeEnd)
                {
                    var timeLeft = _location.TimeEnd - DateTime.Now;
                    RunOnUiThread(() => {
                        try
                        {                      
                             locTime.Text = string.Format("{0:mm\\:ss}", timeLeft);
                        } catch { }
                    });
                    Thread.Sleep(100);
                }
                // At time-out every open action is closed. An empty answer is marked "TIMEREND" so
                // it can be told apart from a real answer.
                foreach(var a in _location.Actions)
                {
                    if(!a.Finished)
                    {
                        a.Finished = true;
                        if(String.IsNullOrEmpty(a.AnswerGiven))
                        {
                            a.AnswerGiven = "TIMEREND";
                        }
                    }
                }
                // The alarm sounds only when this timeout first completes the location, not when
                // it was already Done.
                if (!_location.Done)
                {
                    _location.Done = true;
                    MainActivity.Instance.SoundAlarm();
                }
                // Runs on the worker thread: apply visibility rules, save, notify listeners, close
                // any open camera, then close this screen.
                CheckSetVisible();
                GameService.Instance.SaveGameState();
                GameService.Instance.SendOnUpdated();
                CameraActivity.CloseCamera();
                Finish();
            }, null);
        }

        private void CheckSetActiveVisible()
        {
            if (!String.IsNullOrEmpty(_location.LocsVisible))
            {
                string[] stringList = _location.LocsVisible.Split(',');
                for (int i = 0; i < stringList.Length; i++)
                {
                    string locVis = stringList[i];
                    if (locVis.StartsWith("@"))
                    {
                        var loc = GameService.Instance.GameData.Locations.FirstOrDefault(l => l.Id == locVis.Replace("@", ""));
                        if (loc != null)
                        {
                            loc.Visible = true;
                        }
                    }
                }
                GameService.Instance.SaveGameState();
                GameService.Instance.SendOnUpdated();
            }
        }
        /// <summary>
        /// Each comma-separated LocsVisible entry shows a location, or hides it when prefixed "!".
        /// For "3,!5", location 3 is shown and 5 hidden. This branch notifies but doesn't save;
        /// callers save afterwards. With no list and FixedOrder on, the current-location marker
        /// moves instead. OnCcLocationChanged runs in every case.
        /// </summary>
        public void CheckSetVisible()
        {
            if (!String.IsNullOrEmpty(_location.LocsVisible))
            {
                string[] stringList = _location.LocsVisible.Split(',');
                for (int i = 0; i < stringList.Length; i++) {
                    string locVis = stringList[i];
                    bool visibility = true;
                    if(locVis.StartsWith("!"))
                    {
                        visibility = false;
                    }

                    // Any entry containing the letter o, in either case, applies to every location
                    // whose Id starts with "outsider" instead of to a single Id, and also sets
                    // TimeBetweenUpdates to 5.
                    if(locVis.ToLower().Contains("o"))
                    {
                        var locs = GameService.Instance.GameData.Locations.Where(l => l.Id.StartsWith("outsider"));
                        foreach (var loc in locs)
                        {
                            loc.Visible = visibility;
                        }

                        GameService.Instance.GameData.Settings.TimeBetweenUpdates = 5;
                    }
                    else
                    {
                        var loc = GameService.Instance.GameData.Locations.FirstOrDefault(l => l.Id == locVis.Replace("!", ""));
                        if (loc != null)
                        {
                            loc.Visible = visibility;
                        }
                    }
                }
                GameService.Instance.SendOnUpdated();
            }
            else if (GameService.Instance.GameData.Settings.FixedOrder)
            {
                // Clears the marker on all NoMark locations first, so at most one ends up current:
                // the first one, in list order, that is not Done.
                var locs = GameService.Instance.GameData.Locations.Where(l => l.LocationKind == LocationKind.NoMark);
                foreach(var loc in locs)
                {
                    loc.CurrentLocation = false;
                }
                var currLoc = GameService.Instance.GameData.Locations.FirstOrDefault(l => l.Done == false && l.LocationKind == LocationKind.NoMark);
                if(currLoc != null)
                {
                    currLoc.CurrentLocation = true;
                }
                GameService.Instance.SaveGameState();
            }

            GameService.Instance.OnCcLocationChanged();
        }

        public async void UpdateLocation()
        {
            var loc = _location;
            if (loc != null)
            {
                // Visited is saved only on the first open, so reopening doesn't rewrite the state.
                if (!_location.Visited)
                {
                    _location.Visited = true;
                    GameService.Instance.SaveGameState();
                }

                if (!String.IsNullOrEmpty(_qrcode))
                {
                    // A scanned code finishes the location's QRCode action only on an exact match
                    // with QrCode; a wrong code leaves it open for TakeQrFragment.
                    var qrAction = _location.Actions.FirstOrDefault(a => a.Type == "QRCode");
                    if (qrAction != null)
                    {
                        if (_location.QrCode == _qrcode)
                        {
                            qrAction.Finished = true;
                            GameService.Instance.SaveGameState();
                        }
                    }
                }

                // Starts the game clock locally when there has been no server contact for over 5
                // minutes and no EndTime is set yet. With Duration 90 at 14:00, EndTime becomes
                // 15:30 and the header shows it.
                if(GameService.Instance.LastConnected == DateTime.MinValue || (DateTime.Now - GameService.Instance.LastConnected).TotalMinutes > 5)
                {
                    //save new time 
                    if (GameService.Instance.GameData != null && GameService.Instance.GameData.Settings != null && GameService.Instance.GameData.Settings.Duration > 0 && GameService.Instance.GameData.Settings.EndTime == DateTime.MinValue)
                    {
                        DateTime endTime = DateTime.Now.AddMinutes(GameService.Instance.GameData.Settings.Duration);
                        MainActivity.Instance.SetHeaderValues(endTime, GameService.Instance.GameData.Settings.GameName);
                        GameService.Instance.GameData.Settings.EndTime = endTime;
                    }
                }
                

                // Actions are walked in Order; the first unfinished one is the candidate to show.
                var allActions = loc.Actions.OrderBy(a => a.Order).ToList();
                var action = allActions.FirstOrDefault(a => !a.Finished);

                // Relies on Alltid sorting below the conditional ShowType values. Conditional
                // actions that don't match LastQuestionRight are marked finished and skipped. With
                // a false last answer and [LastQRight, Alltid], the first is skipped and the
                // second shown. If none match, action ends null.
                if (action != null && action.ShowType > ShowQuestion.Alltid)
                {
                    bool check = false;
                    loc.IsConditional = true;
                    do
                    {
                        if (loc.LastQuestionRight)
                        {
                            if (action.ShowType == ShowQuestion.LastQRight || action.ShowType == ShowQuestion.Alltid)
                            {
                                check = true;
                            }
                        }
                        else
                        {
                            if (action.ShowType == ShowQuestion.LastQFalse || action.ShowType == ShowQuestion.Alltid)
                            {
                                check = true;
                            }
                        }

                        if (!check)
                        {
                            action.Finished = true;
                            action = allActions.FirstOrDefault(a => !a.Finished);
                            if (action == null)
                            {
                                break;
                            }
                        }
                    } while (!check);
                    
                }

                // Reopening a Done location shows its last finished Info action again, limited to
                // those matching the last answer when the location is conditional. Because
                // loc.Done is part of each filter, a location that is not yet Done gets null here
                // and is completed below.
                if(action == null)
                {
                    //check if last action have show condition
                    if (loc.IsConditional)
                    {
                        if (loc.LastQuestionRight)
                        {
                            action = allActions.LastOrDefault(a => a.Finished && a.Type == "Info" && loc.Done && (a.ShowType == ShowQuestion.LastQRight || a.ShowType == ShowQuestion.Alltid)); //show last info for this location   
                        }
                        else
                        {
                            action = allActions.LastOrDefault(a => a.Finished && a.Type == "Info" && loc.Done && (a.ShowType == ShowQuestion.LastQFalse || a.ShowType == ShowQuestion.Alltid)); //show last info for this location                            
                        }
                    }
                    else
                    {
                        action = allActions.LastOrDefault(a => a.Finished && a.Type == "Info" && loc.Done); //show last info for this location
                    }                   
                }

                if (action != null)
                {
                    var layout = FindViewById<LinearLayout>(Resource.Id.fragment_container);
                    var locView = FindViewById<LocationView>(Resource.Id.location_view);
                    var nameView = FindViewById<TextView>(Resource.Id.location_name);
                    //get alternative id to show if set in server
                    locView.CircleText = string.IsNullOrEmpty(loc.IdAlt) ? loc.Id : loc.IdAlt;
                    locView.CircleColor = loc.Color;

                    locView.Location = loc;
                    RunOnUiThread(() => {
                        try
                        {
                            nameView.SetTypeface(Android.Graphics.Typeface.CreateFromAsset(Android.App.Application.Context.Assets, MainActivity.Font), TypefaceStyle.Normal);
                            nameView.SetTextSize(Android.Util.ComplexUnitType.Dip, 20);

                            // A name of "_" or an empty name hides the name view entirely.
                            if(!String.IsNullOrEmpty(loc.Name) && loc.Name != "_")
                            {
                                nameView.Text = loc.Name;
                            }else
                            {
                                nameView.Visibility = ViewStates.Gone;
                            }
                        } catch { }
                    });
                    try
                    {
                        layout.RemoveAllViewsInLayout();
                    }
                    catch
                    {
                        //threading issue
                    }

                    Android.App.Fragment fragment = null;

                    // A timed location that hasn't started shows TimerFragment in place of any
                    // action, and CheckSetActiveVisible is not run yet.
                    if (loc.AvailableTime > 0 && !loc.TimeStarted.HasValue)
                    {
                        fragment = new TimerFragment(loc);
                    }
                    else
                    {
                        // Equal counts mean no action is finished yet, e.g. 3 == 3, so this is the
                        // location's first action.
                        if (allActions.Count == allActions.Where(a => !a.Finished).Count())
                        {
                            //if first action need to check if visible have to be updated
                            CheckSetActiveVisible();
                        }

        
                        if (action.Type == "Question")
                        {
                            if (action.IsHtml)
                            {
                                if(action.Title.StartsWith("http://"))
                                {
                                    fragment = new WebFragment(action);
                                }
                                else
                                {
                                    fragment = new HtmlFragment(action);
                                }
                                
                            }
                            else
                            {
                                fragment = new QuestionInfoFragment(action,loc);
                            }


                        }
                        if(action.Type == "Info")
                        {
                            if (action.IsHtml)
                            {
                                if (action.Title.StartsWith("http://"))
                                {
                                    fragment = new WebFragment(action);
                                }
                                else
                                {
                                    fragment = new HtmlFragment(action);
                                }
                            }
                            else
                            {
                                fragment = new QuestionInfoFragment(action,loc);
                            }
                        }
                        if (action.Type == "Photo")
                        {
                            fragment = new TakePhotoFragment(action);
                        }
                        // This else pairs only with the Video check, so every non-video action
                        // puts the screen back in portrait.
                        if (action.Type == "Video")
                        {
                            RequestedOrientation = Android.Content.PM.ScreenOrientation.Landscape;
                            fragment = new TakeVideoFragment(action);
                        }
                        else
                        {
                            RequestedOrientation = Android.Content.PM.ScreenOrientation.Portrait;
                        }
                        if (action.Type == "QRCode")
                        {
                            fragment = new TakeQrFragment(loc,action);
                        }
                    }

                    // Disposes the previous fragment before the new one replaces it, so only the
                    // current one is kept in _oldFragment.
                    if (_oldFragment != null)
                    {
                        _oldFragment.Dispose();
                    }
                    _oldFragment = fragment;
                    var transaction = FragmentManager.BeginTransaction();
                    transaction.Replace(Resource.Id.fragment_container, fragment);
                    // Commits even if the activity state was already saved, instead of throwing.
                    transaction.CommitAllowingStateLoss();
                }
                else
                {
                    //all actions done, close
                    loc.Done = true;
                    // Visibility rules run after Done is set; the save that follows also stores
                    // the changes made by CheckSetVisible.
                    CheckSetVisible();
                    GameService.Instance.SaveGameState();
                    this.Finish();
                }
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                // Handled here and true is returned; any other menu item goes to the base class.
                case Android.Resource.Id.Home:
                    // app icon in action bar clicked; go home
                    Finish();
                    return true;
                default:
                    return base.OnOptionsItemSelected(item);
            }
        }
       
    }
    
    /// <summary>
    /// Inflates the QuestionTest layout with attachToRoot false, because the fragment manager adds
    /// the view to its container.
    /// </summary>
    public class QuestionFragment : Android.App.Fragment
    {
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.QuestionTest, container, false);
        }
    }
}
