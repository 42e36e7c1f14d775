/*
 * Builds PNG images for balloon overlays. CreateTextBalloon stretches a balloon picture, taken
 * from a resource or a file, so it frames the measured text plus a fixed margin, and reports the
 * resulting size through out parameters. CombineImages decodes two encoded images and scales the
 * background and overlay sizes by a factor derived from screen density. It then draws the overlay
 * into the background at the given position.
 */
using System;
using Android.Graphics;
using System.IO;
using Android.App;

namespace RentaTia
{
    public class TextBalloonCreator
    {
        private int ConvertPixelsToDp(float pixelValue)
        {
            // Divides by display density and truncates toward zero; at density 2, 1080 pixels
            // gives 540.
            return (int)((pixelValue) / Application.Context.Resources.DisplayMetrics.Density);
        }

        public byte[] CombineImages(byte[] imageBackground, byte[] imageTop, double bgWidth, double bgHeight, double topX, double topY, double topWidth, double topHeight) {

            var metrics = Android.App.Application.Context.Resources.DisplayMetrics; 

            var width = ConvertPixelsToDp(metrics.WidthPixels);

            // Density is applied twice to the screen width, so delta comes out near 1/density. At
            // density 2 and 1080 pixels, width is 540, the second conversion gives 270 and delta
            // is 0.5. Only sizes are scaled; topX and topY are used as given.
            double delta = (Convert.ToDouble (ConvertPixelsToDp (width)) / Convert.ToDouble (width));
            bgWidth *= delta;
            bgHeight *= delta;
            topWidth *= delta;
            topHeight *= delta;

            using var image1 =BitmapFactory.DecodeByteArray (imageBackground, 0, imageBackground.Length);
            using var image2 =BitmapFactory.DecodeByteArray (imageTop, 0, imageTop.Length);

            using Bitmap resized = Bitmap.CreateScaledBitmap (image1, Convert.ToInt32 (bgWidth), Convert.ToInt32 (bgHeight), false);
            // The scaled background is copied into a mutable ARGB_8888 bitmap because a Canvas can
            // only draw into a mutable bitmap.
            using var empty = resized.Copy (Bitmap.Config.Argb8888, true);

            Canvas canvas = new Canvas(empty);

            Paint paint = new Paint();
            canvas.DrawBitmap(image2,null,
                new Rect{Top = Convert.ToInt32 (topY), Left = Convert.ToInt32 (topX), Bottom = Convert.ToInt32 (topY + topHeight), Right = Convert.ToInt32 (topX + topWidth)},
                paint);


            MemoryStream stream = new MemoryStream();
            // PNG is lossless, so the quality argument of 80 has no effect.
            empty.Compress (Bitmap.CompressFormat.Png, 80, stream);
			return stream.ToArray();

        }

        public byte[] CreateTextBalloon(string text, int balloonRes, int orientation, int vOffset, out int bWidthO, out int bHeightO, string imgFile = "") 
        {
			Bitmap img; 
			// A balloonRes of -1 selects imgFile instead of a resource.
			if (balloonRes != -1) {
				img = BitmapFactory.DecodeResource (Application.Context.Resources, balloonRes);
			} else {
				img = BitmapFactory.DecodeFile (imgFile);
			}


            // With empty text the balloon is returned at its own size, re-encoded as PNG.
            if (text == "")
            {
                bWidthO = img.Width;
                bHeightO = img.Height;
                using (var balloonOut = new MemoryStream())
                {
                    img.Compress (Bitmap.CompressFormat.Png, 80, balloonOut);
                    var np = balloonOut.ToArray();
                    img.Dispose();
                    return np;
                }
            }

            using (var src = img.Copy (Bitmap.Config.Argb8888, true))
            {
                Canvas canvas = new Canvas(src);

                //Set the attributes for the text paint
                var textPaint = new Paint();
                var textSize = 46.0f;
                textPaint.TextSize = textSize;
                textPaint.Color = Color.Black;
                textPaint.SetStyle(Paint.Style.FillAndStroke);
				textPaint.SetTypeface(Typeface.CreateFromAsset(Android.App.Application.Context.Assets, "bada.otf"));
                textPaint.AntiAlias = true;

                Rect r = new Rect ();
                textPaint.GetTextBounds(text, 0, text.Length, r);

                var textOffset = 50;
                // The output is the text bounds plus a 50 pixel margin on each side. Text
                // measuring 300x40 yields a 400x140 balloon, and that size goes to bWidthO and
                // bHeightO.
                var height = r.Height() + textOffset + textOffset;
                var width = r.Width() + textOffset + textOffset;

                Bitmap.Config conf = Bitmap.Config.Argb8888;

                using (Bitmap empty = Bitmap.CreateBitmap(width, height, conf))
                {

                    bWidthO = width;
                    bHeightO = height;
                    //Draw the stretched balloon and the text onto the new canvas
                    using (var canvas2 = new Canvas (empty))
                    {
                        // The whole balloon image is stretched into the new size. The text
                        // baseline is then placed 50 plus the bounds height from the top, which is
                        // 90 in the example.
                        canvas2.DrawBitmap(img, new Rect(0, 0, img.Width, img.Height), new Rect(0 , 0, width, height), textPaint);
                        canvas2.DrawText(text, textOffset, textOffset + r.Height(), textPaint);
                    }
                    textPaint.Dispose();
                    using (var balloonOut = new MemoryStream())
                    {
                        empty.Compress (Bitmap.CompressFormat.Png, 80, balloonOut);
                        var np = balloonOut.ToArray();
                        img.Dispose();
                        return np;
                    }
                }

            }
        } 
    }
}
