/*
 * Carries a bug report's raw bytes along with the console name, console version and end-user list
 * id.
 */
namespace Lormenia.Capi.Mobile.Common.Model
{
    public class MobileBugReport
    {
        public string ConsoleName { get; set; }

        public string ConsoleVersion { get; set; }

        public int EndUserListId { get; set; }

        public byte[] RawContent { get; set; }
    }
}
