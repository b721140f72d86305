/*
 * Holds an end user's credentials and ids, which SecurityUtil turns into encrypted JSON and reads
 * back.
 */
using System;

namespace Lormenia.Capi.Mobile.Common.Model
{
    /// <summary>
    /// Marked serializable so the runtime's serializers can also handle it.
    /// </summary>
    [Serializable]
    public class MobileEndUser
    {
        public MobileEndUser(string username, string password, int endUserListId)
        {
            Username = username;
            Password = password;
            EndUserListId = endUserListId;
        }
        public MobileEndUser() { }

        public string Username { get; set; }

        public string Password { get; set; }

        public int UserId { get; set; }

        public int EndUserListId { get; set; }
    }
}
