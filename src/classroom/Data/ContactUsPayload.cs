/*
 * Holds a contact form's fields, all set by the constructor, which RestService.ContactUsAsync
 * serializes whole to JSON.
 */
namespace classroom.Data
{
    public class ContactUsPayload
    {
        /// <summary>
        /// Copies the arguments as given with no checks, so null or empty strings go to the server
        /// unchanged.
        /// </summary>
        public ContactUsPayload(string firstName, string lastName, string email, string gradeLevel, string schoolAttended, string zip, bool isMilitaryAffiliated, string militaryAffiliation, string comments)
        {
            FirstName = firstName;
            LastName = lastName;
            Email = email;
            GradeLevel = gradeLevel;
            SchoolAttended = schoolAttended;
            Zip = zip;
            IsMilitaryAffiliated = isMilitaryAffiliated;
            MilitaryAffiliation = militaryAffiliation;
            Comments = comments;
        }

        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string GradeLevel { get; set; }
        public string SchoolAttended { get; set; }
        public string Zip { get; set; }
        /// <summary>
        /// MilitaryAffiliation is stored independently of this flag; nothing here ties the two
        /// together.
        /// </summary>
        public bool IsMilitaryAffiliated { get; set; }
        public string MilitaryAffiliation { get; set; }
        public string Comments { get; set; }
    }
}
