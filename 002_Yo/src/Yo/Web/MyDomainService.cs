/*
 * Exposes WCF RIA Services authentication to the client through AuthenticationBase<User>, where
 * User adds an image URL and raw image bytes to the standard user.
 */
using System.Data.Entity;
using System.ServiceModel.DomainServices.Hosting;
using System.ServiceModel.DomainServices.Server.ApplicationServices;
using System.Web.Security;
using System.Web.UI;
using Yo.Web.Resources;

namespace Yo.Web
{
    [EnableClientAccess]
    public class AuthenticationService : AuthenticationBase<User>
    {
    }

    [EnableClientAccess]
    public class User : UserBase
    {
        public string ImageURL
        {
            get;
            set;
        }
        /// <summary>
        /// Excluded from profile usage, so these bytes are not read from or saved to the profile.
        /// </summary>
        [ProfileUsage(IsExcluded = true)]
        public byte[] ImageSource
        {
            get;
            set;
        }
    }
}
