/*
 * Enumerates whether an email body is HTML, plain text, or both.
 */
namespace Lormenia.Capi.Mobile.Common.Model
{
    public enum BodyFormat
    {
        HTML = 0,
        Text = 1,
        Both = 2
    }
}
