/*
 * Marks an audio upload chunk and adds nothing to the shared upload base.
 */
namespace Lormenia.Capi.Mobile.Common.Model
{
    public class MobileAudioUpload : MediaUploadBase
    {
    }
}
