/*
 * Maps numeric tab and menu positions to fixed, absolute page addresses on one portal site. Both
 * lookups are 1-based: tabs run from 1 to 4 and menus from 1 to 15. Any other index, including 0
 * and negatives, returns null, so callers must handle a missing URL. The menu also covers the tab
 * pages, at positions 5 to 8.
 */
namespace classroom
{
    public class LinkManager
    {
        private const string BASE_URL = "https://portal.example/";

        /// <summary>
        /// Each address is a compile-time constant built by appending to BASE_URL, so changing the
        /// base moves every page together.
        /// </summary>
        private const string mySessions = BASE_URL + "account/Sessions.aspx";
        private const string myFavoriteTutors = BASE_URL + "account/favorites.aspx";
        private const string myLocker = BASE_URL + "account/locker.aspx";
        private const string accountSettings = BASE_URL + "account/settings.aspx";
        private const string home = BASE_URL + "Landing.aspx";
        /// <summary>
        /// The tutor page is the site root itself, with no path appended.
        /// </summary>
        private const string getaTutor = BASE_URL;
        private const string scheduleaSession = BASE_URL + "account/Schedule.aspx";
        private const string dropOffaWritingAssignment = BASE_URL + "AsyncPresession.aspx";
        private const string dropOffaQuestion = BASE_URL + "AsyncQandAPresession.aspx";
        private const string takeaPracticeQuiz = BASE_URL + "account/quiz.aspx";
        private const string prepforSATACT = BASE_URL + "account/otherproducts.aspx";
        private const string prepforGradSchoolTests = BASE_URL + "account/gradproducts.aspx";
        private const string prepforAPExams = BASE_URL + "account/apexams.aspx";
        private const string watchvideosformathandEnglish = BASE_URL + "account/earlyedge.aspx";
        private const string joinMeetingSpaces = BASE_URL + "account/meetingspaces.aspx";


        public LinkManager()
        {
        }

        /// <summary>
        /// Index 1 selects the landing page and index 2 the site root. For example, GetTabUrl(3, x)
        /// returns the schedule page, the same string that GetMenuUrl(7, x) gives.
        /// </summary>
        public string GetTabUrl(int index, string extra)
        {
            switch(index)
            {
                case 1:
                    return home;
                case 2:
                    return getaTutor;
                case 3:
                    return scheduleaSession;
                case 4:
                    return dropOffaWritingAssignment;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Account pages come first (1 to 4), then the same four pages as the tabs (5 to 8), then
        /// the remaining services. For example, index 11 yields the otherproducts page and 16
        /// yields null.
        /// </summary>
        public string GetMenuUrl(int index, string extra)
        {
            switch(index)
            {
                case 1:
                    return mySessions;
                case 2:
                    return myFavoriteTutors;
                case 3:
                    return myLocker;
                case 4:
                    return accountSettings;
                case 5:
                    return home;
                case 6:
                    return getaTutor;
                case 7:
                    return scheduleaSession;
                case 8:
                    return dropOffaWritingAssignment;
                case 9:
                    return dropOffaQuestion;
                case 10:
                    return takeaPracticeQuiz;
                case 11:
                    return prepforSATACT;
                case 12:
                    return prepforGradSchoolTests;
                case 13:
                    return prepforAPExams;
                case 14:
                    return watchvideosformathandEnglish;
                case 15:
                    return joinMeetingSpaces;
                default:
                    return null;
            }
        }
    }
}
