namespace Yo.Web.Resources
{
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// Strongly typed access to ErrorResources.resx.
    /// </summary>
    public class ErrorResources
    {
        private static ResourceManager resourceManager;

        public static ResourceManager ResourceManager
        {
            get { return resourceManager ?? (resourceManager = new ResourceManager("Yo.Web.Resources.ErrorResources", typeof(ErrorResources).Assembly)); }
        }

        public static CultureInfo Culture { get; set; }

        public static string MembershipCreateStatusDuplicateUserName
        {
            get { return ResourceManager.GetString("MembershipCreateStatusDuplicateUserName", Culture); }
        }

        public static string MembershipCreateStatusDuplicateEmail
        {
            get { return ResourceManager.GetString("MembershipCreateStatusDuplicateEmail", Culture); }
        }

        public static string MembershipCreateStatusProviderError
        {
            get { return ResourceManager.GetString("MembershipCreateStatusProviderError", Culture); }
        }

        public static string MembershipCreateStatusUserRejected
        {
            get { return ResourceManager.GetString("MembershipCreateStatusUserRejected", Culture); }
        }

        public static string MembershipPasswordChangeError
        {
            get { return ResourceManager.GetString("MembershipPasswordChangeError", Culture); }
        }

        public static string MembershipQuestionMismatch
        {
            get { return ResourceManager.GetString("MembershipQuestionMismatch", Culture); }
        }

        public static string ValidationErrorRequiredField
        {
            get { return ResourceManager.GetString("ValidationErrorRequiredField", Culture); }
        }

        public static string ValidationErrorInvalidUserName
        {
            get { return ResourceManager.GetString("ValidationErrorInvalidUserName", Culture); }
        }

        public static string ValidationErrorInvalidEmail
        {
            get { return ResourceManager.GetString("ValidationErrorInvalidEmail", Culture); }
        }

        public static string ValidationErrorBadPasswordLength
        {
            get { return ResourceManager.GetString("ValidationErrorBadPasswordLength", Culture); }
        }

        public static string ValidationErrorBadPasswordStrength
        {
            get { return ResourceManager.GetString("ValidationErrorBadPasswordStrength", Culture); }
        }
    }
}
