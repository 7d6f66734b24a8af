/*
 * Describes the fields of the registration form as a model checked by data annotations. Each
 * property carries a Display order and label key, a Required check and, on some, a pattern or
 * length check. Labels come from RegistrationDataResources and error messages from ErrorResources,
 * each looked up by its key name. Any validator that reads these attributes rejects input that
 * breaks a rule and reports the message under that key.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Resources;
using Yo.Web.Resources;

namespace Yo.Web
{
    public sealed class RegistrationData
    {
        /// <summary>
        /// Required rejects null and empty strings by default, so together with the pattern the
        /// value needs at least one ASCII letter, digit or underscore and nothing else. For
        /// example, "john_2" passes and "john.doe" fails.
        /// </summary>
        [Display(Order = 0, Name = "UserNameLabel", ResourceType = typeof(RegistrationDataResources))]
        [Key]
        [Required(ErrorMessageResourceName = "ValidationErrorRequiredField", ErrorMessageResourceType = typeof(ErrorResources))]
        [RegularExpression("^[a-zA-Z0-9_]*$", ErrorMessageResourceName = "ValidationErrorInvalidUserName", ErrorMessageResourceType = typeof(ErrorResources))]
        public string UserName { get; set; }

        /// <summary>
        /// Uses the same pattern and the same error message key as UserName, so a name such as
        /// "Mary Ann" fails because of its space.
        /// </summary>
        [Display(Order = 1, Name = "FirstNameLabel", ResourceType = typeof(RegistrationDataResources))]
        [Required(ErrorMessageResourceName = "ValidationErrorRequiredField", ErrorMessageResourceType = typeof(ErrorResources))]
        [RegularExpression("^[a-zA-Z0-9_]*$", ErrorMessageResourceName = "ValidationErrorInvalidUserName", ErrorMessageResourceType = typeof(ErrorResources))]
        public string First_Name { get; set; }

        [Display(Order = 2, Name = "LastNameLabel", ResourceType = typeof(RegistrationDataResources))]
        [Required(ErrorMessageResourceName = "ValidationErrorRequiredField", ErrorMessageResourceType = typeof(ErrorResources))]
        [RegularExpression("^[a-zA-Z0-9_]*$", ErrorMessageResourceName = "ValidationErrorInvalidUserName", ErrorMessageResourceType = typeof(ErrorResources))]
        public string Last_Name { get; set; }

        [Display(Order = 3, Name = "EmailLabel", ResourceType = typeof(RegistrationDataResources))]
        [Required(ErrorMessageResourceName = "ValidationErrorRequiredField", ErrorMessageResourceType = typeof(ErrorResources))]
        [RegularExpression("^([\\w-\\.]+)@((\\[[0-9]{1,3}\\.[0-9]{1,3}\\.[0-9]{1,3}\\.)|(([\\w-]+\\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\\]?)$", ErrorMessageResourceName = "ValidationErrorInvalidEmail", ErrorMessageResourceType = typeof(ErrorResources))]
        public string Email { get; set; }

        /// <summary>
        /// Length must be 7 to 50 characters, and the pattern needs at least one character outside
        /// ASCII letters and digits. "secret12" fails the pattern and "secret!1" passes both rules.
        /// </summary>
        [Display(Order = 4, Name = "PasswordLabel", Description = "PasswordDescription", ResourceType = typeof(RegistrationDataResources))]
        [Required(ErrorMessageResourceName = "ValidationErrorRequiredField", ErrorMessageResourceType = typeof(ErrorResources))]
        [StringLength(50, MinimumLength = 7, ErrorMessageResourceName = "ValidationErrorBadPasswordLength", ErrorMessageResourceType = typeof(ErrorResources))]
        [RegularExpression("^.*[^a-zA-Z0-9].*$", ErrorMessageResourceName = "ValidationErrorBadPasswordStrength", ErrorMessageResourceType = typeof(ErrorResources))]
        public string Password { get; set; }

        /// <summary>
        /// Nullable so an unset date stays null and Required can catch it; Required on a plain
        /// DateTime would always pass because its default is a real value.
        /// </summary>
        [Display(Order = 5, Name = "BirthDateLabel", ResourceType = typeof(RegistrationDataResources))]
        [Required(ErrorMessageResourceName = "ValidationErrorRequiredField", ErrorMessageResourceType = typeof(ErrorResources))]
        public DateTime? DOB { get; set; }

        [Display(Order = 6, Name = "GenderLabel", ResourceType = typeof(RegistrationDataResources))]
        [Required(ErrorMessageResourceName = "ValidationErrorRequiredField", ErrorMessageResourceType = typeof(ErrorResources))]
        public string Gender { get; set; }

        [Display(Order = 7, Name = "CountryLabel", ResourceType = typeof(RegistrationDataResources))]
        [Required(ErrorMessageResourceName = "ValidationErrorRequiredField", ErrorMessageResourceType = typeof(ErrorResources))]
        public string Country { get; set; }

        [Display(Order = 8, Name = "StateLabel", ResourceType = typeof(RegistrationDataResources))]
        [Required(ErrorMessageResourceName = "ValidationErrorRequiredField", ErrorMessageResourceType = typeof(ErrorResources))]
        public string State { get; set; }

        /// <summary>
        /// No Required attribute, so this field is optional, and AutoGenerateField=false keeps it
        /// out of generated forms even though it has an order.
        /// </summary>
        [Display(Order = 9,AutoGenerateField=false, Name = "ImageURLLabel", ResourceType = typeof(RegistrationDataResources))]
        public string ImageURL { get; set; }

        /// <summary>
        /// Raw image bytes carried with the registration; they are hidden from generated forms and
        /// not validated.
        /// </summary>
        [Display(AutoGenerateField = false)]
        public byte[] ImageSource { get; set; }

        /// <summary>
        /// Question and Answer are both required, so a registration cannot be submitted without the
        /// pair.
        /// </summary>
        [Display(Order = 10, Name = "SecurityQuestionLabel", ResourceType = typeof(RegistrationDataResources))]
        [Required(ErrorMessageResourceName = "ValidationErrorRequiredField", ErrorMessageResourceType = typeof(ErrorResources))]
        public string Question { get; set; }

        [Display(Order=11,Name = "SecurityAnswerLabel", ResourceType = typeof(RegistrationDataResources))]
        [Required(ErrorMessageResourceName = "ValidationErrorRequiredField", ErrorMessageResourceType = typeof(ErrorResources))]
        public string Answer { get; set; }
    }
}
