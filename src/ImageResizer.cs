/*
 * Shrinks a photo file into JPEG bytes plus a portrait flag. ResizeImage first reads only the
 * image bounds into a BitmapFactory.Options and picks a target size from them. It then hands the
 * same Options object to LoadScaledDownBitmapForDisplayAsync, which asks CalculateInSampleSize for
 * a power-of-two subsampling factor and does the real decode from a stream. The decoded bitmap is
 * rotated by its EXIF orientation tag and compressed. The Options instance is state shared across
 * these calls, so the bounds read must come before the scaled decode.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.Graphics;
using Java.Util;

namespace RentaTia
{
    public class ImageResizeOutput
    {
        /// <summary>
        /// JPEG bytes, at quality 70, of the resized and rotated image.
        /// </summary>
        public byte[] Image { get; set; }

        /// <summary>
        /// True when the EXIF tag is a 90 or 270 degree rotation, or when an unrotated image is
        /// taller than wide.
        /// </summary>
        public bool isPortrait { get; set; }

    }

    public class ImageResizer
    {
        public async Task<ImageResizeOutput> ResizeImage(string imageFile)
        {
            var output = new ImageResizeOutput();
            BitmapFactory.Options options = new BitmapFactory.Options
            {
                InJustDecodeBounds = true
            };

            // With InJustDecodeBounds set, the decode fills only OutWidth and OutHeight and yields
            // no pixels, so this using block wraps a null bitmap.
            using (BitmapFactory.DecodeFile(imageFile, options))
            {
                var ratio = Convert.ToDouble(options.OutHeight) / Convert.ToDouble(options.OutWidth);
                // Target width is 1024 for portrait or square images and 768 for landscape, and
                // the height follows the aspect ratio. For 4000x3000 the ratio is 0.75, reqWidth
                // 768 and reqHeight 576.
                double newHeight = 1024;
                if (options.OutWidth > options.OutHeight)
                {
                    newHeight = 768;
                }
                Android.Media.ExifInterface exif = new Android.Media.ExifInterface(imageFile);
                int rotation = exif.GetAttributeInt(Android.Media.ExifInterface.TagOrientation, Android.Media.ExifInterface.OrientationNormal);

                int reqWidth = Convert.ToInt32(newHeight);
                int reqHeight = Convert.ToInt32(newHeight * ratio);

                Bitmap bmp = null;

                using (FileStream ins = new FileStream(imageFile, FileMode.Open))
                {
                    // For the 4000x3000 example this decodes at sample size 4 to 1000x750.
                    var res = LoadScaledDownBitmapForDisplayAsync(ins, options, reqWidth, reqHeight);
                    output.isPortrait = false;
                    try
                    {
                        var mtx = new Matrix();
                        if (rotation == Android.Media.ExifInterface.OrientationRotate180)
                        { //landscape

                            mtx.PostRotate(180);
                            bmp = Bitmap.CreateBitmap(res, 0, 0, res.Width, res.Height, mtx, false);
                        }
                        else if (rotation == Android.Media.ExifInterface.OrientationRotate90)
                        { //portrait
                            output.isPortrait = true;
                            mtx.PostRotate(90);
                            bmp = Bitmap.CreateBitmap(res, 0, 0, res.Width, res.Height, mtx, false);
                        }
                        else if (rotation == Android.Media.ExifInterface.OrientationRotate270)
                        { // portrait
                            output.isPortrait = true;
                            mtx.PostRotate(270);
                            bmp = Bitmap.CreateBitmap(res, 0, 0, res.Width, res.Height, mtx, false);
                        }
                        else
                        {
                            // Other tag values get no rotation. They only count as portrait when
                            // the tag is at most OrientationNormal and the pixels are taller than
                            // wide.
                            if (rotation <= Android.Media.ExifInterface.OrientationNormal && res.Height > res.Width)
                            { //portrait
                                output.isPortrait = true;
                            }
                            bmp = Bitmap.CreateBitmap(res, 0, 0, res.Width, res.Height);
                        }
                    }
                    catch (Exception ex)
                    {
                        _ = ex.Message;
                        throw;
                    }
                    // CreateBitmap without a matrix can hand back the source object itself, so res
                    // is recycled only when a distinct bitmap was produced.
                    if (bmp != res) res.Recycle();
                }

				var outStream = new MemoryStream ();
				bmp.Compress (Bitmap.CompressFormat.Jpeg, 70, outStream);
                output.Image = outStream.ToArray(); 
                try {
                    // A failure to recycle is ignored because the JPEG bytes have already been
                    // copied out.
                    bmp.Recycle ();
                }
                catch {

                }

            }
                
            return output; 

        }


        public Bitmap LoadScaledDownBitmapForDisplayAsync(System.IO.Stream res, BitmapFactory.Options options, int reqWidth, int reqHeight)
        {
            // Expects options to still hold OutWidth and OutHeight from a bounds-only decode, then
            // switches that same object to a full decode.
            options.InSampleSize = CalculateInSampleSize(options, reqWidth, reqHeight);
            options.InJustDecodeBounds = false;

            return BitmapFactory.DecodeStream(res, null, options);
        }


        /// <summary>
        /// Returns 1 when the image fits both limits. Otherwise it doubles until either half
        /// dimension divided by the factor no longer exceeds its limit. For 4000x3000 against
        /// 768x576 the halves are 2000 and 1500; at 2 both 1000 and 750 still exceed the limits, at
        /// 4 the value 375 does not, so the result is 4.
        /// </summary>
        public int CalculateInSampleSize(BitmapFactory.Options options, int reqWidth, int reqHeight)
        {
            float height = options.OutHeight;
            float width = options.OutWidth;

            double inSampleSize = 1D;

            if (height > reqHeight || width > reqWidth)
            {
                var halfHeight = (int)(height / 2);
                var halfWidth = (int)(width / 2);

                do
                {
                    inSampleSize *= 2;
                } while (halfHeight / inSampleSize > reqHeight
                    && halfWidth / inSampleSize > reqWidth);
            }

            return (int)inSampleSize;
        }
    }
}
