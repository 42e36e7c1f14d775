/*
 * Records a video with MediaRecorder into the path given by the starting intent, optionally capped
 * at videoDuration seconds, in a landscape-only screen. OnCreate configures the recorder. The
 * VideoView's surface callbacks give it a preview display, and once the surface size is known they
 * open the default camera and start its preview. Start prepares and starts recording and runs a
 * one-second timer that updates an elapsed-time label. Stop, or the recorder's max-duration event,
 * ends recording and offers OK, which returns a result, or Retry, which deletes the file and
 * reconfigures the recorder.
 */
using Android.App;
using Android.Widget;
using Android.OS;
using Android.Views;
using Android.Media;
using System;
using Android.Graphics;
using Android.Hardware;
using System.Threading;
using Android.Graphics.Drawables;
using Android.Content;
using Android.Runtime;

namespace RentaTia
{
    [Activity(Label = "VideoRecordActivity", ScreenOrientation = Android.Content.PM.ScreenOrientation.Landscape)]
    public class VideoRecordActivity : Activity, Android.Views.ISurfaceHolderCallback, MediaRecorder.IOnInfoListener
    {
        MediaRecorder _mediaRecorder;
        VideoView _videoView;
        ImageView _texturePhoto;
        Android.Hardware.Camera _camera;
        bool _camInitialized;
        RelativeLayout _relLay;
        Button btnOk, btnRetry;
        TextView txtTime;

        ISurfaceHolder _holder;
        /// <summary>
        /// Counts whole seconds since recording started. It is incremented on the timer thread and
        /// shown by ShowTimer.
        /// </summary>
        int _timeElapsed;
        System.Timers.Timer _timer;
        bool _isRecording;

        ImageButton btnTakePicture;
        ImageButton btnStopPicture;

        SurfaceTexture currentSurface = null;
        Android.Content.PM.ScreenOrientation currentOrientation;

        global::Android.Widget.LinearLayout llButtons;

        int nrOfCameras;
        int currentCamera;
        int currentCameraIndex;
        RelativeLayout relPhoto, relFull;
        ImageButton switchCamera;
        ImageButton switchFlash;

        static bool _takingPicture;
        bool flashOn;
        bool hasFlash;
        /// <summary>
        /// Output file for the recording, taken from the fullPhotoPath intent extra.
        /// </summary>
        string fullPhotoPath;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            RequestWindowFeature(WindowFeatures.NoTitle);
            Window.SetFlags(WindowManagerFlags.Fullscreen, WindowManagerFlags.Fullscreen);
            SetContentView(Resource.Layout.VideoRecordActivity);


            _videoView = FindViewById<VideoView>(Resource.Id.videoView);
            _videoView.Holder.AddCallback(this);

            relPhoto = FindViewById<RelativeLayout>(Resource.Id.relPhoto);
            relFull = FindViewById<RelativeLayout>(Resource.Id.relFull);

            btnOk = FindViewById<Button>(Resource.Id.btnOk);
            btnRetry = FindViewById<Button>(Resource.Id.btnRetry);
            txtTime = FindViewById<TextView>(Resource.Id.txtTime);

            btnOk.Text = "OK";
            btnRetry.Text = "Retry";


            btnTakePicture = FindViewById<ImageButton>(Resource.Id.btnTakePicture);
            btnTakePicture.Click += BtnTakePicture_Click;

            btnStopPicture = FindViewById<ImageButton>(Resource.Id.btnStopPicture);
            btnStopPicture.Click += BtnStopPicture_Click;

            btnOk.Click += BtnOk_Click;
            btnRetry.Click += BtnRetry_Click;

            btnStopPicture.Visibility = ViewStates.Gone;

            fullPhotoPath = Intent.GetStringExtra("fullPhotoPath");
            // Seconds. A value of 0, also used when the extra is missing, means no limit.
            maxDuration = Intent.GetIntExtra("videoDuration", 0);


            _mediaRecorder = new MediaRecorder();
            _mediaRecorder.SetOnInfoListener(this);
            InitRecorder();

        }

        /// <summary>
        /// Follows MediaRecorder's required order: sources, then profile, then output file, then
        /// limits. Prepare is left to the start button. With maxDuration 30, the limit becomes
        /// 30000 milliseconds, and reaching it triggers OnInfo.
        /// </summary>
        private void InitRecorder()
        {
            _mediaRecorder.SetAudioSource(AudioSource.Default);
            _mediaRecorder.SetVideoSource(VideoSource.Default);

            var profile = global::Android.Media.CamcorderProfile.Get(CamcorderQuality.High);

            _mediaRecorder.SetProfile(profile);
            _mediaRecorder.SetOutputFile(fullPhotoPath);

            if (maxDuration > 0)
            {
                _mediaRecorder.SetMaxDuration(maxDuration * 1000);
            }
            RunOnUiThread(delegate {
                Thread.Sleep(1000);
            });
        }

        /// <summary>
        /// After Stop the recorder returns to its initial state, so InitRecorder must set it up
        /// again before another Prepare. The camera is also reopened.
        /// </summary>
        private void BtnRetry_Click(object sender, EventArgs e)
        {

            btnTakePicture.Visibility = ViewStates.Visible;
            btnStopPicture.Visibility = ViewStates.Gone;

            btnRetry.Visibility = ViewStates.Gone;
            btnOk.Visibility = ViewStates.Gone;
            txtTime.Visibility = ViewStates.Gone;

            System.IO.File.Delete(fullPhotoPath);

            InitRecorder();
            StartCameraPreview();
        }

        private void BtnOk_Click(object sender, EventArgs e)
        {
            btnOk.Enabled = false;
            SetResult(Result.Ok, Intent);
            Finish();
        }

