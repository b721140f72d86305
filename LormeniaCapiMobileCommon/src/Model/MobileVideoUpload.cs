/*
 * Marks a video upload chunk and adds nothing to the shared upload base.
 */
namespace Lormenia.Capi.Mobile.Common.Model
{
    public class MobileVideoUpload : MediaUploadBase
    {
    }
}
