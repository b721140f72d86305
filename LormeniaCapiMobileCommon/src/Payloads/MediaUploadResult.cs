namespace Lormenia.Capi.Mobile.Common.Payloads
{
    public class MediaUploadResult
    {
        public string Checksum { get; set; }

        /// <summary>
        /// if false then stor chunks and try again later
        /// </summary>
        public bool IsDataUploadAllowed { get; set; }
    }
}
