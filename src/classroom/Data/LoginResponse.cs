/*
 * Deserialization target for a successful login reply: the JSON's parameters object maps onto
 * Parameters by property name.
 */
namespace classroom.Data
{
    public class LoginResponse
    {
        /// <summary>
        /// Lowercase name matches the JSON key; stays null if the reply has no parameters object.
        /// </summary>
        public Parameters parameters { get; set; }
    }
    public class Parameters
    {
        /// <summary>
        /// Every field is a string, so any JSON value bound to one is kept as text; the oauth_*
        /// values are taken as received, with nothing here computing or checking them.
        /// </summary>
        public string context_id { get; set; }
        public string lis_person_name_family { get; set; }
        public string lis_person_name_given { get; set; }
        public string oauth_consumer_key { get; set; }
        public string oauth_nonce { get; set; }
        public string oauth_signature { get; set; }
        public string oauth_timestamp { get; set; }
        public string user_id { get; set; }
        public string action { get; set; }
        public string isPhone { get; set; }
        public string presenceGroupId { get; set; }
        public string gradeLevel { get; set; }
        public string question { get; set; }
        public string interfaceId { get; set; }
        public string topicId { get; set; }
        public string subjectNameId { get; set; }
        public string subjectText { get; set; }
        public string filename { get; set; }
        public string isMobileApp { get; set; }
        public string custom_ap { get; set; }
    }
}
