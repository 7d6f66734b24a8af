/*
 * Carries one search result row to the client with every column as a string, because the service
 * fills it by calling ToString on each row value. User_Name is the key, so the client tells
 * results apart by user name.
 */
using System.ComponentModel.DataAnnotations;

namespace Yo.Web
{
    public sealed class ShowUserDetails
    {
        public string User_Id { get; set; }
        [Key]
        public string User_Name { get; set; }
        public string First_Name { get; set; }
        public string Last_Name { get; set; }
        public string Email { get; set; }
        public string User_Country { get; set; }
        public string User_States { get; set; }
        public string User_Active { get; set; }
        public string Image_Url { get; set; }
        public byte[] ImageSource { get; set; }

        /// <summary>
        /// Editable, so the client can change this value.
        /// </summary>
        [Editable(true)]
        public int IsExist { get; set; }
    }
}
