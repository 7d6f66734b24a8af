namespace Yo.Web.Resources
{
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// Strongly typed access to RegistrationDataResources.resx.
    /// </summary>
    public class RegistrationDataResources
    {
        private static ResourceManager resourceManager;

        public static ResourceManager ResourceManager
        {
            get { return resourceManager ?? (resourceManager = new ResourceManager("Yo.Web.Resources.RegistrationDataResources", typeof(RegistrationDataResources).Assembly)); }
        }

        public static CultureInfo Culture { get; set; }

        public static string UserNameLabel
        {
            get { return ResourceManager.GetString("UserNameLabel", Culture); }
        }

        public static string FirstNameLabel
        {
            get { return ResourceManager.GetString("FirstNameLabel", Culture); }
        }

        public static string LastNameLabel
        {
            get { return ResourceManager.GetString("LastNameLabel", Culture); }
        }

        public static string EmailLabel
        {
            get { return ResourceManager.GetString("EmailLabel", Culture); }
        }

        public static string PasswordLabel
        {
            get { return ResourceManager.GetString("PasswordLabel", Culture); }
        }

        public static string PasswordDescription
        {
            get { return ResourceManager.GetString("PasswordDescription", Culture); }
        }

        public static string BirthDateLabel
        {
            get { return ResourceManager.GetString("BirthDateLabel", Culture); }
        }

        public static string GenderLabel
        {
            get { return ResourceManager.GetString("GenderLabel", Culture); }
        }

        public static string CountryLabel
        {
            get { return ResourceManager.GetString("CountryLabel", Culture); }
        }

        public static string StateLabel
        {
            get { return ResourceManager.GetString("StateLabel", Culture); }
        }

        public static string ImageURLLabel
        {
            get { return ResourceManager.GetString("ImageURLLabel", Culture); }
        }

        public static string SecurityQuestionLabel
        {
            get { return ResourceManager.GetString("SecurityQuestionLabel", Culture); }
        }

        public static string SecurityAnswerLabel
        {
            get { return ResourceManager.GetString("SecurityAnswerLabel", Culture); }
        }
    }
}
