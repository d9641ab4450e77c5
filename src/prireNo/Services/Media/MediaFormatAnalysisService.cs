using System.IO;

namespace prireNo.Services.Media
{
    /// <summary>
    /// Tells an uploaded image's format from its leading bytes.
    /// </summary>
    public static class MediaFormatAnalysisService
    {
        private static readonly byte[] JpegSignature = { 0xFF, 0xD8, 0xFF };
        private static readonly byte[] PngSignature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };

        /// <summary>
        /// True for a JPEG ("jpg") or PNG ("png") stream, with that extension; reads from the start and leaves the position there.
        /// </summary>
        public static bool IsSupportedMediaFormat(Stream stream, out string extension)
        {
            var header = new byte[PngSignature.Length];
            stream.Position = 0;
            var read = stream.ReadAtLeast(header, header.Length, throwOnEndOfStream: false);
            stream.Position = 0;

            extension = StartsWith(header, read, PngSignature) ? "png"
                : StartsWith(header, read, JpegSignature) ? "jpg"
                : string.Empty;
            return extension.Length > 0;
        }

        private static bool StartsWith(byte[] header, int read, byte[] signature)
        {
            return read >= signature.Length && header.AsSpan(0, signature.Length).SequenceEqual(signature);
        }
    }
}
