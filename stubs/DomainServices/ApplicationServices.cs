// STAND-IN for WCF RIA Services: the authentication service base, doing its work through
// Membership, FormsAuthentication, Roles and the ASP.NET profile.
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Profile;
using System.Web.Security;

namespace System.ServiceModel.DomainServices.Server.ApplicationServices
{
    public class UserBase
    {
        [Key]
        public string Name { get; set; }

        public IEnumerable<string> Roles { get; set; }

        public bool IsAuthenticated
        {
            get { return !string.IsNullOrEmpty(Name); }
        }
    }

    /// <summary>Keeps a property of the user out of the profile.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ProfileUsageAttribute : Attribute
    {
        /// <summary>
        /// Only IsExcluded is offered here; the public attribute also has Alias, which maps a
        /// property to a profile property of another name. This stub lacks it, so ProfileName
        /// matches names without regard to case instead.
        /// </summary>
        public bool IsExcluded { get; set; }
    }

    /// <summary>
    /// Unlike the public class, nothing here is virtual, so a derived service cannot replace how
    /// users are validated, loaded or saved.
    /// </summary>
    public abstract class AuthenticationBase<T> : DomainService where T : UserBase, new()
    {
        public T Login(string userName, string password, bool isPersistent, string customData)
        {
            if (!Membership.ValidateUser(userName, password))
            {
                return null;
            }

            FormsAuthentication.SetAuthCookie(userName, isPersistent);
            return LoadUser(userName);
        }

        public T Logout()
        {
            FormsAuthentication.SignOut();
            return new T();
        }

        public T GetUser()
        {
            HttpContext context = HttpContext.Current;
            return context.User != null && context.User.Identity.IsAuthenticated ? LoadUser(context.User.Identity.Name) : new T();
        }

        public void UpdateUser(T user)
        {
            HttpContext context = HttpContext.Current;
            if (context.User == null || !context.User.Identity.IsAuthenticated || context.User.Identity.Name != user.Name)
            {
                throw new UnauthorizedAccessException("Only the signed-in user can be updated.");
            }

            ProfileBase profile = ProfileBase.Create(user.Name, true);
            foreach (PropertyInfo property in ProfileProperties())
            {
                profile.SetPropertyValue(ProfileName(property), property.GetValue(user, null));
            }

            profile.Save();
        }

        private T LoadUser(string userName)
        {
            T user = new T();
            user.Name = userName;
            user.Roles = Roles.Enabled ? Roles.GetRolesForUser(userName) : new string[0];
            ProfileBase profile = ProfileBase.Create(userName, true);
            foreach (PropertyInfo property in ProfileProperties())
            {
                object value = profile.GetPropertyValue(ProfileName(property));
                property.SetValue(user, value == null ? null : Convert.ChangeType(value, Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType), null);
            }

            return user;
        }

        private static IEnumerable<PropertyInfo> ProfileProperties()
        {
            return typeof(T).GetProperties().Where(p => p.DeclaringType != typeof(UserBase) && p.CanWrite
                && !p.GetCustomAttributes(typeof(ProfileUsageAttribute), true).Cast<ProfileUsageAttribute>().Any(a => a.IsExcluded));
        }

        /// <summary>The profile property of the same name, matched without regard to case.</summary>
        private static string ProfileName(PropertyInfo property)
        {
            return ProfileBase.Properties.Cast<System.Configuration.SettingsProperty>().Select(p => p.Name)
                .FirstOrDefault(n => string.Equals(n, property.Name, StringComparison.OrdinalIgnoreCase)) ?? property.Name;
        }
    }
}
