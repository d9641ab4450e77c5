/*
 * Decodes an uploaded JPEG or PNG from memory, applies its encoded orientation and rescales it so
 * the shortest side becomes 100 pixels with the aspect ratio kept. It then re-encodes the image in
 * the format named by mediaType and writes it to mediaStoragePath/mediaId. The method returns true
 * on success and throws on any unsupported or failed step.
 */
using SkiaSharp;
using System;
using System.IO;
using System.Threading.Tasks;

namespace prireNo.Services.Media
{
    public static class MediaUploadService
    {
        /// <summary>
        /// Images are scaled both up and down to reach this length; for example, a 50-pixel
        /// shortest side is doubled.
        /// </summary>
        private const int TargetMinSide = 100;
        private const int JpegQuality = 90;

        public static async Task<bool> ProcessNonVideoUploadRequest(
            MemoryStream fileMemoryStream,
            string mediaType,
            string mediaStoragePath,
            string mediaId)
        {
            ArgumentNullException.ThrowIfNull(fileMemoryStream);

            // SkiaSharp reads from the stream's current position — reset defensively so a caller
            // that pre-wrote, peeked, or partially consumed the stream still gets a valid decode.
            fileMemoryStream.Position = 0;

            // The match is exact: "jpeg" or "PNG" throw, and the requested type sets the output
            // format.
            SKEncodedImageFormat encoderFormat = mediaType switch
            {
                "jpg" => SKEncodedImageFormat.Jpeg,
                "png" => SKEncodedImageFormat.Png,
                _ => throw new Exception("Unsupported MIME type.")
            };

            using SKData sourceData = SKData.Create(fileMemoryStream);

            using SKCodec codec = SKCodec.Create(sourceData)
                ?? throw new Exception("Unable to detect image format.");

            // Either supported content type passes whatever mediaType says, so PNG data declared
            // as "jpg" is re-encoded as JPEG.
            if (codec.EncodedFormat != SKEncodedImageFormat.Jpeg &&
                codec.EncodedFormat != SKEncodedImageFormat.Png)
                throw new Exception("Unsupported MIME type.");

            using SKBitmap decoded = SKBitmap.Decode(codec)
                ?? throw new Exception("Failed to decode image.");

            using SKBitmap oriented = ApplyOrientation(decoded, codec.EncodedOrigin);

            // The size is taken after orientation, so a rotated photo is scaled by its visible
            // shortest side.
            var (newWidth, newHeight) = ComputeResize(oriented.Width, oriented.Height, TargetMinSide);
            var resizeInfo = new SKImageInfo(newWidth, newHeight);
            var sampling = new SKSamplingOptions(SKFilterMode.Linear, SKMipmapMode.Linear);
            using SKBitmap resized = oriented.Resize(resizeInfo, sampling)
                ?? throw new Exception("Failed to resize image.");

            using SKImage snapshot = SKImage.FromBitmap(resized);
            using SKData encoded = snapshot.Encode(encoderFormat, JpegQuality)
                ?? throw new Exception("Failed to encode image.");

            var filePath = Path.Combine(mediaStoragePath, mediaId);
            // File.Create replaces any existing file with the same mediaId.
            await using var fileStream = File.Create(filePath);
            encoded.SaveTo(fileStream);

            return true;
        }

        /// <summary>
        /// Always returns a new bitmap, a plain copy when no transform is needed, so the caller can
        /// dispose decoded and oriented separately.
        /// </summary>
        private static SKBitmap ApplyOrientation(SKBitmap source, SKEncodedOrigin origin)
        {
            if (origin == SKEncodedOrigin.TopLeft)
                return source.Copy();

            // These four origins are 90-degree rotations, so width and height change places in the
            // output.
            bool swap = origin is SKEncodedOrigin.LeftTop
                              or SKEncodedOrigin.RightTop
                              or SKEncodedOrigin.RightBottom
                              or SKEncodedOrigin.LeftBottom;

            int outWidth = swap ? source.Height : source.Width;
            int outHeight = swap ? source.Width : source.Height;

            var output = new SKBitmap(outWidth, outHeight);
            using var canvas = new SKCanvas(output);
            // The source centre is moved onto the output centre, the flip or rotation is applied
            // there, and the final translate offsets by half the source size. For a 400x300
            // RightTop source, the output is 300x400 with centre (150,200), rotated 90 degrees,
            // and drawn from (-200,-150).
            canvas.Translate(outWidth / 2f, outHeight / 2f);

            switch (origin)
            {
                case SKEncodedOrigin.TopRight:
                    canvas.Scale(-1, 1);
                    break;
                case SKEncodedOrigin.BottomRight:
                    canvas.RotateDegrees(180);
                    break;
                case SKEncodedOrigin.BottomLeft:
                    canvas.Scale(1, -1);
                    break;
                case SKEncodedOrigin.LeftTop:
                    canvas.RotateDegrees(90);
                    canvas.Scale(1, -1);
                    break;
                case SKEncodedOrigin.RightTop:
                    canvas.RotateDegrees(90);
                    break;
                case SKEncodedOrigin.RightBottom:
                    canvas.RotateDegrees(-90);
                    canvas.Scale(1, -1);
                    break;
                case SKEncodedOrigin.LeftBottom:
                    canvas.RotateDegrees(-90);
                    break;
            }

            canvas.Translate(-source.Width / 2f, -source.Height / 2f);
            canvas.DrawBitmap(source, 0, 0);
            return output;
        }

        /// <summary>
        /// The scale maps the shortest side to minSide. For example, 400x300 gives a scale of 1/3
        /// and 133x100, and 50x80 gives a scale of 2 and 100x160; a shortest side of exactly 100 is
        /// returned unchanged.
        /// </summary>
        private static (int Width, int Height) ComputeResize(int width, int height, int minSide)
        {
            int shortestSide = Math.Min(width, height);
            if (shortestSide == minSide)
                return (width, height);

            double scale = (double)minSide / shortestSide;
            int newWidth = Math.Max(1, (int)Math.Round(width * scale));
            int newHeight = Math.Max(1, (int)Math.Round(height * scale));
            return (newWidth, newHeight);
        }
    }
}
