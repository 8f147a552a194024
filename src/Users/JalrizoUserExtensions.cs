/*
 * Picks a display name for a user from the fields that are filled in.
 */
using Jalrinix.AbpExtensions.Users;

namespace Jalrinix.WorkOrder.Users
{
    public static class JalrizoUserExtensions
    {
        public static string GetFullName(this JalrizoUser user)
        {
            if (user == null)
            {
                return null;
            }

            // Surname and name are joined with no separator, so "X" and "Y" give "XY". If either
            // is blank, the email is used, then the user name; a null user gives null.
            if (!user.Surname.IsNullOrWhiteSpace() && !user.Name.IsNullOrWhiteSpace())
            {
                return user.Surname + user.Name;
            }

            if (!user.Email.IsNullOrWhiteSpace())
            {
                return user.Email;
            }

            return user.UserName;
        }
    }
}
