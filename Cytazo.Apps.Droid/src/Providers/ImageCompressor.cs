/*
 * Prepares a profile photo for upload. It reads the image, turns it upright from its EXIF
 * orientation, halves both sides and re-encodes it as JPEG at quality 50. The result comes back as
 * bytes. It also copies a stream into the Pictures folder under the source file's name and then
 * deletes the source file. Both public methods do their work inside Task.Run, so decoding and file
 * I/O run off the caller's thread.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Android.Graphics;
using Android.Media;
using Cytazo.Apps.Interfaces;

[assembly: Xamarin.Forms.Dependency(typeof(Cytazo.Apps.Droid.Providers.ImageCompressor))]
namespace Cytazo.Apps.Droid.Providers
{
    public class ImageCompressor : IImageCompressor
    {
        /// <summary>
        /// Rotation is applied before halving. A 4000x3000 file tagged Rotate90 becomes 3000x4000
        /// and then 1500x2000. Odd sizes round down, so a width of 4001 gives 2000.
        /// </summary>
        public async Task<byte[]> CompressProfileAvatar(string path)
        {
            byte[] image = null;

            image = await Task.Run(async () =>
            {

                Bitmap bitmap = null;

                // A null result means no rotation is needed or the EXIF data could not be read.
                // The raw bytes are then decoded unchanged.
                var rotation = GetRotation(path);

                if (rotation != null)
                {
                    bitmap = await RotateImage(path, rotation.Value);

                }
                else
                {
                    var data = File.ReadAllBytes(path);
                    bitmap = await BitmapFactory.DecodeByteArrayAsync(data, 0, data.Length);
                }


                // False turns off bilinear filtering for the downscale.
                Bitmap resizedBitmap = Bitmap.CreateScaledBitmap(bitmap, bitmap.Width / 2, bitmap.Height / 2, false);

                // The full-size bitmap is recycled as soon as the scaled copy exists, freeing its
                // pixel memory before compression.
                bitmap.Recycle();
                bitmap.Dispose();
                bitmap = null;

                byte[] byteArray;

                using (MemoryStream mStream = new MemoryStream())
                {
                    // The quality value runs from 0 to 100, so 50 trades detail for a smaller
                    // upload.
                    await resizedBitmap.CompressAsync(Bitmap.CompressFormat.Jpeg, 50, mStream);
                    byteArray = mStream.ToArray();

                    resizedBitmap.Recycle();
                    resizedBitmap.Dispose();
                }

                return byteArray;
            });

            return image;
        }


        /// <summary>
        /// Decodes the whole file and draws it through a rotation matrix with filtering on. The
        /// original bitmap is recycled, and only the rotated copy is returned.
        /// </summary>
        private async Task<Bitmap> RotateImage(string filePath, int rotation)
        {
            var bitmap = await BitmapFactory.DecodeFileAsync(filePath);
            var matrix = new Matrix();
            matrix.PostRotate(rotation); // 90, 180, 270
            var rotatedBitmap = Bitmap.CreateBitmap(bitmap, 0, 0, bitmap.Width, bitmap.Height, matrix, true);
            bitmap.Recycle();
            bitmap.Dispose();

            return rotatedBitmap;
        }

        /// <summary>
        /// A missing orientation tag defaults to Normal and yields null. Only the three plain
        /// rotations map to degrees. Flipped orientations, and any exception while reading the
        /// file, also yield null.
        /// </summary>
        private int? GetRotation(string filePath)
        {
            try
            {
                ExifInterface exif = new ExifInterface(filePath);
                int orientation = exif.GetAttributeInt(ExifInterface.TagOrientation, (int)Orientation.Normal);
                switch ((Orientation)orientation)
                {
                    case Orientation.Rotate90:
                        return 90;
                    case Orientation.Rotate180:
                        return 180;
                    case Orientation.Rotate270:
                        return 270;
                    default:
                        return null;
                }
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// Copies the stream from its current position into the Pictures folder. FileMode.Create
        /// overwrites an existing file of that name. For example, "/x/img.jpg" becomes
        /// "&lt;Pictures&gt;/img.jpg".
        /// </summary>
        public async Task<string> MoveToUploadFolder(string path, Stream fs)
        {
            string newPath = "";

            newPath = await Task.Run(() =>
            {
                string uploadsDir = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);

                try
                {
                    // The folder is created when it is missing, so the FileStream below can open
                    // its path.
                    if (!Directory.Exists(uploadsDir))
                    {
                        Directory.CreateDirectory(uploadsDir);
                    }

                    var newFile = System.IO.Path.Combine(uploadsDir, System.IO.Path.GetFileName(path));

                    using (var fileStream = new FileStream(newFile, FileMode.Create, FileAccess.ReadWrite,
                        FileShare.ReadWrite))
                    {
                        fs.CopyTo(fileStream);
                    }

                    // The source is deleted only after the copy succeeds; any failure returns an
                    // empty string and keeps it. The stream is disposed either way.
                    File.Delete(path);
                    fs.Dispose();

                    return newFile;
                }
                catch (Exception e)
                {
                    fs.Dispose();
                    return "";
                }
            });

            return newPath;
        }
    }
}
