/*
 * Carries what a device learns on activation: the username, console name, content upload folder,
 * end-user list id, company id and a version number.
 */
namespace Lormenia.Capi.Mobile.Common.Payloads
{
    public class MobileActivationInfo
    {
        public MobileActivationInfo(string username, string consoleName, string contentUploadCrypticFolder, int endUserListId, int companyId)
        {
            Username = username;
            ConsoleName = consoleName;
            ContentUploadCrypticFolder = contentUploadCrypticFolder;
            EndUserListId = endUserListId;
            CompanyId = companyId;
        }

        /// <summary>
        /// The parameterless constructor leaves strings null and ints zero.
        /// </summary>
        public MobileActivationInfo()
        {
        }

        public string Username { get; set; }
        public string ConsoleName { get; set; }
        public string ContentUploadCrypticFolder { get; set; }
        public int EndUserListId { get; set; }
        /// <summary>
        /// Version is not taken by the full constructor and stays zero unless it is assigned.
        /// </summary>
        public int Version { get; set; }
        public int CompanyId { get; set; }
    }
}
