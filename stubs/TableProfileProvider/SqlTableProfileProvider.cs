// STAND-IN for the profile's store: a profile provider that keeps each profile property in a
// column of one table (one row a user, found by User_Name) through System.Data.SqlClient.
// Web.config names the table (attribute "table") and the connection string
// (attribute "connectionStringName"); each property's customProviderData names its column.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Data.SqlClient;
using System.Linq;
using System.Web.Configuration;
using System.Web.Profile;

namespace TableProfileProvider
{
    public class SqlTableProfileProvider : ProfileProvider
    {
        private string connectionString;
        private string table;

        public override string ApplicationName { get; set; }

        public override void Initialize(string name, NameValueCollection config)
        {
            connectionString = ConfigurationManager.ConnectionStrings[config["connectionStringName"]].ConnectionString;
            table = config["table"];
            ApplicationName = config["applicationName"] ?? "/";
            config.Remove("connectionStringName");
            config.Remove("table");
            config.Remove("applicationName");
            base.Initialize(name, config);
        }

        public override SettingsPropertyValueCollection GetPropertyValues(SettingsContext context, SettingsPropertyCollection collection)
        {
            SettingsPropertyValueCollection values = new SettingsPropertyValueCollection();
            List<SettingsProperty> properties = collection.Cast<SettingsProperty>().ToList();
            if (properties.Count == 0)
            {
                return values;
            }

            using (SqlConnection connection = new SqlConnection(connectionString))
            using (SqlCommand command = new SqlCommand("SELECT " + string.Join(", ", properties.Select(Column)) + " FROM " + table + " WHERE User_Name = @UserName", connection))
            {
                command.Parameters.AddWithValue("@UserName", (string)context["UserName"]);
                connection.Open();
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    bool found = reader.Read();
                    for (int i = 0; i < properties.Count; i++)
                    {
                        SettingsPropertyValue value = new SettingsPropertyValue(properties[i]);
                        if (found && !reader.IsDBNull(i))
                        {
                            value.PropertyValue = Convert.ChangeType(reader.GetValue(i), properties[i].PropertyType);
                            value.IsDirty = false;
                        }

                        values.Add(value);
                    }
                }
            }

            return values;
        }

        public override void SetPropertyValues(SettingsContext context, SettingsPropertyValueCollection collection)
        {
            List<SettingsPropertyValue> dirty = collection.Cast<SettingsPropertyValue>().Where(v => v.IsDirty).ToList();
            if (dirty.Count == 0)
            {
                return;
            }

            using (SqlConnection connection = new SqlConnection(connectionString))
            using (SqlCommand command = new SqlCommand())
            {
                command.Connection = connection;
                command.Parameters.AddWithValue("@UserName", (string)context["UserName"]);
                for (int i = 0; i < dirty.Count; i++)
                {
                    command.Parameters.AddWithValue("@p" + i, dirty[i].PropertyValue ?? DBNull.Value);
                }

                connection.Open();
                command.CommandText = "UPDATE " + table + " SET " + string.Join(", ", dirty.Select((v, i) => Column(v.Property) + " = @p" + i)) + " WHERE User_Name = @UserName";
                if (command.ExecuteNonQuery() == 0)
                {
                    command.CommandText = "INSERT INTO " + table + " (User_Name, " + string.Join(", ", dirty.Select(v => Column(v.Property)))
                        + ") VALUES (@UserName, " + string.Join(", ", dirty.Select((v, i) => "@p" + i)) + ")";
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>The column of a property: its customProviderData in Web.config, else its name.</summary>
        private static string Column(SettingsProperty property)
        {
            ProfileSection section = (ProfileSection)WebConfigurationManager.GetSection("system.web/profile");
            ProfilePropertySettings settings = section.PropertySettings[property.Name];
            return settings == null || string.IsNullOrEmpty(settings.CustomProviderData) ? property.Name : settings.CustomProviderData;
        }

        public override int DeleteProfiles(ProfileInfoCollection profiles)
        {
            throw new NotSupportedException();
        }

        public override int DeleteProfiles(string[] usernames)
        {
            throw new NotSupportedException();
        }

        public override int DeleteInactiveProfiles(ProfileAuthenticationOption authenticationOption, DateTime userInactiveSinceDate)
        {
            throw new NotSupportedException();
        }

        public override int GetNumberOfInactiveProfiles(ProfileAuthenticationOption authenticationOption, DateTime userInactiveSinceDate)
        {
            throw new NotSupportedException();
        }

        public override ProfileInfoCollection GetAllProfiles(ProfileAuthenticationOption authenticationOption, int pageIndex, int pageSize, out int totalRecords)
        {
            throw new NotSupportedException();
        }

        public override ProfileInfoCollection GetAllInactiveProfiles(ProfileAuthenticationOption authenticationOption, DateTime userInactiveSinceDate, int pageIndex, int pageSize, out int totalRecords)
        {
            throw new NotSupportedException();
        }

        public override ProfileInfoCollection FindProfilesByUserName(ProfileAuthenticationOption authenticationOption, string usernameToMatch, int pageIndex, int pageSize, out int totalRecords)
        {
            throw new NotSupportedException();
        }

        public override ProfileInfoCollection FindInactiveProfilesByUserName(ProfileAuthenticationOption authenticationOption, string usernameToMatch, DateTime userInactiveSinceDate, int pageIndex, int pageSize, out int totalRecords)
        {
            throw new NotSupportedException();
        }
    }
}
