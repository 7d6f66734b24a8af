/*
 * Attaches a nested metadata class through MetadataTypeAttribute. Attributes placed on the
 * metadata class's properties are read as metadata for the same-named properties of
 * vw_UserActiveDetails. Those properties mirror the view's columns, but none of them has an
 * attribute here.
 */
namespace Yo.Web
{
    using System.ComponentModel.DataAnnotations;

    [MetadataTypeAttribute(typeof(vw_UserActiveDetails.vw_UserActiveDetailsMetadata))]
    public class vw_UserActiveDetails
    {

        /// <summary>
        /// The private constructor means the class is only read for its property attributes and is
        /// never created.
        /// </summary>
        internal sealed class vw_UserActiveDetailsMetadata
        {

            // Metadata classes are not meant to be instantiated.
            private vw_UserActiveDetailsMetadata()
            {
            }

            public string Email { get; set; }

            public string First_Name { get; set; }

            public string Image_Url { get; set; }

            public string Last_Name { get; set; }

            public bool User_Active { get; set; }

            public string User_Country { get; set; }

            public int User_Id { get; set; }

            public string User_Name { get; set; }

            public string User_States { get; set; }
        }
    }
}
