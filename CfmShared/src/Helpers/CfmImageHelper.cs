namespace CfmShared.Helpers
{
    #region Strict namespaces
    using System;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Text;
    using NLog;
    #endregion

    /// <summary>
    ///   Exposes helpful methods targeting image metadata manipulations.
    /// </summary>
    public class CfmImageHelper
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        ///   PropertyItem Ids that must be used in our EMU.
        /// </summary>
        public enum PropertyTag
        {
            #region Strict values
            Artist = 0x13B,
            Copyright = 0x8298,
            ExifDTOriginal = 0x9003,
            ImageDescription = 0x10E,
            ImageTitle = 0x320,
            UserComment = 0x9286,
            ImageUniqueID = 0xA420,
            Padding = 0xEA1C,
            XPTitle = 0x9c9b,
            XPComment = 0x9c9c,
            XPAuthor = 0x9c9d,
            XPKeywords = 0x9c9e,
            XPSubject = 0x9c9f,
            #endregion
        }

        /// <summary>
        ///   PropertyItem types.
        /// </summary>
        private enum PropertyTagType : short
        {
            #region Strict values
            Byte = 1,
            ASCII = 2,
            Short = 3,
            Long = 4,
            Rational = 5,
            Undefined = 7,
            SLONG = 9,
            SRational = 10
            #endregion
        }

        /// <summary>
        /// Reused by every setter: each call overwrites its type, id, value and length before
        /// handing it to the image.
        /// </summary>
        PropertyItem item;

        #region Constructors
        /// <summary>
        ///   Initializes an instance using an existing PropertyItem instance.
        /// </summary>
        /// <param name="aItem"></param>
        public CfmImageHelper(PropertyItem aItem)
        {
            // A PropertyItem cannot be created directly, so callers pass one taken from an
            // existing image.
            if (aItem == null)
            {
                throw new ArgumentNullException();
            }
            item = aItem;
        }
        #endregion

        #region Methods
        /// <summary>
        ///   Decorates the provided image with an additional metadata string.
        /// </summary>
        /// <param name="targetImage">
        ///   Image that will be decorated with the provided metadata.
        /// </param>
        /// <param name="id">
        ///   The specified id.
        /// </param>
        /// <param name="stringData">
        ///   Metadata will be decorated with this value.
        /// </param>
        public void SetMetadataString(Image targetImage, PropertyTag id, string stringData)
        {
            if (item == null) { return; }

            UTF8Encoding encoder = new UTF8Encoding();
            // Stored as ASCII type although the bytes are UTF-8, so non-ASCII text survives a
            // round trip through GetPropertyItemString.
            item.Type = (short)PropertyTagType.ASCII;
            item.Id = (int)id;
            item.Value = encoder.GetBytes(stringData + "\0");
            // Len counts one extra byte for the terminating zero appended to Value; the
            // reader drops that last byte again.
            item.Len = encoder.GetByteCount(stringData) + 1;
            targetImage.SetPropertyItem(item);
        }

        public void SetMetadataUnicode(Image targetImage, PropertyTag id, string stringData)
        {
            if (item == null) { return; }

            UnicodeEncoding encoder = new UnicodeEncoding();
            // Tagged as Byte but holding UTF-16 bytes, with no terminator; the reader decodes Byte
            // items as UTF-16 to match.
            item.Type = (short)PropertyTagType.Byte;
            item.Id = (int)id;
            item.Value = encoder.GetBytes(stringData);
            item.Len = encoder.GetByteCount(stringData);
            targetImage.SetPropertyItem(item);
        }

        public void SetMetadataUserDefined(Image targetImage, PropertyTag id, string stringData)
        {
            if (item == null) { return; }

            UnicodeEncoding encoder = new UnicodeEncoding();
            // Same UTF-16 bytes as the Byte variant, only tagged Undefined; the reader treats both
            // the same way.
            item.Type = (short)PropertyTagType.Undefined;
            item.Id = (int)id;
            item.Value = encoder.GetBytes(stringData);
            item.Len = encoder.GetByteCount(stringData);
            targetImage.SetPropertyItem(item);
        }
        public static string ReadMetadata(Image image, PropertyTag id)
        {
            // Returns an empty string, never null, when the image is null or the tag is absent.
            if (image == null) { return string.Empty; }

            string result = string.Empty;
            PropertyItem[] properties = image.PropertyItems;
            foreach (PropertyItem p in properties)
            {
                // Only the first item with a matching id is read.
                if (p.Id == (int)id)
                {
                    result = GetPropertyItemString(p);
                    break;
                }
            }

            return result;
        }

        public static void TraceMetadata(Image image)
        {
            if (image == null) { return; }

            PropertyItem[] properties = image.PropertyItems;
            string data;
            foreach (PropertyItem p in properties)
            {
                data = GetPropertyItemString(p);
                log.Info(String.Format("Id:{0}, Type:{1}, Len:{2}, Value:{3}", p.Id.ToString("X"), p.Type, p.Len, data));
            }
        }

        private static string GetPropertyItemString(PropertyItem item)
        {
            if ((item == null) || (item.Value == null) || (item.Value.Length == 0)) { return string.Empty; }

            string result = string.Empty;
            if (item.Type == (short)PropertyTagType.ASCII)
            {
                // Len 1 or less means only the terminator, so the result stays empty.
                if (item.Len > 1)
                {
                    UTF8Encoding encoder = new UTF8Encoding();
                    // Decodes Len - 1 bytes, dropping the terminator written by SetMetadataString.
                    result = encoder.GetString(item.Value, 0, item.Len - 1);
                }
            }
            else if (item.Type == (short)PropertyTagType.Byte)
            {
                UnicodeEncoding encoder = new UnicodeEncoding();
                result = encoder.GetString(item.Value);
            }
            else if (item.Type == (short)PropertyTagType.Undefined)
            {
                UnicodeEncoding encoder = new UnicodeEncoding();
                result = encoder.GetString(item.Value);
            }


            // Other tag types are not decoded and yield an empty string.
            return result;
        }

        /// <summary>
        ///   Saves the provided image into the specified file path using
        ///   JPEG format with a custom quality level.
        /// </summary>
        /// <param name="filePath">
        ///   The specified file path.
        /// </param>
        /// <param name="image">
        ///   The given image.
        /// </param>
        /// <param name="quality">
        ///   Quality level: from 1 (poor) to 100 (best).
        /// </param>
        public static void SaveImageAsJpegFile(string filePath, Image image, int quality)
        {
            // An empty path is rejected together with null, both as ArgumentNullException.
            if (String.IsNullOrEmpty(filePath) || image == null)
            {
                throw new ArgumentNullException();
            }

            if (quality <= 0 || quality > 100)
            {
                throw new ArgumentOutOfRangeException();
            }

            string directory = Path.GetDirectoryName(filePath);
            // Creates missing folders so the first snapshot in a new location can be written.
            if (!String.IsNullOrEmpty(directory) && !Directory.Exists(directory)) { Directory.CreateDirectory(directory); }

            // FileMode.Create truncates any existing file at this path.
            using (FileStream stream = new FileStream(filePath, FileMode.Create))
            {
                SaveImageToStream(stream, image, quality);
                stream.Flush();
            }
        }

        /// <summary>
        ///   Saves the provided image into the specified stream
        ///   using JPEG format with a custom quality level.
        /// </summary>
        /// <param name="stream">
        ///   The output stream.
        /// </param>
        /// <param name="image">
        ///   The original image.
        /// </param>
        /// <param name="quality">
        ///   Quality level: from 1 (poor) to 100 (best).
        /// </param>
        public static void SaveImageToStream(Stream stream, Image image, int quality)
        {
            // Unlike the file variant, bad arguments are ignored silently and nothing is written.
            if (stream == null
                || image == null
                || quality <= 0
                || quality > 100)
            {
                return;
            }

            // If no JPEG codec is found, the stream is left empty and only an error is logged.
            ImageCodecInfo encoder = GetEncoder(ImageFormat.Jpeg);
            if (encoder == null)
            {
                log.Error("SaveImageToStream, can't find Jpeg encoder.");
                return;
            }

            EncoderParameters encoderParameters = new EncoderParameters(1);
            // Quality must be passed as a long for the GDI+ quality parameter.
            EncoderParameter qualityParameter = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, (long)quality);
            encoderParameters.Param[0] = qualityParameter;
            image.Save(stream, encoder, encoderParameters);
        }

        /// <summary>
        ///   Obtains the specified image codec.
        /// </summary>
        /// <param name="format">
        ///   The image format.
        /// </param>
        /// <returns>
        ///   A new ImageCodecInfo instance representing the encoder
        ///   selected from this method or null otherwise.
        /// </returns>
        private static ImageCodecInfo GetEncoder(ImageFormat format)
        {
            // Searches the decoder list; a match on FormatID is also used here as the encoder.
            ImageCodecInfo[] codecs = ImageCodecInfo.GetImageDecoders();
            foreach (ImageCodecInfo codec in codecs)
            {
                if (codec.FormatID == format.Guid) { return codec; }
            }
            return null;
        }

        /// <summary>
        ///   Estimates image size on disk. Image is saved with JPEG lossless compression in order to reach this goal.
        /// </summary>
        /// <remarks>
        ///   Size is approximated to a multiple of file system cluster size (by default here we take into account 1KB cluster).
        /// </remarks>
        /// <param name="image">
        ///   The input image.
        /// </param>
        /// <returns>
        ///   A new value representing the number of bytes needed to save that image on storage medium.
        /// </returns>
        public static long GetImageApproximateRequiredSpace(Image image)
        {
            if (image == null) { return 0; }

            long imageSize = 0;

            using (MemoryStream stream = new MemoryStream())
            {
                // Quality 100 is the highest JPEG setting, so the estimate leans high.
                SaveImageToStream(stream, image, 100);
                imageSize = stream.Length;
            }

            // Rounds up to whole 1024-byte clusters, e.g. 2500 bytes gives 3 clusters, 3072 bytes;
            // an empty stream gives 0.
            long estimatedClusters = (long)Math.Ceiling(imageSize / 1024f);
            return estimatedClusters * 1024;
        }
        #endregion
    }
}
