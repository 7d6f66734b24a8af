/*
 * Exposes account and profile management to RIA Services clients on top of ASP.NET Membership,
 * Roles and Profile, and stores each user's images on disk. Registration first creates a
 * Membership user and adds it to DefaultRole. It then stores a profile picture and writes the
 * profile. Later calls read or overwrite the same profile properties, looked up by user name, and
 * the profile-changing calls accept only the signed-in user's own name. The image save, gallery
 * save and delete methods first pass their paths through IsInsideFolder, which keeps them under
 * the ImageGalleryAbsPath app setting. A password reset generates a new password and emails it
 * using SMTP settings read from configuration.
 */
namespace Yo.Web {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.IO;
    using System.Linq;
    using System.ServiceModel.DomainServices.Hosting;
    using System.ServiceModel.DomainServices.Server;
    using System.Web.Security;
    using System.Net.Mail;
    using SharedDataContract;
    using System.Collections;
    using System.Net;
    using System.Text;
    using Yo.Web.Resources;
    using System.Web.Profile;
    using System.Configuration;
    using System.Web;

    [EnableClientAccess()]
    public class UserRegistrationService : DomainService {
        /// <summary>
        /// Every new account is added to this role, and AddUser creates the role on first use if
        /// the role store lacks it.
        /// </summary>
        public const string DefaultRole = "Registered Users";
        /// <summary>
        /// Set by GetImagesOfPerson from its arguments and otherwise read or written only through
        /// the ImageAbsolutePath and ImageRelURL properties.
        /// </summary>
        private string imageAbsolutePath;
        private string imageRelURL;
        /// <summary>
        /// Checks the name and password against the Membership provider and returns its answer
        /// unchanged.
        /// </summary>
        public bool Authenticate(string userName, string password) {
            return Membership.ValidateUser(userName, password);
        }
        /// <summary>
        /// The Membership account and its role are committed before the image and profile are
        /// written, so an exception in the image step leaves the account in place. isApproved is
        /// true, so the account can sign in at once, and a null providerUserKey lets the provider
        /// assign its own key.
        /// </summary>
        [Invoke]
        public void AddUser(RegistrationData user, string ImgAbsolutePath) {
            if (!Roles.RoleExists(UserRegistrationService.DefaultRole)) {
                Roles.CreateRole(UserRegistrationService.DefaultRole);
            }
            MembershipCreateStatus membershipCreateStatus;
            Membership.CreateUser(user.UserName, user.Password, user.Email, user.Question, user.Answer,true,null , out membershipCreateStatus);
            // Any status other than Success becomes a DomainException carrying ErrorCodeToString's
            // message; for example, DuplicateEmail yields the localized duplicate-email text.
            if (membershipCreateStatus != MembershipCreateStatus.Success) {
                throw new DomainException(UserRegistrationService.ErrorCodeToString(membershipCreateStatus));
            }
            Roles.AddUserToRole(user.UserName, UserRegistrationService.DefaultRole);
            // With no uploaded bytes, SaveImageFromFileURL copies the default picture; otherwise
            // SaveImageFile writes the upload. The returned absolute path becomes the profile's
            // ImageUrl.
            if (user.ImageSource == null)
            {
                user.ImageURL = SaveImageFromFileURL(user.UserName,ImgAbsolutePath);
            }
            else
            {
                user.ImageURL = SaveImageFile(user.UserName, user.ImageSource, ImgAbsolutePath);
            }
            // Passing true for isAuthenticated binds the profile to the named account rather than
            // to an anonymous visitor, and nothing is stored until Save runs.
            ProfileBase profile = ProfileBase.Create(user.UserName,true);
            profile.SetPropertyValue("DateCreated", DateTime.Now);
            profile.SetPropertyValue("LastUpdate", DateTime.Now);
            profile.SetPropertyValue("First_Name", user.First_Name);
            profile.SetPropertyValue("Last_Name", user.Last_Name);
            profile.SetPropertyValue("DOB", user.DOB);
            profile.SetPropertyValue("Email", user.Email);
            profile.SetPropertyValue("ImageUrl",user.ImageURL);
            profile.SetPropertyValue("Gender", user.Gender);
            profile.SetPropertyValue("Country", user.Country);
            profile.SetPropertyValue("State", user.State);
            // New accounts start active, and DeleteUser is what later sets this flag to false.
            profile.SetPropertyValue("User_Active",true);
            profile.SetPropertyValue("DateCreated", DateTime.Now);
            profile.Save();
            
        }
        /// <summary>
        /// Writes the full profile for an existing account the same way AddUser does after creating
        /// one, but leaves Membership and Roles untouched.
        /// </summary>
        [Invoke]
        public void ImplementUserProfile(RegistrationData user, string ImgAbsolutePath)
        {
            // A caller who is not signed in as this user gets UnauthorizedAccessException before
            // any file or profile is written.
            if (!IsCurrentUser(user.UserName))
            {
                throw new UnauthorizedAccessException();
            }
            if (user.ImageSource == null)
            {
                user.ImageURL = SaveImageFromFileURL(user.UserName, ImgAbsolutePath);
            }
            else
            {
                user.ImageURL = SaveImageFile(user.UserName, user.ImageSource, ImgAbsolutePath);
            }
            ProfileBase profile =ProfileBase.Create(user.UserName,true);
            profile.SetPropertyValue("DateCreated", DateTime.Now);
            profile.SetPropertyValue("LastUpdate", DateTime.Now);
            profile.SetPropertyValue("First_Name", user.First_Name);
            profile.SetPropertyValue("Last_Name", user.Last_Name);
            profile.SetPropertyValue("DOB", user.DOB);
            profile.SetPropertyValue("Email", user.Email);
            profile.SetPropertyValue("ImageUrl", user.ImageURL);
            profile.SetPropertyValue("Gender", user.Gender);
            profile.SetPropertyValue("Country", user.Country);
            profile.SetPropertyValue("State", user.State); 
            profile.SetPropertyValue("User_Active", true);
            profile.Save();
            
        }
        /// <summary>
        /// Save path for RIA change sets that modify a RegistrationData entity. Unlike AddUser, the
        /// image folder comes from the ImageGalleryAbsPath setting rather than from the client, and
        /// DateCreated keeps its stored value.
        /// </summary>
        [Update]
        public void UpdateUser(RegistrationData user) {
            if (!IsCurrentUser(user.UserName))
            {
                throw new UnauthorizedAccessException();
            }
            string ImgAbsolutePath = ConfigurationManager.AppSettings["ImageGalleryAbsPath"];
            // With no new image bytes, the stored ImageUrl is read back, so the SetPropertyValue
            // below rewrites the same value instead of losing it.
            if (user.ImageSource == null)
            {
                user.ImageURL = ProfileBase.Create(user.UserName, true).GetPropertyValue("ImageUrl").ToString();
            }
            else
            {
                user.ImageURL = SaveImageFile(user.UserName, user.ImageSource, ImgAbsolutePath);
            }
            ProfileBase profile = ProfileBase.Create(user.UserName,true);
            profile.SetPropertyValue("LastUpdate", DateTime.Now);
            profile.SetPropertyValue("First_Name", user.First_Name);
            profile.SetPropertyValue("Last_Name", user.Last_Name);
            profile.SetPropertyValue("DOB", user.DOB);
            profile.SetPropertyValue("Email", user.Email);
            profile.SetPropertyValue("ImageUrl", user.ImageURL);
            profile.SetPropertyValue("Gender", user.Gender);
            profile.SetPropertyValue("Country", user.Country);
            profile.SetPropertyValue("State", user.State);
            profile.SetPropertyValue("User_Active", true);
            profile.Save();
        }
        /// <summary>
        /// MembershipUser.ChangePassword returns false when the old password does not match or the
        /// new one fails the provider's rules, and both cases become the same DomainException.
        /// </summary>
        [Invoke]
        public void ChangePassword(string username, string oldpassword, string newpassword) {
            MembershipUser user = Membership.GetUser(username);
            if (!user.ChangePassword(oldpassword, newpassword)) {
                throw new DomainException(Resources.ErrorResources.MembershipPasswordChangeError);
            }
        }
        /// <summary>
        /// The question must match the stored one exactly, compared with case sensitivity. The
        /// answer then goes to the provider's ResetPassword, whose newly generated password is
        /// emailed to the account's address.
        /// </summary>
        [Invoke]
        public void ResetPassword(string username, string question, string answer) {
            MembershipUser user = Membership.GetUser(username);
            if (user.PasswordQuestion != question) {
                throw new DomainException(Resources.ErrorResources.MembershipQuestionMismatch);
            }
            string password = user.ResetPassword(answer);
            sentEmail(password, user.Email);
        }
        /// <summary>
        /// Returns the stored question so a client can show it before calling ResetPassword.
        /// </summary>
        [Invoke]
        public string GetSecurityQuestion(string username) {
            MembershipUser user = Membership.GetUser(username);
            return user.PasswordQuestion;
        }
       
