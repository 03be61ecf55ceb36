/*
 * Contract for storing, finding and updating user accounts, implemented by ClassRoomRepository.
 */
namespace Classroom.Models
{
    public interface ICLassRoomRepository
    {
        void Save(User u);
        User getUser(int id);
        User findUser(string userName, string Password);
        void updateProfile(User u);
        bool checkUser(User u);
    }
}
