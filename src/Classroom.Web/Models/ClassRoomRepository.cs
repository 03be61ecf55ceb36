/*
 * Stores and looks up user accounts through its own database context, saving each write at once.
 */
using System;
using System.Linq;

namespace Classroom.Models
{
    public class ClassRoomRepository:ICLassRoomRepository
    {
        private myDbEntities mde = new myDbEntities();

        public void Save(User u)
        {
            mde.Users.Add(u);
            mde.SaveChanges();
        }
        /// <summary>
        /// Returns null when no user has both this user name and this password, or when the query
        /// fails.
        /// </summary>
        public User findUser(string userName,string Password)
        {
            User u = null;
            try
            {
                u = mde.Users.First(x => x.UserName.Equals(userName) && x.Password.Equals(Password));
            }
            catch (Exception e)
            {
                return null;
            }
            return u;
        }
        public User getUser(int id)
        {
            return mde.Users.First(x => x.Id == id);
        }
        /// <summary>
        /// Only Password and Name are copied onto the stored user.
        /// </summary>
        public void updateProfile(User u)
        {
            User user = mde.Users.First(us => us.Id == u.Id);
            user.Password = u.Password;
            user.Name = u.Name;
            mde.SaveChanges();
        }

        /// <summary>
        /// True when the user name is still free, because First throws InvalidOperationException on
        /// no match; false when it is taken.
        /// </summary>
        public bool checkUser(User u)
        {
            try
            {
                User user = mde.Users.First(x => x.UserName.Equals(u.UserName));
            }
            catch (InvalidOperationException)
            {
                return true;
            }
            return false;
        }
    }
}