        /// <summary>
        /// Prepare and Start can throw if the recorder is not correctly configured. The catch
        /// restores the start button and shows a toast instead of switching to recording mode.
        /// </summary>
        private void BtnTakePicture_Click(object sender, EventArgs e)
        {
            try
            {
                _mediaRecorder.Prepare();


                btnTakePicture.Visibility = ViewStates.Gone;
                btnStopPicture.Visibility = ViewStates.Visible;
                _mediaRecorder.Start();
                txtTime.Visibility = ViewStates.Visible;
                _isRecording = true;

                _timer = new System.Timers.Timer()
                {
                    Interval = 1000
                };

                _timeElapsed = 0;

                // Called once immediately so the label shows 0 before the first tick.
                ShowTimer();

                _timer.Elapsed += _timer_Elapsed;
                _timer.Start();
            }
            catch (Exception ee)
            {
                var ff = ee.Message;
                btnTakePicture.Visibility = ViewStates.Visible;
                btnStopPicture.Visibility = ViewStates.Gone;
                Toast.MakeText(this, "The video could not be recorded", ToastLength.Short).Show();
            }
        }

        /// <summary>
        /// Runs on a timer thread, not the UI thread, so ShowTimer posts the label update.
        /// </summary>
        private void _timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            _timeElapsed++;
            ShowTimer();
        }

        /// <summary>
        /// Shows elapsed seconds alone, or with the limit when one is set, for example "12 / 30".
        /// </summary>
        private void ShowTimer()
        {
            RunOnUiThread(delegate ()
            {
                string timeText = "" + _timeElapsed;
                if (maxDuration > 0)
                {
                    timeText += " / " + maxDuration;
                }
                txtTime.Text = timeText;
            });
        }

        /// <summary>
        /// Stops recording and swaps the stop button for OK and Retry. The output file is complete
        /// once Stop returns.
        /// </summary>
        private void BtnStopPicture_Click(object sender, EventArgs e)
        {
            _isRecording = false;
            _mediaRecorder.Stop();
            btnStopPicture.Visibility = ViewStates.Gone;
            btnRetry.Visibility = ViewStates.Visible;
            btnOk.Visibility = ViewStates.Visible;

            _timer.Stop();
        }

        /// <summary>
        /// The holder is stored here, and the camera preview can start only after this callback,
        /// since StartCameraPreview needs _holder.
        /// </summary>
        public void SurfaceChanged(ISurfaceHolder holder, Android.Graphics.Format format, int width, int height)
        {
            _mediaRecorder.SetPreviewDisplay(holder.Surface);
            _holder = holder;
            StartCameraPreview();
        }

        public void SurfaceCreated(ISurfaceHolder holder)
        {
            _mediaRecorder.SetPreviewDisplay(holder.Surface);
            holder = holder;
        }

        /// <summary>
        /// Releases any previous camera and opens the default one, then waits one second before
        /// reading parameters. Focus is chosen the same way as for photos: continuous picture, then
        /// continuous video, then auto. The preview starts only if both the camera and the surface
        /// holder exist.
        /// </summary>
        private void StartCameraPreview()
        {
            _camera?.Release();
            _camera = global::Android.Hardware.Camera.Open();
            Thread.Sleep(1000);
            var parameters = _camera?.GetParameters();
            if (_camera != null && _holder != null)
            {
                if (parameters.SupportedFocusModes.Contains(global::Android.Hardware.Camera.Parameters.FocusModeContinuousPicture))
                {
                    parameters.FocusMode = Android.Hardware.Camera.Parameters.FocusModeContinuousPicture;
                }
                else if (parameters.SupportedFocusModes.Contains(global::Android.Hardware.Camera.Parameters.FocusModeContinuousVideo))
                {
                    parameters.FocusMode = Android.Hardware.Camera.Parameters.FocusModeContinuousVideo;
                }
                else if (parameters.SupportedFocusModes.Contains(Android.Hardware.Camera.Parameters.FocusModeAuto))
                {
                    parameters.FocusMode = Android.Hardware.Camera.Parameters.FocusModeAuto;
                }

                _camera.SetParameters(parameters);

                try
                {
                    _camera.SetPreviewDisplay(_holder);
                }
                catch (System.IO.IOException e)
                {
                    var stackTrace = e.StackTrace;
                }
                _camera.StartPreview();
            }
        }

        /// <summary>
        /// Releasing and clearing the camera means the next StartCameraPreview opens a fresh one.
        /// </summary>
        public void SurfaceDestroyed(ISurfaceHolder holder)
        {
            _camera?.Release();
            _camera = null;
        }

        /// <summary>
        /// Stops the timer if recording ever started and releases the recorder, which cannot be
        /// reused afterwards.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            _timer?.Stop();
            _mediaRecorder.Release();
        }

        int maxDuration;

        /// <summary>
        /// Fires when the duration limit set in InitRecorder is reached. It mirrors the stop
        /// button, with the UI changes posted to the UI thread.
        /// </summary>
        public void OnInfo(MediaRecorder mr, [GeneratedEnum] MediaRecorderInfo what, int extra)
        {
            if (what == MediaRecorderInfo.MaxDurationReached)
            {
                _isRecording = false;
                _timer.Stop();

                RunOnUiThread(delegate () {
                    btnStopPicture.Visibility = ViewStates.Gone;
                    btnRetry.Visibility = ViewStates.Visible;
                    btnOk.Visibility = ViewStates.Visible;
                });

                // Stop and Reset each have their own try, so a failure in Stop still lets Reset
                // return the recorder to its initial state for Retry.
                try
                {
                    _mediaRecorder.Stop();
                }
                catch
                {

                }

                try
                {
                    _mediaRecorder.Reset();
                }
                catch
                {

                }
            }
        }

    }
}
