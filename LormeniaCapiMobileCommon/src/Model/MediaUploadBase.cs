/*
 * Describes one chunk of a media upload: its upload id, chunk index, last-chunk flag, bytes,
 * checksum and project id.
 */
namespace Lormenia.Capi.Mobile.Common.Model
{
    public class MediaUploadBase
    {
        public string UploadId { get; set; }
        public int ChunkIndex { get; set; }
        public bool IsLastChunk { get; set; }
        public byte[] RawContent { get; set; }
        public string Checksum { get; set; }
        public string ProjectId { get; set; }
    }
}
