/*
 * Holds image upload limits: maximum width, height and file size, and thumbnail size.
 */
namespace Lormenia.Capi.Mobile.Common.Payloads
{
    public class MobileMediaUploadSettings
    {
        public int ImageUploadMaxWidth { get; set; }
        public int ImageUploadMaxHeight { get; set; }
        public int ImageUploadThumbSize { get; set; }
        public int ImageUploadMaxFileSize { get; set; }
    }
}
