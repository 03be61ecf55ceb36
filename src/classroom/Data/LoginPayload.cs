/*
 * Login request body that RestService.LoginAsync serializes whole, so properties never set go out
 * as JSON nulls.
 */
using System;

namespace classroom.Data
{
    public class LoginPayload
    {
        /// <summary>
        /// Url gets a fixed portal address and, like the credentials, has a private setter; Action
        /// starts as "landing" but stays settable.
        /// </summary>
        public LoginPayload(string userName, string password)
        {
            Username = userName;
            Password = password;
            Action = "landing";
            Url = "https://portal.example/LTISSO.aspx";
        }

        public string Password { get; private set; }
        public string Url { get; private set; }
        public string Action { get; set; }
        public string Filename { get; set; }
        public string Username { get; private set; }
        public string IsPhone { get; set; }
        public string PresenceGroupId { get; set; }
        public string GradeLevel { get; set; }
        public string Question { get; set; }
        public string InterfaceId { get; set; }
        public string TopicId { get; set; }
        public string SubjectNameId { get; set; }
        public string SubjectText { get; set; }              
    }
}
