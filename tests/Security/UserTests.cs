/*
 * Tests user administration together with authentication. Users are created and then read by code,
 * login and email, and searched with paging. They are also disabled, re-enabled, deleted, given
 * new passwords and given profile, photo and preference data. An authentication check follows each
 * status or password change, so the tests show that the change takes effect on login and not only
 * on the stored row.
 */
using System;
using System.Linq;
using TELRARA.Framework.Security;
using TELRARA.Framework.Service.Exceptions;
using TELRARA.Security.Common.Domain;
using TELRARA.Security.Common.Exceptions.User;
using Xunit;

namespace TELRARA.Tests.Security
{
    public class UserTests
    {
        private readonly SecurityFixture f = new SecurityFixture();

        [Fact]
        public void User_is_created_read_searched_updated_and_deleted()
        {
            string code = f.Unique("U1"), login = f.Unique("carl1");
            string domain = f.CreateDomainWithUser(code, login, "pw");
            // Two more users are added: carl2 shares "carl" in its login with carl1 and dora does
            // not, which gives the search below two matches out of three.
            f.CreateUser(domain, f.Unique("U2"), f.Unique("carl2"), "pw");
            f.CreateUser(domain, f.Unique("U3"), f.Unique("dora"), "pw");

            UserInfo user = f.Administration.GetUser(domain, code);
            Assert.Equal(login, user.Login);
            Assert.Equal("User " + code, user.Name);
            Assert.Equal(Status.Active, user.Status);
            Assert.False(string.IsNullOrEmpty(user.AccessSubjectId));
            // The login is given in upper case and still found, so the lookup ignores case.
            Assert.Equal(code, f.Administration.GetUserByLogin(domain, login.ToUpperInvariant()).Code);
            Assert.Equal(code, f.Administration.GetUserByEmail(domain, login + "@example.org").Code);
            Assert.Equal(LoginType.Membership, f.Administration.GetAuthUser(domain, code).AuthInfo.LoginType);

            int total;
            // Login "carl" matches carl1 and carl2, and Name matches all three "User …" names
            // through the suffix. Sorted by login they are carl1 then carl2, so First = 1 with
            // Limit = 1 returns only carl2 at offset 1, while total still counts both.
            var search = new SearchUsersInfo { Login = "carl", Name = f.Suffix, First = 1, Limit = 1, Order = "Login", Direction = "asc" };
            var page = f.Administration.GetAuthUsers(domain, search, out total).ToList();
            Assert.Equal(2, total);
            Assert.Equal(f.Unique("carl2"), page.Single().Login);
            Assert.Equal(LoginType.Membership, page.Single().LoginType);

            AuthToken token;
            // Disabling the user blocks authentication with the unchanged password, and setting it
            // Active again lets it in.
            f.Administration.UpdateUser(domain, code, new UserInfo { Code = code, Login = login, Name = "Renamed", Status = Status.Disabled });
            user = f.Administration.GetUser(domain, code);
            Assert.Equal("Renamed", user.Name);
            Assert.Equal(Status.Disabled, user.Status);
            Assert.False(f.Authentication.IsAuthenticated(domain, login, "pw", LoginType.Membership, out token));
            f.Administration.UpdateUser(domain, code, new UserInfo { Code = code, Login = login, Name = "Renamed", Status = Status.Active });
            Assert.True(f.Authentication.IsAuthenticated(domain, login, "pw", LoginType.Membership, out token));

            f.Administration.DeleteUser(domain, code);
            // After deletion the login no longer authenticates, reading by code fails with the
            // not-found type, and the list of users no longer holds it.
            Assert.False(f.Authentication.IsAuthenticated(domain, login, "pw", LoginType.Membership, out token));
            var ex = Assert.Throws<DbAdapterException>(() => f.Administration.GetUser(domain, code));
            Assert.IsType<UserNotFoundException>(ex.InnerException);
            Assert.DoesNotContain(f.Administration.GetUsers(domain), u => u.Code == code);
        }

        [Fact]
        public void Password_is_changed_with_the_old_one_or_when_it_is_ignored()
        {
            string login = f.Unique("eve");
            string domain = f.CreateDomainWithUser(f.Unique("U1"), login, "old");
            AuthToken token;

            var change = new ChangePasswordInfo { Username = login, OldPassword = "bad", NewPassword = "new", LoginType = LoginType.Membership };
            // A wrong old password gives false and changes nothing, since "old" still works just
            // below.
            Assert.False(f.Administration.ChangePassword(domain, change, false));
            change.OldPassword = "old";
            Assert.True(f.Administration.ChangePassword(domain, change, false));
            Assert.True(f.Authentication.IsAuthenticated(domain, login, "new", LoginType.Membership, out token));

            change = new ChangePasswordInfo { Username = login, NewPassword = "reset", LoginType = LoginType.Membership };
            // With the last argument true, the old password is not checked, and none is given.
            Assert.True(f.Administration.ChangePassword(domain, change, true));
            Assert.True(f.Authentication.IsAuthenticated(domain, login, "reset", LoginType.Membership, out token));
            // The previous password stops working once the new one is set.
            Assert.False(f.Authentication.IsAuthenticated(domain, login, "new", LoginType.Membership, out token));
        }

        [Fact]
        public void Profile_photo_and_preferences_are_stored()
        {
            string code = f.Unique("U1"), login = f.Unique("fay");
            string domain = f.CreateDomainWithUser(code, login, "pw");

            // BirthdayText is the date's ToString() text in the current culture, and the read
            // below expects the same DateTime back in Birthday.
            f.Administration.UpdateUserProfile(domain, code, new UserProfileInfo
            {
                FirstName = "Fay", LastName = "Smith", Email = "fay@example.org", City = "Oslo",
                BirthdayText = new DateTime(1990, 5, 17).ToString(), Country = 47, Zip = "0150"
            });
            // Only Photo is set here, yet LastName and City stay as stored above, so this call
            // changes the photo alone.
            f.Administration.UpdateUserPhoto(domain, code, new UserProfileInfo { Photo = "photos/fay.png" });
            // Preferences are written by login, and Locale 3 then also shows up in the profile
            // read by code.
            f.Administration.UpdateUserPreferenceByLogin(domain, login, new UserPreferenceInfo { Locale = 3, Language = 4, Timezone = 5 });

            UserProfileInfo profile = f.Administration.GetUserProfile(domain, code);
            Assert.Equal("Smith", profile.LastName);
            Assert.Equal("Oslo", profile.City);
            Assert.Equal(new DateTime(1990, 5, 17), profile.Birthday);
            Assert.Equal(47L, profile.Country);
            Assert.Equal("photos/fay.png", profile.Photo);
            Assert.Equal(3L, profile.Locale);

            UserPreferenceInfo preference = f.Administration.GetUserPreferenceByLogin(domain, login);
            // The three preferences come back as nullable longs.
            Assert.Equal(new long?[] { 3, 4, 5 }, new[] { preference.Locale, preference.Language, preference.Timezone });
        }
    }
}
