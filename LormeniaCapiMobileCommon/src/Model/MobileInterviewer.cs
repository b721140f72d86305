using SQLite;

namespace Lormenia.Capi.Mobile.Common.Model
{
    public class MobileInterviewer
    {
        public MobileInterviewer(int interviewerId, string username, string firstName, string lastName)
        {
            InterviewerId = interviewerId;
            Username = username;
            FirstName = firstName;
            LastName = lastName;
        }
        public MobileInterviewer() { }

        /// <summary>
        /// Interviewer Id
        /// </summary>
        [PrimaryKey]
        public int InterviewerId { get; set; }

        /// <summary>
        /// Interviewer UserName
        /// </summary>
        public string Username { get; set; }

        /// <summary>
        /// Interviewer password
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// The Salt value used to hash the password against
        /// </summary>
        public string Salt { get; set; }

        /// <summary>
        /// Interviewer FirstName
        /// </summary>
        public string FirstName { get; set; }

        /// <summary>
        /// Interviewer LastName
        /// </summary>
        public string LastName { get; set; }

        /// <summary>
        /// AccessToken to use for service authentication.
        /// </summary>
        public string AccessToken { get; set; }

        /// <summary>
        /// IsLoggedIn flag
        /// </summary>
        public bool IsLoggedIn { get; set; }
    }
}
