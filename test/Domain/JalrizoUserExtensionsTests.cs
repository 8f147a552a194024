/*
 * Pins the GetFullName fallback: surname and name joined with no space, else the email when a part
 * is null or blank (" " counts), else the user name when the email is empty, and null for a null
 * user.
 */
using Jalrinix.AbpExtensions.Users;
using Jalrinix.WorkOrder.Users;
using Xunit;

namespace Jalrinix.WorkOrder.Tests.Domain
{
    public class JalrizoUserExtensionsTests
    {
        [Fact]
        public void Full_name_is_surname_and_name_else_email_else_user_name()
        {
            JalrizoUser User(string surname, string name, string email) => new JalrizoUser(Guid.NewGuid(), "li") { Surname = surname, Name = name, Email = email };

            Assert.Equal("LiLei", User("Li", "Lei", "li@example.com").GetFullName());
            Assert.Equal("li@example.com", User("Li", " ", "li@example.com").GetFullName());
            Assert.Equal("li", User(null, "Lei", "").GetFullName());
            Assert.Null(((JalrizoUser)null).GetFullName());
        }
    }
}
