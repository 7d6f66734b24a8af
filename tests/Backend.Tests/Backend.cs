/*
 * Static helpers give every test the same fixed addresses: the run folder from RUN_DIR, the SQL
 * Server connection string and the site's base URL. Query runs parameterized SQL on a fresh
 * connection and returns a DataTable; AddActiveUser builds on it. Call posts JSON to a site
 * operation and parses the reply. The assembly attribute makes xUnit run the test collections one
 * after another, not in parallel.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Backend.Tests
{
    /// <summary>
    /// Where the programs that scripts/backend.sh started listen, and small ways to reach them.
    /// </summary>
    public static class Backend
    {
        /// <summary>
        /// When RUN_DIR is unset, the run folder is /tmp/backend-run, so ImageFolder becomes
        /// /tmp/backend-run/site/yoimage/.
        /// </summary>
        public static readonly string RunDir = Environment.GetEnvironmentVariable("RUN_DIR") ?? "/tmp/backend-run";
        /// <summary>
        /// With Pooling=false, each Query opens a new physical connection, and disposing it really
        /// closes it. Enlist=false keeps it out of any ambient transaction.
        /// </summary>
        public const string Database = "Data Source=127.0.0.1,14330;Initial Catalog=OnlineChat;User ID=yo;Password=yo;Pooling=false;Enlist=false";
        public const string Site = "http://127.0.0.1:8080/";

        public static string ImageFolder
        {
            // The trailing slash lets callers append a file name directly.
            get { return Path.Combine(RunDir, "site", "yoimage") + "/"; }
        }

        /// <summary>A user name no other test uses.</summary>
        public static string NewName(string prefix)
        {
            // The prefix gets the first 8 hex digits of a new GUID, so "amy" becomes an
            // 11-character name.
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        public static DataTable Query(string sql, params object[] namesAndValues)
        {
            using (SqlConnection connection = new SqlConnection(Database))
            using (SqlCommand command = new SqlCommand(sql, connection))
            {
                // The params must alternate name, value, name, value; an odd count makes
                // namesAndValues[i + 1] throw.
                for (int i = 0; i < namesAndValues.Length; i += 2)
                {
                    command.Parameters.AddWithValue((string)namesAndValues[i], namesAndValues[i + 1]);
                }

                DataTable table = new DataTable();
                // Fill opens and closes the connection itself. For an INSERT it runs the statement
                // and returns an empty table.
                new SqlDataAdapter(command).Fill(table);
                return table;
            }
        }

        public static void AddActiveUser(string name, string firstName = null, string lastName = null)
        {
            Query("INSERT INTO tbl_UserDetails (User_Name, First_Name, Last_Name, Email, User_Active) VALUES (@name, @first, @last, @email, 1)",
                "@name", name, "@email", name + "@example.org", "@first", (object)firstName ?? DBNull.Value, "@last", (object)lastName ?? DBNull.Value);
        }

        /// <summary>Calls a domain operation as the client does and returns the JSON answer with the HTTP status.</summary>
        public static JObject Call(HttpClient client, string service, string operation, object arguments, out int status)
        {
            // JObject.FromObject turns an anonymous object's properties into the JSON keys; an
            // argument that serializes to a non-object makes it throw.
            StringContent body = new StringContent(JObject.FromObject(arguments).ToString(), Encoding.UTF8, "application/json");
            HttpResponseMessage response = client.PostAsync(Site + service + ".svc/json/" + operation, body).Result;
            status = (int)response.StatusCode;
            // The body is parsed whatever the status, so a reply that is not JSON throws here
            // before the caller can see the status.
            return JObject.Parse(response.Content.ReadAsStringAsync().Result);
        }

        public static JObject Call(HttpClient client, string service, string operation, object arguments)
        {
            int status;
            JObject answer = Call(client, service, operation, arguments, out status);
            // The server's answer becomes the assertion message, so a failing status shows what
            // came back.
            Assert.True(status == 200, answer.ToString());
            return answer;
        }
    }
}
