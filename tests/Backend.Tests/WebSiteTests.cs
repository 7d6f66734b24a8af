/*
 * Calls the running site's JSON domain services and its authentication service over HTTP, then
 * checks the effects in the database, the image folder and the mail drop folder. One HttpClient
 * with a cookie container serves each test, so a Login call signs in every later call that test
 * makes. NewUser and Register build an account with a fixed password and security answer, which
 * SignIn, Authenticate and the password tests reuse. Refusal handles calls the service must
 * reject: it asserts a non-200 status and returns the reply text so the test can look for the
 * expected messages.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Backend.Tests
{
    /// <summary>The site's page and domain services, called over HTTP on the running site.</summary>
    public class WebSiteTests
    {
        /// <summary>
        /// Name of the registration service as passed to Backend.Call; most tests go through this
        /// service.
        /// </summary>
        private const string Registration = "Yo-Web-UserRegistrationService";
        /// <summary>
        /// The cookie container keeps the sign-in cookie set by Login, so calls made after SignIn
        /// run as that user. xUnit creates a new instance for each test, so a sign-in never carries
        /// into another test.
        /// </summary>
        private readonly HttpClient client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() });

        /// <summary>
        /// Every field passes the rules tested below; for example, the password secret#1 is 8
        /// characters long and contains a non-alphanumeric character, and the e-mail is built from
        /// the name.
        /// </summary>
        private static JObject NewUser(string name)
        {
            return JObject.FromObject(new
            {
                UserName = name, First_Name = "Amy", Last_Name = "Pond", Email = name + "@example.org", Password = "secret#1",
                DOB = "1990-05-06", Gender = "F", Country = "UK", State = "Kent", Question = "pet?", Answer = "rory"
            });
        }

        private JObject Register(JObject user)
        {
            // ImgAbsolutePath is the photo folder where AddUser puts either the placeholder copy
            // or the uploaded picture.
            return Backend.Call(client, Registration, "AddUser", new { user, ImgAbsolutePath = Backend.ImageFolder });
        }

        /// <summary>
        /// Registers a new user built by NewUser and returns the name, for tests that only need an
        /// existing account.
        /// </summary>
        private string Register()
        {
            string name = Backend.NewName("web");
            Register(NewUser(name));
            return name;
        }

        private void SignIn(string name)
        {
            Backend.Call(client, "Yo-Web-AuthenticationService", "Login", new { userName = name, password = "secret#1", isPersistent = false });
        }

        private bool Authenticate(string name, string password)
        {
            // The reply wraps the boolean under AuthenticateResult.
            return (bool)Backend.Call(client, Registration, "Authenticate", new { userName = name, password })["AuthenticateResult"];
        }

        private string Refusal(string operation, object arguments)
        {
            int status;
            // The overload with an out status lets a rejected call be checked; the whole JSON
            // reply is returned as text so callers can search it for validation messages.
            JObject answer = Backend.Call(client, Registration, operation, arguments, out status);
            Assert.NotEqual(200, status);
            return answer.ToString();
        }

        [Fact]
        public void DefaultPageHandsTheClientTheSettingsWithTheImageFolder()
        {
            // The Silverlight host page must load Yo.xap and pass settings in which all three
            // image paths are the photo folder, with dummy.jpg inside it as the placeholder. The
            // file must exist because the next test compares a new user's picture against it.
            string page = client.GetStringAsync(Backend.Site).Result;
            Assert.Contains("<param name=\"source\" value=\"ClientBin/Yo.xap\" />", page);
            Assert.Contains("photoPath=" + Backend.ImageFolder + ",ImageGalleryAbsPath=" + Backend.ImageFolder + ",DummyImgPath=" + Backend.ImageFolder + "dummy.jpg,FromE=", page);
            Assert.True(File.Exists(Backend.ImageFolder + "dummy.jpg"));
        }

        [Fact]
        public void AddUserRegistersTheUserWithRoleProfileAndPlaceholderPicture()
        {
            string name = Register();
            // Without an uploaded picture, the user's picture is a byte-for-byte copy of dummy.jpg
            // named after the user, and the profile row stores that path with User_Active set to
            // true.
            Assert.True(Authenticate(name, "secret#1"));
            Assert.Equal(File.ReadAllBytes(Backend.ImageFolder + "dummy.jpg"), File.ReadAllBytes(Backend.ImageFolder + name + ".jpg"));
            var row = Backend.Query("SELECT First_Name, User_Country, User_States, Image_Url, User_Active FROM tbl_UserDetails WHERE User_Name = @name", "@name", name).Rows[0];
            Assert.Equal(new object[] { "Amy", "UK", "Kent", Backend.ImageFolder + name + ".jpg", true }, row.ItemArray);
            SignIn(name);
            // After signing in, GetUser on the authentication service lists Registered Users as
            // the first role.
            Assert.Equal("Registered Users", (string)Backend.Call(client, "Yo-Web-AuthenticationService", "GetUser", new { })["GetUserResult"]["Roles"][0]);
        }

        [Fact]
        public void AddUserWithAPictureSavesItInTheUsersGalleryFolder()
        {
            string name = Backend.NewName("pic");
            JObject user = NewUser(name);
            // An uploaded picture goes into a subfolder named after the user rather than beside
            // dummy.jpg: for a user named N, the bytes land in ImageFolder/N/N.jpg.
            user["ImageSource"] = new byte[] { 1, 2, 3 };
            Register(user);
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(Backend.ImageFolder, name, name + ".jpg")));
        }

        [Fact]
        public void AddUserRefusesInvalidFieldsWithTheirResourceTexts()
        {
            // One request breaks six rules at once, and the reply must carry every message: the
            // space in the name, the empty first name, the bad e-mail, the 5-character password
            // plain (which also has no non-alphanumeric character), and the missing DOB.
            JObject user = NewUser("bad name");
            user["First_Name"] = "";
            user["Email"] = "not-an-address";
            user["Password"] = "plain";
            user.Remove("DOB");
            string refusal = Refusal("AddUser", new { user, ImgAbsolutePath = Backend.ImageFolder });
            Assert.Contains("User name may hold only letters, digits and underscores.", refusal);
            Assert.Contains("First name is required.", refusal);
            Assert.Contains("E-mail is not a valid e-mail address.", refusal);
            Assert.Contains("Password must be between 7 and 50 characters long.", refusal);
            Assert.Contains("Password must contain at least one character that is not a letter or a digit.", refusal);
            Assert.Contains("Date of birth is required.", refusal);
        }

        [Fact]
        public void AddUserRefusesATakenUserName()
        {
            string name = Register();
            // Registering the same name a second time must be refused with the duplicate-name
            // message.
            Assert.Contains("Username already exists.", Refusal("AddUser", new { user = NewUser(name), ImgAbsolutePath = Backend.ImageFolder }));
        }

        [Fact]
        public void AuthenticateChecksThePassword()
        {
            Assert.False(Authenticate(Register(), "wrong#123"));
        }

        [Fact]
        public void GetUserReadsMembershipAndProfile()
        {
            string name = Register();
            // Before signing in, GetUser returns a null Password. After signing in as that user,
            // the same call returns the plain password and the profile fields, with the DOB string
            // 1990-05-06 read back as 6 May 1990.
            Assert.Equal(JTokenType.Null, Backend.Call(client, Registration, "GetUser", new { username = name })["GetUserResult"]["Password"].Type);
            SignIn(name);
            JToken user = Backend.Call(client, Registration, "GetUser", new { username = name })["GetUserResult"];
            Assert.Equal(new[] { name, "secret#1", "pet?", "Pond", "Kent" }, new[] { "UserName", "Password", "Question", "Last_Name", "State" }.Select(k => (string)user[k]));
            Assert.Equal(new System.DateTime(1990, 5, 6), (System.DateTime)user["DOB"]);
        }

        [Fact]
        public void UpdateUserRewritesTheProfileOfTheSignedInUserOnly()
        {
            string name = Backend.NewName("upd");
            JObject user = NewUser(name);
            user["ImageSource"] = new byte[] { 1, 2, 3 };
            Register(user);
            // DateCreated is set to a known value so the final check can show that UpdateUser
            // leaves it unchanged.
            Backend.Query("UPDATE tbl_UserDetails SET DateCreated = '2020-01-02 03:04:05' WHERE User_Name = @name", "@name", name);
            // ImageSource is removed so the update sends no picture, and the stored picture must
            // stay the one sent at registration.
            user.Remove("ImageSource");
            user["First_Name"] = "Amelia";
            user["State"] = "Essex";
            // Before SignIn the client has no sign-in cookie, and the update must be refused.
            Refusal("UpdateUser", new { user });
            SignIn(name);
            Backend.Call(client, Registration, "UpdateUser", new { user });
            JToken read = Backend.Call(client, Registration, "GetUser", new { username = name })["GetUserResult"];
            Assert.Equal("Amelia Essex", read["First_Name"] + " " + read["State"]);
            // ImageURL points at the gallery-folder file written at registration, which must still
            // hold 1, 2, 3.
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes((string)read["ImageURL"]));
            Assert.Equal(new System.DateTime(2020, 1, 2, 3, 4, 5), Backend.Query("SELECT DateCreated FROM tbl_UserDetails WHERE User_Name = @name", "@name", name).Rows[0][0]);
        }

        [Fact]
        public void ImplementUserProfileWritesTheProfile()
        {
            string name = Register();
            JObject user = NewUser(name);
            // Only Country differs from the registered profile, so a User_Country of IE shows that
            // the profile was written.
            user["Country"] = "IE";
            SignIn(name);
            Backend.Call(client, Registration, "ImplementUserProfile", new { user, ImgAbsolutePath = Backend.ImageFolder });
            Assert.Equal("IE", Backend.Query("SELECT User_Country FROM tbl_UserDetails WHERE User_Name = @name", "@name", name).Rows[0][0]);
        }

        [Fact]
        public void DeleteUserDeactivatesTheUser()
        {
            string name = Register();
            JObject user = NewUser(name);
            user["Last_Name"] = "Williams";
            SignIn(name);
            // DeleteUser both saves the changed last name and sets User_Active to false; the row
            // itself stays in the table.
            Backend.Call(client, Registration, "DeleteUser", new { user });
            Assert.Equal(new object[] { "Williams", false }, Backend.Query("SELECT Last_Name, User_Active FROM tbl_UserDetails WHERE User_Name = @name", "@name", name).Rows[0].ItemArray);
        }

        [Fact]
        public void ChangePasswordNeedsTheOldPassword()
        {
            string name = Register();
            // A wrong old password is refused and leaves the password unchanged, because the next
            // call with secret#1 still succeeds; after that call, secret#2 authenticates.
            Assert.Contains("The password could not be changed.", Refusal("ChangePassword", new { username = name, oldpassword = "wrong#123", newpassword = "secret#2" }));
            Backend.Call(client, Registration, "ChangePassword", new { username = name, oldpassword = "secret#1", newpassword = "secret#2" });
            Assert.True(Authenticate(name, "secret#2"));
        }

        [Fact]
        public void ResetPasswordMailsANewPasswordForTheRightQuestion()
        {
            string name = Register();
            // The right answer paired with the wrong question is refused; the correct pair sends a
            // new password by mail.
            Assert.Contains("The security question does not match.", Refusal("ResetPassword", new { username = name, question = "city?", answer = "rory" }));
            Backend.Call(client, Registration, "ResetPassword", new { username = name, question = "pet?", answer = "rory" });
            // Mails are read from the new folder of the mail drop directory under RunDir, keeping
            // the one addressed to this user's e-mail.
            string mail = Directory.GetFiles(Path.Combine(Backend.RunDir, "mail", "new")).Select(File.ReadAllText).Single(m => m.Contains("To: " + name + "@example.org"));
            // The password is the text after Password: up to the next <br>; the 9 skips the nine
            // characters of Password: itself.
            string password = mail.Substring(mail.IndexOf("Password:") + 9).Split(new[] { "<br>" }, System.StringSplitOptions.None)[0];
            Assert.True(Authenticate(name, password));
        }

        [Fact]
        public void ChangeSecurityQuestionPasswordReplacesTheQuestion()
        {
            string name = Register();
            Backend.Call(client, Registration, "ChangeSecurityQuestionPassword", new { username = name, password = "secret#1", question = "city?", answer = "leadworth" });
            // GetSecurityQuestion must return the new question after the change.
            Assert.Equal("city?", (string)Backend.Call(client, Registration, "GetSecurityQuestion", new { username = name })["GetSecurityQuestionResult"]);
        }

        [Fact]
        public void GalleryImagesAreSavedListedAndDeletedInsideTheFolderOnly()
        {
            string name = Register();
            // The image is saved in the user's subfolder under the gallery root.
            Backend.Call(client, Registration, "SaveImageToGallery", new { personname = name, fileName = "beach.jpg", stream = new byte[] { 5 }, ImageOrgURL = Backend.ImageFolder });
            JToken images = Backend.Call(client, Registration, "GetImagesOfPerson", new { currentperson = name, ImageOrgURL = Backend.ImageFolder, ImageOrgURLURL = "http://images/" })["GetImagesOfPersonResult"];
            Assert.Contains(images, i => ((string)i).StartsWith("http://images/") && ((string)i).EndsWith("/" + name + "//beach.jpg"));
            // A file name that climbs out of the image folder with .. must delete nothing, so the
            // site's Web.config stays in place; a name inside the folder, N/beach.jpg, is deleted.
            Backend.Call(client, Registration, "DeleteImageToGallery", new { filename = "../yo/Web.config", ImageOrgURL = Backend.ImageFolder });
            Assert.True(File.Exists(Path.Combine(Backend.RunDir, "site", "yo", "Web.config")));
            Backend.Call(client, Registration, "DeleteImageToGallery", new { filename = name + "/beach.jpg", ImageOrgURL = Backend.ImageFolder });
            Assert.False(File.Exists(Path.Combine(Backend.ImageFolder, name, "beach.jpg")));
        }

        [Fact]
        public void SearchFindsRegisteredUsersMarkingThoseOnTheList()
        {
            string me = Register(), other = Register();
            // Other is on my list, so the search for other sets IsExist to 1 and returns the
            // placeholder picture's bytes; searching for my own name returns nothing.
            Backend.Query("INSERT INTO tbl_UserList (User_Name, List_User_Name) VALUES (@me, @other)", "@me", me, "@other", other);
            JToken found = Backend.Call(client, "Yo-Web-Services-SearchUserSearchListService", "GetUsers", new { currentperson = me, personname = other })["GetUsersResult"].Single();
            Assert.Equal(1, (int)found["IsExist"]);
            Assert.Equal(File.ReadAllBytes(Backend.ImageFolder + "dummy.jpg"), (byte[])found["ImageSource"]);
            Assert.Empty(Backend.Call(client, "Yo-Web-Services-SearchUserSearchListService", "GetUsers", new { currentperson = me, personname = me })["GetUsersResult"]);
        }

        [Fact]
        public void AuthenticationServiceSignsInReadsTheUserAndSignsOut()
        {
            const string Service = "Yo-Web-AuthenticationService";
            string name = Register();
            // A wrong password makes Login return null rather than fail. The right one signs in,
            // after which GetUser gives the name and the picture path; after Logout, GetUser
            // reports IsAuthenticated as false.
            Assert.Equal(JTokenType.Null, Backend.Call(client, Service, "Login", new { userName = name, password = "wrong#123", isPersistent = false })["LoginResult"].Type);
            Backend.Call(client, Service, "Login", new { userName = name, password = "secret#1", isPersistent = false });
            JToken user = Backend.Call(client, Service, "GetUser", new { })["GetUserResult"];
            Assert.Equal(name + " " + Backend.ImageFolder + name + ".jpg", user["Name"] + " " + user["ImageURL"]);
            Backend.Call(client, Service, "Logout", new { });
            Assert.False((bool)Backend.Call(client, Service, "GetUser", new { })["GetUserResult"]["IsAuthenticated"]);
        }
    }
}
