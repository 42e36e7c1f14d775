/*
 * A custom ImageView that draws a location marker in one of two ways. When the attached Location
 * has an icon that resolves to a file on disk or to a named entry in MainActivity.icons, OnDraw
 * scales that bitmap into the view, centres it and stops. Otherwise it paints a filled circle in
 * CircleColor and lets the base ImageView draw over it. It then writes CircleText centred on top,
 * shrinking the font until the text fits, and overlays a joker image when the location's JokerUsed
 * flag is set.
 */
using System;

using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Views.Animations;
using Android.Util;
using Android.Graphics.Drawables;

using Android.Graphics;
using System.IO;
using System.Linq;
using System.Timers;
using Android.App;
using Android.Media;
using System.Drawing;

namespace RentaTia
{
    public class LocationView : ImageView
    {
        public string CircleText { get; set; }

        /// <summary>
        /// Parsed with System.Drawing.ColorConverter, so it must be a colour name or hex form that
        /// converter accepts; other values raise an exception from OnDraw on the circle path.
        /// </summary>
        public string CircleColor { get; set; }

        public CcLocation Location { get; set; }

        public LocationView(Context context) : base(context)
        {
            Initialize();
        }

        public LocationView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public LocationView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }

        void Initialize()
        {
            
        }
        protected override void OnDraw(Canvas canvas)
        {

            
            // A null text is replaced by "0" and stored back, so the property stays non-null after
            // the first draw.
            if (CircleText == null)
            {
                CircleText = "0";
            }

            var p = new Paint();
            
            p.AntiAlias = true;
            p.FilterBitmap = true;
            p.Dither = true;

            bool haveImage = false;
            Bitmap img = null;

            if (Location != null && !string.IsNullOrEmpty(Location.IconFile)) {

                if (System.IO.File.Exists(Location.IconFile)) {
                    haveImage = true;
                    img = BitmapFactory.DecodeFile (Location.IconFile);
                }
                else {
                    // The resource lookup uses Location.Icon rather than IconFile, strips ".png",
                    // and matches names case-insensitively against MainActivity.icons.
                    string resName = Location.Icon.Replace (".png", "");
                    var found = MainActivity.icons.FirstOrDefault (i => i.Name.ToLower () == resName.ToLower ());
                    if (found != null) {
                        img = BitmapFactory.DecodeResource (MainActivity.Instance.Resources, found.ResourceId);
                        haveImage = true;
                    }
                }
            }

            if (haveImage && img != null) {

                float bmWidth = img.Width;
                float bmHeight = img.Height;
                float viewWidth = canvas.Width;
                float viewHeight = canvas.Height;

                float wRatio = bmWidth / viewWidth;
                float hRatio = bmHeight / viewHeight;

                // Each ratio is bitmap size over view size. If either ratio is under 0.7, both are
                // divided by 0.8, which draws the bitmap at 80% of its fitted size. For example,
                // 50x50 in a 100x100 view gives ratios of 0.625 and a drawn size of 80x80.
                float minRatio = 0.7f;
                float maxRatio = 0.8f;

                if (wRatio < minRatio) {
                    hRatio /= maxRatio;
                    wRatio /= maxRatio;
                } else {
                    if (hRatio < minRatio) {
                        wRatio /= maxRatio;
                        hRatio /= maxRatio;
                    }
                }
                // Dividing by the larger ratio fits both dimensions and keeps the aspect ratio.
                // For example, 200x100 in a 100x100 view becomes 100x50, placed at y 25.
                if (wRatio > hRatio) {
                    bmWidth /= wRatio;	
                    bmHeight /= wRatio;
                }
                else
                {
                    bmWidth /= hRatio;	
                    bmHeight /= hRatio;
                }
                    

                int y = Convert.ToInt32 ((viewHeight - bmHeight) / 2.0f);
                int x = Convert.ToInt32 ((viewWidth - bmWidth) / 2.0f);

                canvas.DrawBitmap (img, 
                                   new Rect (0, 0, img.Width, img.Height), 
                                   new Rect (x, y, Convert.ToInt32 (bmWidth + x), Convert.ToInt32 (bmHeight + y)), 
                                   p);

                // Returning here skips the circle, the text and the joker overlay.
                return;
            }

            p.SetStyle (Paint.Style.Fill);   
            System.Drawing.Color col = (System.Drawing.Color)new System.Drawing.ColorConverter ().ConvertFromString (CircleColor);
            p.Color = Android.Graphics.Color.Argb(col.A, col.R, col.G, col.B); 
            // The radius is half the canvas width minus 5; the canvas height affects only the
            // centre.
            canvas.DrawCircle(canvas.Width/2, canvas.Height/2, canvas.Width/2 - 5, p);

            // The base drawable is painted after the circle and before the text, so it sits
            // between them.
            base.OnDraw(canvas);

            p = new Paint();
            p.SetStyle(Paint.Style.FillAndStroke);
            p.Color = Android.Graphics.Color.Black;
            p.SetTypeface(Typeface.CreateFromAsset(this.Context.Assets, MainActivity.Font));
            // Text starts at half the canvas width and drops one unit at a time until its bounds
            // are no wider than the canvas minus 18 pixels.
            p.TextSize = canvas.Width / 2;

            Rect r = new Rect ();
            p.GetTextBounds (CircleText, 0, CircleText.Length, r);
            while (r.Width () > canvas.Width - 18) {
                p.TextSize = p.TextSize - 1;
                r = new Rect ();
                p.GetTextBounds (CircleText, 0, CircleText.Length, r);
            }
            var textWidth = p.MeasureText(CircleText);
            // The x position centres the measured advance width. The y position puts the baseline
            // half the bounds height below the centre, which roughly centres the glyphs
            // vertically.
            canvas.DrawText(CircleText, canvas.Width/2 - textWidth / 2, canvas.Height/2+r.Height()/2, p);

            if (Location != null && Location.JokerUsed)
            {
                // The joker bitmap is drawn unscaled at the top-left corner.
                canvas.DrawBitmap(BitmapFactory.DecodeResource(Android.App.Application.Context.Resources, Resource.Drawable.joker_wide), 0, 0 , p);
            }
        }
    }
}
