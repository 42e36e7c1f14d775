/*
 * Shows a full-screen camera preview, lets the user take a still photo, and on OK writes two files
 * to paths passed in the starting intent. When the TextureView surface becomes available,
 * InitCamera opens the selected camera, picks preview and picture sizes close to the screen's
 * aspect ratio, and sizes the preview container to match. Tapping the shutter asks the camera for
 * a full JPEG, which OnPictureTaken writes to fullPhotoPath, and also copies the current preview
 * frame into a bitmap for display. OK compresses that bitmap to smallPhotoPath and returns an
 * isPortrait flag. Retry discards the bitmap and restarts the preview.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;
using Android.OS;
using System.IO;
using Android.Hardware;
using System.Linq;
using Android.Util;
using Android.Content.PM;
using Android.Graphics;
using Android;
using Android.Media;
using Android.Graphics.Drawables;
using Android.Content;
using Android.Runtime;

namespace RentaTia
{
    [Activity(Label = "CameraActivity")]
    public class CameraActivity : Activity, TextureView.ISurfaceTextureListener, global::Android.Hardware.Camera.IPictureCallback
    {
        Android.Hardware.Camera _camera;
        TextureView _textureView;
        ImageView _texturePhoto;
        RelativeLayout _relLay;
        Button btnOk, btnRetry;
        Bitmap returnedBitmap;
        ImageButton btnTakePicture;

        /// <summary>
        /// Kept so SwitchCamera_Click can reopen another camera on the same surface without waiting
        /// for a new surface callback.
        /// </summary>
        SurfaceTexture currentSurface = null;
        /// <summary>
        /// Set by InitCamera from the display rotation. It locks the screen orientation while a
        /// photo is shown and decides the isPortrait result.
        /// </summary>
        ScreenOrientation currentOrientation;

        global::Android.Widget.LinearLayout llButtons;

        public CameraActivity()
        {
        }

        int count = 1;

        /// <summary>
        /// Both paths come from intent extras in OnCreate. The small path receives the preview
        /// snapshot and the full path receives the camera's JPEG.
        /// </summary>
        string smallPhotoPath = "";
        string fullPhotoPath = "";

        float lastOffset = -1000f;

        int nrOfCameras;
        /// <summary>
        /// Camera id passed to Camera.Open. It starts at 0 and is cycled modulo nrOfCameras by
        /// SwitchCamera_Click.
        /// </summary>
        int currentCamera;
        int currentCameraIndex;
        RelativeLayout relPhoto, relFull;
        ImageButton switchCamera;
        ImageButton switchFlash;

        /// <summary>
        /// True only when plain auto focus was chosen. Tapping the preview then triggers a one-shot
        /// focus, which the continuous modes do not need.
        /// </summary>
        bool isAutoFocus = false;
        /// <summary>
        /// Updated only by SwitchFlash_Click, so it records the last toggle rather than reading the
        /// camera's current state.
        /// </summary>
        bool flashOn;
        bool hasFlash;

        private void CenterButtons()
        {
            llButtons.SetGravity(GravityFlags.CenterHorizontal);
        }

        private void AlignButtonsRight()
        {
            llButtons.SetGravity(GravityFlags.Right);
        }

        /// <summary>
        /// Chooses the size no wider than wantedWidth that minimises (1.1 - width/wantedWidth) *
        /// |screenRatio - width/height|. The first factor is at least 0.1 and favours larger sizes;
        /// the second favours matching shape. Example with wantedWidth 1280 and ratio 1.778:
        /// 1280x720 scores about 0, 1280x960 scores 0.1*0.444=0.044, and 640x480 scores
        /// 0.6*0.444=0.267, so 1280x720 wins.
        /// </summary>
        private Android.Hardware.Camera.Size GetSize(List<Android.Hardware.Camera.Size> prevSizes, double wantedWidth, double dXyL)
        {
            Android.Hardware.Camera.Size retSize = null;
            double minDiff = 1000;
            foreach (var size in prevSizes.Where(s => s.Width <= wantedWidth).OrderByDescending(s => s.Width))
            {
                double s1 = 1.1 - Convert.ToDouble(size.Width) / wantedWidth;
                double tf = Convert.ToDouble(size.Width) / Convert.ToDouble(size.Height);
                double diff = s1 * Math.Abs(dXyL - tf);
                if (diff < minDiff)
                {
                    retSize = size;
                    minDiff = diff;
                }
            }
            // Every supported size is wider than wantedWidth, so the list's first entry is used as
            // is. An empty list makes First throw, which InitCamera's catch turns into a false
            // result.
            if (retSize == null)
            {
                retSize = prevSizes.First();
            }
            return retSize;
        }

        /// <summary>
        /// Opens currentCamera and configures focus, preview and picture sizes, layout and rotation
        /// in one parameters object, which is applied only at the end. It returns false if any
        /// setup step or starting the preview throws. The caller then stops the camera and finishes
        /// the activity, or tries the next camera.
        /// </summary>
        private bool InitCamera(SurfaceTexture surface)
        {
            try
            {

                currentSurface = surface;
                _camera = Android.Hardware.Camera.Open(currentCamera);

                isAutoFocus = false;

                Android.Hardware.Camera.Parameters parameters = _camera.GetParameters();

                var prevSizes = parameters.SupportedPreviewSizes;
                var pictureSizes = parameters.SupportedPictureSizes;

                Android.Hardware.Camera.Size prevSize = null;
                Android.Hardware.Camera.Size pictureSize = null;

                // relFull must already be measured. A zero height would make the ratio below
                // infinite or undefined.
                double deviceWidth = Convert.ToDouble(relFull.MeasuredWidth);
                double deviceHeight = Convert.ToDouble(relFull.MeasuredHeight);


                Android.Hardware.Camera.CameraInfo info = new Android.Hardware.Camera.CameraInfo();
                Android.Hardware.Camera.GetCameraInfo(currentCamera, info);

                // The ratio is always the long side over the short side, so it is at least 1
                // whatever the current orientation.
                double dWidth = Math.Max(deviceWidth, deviceHeight);
                double dHeight = Math.Min(deviceWidth, deviceHeight);
                double dXyL = dWidth / dHeight;

                int prevSizesCount = prevSizes.Count();
                int pictureSizesCount = parameters.SupportedPictureSizes.Count();
                var ff = parameters.PreviewSize;

                // Focus modes are tried in order of preference: continuous picture, then
                // continuous video, then auto. If none is supported, the camera's default focus
                // mode is kept.
                if (parameters.SupportedFocusModes.Contains(Android.Hardware.Camera.Parameters.FocusModeContinuousPicture))
                {
                    parameters.FocusMode = Android.Hardware.Camera.Parameters.FocusModeContinuousPicture;
                }
                else if (parameters.SupportedFocusModes.Contains(Android.Hardware.Camera.Parameters.FocusModeContinuousVideo))
                {
                    parameters.FocusMode = Android.Hardware.Camera.Parameters.FocusModeContinuousVideo;
                }
                else if (parameters.SupportedFocusModes.Contains(Android.Hardware.Camera.Parameters.FocusModeAuto))
                {
                    isAutoFocus = true;
                    parameters.FocusMode = Android.Hardware.Camera.Parameters.FocusModeAuto;
                }

                // The preview is limited to 1280 pixels wide and the saved picture to 2048, and
                // both are matched to the screen ratio.
                prevSize = GetSize(prevSizes.ToList(), 1280, dXyL);
                pictureSize = GetSize(pictureSizes.ToList(), 2048, dXyL);

                if (prevSize != null)
                {
                    parameters.SetPreviewSize(prevSize.Width, prevSize.Height);
                    parameters.SetPictureSize(pictureSize.Width, pictureSize.Height);

                    double w = Convert.ToDouble(prevSize.Width);
                    double h = Convert.ToDouble(prevSize.Height);
                    double XyL = w / h;

                    RelativeLayout.LayoutParams photoLayoutParams;
                    // This branch runs when the measured width is the long side, meaning
                    // landscape. Example: a 1920x1080 screen (ratio 1.778) with a 1280x960 preview
                    // (1.333) takes the else branch. That gives rpW = 1920*0.75 = 1440 with a left
                    // margin of 240, so the 1440x1080 box keeps the preview's 4:3 shape centred.
                    if (deviceWidth == dWidth)
                    {
                        if (XyL > dXyL)
                        {
                            int rpH = Convert.ToInt32(dHeight * (dXyL / XyL));
                            photoLayoutParams = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.MatchParent, rpH);
                        }
                        else
                        {
                            int rpW = Convert.ToInt32(dWidth * (XyL / dXyL));
                            photoLayoutParams = new RelativeLayout.LayoutParams(rpW, RelativeLayout.LayoutParams.MatchParent);
                            photoLayoutParams.LeftMargin = Convert.ToInt32((dWidth - rpW) / 2);
                        }
                    }
                    else
                    {
                        if (XyL > dXyL)
                        {
                            int rpW = Convert.ToInt32(dHeight * (dXyL / XyL));
                            photoLayoutParams = new RelativeLayout.LayoutParams(rpW, RelativeLayout.LayoutParams.MatchParent);
                            photoLayoutParams.LeftMargin = Convert.ToInt32((dHeight - rpW) / 2);
                        }
                        else
                        {
                            int rpH = Convert.ToInt32(dWidth * (XyL / dXyL));
                            photoLayoutParams = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.MatchParent, rpH);
                        }
                    }
                    // Layout changes are applied on the UI thread through RunOnUiThread.
                    RunOnUiThread(delegate () {
                        relPhoto.LayoutParameters = photoLayoutParams;
                        relPhoto.RequestLayout();
                    });
                }
                // degrees is the display rotation used to compute the JPEG rotation. In portrait
                // it stays 0, so the result equals the sensor's mounted orientation.
                var rotation = WindowManager.DefaultDisplay.Rotation;
                int degrees = 0;
                if (rotation == SurfaceOrientation.Rotation0)
                {
                    currentOrientation = ScreenOrientation.Portrait;
                    _camera.SetDisplayOrientation(90);
                    parameters.Set("orientation", "portrait");
                }
                if (rotation == SurfaceOrientation.Rotation90)
                {
                    currentOrientation = ScreenOrientation.Landscape;
                    if (currentCamera == 0)
                    {
                        degrees = 90;
                    }
                    else
                    {
                        degrees = 270;
                    }
                }
                if (rotation == SurfaceOrientation.Rotation180)
                {
                    currentOrientation = ScreenOrientation.ReversePortrait;
                    degrees = 180;
                }
                if (rotation == SurfaceOrientation.Rotation270)
                {
                    currentOrientation = ScreenOrientation.ReverseLandscape;
                    _camera.SetDisplayOrientation(180);
                    degrees = 270;
                }

                // Adding 360 before the modulo keeps the result in 0 to 359. Example: a sensor at
                // 90 in Rotation90 on camera 0 gives degrees 90 and a result of 0. Camera 1 in the
                // same pose gives (90-270+360)%360 = 180.
                var result = (info.Orientation - degrees + 360) % 360;
                parameters.SetRotation(result);

                if (currentOrientation == ScreenOrientation.Portrait || currentOrientation == ScreenOrientation.ReversePortrait)
                {
                    RunOnUiThread(delegate ()
                    {
                        llButtons.SetGravity(GravityFlags.CenterHorizontal);
                    });
                }
                else
                {
                    RunOnUiThread(delegate ()
                    {
                        llButtons.SetGravity(GravityFlags.Right);
                    });
                }
                // Nothing configured above reaches the camera until this call. If it throws, the
                // catch returns false.
                _camera.SetParameters(parameters);
            }
            catch(Exception ee)
            {
                var gg = ee.Message;
                return false;
            }
            try
            {
                // The preview is attached to the surface only after the parameters are set. A Java
                // IOException here also reports failure.
                _camera.SetPreviewTexture(surface);
                _camera.StartPreview();
            }
            catch (Java.IO.IOException ex)
            {
                Console.WriteLine(ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Exceptions are swallowed, so this can be called even when the camera never opened or was
        /// already released.
        /// </summary>
        private void StopCamera()
        {
            try
            {
                _camera.StopPreview();
                _camera.Release();
            }
            catch (Exception ex)
            {
            }
        }

        #region ISurfaceTextureListener Members

        /// <summary>
        /// Camera setup is driven by the surface becoming available, not by OnCreate. If InitCamera
        /// fails, the user sees a toast and the activity closes.
        /// </summary>
        public void OnSurfaceTextureAvailable(SurfaceTexture surface, int w, int h)
        {
            if (!InitCamera(surface))
            {
                StopCamera();
                Toast.MakeText(this, "The camera could not be opened", ToastLength.Short).Show();
                Finish();
            }
        }

        /// <summary>
        /// Returning true tells the TextureView that it may release the SurfaceTexture itself once
        /// the camera is released.
        /// </summary>
        public bool OnSurfaceTextureDestroyed(SurfaceTexture surface)
        {
            StopCamera();
            return true;
        }

        public void OnSurfaceTextureSizeChanged(SurfaceTexture surface, int width, int height)
        {
        }

        public void OnSurfaceTextureUpdated(SurfaceTexture surface)
        {
        }

        #endregion

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // Marks a capture as in progress, so the static CloseCamera can finish this instance
            // until OK clears the flag.
            _takingPicture = true;

            _instance = this;

            smallPhotoPath = this.Intent.GetStringExtra("smallPhotoPath");
            fullPhotoPath = this.Intent.GetStringExtra("fullPhotoPath");

            nrOfCameras = Android.Hardware.Camera.NumberOfCameras;

            RequestWindowFeature(WindowFeatures.NoTitle);
            Window.SetFlags(WindowManagerFlags.Fullscreen, WindowManagerFlags.Fullscreen);

            SetContentView(Resource.Layout.CameraActivity);

            _textureView = FindViewById<TextureView>(Resource.Id.textureView);
            _textureView.SurfaceTextureListener = this;
            _texturePhoto = FindViewById<ImageView>(Resource.Id.imgPhoto);

            relPhoto = FindViewById<RelativeLayout>(Resource.Id.relPhoto);
            relFull = FindViewById<RelativeLayout>(Resource.Id.relFull);


            btnOk = FindViewById<Button>(Resource.Id.btnOk);
            btnRetry = FindViewById<Button>(Resource.Id.btnRetry);
            btnOk.Text = "OK";
            btnRetry.Text = "Retry";

            btnTakePicture = FindViewById<ImageButton>(Resource.Id.btnTakePicture);
            btnTakePicture.Click += BtnTakePicture_Click;

            llButtons = FindViewById<Android.Widget.LinearLayout>(Resource.Id.llButtons);


            btnOk.Click += BtnOk_Click;
            btnRetry.Click += BtnRetry_Click;

            switchCamera = FindViewById<ImageButton>(Resource.Id.switchCamera);
            switchCamera.Click += SwitchCamera_Click;

            switchFlash = FindViewById<ImageButton>(Resource.Id.switchFlash);
            switchFlash.Click += SwitchFlash_Click;

            // Without a flash feature the flash button is hidden for the whole session.
            hasFlash = Application.Context.PackageManager.HasSystemFeature(PackageManager.FeatureCameraFlash);
            if (!hasFlash)
            {
                switchFlash.Visibility = ViewStates.Gone;
            }

            _textureView.Click += _textureView_Click;
        }

        /// <summary>
        /// On uses torch mode, a continuous light, rather than a flash that fires only at capture.
        /// Any failure is ignored, leaving the previous mode.
        /// </summary>
        private void SetFlash(bool on)
        {
            try
            {
                var parameters = _camera.GetParameters();
                if (on)
                {
                    parameters.FlashMode = Android.Hardware.Camera.Parameters.FlashModeTorch;
                }
                else
                {
                    parameters.FlashMode = Android.Hardware.Camera.Parameters.FlashModeOff;
                }
                _camera.SetParameters(parameters);
            }
            catch
            {

            }
        }


        /// <summary>
        /// Toggles by reading the camera's current flash mode. Off switches to torch, and any other
        /// mode switches to off.
        /// </summary>
        private void SwitchFlash_Click(object sender, EventArgs e)
        {

            try
            {
                var parameters = _camera.GetParameters();
                flashOn = parameters.FlashMode == Android.Hardware.Camera.Parameters.FlashModeOff;
                SetFlash(flashOn);
            }
            catch
            {

            }
        }

        private void _textureView_Click(object sender, EventArgs e)
        {
            if (isAutoFocus)
            {
                _camera.AutoFocus(null);
            }
        }

        /// <summary>
        /// Static so CloseCamera can reach the running activity. It is refreshed in OnCreate and
        /// OnResume.
        /// </summary>
        static CameraActivity _instance;

        /// <summary>
        /// Finishes the current instance only while a capture is in progress. After OK has returned
        /// a result, the call does nothing.
        /// </summary>
        public static void CloseCamera()
        {
            if (_takingPicture && _instance != null)
            {
                try
                {
                    _instance.Finish();
                }
                catch
                {

                }
            }
        }


        static bool _takingPicture;
        protected override void OnResume()
        {
            base.OnResume();

            _instance = this;
        }

        protected override void OnPause()
        {
            base.OnPause();
        }

        /// <summary>
        /// Turns the torch off first, then tries the following camera ids in turn, wrapping to 0.
        /// It stops when one initialises or when the loop is back at the starting id. Example with
        /// two cameras starting at 0: it tries 1, and if that fails it tries 0 and stops whatever
        /// the outcome.
        /// </summary>
        private void SwitchCamera_Click(object sender, EventArgs e)
        {
            if (hasFlash && flashOn)
            {
                SetFlash(false);
            }
            bool camInited = false;
            int origCamera = currentCamera;
            while (!camInited)
            {
                StopCamera();
                currentCamera++;
                if (currentCamera >= nrOfCameras)
                {
                    currentCamera = 0;
                }
                camInited = InitCamera(currentSurface);
                if (currentCamera == origCamera)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Returns to live preview. The camera stopped previewing when the picture was taken, so
        /// StartPreview is called again, and orientation is unlocked to follow the sensor.
        /// </summary>
        private void BtnRetry_Click(object sender, EventArgs e)
        {

            if (returnedBitmap != null)
            {
                try
                {
                    returnedBitmap.Dispose();
                }
                catch
                {

                }
            }

            btnOk.Visibility = ViewStates.Gone;
            btnRetry.Visibility = ViewStates.Gone;
            _texturePhoto.Visibility = ViewStates.Invisible;
            btnTakePicture.Visibility = ViewStates.Visible;
            _camera.StartPreview();

            switchCamera.Visibility = ViewStates.Visible;
            if (!hasFlash)
            {
                switchFlash.Visibility = ViewStates.Gone;
            }
            else
            {
                switchFlash.Visibility = ViewStates.Visible;
            }

            RequestedOrientation = ScreenOrientation.Sensor;
        }

        /// <summary>
        /// Writes the preview snapshot as a JPEG at quality 95 to smallPhotoPath. The activity's
        /// own Intent, with isPortrait added, is returned as the OK result. The full-size file was
        /// already written by OnPictureTaken.
        /// </summary>
        private void BtnOk_Click(object sender, EventArgs e)
        {

            if (hasFlash && flashOn)
            {
                SetFlash(false);
            }

            if (returnedBitmap != null)
            {
                using FileStream writer = new FileStream(smallPhotoPath, FileMode.Create);
                returnedBitmap.Compress(Bitmap.CompressFormat.Jpeg, 95, writer);
                writer.Close();
            }

            if (returnedBitmap != null)
            {
                try
                {
                    returnedBitmap.Dispose();
                }
                catch
                {

                }
            }

            Intent.PutExtra("isPortrait", currentOrientation == ScreenOrientation.Portrait || currentOrientation == ScreenOrientation.ReversePortrait);
            SetResult(Result.Ok, Intent);
            // Clearing the flag before finishing stops a later CloseCamera call from acting on
            // this instance.
            _takingPicture = false;
            this.Finish();
        }

        /// <summary>
        /// TakePicture runs asynchronously and passes the JPEG to OnPictureTaken. The displayed
        /// image is instead copied from the TextureView's current frame at the view's size.
        /// </summary>
        private void BtnTakePicture_Click(object sender, EventArgs e)
        {
            _camera.TakePicture(null, null, this);


            returnedBitmap = Bitmap.CreateBitmap(_textureView.Width, _textureView.Height, Bitmap.Config.Argb8888);
            _textureView.GetBitmap(returnedBitmap);

            _texturePhoto.Visibility = ViewStates.Visible;
            _texturePhoto.SetImageBitmap(returnedBitmap);
            _texturePhoto.RequestLayout();

            btnOk.Visibility = ViewStates.Visible;
            btnRetry.Visibility = ViewStates.Visible;
            btnTakePicture.Visibility = ViewStates.Gone;
            switchCamera.Visibility = ViewStates.Gone;
            switchFlash.Visibility = ViewStates.Gone;

            // Locks the screen to the orientation the photo was taken in while OK or Retry is
            // pending.
            RequestedOrientation = currentOrientation;

        }

        /// <summary>
        /// Receives the full-resolution JPEG bytes from TakePicture and overwrites fullPhotoPath
        /// with them.
        /// </summary>
        public void OnPictureTaken(byte[] data, Android.Hardware.Camera camera)
        {
            System.IO.File.WriteAllBytes(fullPhotoPath, data);
        }
    }
}