        /// <summary>
        /// The provider accepts the new question and answer only when password is the account's
        /// current password, and a false result becomes a DomainException that reuses the
        /// password-change message.
        /// </summary>
        [Invoke]
        public void ChangeSecurityQuestionPassword(string username, string password, string question, string answer) {
            MembershipUser user = Membership.GetUser(username);
            if (!user.ChangePasswordQuestionAndAnswer(password,question,answer)) {
                throw new DomainException(Resources.ErrorResources.MembershipPasswordChangeError);
            }
        }
        /// <summary>
        /// Holds whatever GetImagesOfPerson last received. SaveImageFromFileURL has a parameter
        /// with the same name, which hides this property inside that method.
        /// </summary>
        public string ImageAbsolutePath
        {
            get { return imageAbsolutePath;}
            set { imageAbsolutePath=value;}
        }
        public string ImageRelURL
        {
            get { return imageRelURL;}
            set { imageRelURL=value;}
        }
        /// <summary>
        /// Lists the files in the person's folder under ImageOrgURL and turns each absolute path
        /// into a URL. It swaps the ImageOrgURL text for ImageOrgURLURL and backslashes for
        /// slashes. For example, C:\img\ann\a.jpg with ImageOrgURL C:\img and ImageOrgURLURL /img
        /// gives /img/ann/a.jpg. It returns null, not an empty array, when the folder is missing or
        /// lies outside the gallery root.
        /// </summary>
        [Invoke]
        public string[] GetImagesOfPerson(string currentperson,string ImageOrgURL,string ImageOrgURLURL)
        {
            string[] files = null;
            ImageAbsolutePath = ImageOrgURL;
            ImageRelURL = ImageOrgURLURL; 
            string DirectoryName = ImageOrgURL + "\\"+currentperson + "\\";

            string[] relfiles = null;
            if (IsInsideFolder(DirectoryName) && System.IO.Directory.Exists(DirectoryName))
            {
                files = System.IO.Directory.GetFiles(DirectoryName);
                relfiles = new string[files.Length];
                for (int i = 0; i < files.Length; i++)
                {
                    relfiles[i] = files[i].Replace(ImageOrgURL, ImageOrgURLURL).Replace("\\","/"); 
                }
            }

            return relfiles;
        }
        /// <summary>
        /// Both the folder and the final file path are checked, because fileName itself could
        /// contain .. segments that climb out of the person's folder. FileMode.Create overwrites an
        /// existing file of the same name, and the absolute path that was written is returned.
        /// </summary>
        [Invoke]
        public string SaveImageToGallery(string personname,string fileName, byte[] stream,string ImageOrgURL)
        {
            string filepath = ImageOrgURL + "\\"+personname +"\\";
            if (!IsInsideFolder(filepath) || !IsInsideFolder(filepath + fileName))
            {
                throw new UnauthorizedAccessException("Access to the path is denied.");
            }
            if(!System.IO.Directory.Exists(filepath))
                {
                    System.IO.Directory.CreateDirectory(filepath);
                }
            filepath = filepath + fileName; 
            
            FileStream fileObject = new FileStream(filepath, FileMode.Create, FileAccess.ReadWrite);
            fileObject.Write(stream, 0, stream.Length);
            fileObject.Close();

            
            return filepath;
        }
        /// <summary>
        /// ImageOrgURL and filename are joined with no separator, so filename has to begin with
        /// one, and backslashes are then turned into slashes, which GetFullPath accepts on Windows.
        /// A missing or out-of-root file is skipped without error, and the given filename is
        /// returned either way.
        /// </summary>
        [Invoke]
        public  string DeleteImageToGallery(string filename,string ImageOrgURL)
        {
            string filepath = ImageOrgURL + filename;
            filepath = filepath.Replace("\\", "/");  
            if(IsInsideFolder(filepath) && File.Exists(filepath))
            {
                File.Delete(filepath); 
            }

            return filename; 
        }
        /// <summary>
        /// Resolves the ImageGalleryAbsPath setting to a full path ending in exactly one separator,
        /// using the current directory when the setting is unset or empty. It then checks, ignoring
        /// case, that path resolves to something beneath that root. The added separator keeps
        /// sibling folders out: with root C:\img, C:\img\ann\a.jpg passes but C:\imgx\a.jpg and
        /// C:\img\..\etc fail. The root itself given without a trailing separator also fails, since
        /// C:\img does not start with C:\img\.
        /// </summary>
        private static bool IsInsideFolder(string path)
        {
            string baseFolder = ConfigurationManager.AppSettings["ImageGalleryAbsPath"];
            string root = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(path);
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// Stores uploaded bytes as fileName plus .jpg inside a folder that is also named fileName.
        /// With ImgAbsolutePath C:\img and fileName ann, the file becomes C:\img\ann\ann.jpg after
        /// path normalization. The folder is created if missing, an existing file is overwritten,
        /// and the absolute path is returned.
        /// </summary>
        public string SaveImageFile(string fileName, byte[] stream,string ImgAbsolutePath)
        {
            string _filePath =ImgAbsolutePath;
            _filePath = _filePath +"\\" + fileName +"\\";
            if (!IsInsideFolder(_filePath) || !IsInsideFolder(_filePath + fileName + ".jpg"))
            {
                throw new UnauthorizedAccessException("Access to the path is denied.");
            }
            if(!System.IO.Directory.Exists(_filePath))
            {
                System.IO.Directory.CreateDirectory(_filePath); 
            }
            _filePath = _filePath + fileName + ".jpg"; 
            FileStream fileObject = new FileStream(_filePath, FileMode.Create, FileAccess.ReadWrite);
            fileObject.Write(stream, 0, stream.Length);
            fileObject.Close();

            return _filePath;
        }
        /// <summary>
        /// Opens the file with OpenOrCreate, so a missing file is created empty and yields a
        /// zero-length array. The length is cast to int and the file is read into a single buffer
        /// of that size.
        /// </summary>
        private byte[] GetBytesFromImage(string fileName)
        {
            FileStream fileObject = new FileStream(fileName, FileMode.OpenOrCreate, FileAccess.ReadWrite);
            int length = (int)fileObject.Length;
            byte[] buffer = new byte[length];
            fileObject.Read(buffer, 0, length);
            fileObject.Close();

            return buffer;
        }
        /// <summary>
        /// Copies dummy.jpg from the folder to fileName plus .jpg in the same folder, with no
        /// per-user subfolder unlike SaveImageFile. ImageAbsolutePath is joined without adding a
        /// separator, so it has to end in one. For example, C:\img\ with ann gives C:\img\ann.jpg,
        /// copied from C:\img\dummy.jpg.
        /// </summary>
        public string SaveImageFromFileURL(string fileName,string ImageAbsolutePath)
        {
            

            string _filePath = ImageAbsolutePath;
            string _defaultfilePath = ImageAbsolutePath + "dummy.jpg";

            if (!IsInsideFolder(_filePath) || !IsInsideFolder(_filePath + fileName + ".jpg"))
            {
                throw new UnauthorizedAccessException("Access to the path is denied.");
            }
            if (!System.IO.Directory.Exists(_filePath))
            {
                System.IO.Directory.CreateDirectory(_filePath);
            }
            _filePath = _filePath + fileName + ".jpg";
            using (FileStream fileObject = new FileStream(_filePath, FileMode.Create, FileAccess.ReadWrite))
            using (FileStream _defaultfileObject = new FileStream(_defaultfilePath, FileMode.Open, FileAccess.Read))
            {
                int length = (int)_defaultfileObject.Length;
                byte[] buffer = new byte[length];
                _defaultfileObject.Read(buffer, 0, length);

                fileObject.Write(buffer, 0, length);
            }
            return _filePath;
        }
        /// <summary>
        /// Reads the SMTP sender, login, password, host and port from app settings on every call
        /// and sends one HTML message to the given address. SmtpException is caught only to be
        /// rethrown, so send failures reach ResetPassword's caller unchanged.
        /// </summary>
        private void sentEmail(string _password, string ToEmail)
        {
            string _from = ConfigurationManager.AppSettings.Get("FromE"); ;
            string _mailPassword = ConfigurationManager.AppSettings.Get("MailEmailPassword");
            string _username = ConfigurationManager.AppSettings.Get("MailEmailID"); ;
            // Convert.ToInt32 returns 0 for a missing setting and throws FormatException for
            // non-numeric text, and either happens before any mail object is created.
            int _port = Convert.ToInt32(ConfigurationManager.AppSettings.Get("MailEmailport"));
            string _host = ConfigurationManager.AppSettings.Get("MailEmailHost");
            try
            {
                using (MailMessage message = new MailMessage())
                using (SmtpClient smtpClient = new SmtpClient())
                {
                    message.From = new MailAddress(_from);
                    message.To.Add(new MailAddress(ToEmail));
                    message.Subject = "WelviDor New Password Email";

                    message.Body = BuildBody(ToEmail, _password);
                    message.IsBodyHtml = true;

                    smtpClient.Host = _host;
                    NetworkCredential cred = new NetworkCredential(); 
                    cred.UserName = _username;
                    cred.Password = _mailPassword; 
                    smtpClient.Credentials = cred;
                    smtpClient.Port = _port;
                    smtpClient.Send(message);
                }
            }
            catch (SmtpException)
            {
                throw;

            }
        }
       
        /// <summary>
        /// Builds the HTML body with line-break tags, showing ClientEmail as the login name and
        /// ClientPassword as plain text.
        /// </summary>
        private string BuildBody(string ClientEmail,string ClientPassword)
        {
            StringBuilder strBody = new StringBuilder();
            strBody.Append("This message was created by WelviDor Site Administration.<br><br>");
            strBody.Append("*** PLEASE DO NOT REPLY THIS MESSAGE ***<br><br>");
            strBody.Append("Please login using the following information:<br><br>");
            strBody.Append("Login Email   :" + ClientEmail + "<br><br>");
            strBody.Append("Password:" + ClientPassword + "<br><br>");
            strBody.Append("You can use these login credentials to login to WelviDor <br><br>");
            strBody.Append("Thank you for using and supporting  to WelviDor <br><br>");
            strBody.Append("Kind Regards<br><br><br>");
            strBody.Append("WelviDor<br>");
            return (strBody.ToString());
        }
        /// <summary>
        /// Handles RIA delete requests by deactivating the account rather than removing it. The
        /// Membership user stays, and the profile is rewritten with User_Active set to false. As in
        /// AddUser, an entity with no image bytes still triggers a copy of the default picture over
        /// the stored file.
        /// </summary>
        [Delete]
        public void DeleteUser(RegistrationData user)
        {
            if (!IsCurrentUser(user.UserName))
            {
                throw new UnauthorizedAccessException();
            }
            ProfileBase profile = ProfileBase.Create(user.UserName, true);
            string ImgAbsolutePath = ConfigurationManager.AppSettings["ImageGalleryAbsPath"];
            if (user.ImageSource == null)
            {
                user.ImageURL = SaveImageFromFileURL(user.UserName, ImgAbsolutePath);
            }
            else
            {
                user.ImageURL = SaveImageFile(user.UserName, user.ImageSource, ImgAbsolutePath);
            }
            profile.SetPropertyValue("LastUpdate", DateTime.Now);
            profile.SetPropertyValue("First_Name", user.First_Name);
            profile.SetPropertyValue("Last_Name", user.Last_Name);
            profile.SetPropertyValue("DOB", user.DOB);
            profile.SetPropertyValue("Email", user.Email);
            profile.SetPropertyValue("ImageUrl", user.ImageURL);
            profile.SetPropertyValue("Gender", user.Gender);
            profile.SetPropertyValue("Country", user.Country);
            profile.SetPropertyValue("State", user.State);
            profile.SetPropertyValue("User_Active", false);
            profile.Save();
        }
        /// <summary>
        /// This query method always throws, so any client query for the user collection fails with
        /// NotSupportedException.
        /// </summary>
        public IEnumerable<RegistrationData> GetUsers() {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Fills a RegistrationData from Membership first and then from the profile, so the
        /// profile's Email replaces the Membership one. An unknown name returns an empty object
        /// rather than null.
        /// </summary>
        public RegistrationData GetUser(string username) {
            RegistrationData user = new RegistrationData();
            MembershipUser uservalue = Membership.GetUser(username);
            if (uservalue != null)
            {
                user.Email = uservalue.Email;
                user.Question = uservalue.PasswordQuestion;
                user.UserName = uservalue.UserName;
                // Password is filled only when the caller asks about their own account, and stays
                // unset for anyone else.
                if (IsCurrentUser(username))
                {
                    user.Password = uservalue.GetPassword();
                }

                ProfileBase profile = ProfileBase.Create(username,true);
                user.First_Name = profile.GetPropertyValue("First_Name").ToString();
                user.Last_Name = profile.GetPropertyValue("Last_Name").ToString();
                // An unset DOB reads back as empty text and maps to DateTime.MinValue, while any
                // other text is parsed by Convert.ToDateTime using the server's culture.
                user.DOB = profile.GetPropertyValue("DOB").ToString()==string.Empty ? DateTime.MinValue : Convert.ToDateTime(profile.GetPropertyValue("DOB").ToString());
                user.Email = profile.GetPropertyValue("Email").ToString(); 
                user.ImageURL = profile.GetPropertyValue("ImageUrl").ToString(); 
                user.Gender = profile.GetPropertyValue("Gender").ToString(); 
                user.Country = profile.GetPropertyValue("Country").ToString(); 
                user.State = profile.GetPropertyValue("State").ToString(); 
            }
            return user;
        }

        /// <summary>
        /// True when the signed-in identity's name equals username, ignoring case.
        /// </summary>
        private static bool IsCurrentUser(string username)
        {
            return string.Equals(HttpContext.Current.User.Identity.Name, username, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Maps a failed creation status to the message AddUser throws. InvalidUserName,
        /// InvalidQuestion, InvalidAnswer and InvalidEmail return the enum name; for example,
        /// InvalidEmail gives "Validation Error: InvalidEmail". InvalidPassword reuses the
        /// password-change text, and unlisted statuses get a generic message.
        /// </summary>
        private static string ErrorCodeToString(MembershipCreateStatus createStatus) {
            switch (createStatus) {
                case MembershipCreateStatus.DuplicateUserName:
                    return Resources.ClientCultureBasedResources.GetResource(() => ErrorResources.MembershipCreateStatusDuplicateUserName);
                case MembershipCreateStatus.DuplicateEmail:
                    return Resources.ClientCultureBasedResources.GetResource(() => ErrorResources.MembershipCreateStatusDuplicateEmail); 
                case MembershipCreateStatus.ProviderError:
                    return Resources.ClientCultureBasedResources.GetResource(() => ErrorResources.MembershipCreateStatusProviderError); 
                case MembershipCreateStatus.UserRejected:
                    return Resources.ClientCultureBasedResources.GetResource(() => ErrorResources.MembershipCreateStatusUserRejected); 
                case MembershipCreateStatus.InvalidPassword:
                    return Resources.ClientCultureBasedResources.GetResource(() => ErrorResources.MembershipPasswordChangeError); 
                case MembershipCreateStatus.InvalidUserName:
                case MembershipCreateStatus.InvalidQuestion:
                case MembershipCreateStatus.InvalidAnswer:
                case MembershipCreateStatus.InvalidEmail:
                    return "Validation Error: " + createStatus.ToString();
                default:
                    return "Could not register the user, please verify the provided information and try again.";
            }
        }
        /// <summary>
        /// Translates Membership statuses into CreateUserStatus one to one, and statuses with no
        /// counterpart, such as ProviderError or UserRejected, become Failure.
        /// </summary>
        private static CreateUserStatus ConvertStatus(MembershipCreateStatus createStatus) {
            switch (createStatus) {
                case MembershipCreateStatus.Success:
                    return CreateUserStatus.Success;
                case MembershipCreateStatus.InvalidUserName:
                    return CreateUserStatus.InvalidUserName;
                case MembershipCreateStatus.InvalidPassword:
                    return CreateUserStatus.InvalidPassword;
                case MembershipCreateStatus.InvalidQuestion:
                    return CreateUserStatus.InvalidQuestion;
                case MembershipCreateStatus.InvalidAnswer:
                    return CreateUserStatus.InvalidAnswer;
                case MembershipCreateStatus.InvalidEmail:
                    return CreateUserStatus.InvalidEmail;
                case MembershipCreateStatus.DuplicateUserName:
                    return CreateUserStatus.DuplicateUserName;
                case MembershipCreateStatus.DuplicateEmail:
                    return CreateUserStatus.DuplicateEmail;
                default:
                    return CreateUserStatus.Failure;
            }
        }
        /// <summary>
        /// Returns Success without creating or changing anything.
        /// </summary>
        [Invoke(HasSideEffects = true)]
        public CreateUserStatus CreateUserTest() {
            return CreateUserStatus.Success;
        }
    }

    /// <summary>
    /// Mirrors part of MembershipCreateStatus for clients, with Failure as the catch-all for any
    /// status ConvertStatus does not map.
    /// </summary>
    public enum CreateUserStatus {
        Success,
        InvalidUserName,
        InvalidPassword,
        InvalidQuestion,
        InvalidAnswer,
        InvalidEmail,
        DuplicateUserName,
        DuplicateEmail,
        Failure
    }
    
 }
