/*
 * Exposes the chat database and the photo folder to service clients. Each data operation builds a
 * stored-procedure command on a new connection from the "OnlineChatDatabase" connection string,
 * passes names and other arguments as parameters, and runs it through SqlDataAdapter.Fill, which
 * opens and closes the connection itself. Reading operations turn the filled DataTable into lists
 * through ConvertDataTableToPerson or ConvertDataTableToUserMessage, while writing ones ignore any
 * rows that come back. Image reads and writes pass through IsInPhotoFolder, which confines every
 * path to the folder named by the "photoPath" app setting. Only methods marked OperationContract
 * are callable by clients.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using System.IO;
using System.ServiceModel;                                          // used to declare service-related attributes
using System.ServiceModel.Activation;                               // used to declare service-related attributes
using System.Configuration;
using SharedDataContract;


namespace ChatApplication
{
    /* NOTE:  You can use the "Rename" command on the context menu to change the class name "DataService" in both code and config file together. */
    [ServiceBehavior(MaxItemsInObjectGraph = int.MaxValue, AutomaticSessionShutdown = true, AddressFilterMode = AddressFilterMode.Any)]
    [ServiceContract(Namespace = "")]
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public class DataService
    {
        /// <summary>
        /// The counter lives on the service instance and starts at 0 for each new instance; only
        /// Increment1 reads or changes it.
        /// </summary>
        int intCounter = 0;

        /// <summary>
        /// Increment
        /// </summary>
        /// <returns>int</returns>
        [OperationContract]
        [FaultContract(typeof(string))]
        public int Increment1()
        {
            try
            {
                intCounter++;
            }
            catch (Exception)
            {
                // An exception here reaches the client as a FaultException<string> whose detail is
                // "faultDetailtest", matching the FaultContract(typeof(string)) declared above.
                throw new FaultException<string>("faultDetailtest", "Error while getting user list.");
            }

            // The first call on a new instance returns 1 and the second returns 2.
            return intCounter;
        }

        /// <summary>
        /// GetPersonList
        /// </summary>
        /// <returns>List of PersonList</returns>
        [OperationContract]
        public List<Person> GetPersonList(Person personname)
        {
            // Fill opens the connection when it is closed and closes it again afterwards, so no
            // explicit Open or Close is needed.
            SqlConnection mySqlConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["OnlineChatDatabase"].ConnectionString);
            SqlCommand MySqlCommand = new SqlCommand();
            // A null personname throws NullReferenceException here, before the database is
            // reached. Only its Name goes to the procedure.
            SqlParameter param1 = new SqlParameter("@personname", personname.Name);
            MySqlCommand.CommandText = "GetPersonList";
            MySqlCommand.CommandType = CommandType.StoredProcedure;
            MySqlCommand.Connection = mySqlConnection;
            MySqlCommand.Parameters.Add(param1);
            SqlDataAdapter mySqlDataAdapter = new SqlDataAdapter(MySqlCommand);
            DataTable dataTable = new DataTable();
            mySqlDataAdapter.Fill(dataTable);

            // The result set must contain User_Name, User_Active and Image_Url, or the conversion
            // throws when it reads a row.
            return ConvertDataTableToPerson(dataTable);
        }

        /// <summary>
        /// GetActivePersonList
        /// </summary>
        /// <param name="personname">personname</param>
        /// <returns>List of Person</returns>
        [OperationContract]
        public List<Person> GetActivePersonList(Person personname)
        {
            SqlConnection mySqlConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["OnlineChatDatabase"].ConnectionString);
            SqlCommand MySqlCommand = new SqlCommand();
            SqlParameter param1 = new SqlParameter("@personname", personname.Name);
            // This follows the same steps as GetPersonList but calls GetActivePersonList; which
            // persons count as active is decided inside that procedure.
            MySqlCommand.CommandText = "GetActivePersonList";
            MySqlCommand.CommandType = CommandType.StoredProcedure;
            MySqlCommand.Connection = mySqlConnection;
            MySqlCommand.Parameters.Add(param1);
            SqlDataAdapter mySqlDataAdapter = new SqlDataAdapter(MySqlCommand);
            DataTable dataTable = new DataTable();
            mySqlDataAdapter.Fill(dataTable);

            return ConvertDataTableToPerson(dataTable);
        }

        /// <summary>
        /// SetDeActivePersonList
        /// </summary>
        /// <param name="personname">Person</param>
        [OperationContract]
        public void SetDeActivePersonList(Person personname)
        {
            SqlConnection mySqlConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["OnlineChatDatabase"].ConnectionString);
            SqlCommand MySqlCommand = new SqlCommand();
            SqlParameter param1 = new SqlParameter("@personname", personname.Name);
            MySqlCommand.CommandText = "SetDeActivePersonList";
            MySqlCommand.CommandType = CommandType.StoredProcedure;
            MySqlCommand.Connection = mySqlConnection;
            MySqlCommand.Parameters.Add(param1);
            SqlDataAdapter mySqlDataAdapter = new SqlDataAdapter(MySqlCommand);
            DataTable dataTable = new DataTable();
            // Fill is used only to execute the procedure. The table it fills is discarded, so the
            // effect on the database is the whole result.
            mySqlDataAdapter.Fill(dataTable);
        }

        /// <summary>
        /// SetUserToUserList
        /// </summary>
        /// <param name="personname">Person</param>
        /// <param name="newpersonname">Person</param>
        /// <param name="Isadded">int</param>
        public void SetUserToUserList(Person personname, Person newpersonname, int Isadded)
        {
            // This method is not marked OperationContract, so service clients cannot call it; only
            // server code can.
            SqlConnection mySqlConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["OnlineChatDatabase"].ConnectionString);
            SqlCommand MySqlCommand = new SqlCommand();
            SqlParameter param1 = new SqlParameter("@personname", personname.Name);
            SqlParameter param2 = new SqlParameter("@newpersonname", newpersonname.Name);
            // The parameter is typed explicitly as a 4-byte Int, so the flag is sent as an integer
            // rather than having its type inferred from the value.
            SqlParameter param3 = new SqlParameter("@isadded", SqlDbType.Int, 4);
            param3.Value = Isadded;
            // Calls AddUserToUserList with both names and passes the Isadded flag unchanged.
            MySqlCommand.CommandText = "AddUserToUserList";
            MySqlCommand.CommandType = CommandType.StoredProcedure;
            MySqlCommand.Connection = mySqlConnection;
            MySqlCommand.Parameters.Add(param1);
            MySqlCommand.Parameters.Add(param2);
            MySqlCommand.Parameters.Add(param3);
            SqlDataAdapter mySqlDataAdapter = new SqlDataAdapter(MySqlCommand);
            DataTable dataTable = new DataTable();
            mySqlDataAdapter.Fill(dataTable);
        }

        /// <summary>
        /// GetUserMessages
        /// </summary>
        /// <param name="personname">string</param>
        /// <returns>List of UserMessage</returns>
        [OperationContract]
        public List<UserMessage> GetUserMessages(string personname)
        {
            SqlConnection mySqlConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["OnlineChatDatabase"].ConnectionString);
            SqlCommand MySqlCommand = new SqlCommand();
            SqlParameter param1 = new SqlParameter("@personname", personname);
            // Rows must supply FromPerson, ToPerson, Subject, Message and CreatedDate for
            // ConvertDataTableToUserMessage below.
            MySqlCommand.CommandText = "GetUserMessage";
            MySqlCommand.CommandType = CommandType.StoredProcedure;
            MySqlCommand.Connection = mySqlConnection;
            MySqlCommand.Parameters.Add(param1);
            SqlDataAdapter mySqlDataAdapter = new SqlDataAdapter(MySqlCommand);
            DataTable dataTable = new DataTable();
            mySqlDataAdapter.Fill(dataTable);

            return ConvertDataTableToUserMessage(dataTable);
        }

        /// <summary>
        /// SetUserMessage
        /// </summary>
        /// <param name="personFrom">Person</param>
        /// <param name="personTo">Person</param>
        /// <param name="subject">string</param>
        /// <param name="message">string</param>
        [OperationContract]
        public void SetUserMessage(Person personFrom, Person personTo, string subject, string message)
        {
            SqlConnection mySqlConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["OnlineChatDatabase"].ConnectionString);
            SqlCommand MySqlCommand = new SqlCommand();
            // Both Person arguments must be non-null; subject and message go through as given.
            SqlParameter param1 = new SqlParameter("@personnameFrom", personFrom.Name);
            SqlParameter param2 = new SqlParameter("@personnameTo", personTo.Name);
            SqlParameter param3 = new SqlParameter("@subject", subject);
            SqlParameter param4 = new SqlParameter("@message", message);
            // Parameters can be added before CommandText and CommandType are set, because only the
            // command's state at Fill time matters.
            MySqlCommand.Parameters.Add(param1);
            MySqlCommand.Parameters.Add(param2);
            MySqlCommand.Parameters.Add(param3);
            MySqlCommand.Parameters.Add(param4);
            MySqlCommand.CommandText = "SaveUserMessage";
            MySqlCommand.CommandType = CommandType.StoredProcedure;
            MySqlCommand.Connection = mySqlConnection;
            SqlDataAdapter mySqlDataAdapter = new SqlDataAdapter(MySqlCommand);
            DataTable dataTable = new DataTable();
            mySqlDataAdapter.Fill(dataTable);
        }

        /// <summary>
        /// GetSearchPersonList
        /// </summary>
        /// <param name="personname">string</param>
        /// <param name="personfirstname">string</param>
        /// <param name="personlastname">string</param>
        /// <returns>List of Searcted Person</returns>
         [OperationContract]
        public List<Person> GetSearchPersonList(string personname, string personfirstname, string personlastname)
        {
            SqlConnection mySqlConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["OnlineChatDatabase"].ConnectionString);
            SqlCommand MySqlCommand = new SqlCommand();
            // All three search terms go to GetSearchPersonList as separate parameters, and how
            // they combine is up to the procedure.
            SqlParameter param1 = new SqlParameter("@personname", personname);
            SqlParameter param2 = new SqlParameter("@personFirstName", personfirstname);
            SqlParameter param3 = new SqlParameter("@personLastName", personlastname);
            MySqlCommand.CommandText = "GetSearchPersonList";
            MySqlCommand.CommandType = CommandType.StoredProcedure;
            MySqlCommand.Connection = mySqlConnection;
            MySqlCommand.Parameters.Add(param1);
            MySqlCommand.Parameters.Add(param2);
            MySqlCommand.Parameters.Add(param3);
            SqlDataAdapter mySqlDataAdapter = new SqlDataAdapter(MySqlCommand);
            DataTable dataTable = new DataTable();
            mySqlDataAdapter.Fill(dataTable);

            // The rows have the same shape as those from GetPersonList and are converted the same
            // way.
            return ConvertDataTableToPerson(dataTable);

        }

        /// <summary>
        /// ConvertDataTableToPerson
        /// </summary>
        /// <param name="dt">DataTable</param>
        /// <returns>List of Person</returns>
        public List<Person> ConvertDataTableToPerson(System.Data.DataTable dt)
        {
            List<Person> lstPerson = null;
            Person person = null;
            // A null table gives null rather than an empty list, while a table with no rows gives
            // an empty list.
            if (dt != null)
            {
                lstPerson = new List<Person>();

                foreach (System.Data.DataRow dr in dt.Rows)
                {
                    // A new Person is created for each row, so every list entry is its own object
                    // even though one variable is reused.
                    person = new Person();
                    // ToString turns a database null into an empty string, so Name and ImageURL
                    // are never null here.
                    person.Name = dr["User_Name"].ToString();
                    // Convert.ToBoolean accepts a bit or a number (non-zero is true) but throws
                    // InvalidCastException on a database null. For example, the row ("ann", 1,
                    // "a.jpg") gives Name "ann", IsActive true and ImageURL "a.jpg".
                    person.IsActive = Convert.ToBoolean(dr["User_Active"]);
                    person.ImageURL = dr["Image_Url"].ToString();
                    lstPerson.Add(person);
                }
            }

            return lstPerson;
        }

        /// <summary>
        /// ConvertDataTableToUserMessage
        /// </summary>
        /// <param name="dt">DataTable</param>
        /// <returns>List of UserMessage</returns>
        public List<UserMessage> ConvertDataTableToUserMessage(System.Data.DataTable dt)
        {
            List<UserMessage> lstUserMessage = null;
            UserMessage usermessage = null;
            // The same null and empty rules apply as in ConvertDataTableToPerson.
            if (dt != null)
            {
                lstUserMessage = new List<UserMessage>();

                foreach (System.Data.DataRow dr in dt.Rows)
                {
                    usermessage = new UserMessage();
                    usermessage.FromName = dr["FromPerson"].ToString();
                    usermessage.ToName = dr["ToPerson"].ToString();
                    usermessage.Subject = dr["Subject"].ToString();
                    usermessage.Message = dr["Message"].ToString();
                    // The date makes a round trip through its string form and is parsed back with
                    // the current culture. A database null becomes an empty string, which
                    // Convert.ToDateTime rejects with FormatException.
                    usermessage.CreatedDate = Convert.ToDateTime(dr["CreatedDate"].ToString());
                    lstUserMessage.Add(usermessage);
                }
            }

            return lstUserMessage;
        }

        /// <summary>
        /// GetImageStream
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns>binaryStream</returns>
        [OperationContract]
        public byte[] GetImageStream(string filePath)
        {
            // A null or empty path returns null without touching the file system.
            byte[] bytes = null;
            if (!string.IsNullOrEmpty(filePath))
            {
                // The check runs before the file is opened, so a path outside the photo folder
                // never reaches FileStream.
                if (!IsInPhotoFolder(filePath))
                {
                    throw new UnauthorizedAccessException("Access to the path is denied.");
                }

                // A missing file throws FileNotFoundException from this constructor.
                FileStream fsTreat = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                if (fsTreat != null)
                {
                    // The array is sized to the whole file, so the image comes back as one array.
                    bytes = new byte[fsTreat.Length];
                    fsTreat.Read(bytes, 0, (int)fsTreat.Length);
                }
                fsTreat.Close();
            }
            return bytes;
        }

        /// <summary>
        /// SaveImageFile
        /// </summary>
        /// <param name="fileName">file name</param>
        /// <param name="stream">file pixels</param>
        /// <returns>ImagePathUrl</returns>
        public string SaveImageFile(string fileName, byte[] stream)
        {
            // Plain concatenation is used, so photoPath must end with a separator to act as a
            // folder. For example, photoPath "C:\img\" and fileName "ann" give "C:\img\ann.jpg",
            // and that full file path is what the method returns.
            string fileLocation = ConfigurationManager.AppSettings["photoPath"] + fileName + ".jpg";
            // The check runs after the name is joined, so a fileName whose ".." segments lead out
            // of the folder is refused.
            if (!IsInPhotoFolder(fileLocation))
            {
                throw new UnauthorizedAccessException("Access to the path is denied.");
            }

            // FileMode.Create replaces an existing file with the same name.
            FileStream fileStream = new FileStream(fileLocation, FileMode.Create, FileAccess.ReadWrite);
            fileStream.Write(stream, 0, stream.Length);
            fileStream.Close();
            return fileLocation;
        }

        /// <summary>
        /// Checks that a path resolves to a location inside the photo folder
        /// </summary>
        /// <param name="path">file path</param>
        /// <returns>true when the path lies within the photo folder</returns>
        private static bool IsInPhotoFolder(string path)
        {
            // A missing setting becomes an empty string, which makes the base folder the process's
            // current directory.
            string photoPath = ConfigurationManager.AppSettings["photoPath"] ?? string.Empty;
            // Appending "x" and taking the directory keeps everything up to the last separator.
            // For example, "C:\img\" gives "C:\img", and "C:\img\ab" also gives "C:\img", which
            // matches how SaveImageFile joins names.
            string baseFolder = Path.GetDirectoryName(Path.GetFullPath(photoPath + "x"));
            // The trailing separator stops sibling folders from matching: with base "C:\img\", the
            // path "C:\img2\a.jpg" fails. A root such as "C:\" already ends with one and is left
            // as it is.
            if (!baseFolder.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
            {
                baseFolder += Path.DirectorySeparatorChar;
            }

            // GetFullPath resolves ".." and relative segments first, so "C:\img\..\x.jpg" becomes
            // "C:\x.jpg" and is refused. The prefix comparison ignores case.
            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(baseFolder, StringComparison.OrdinalIgnoreCase);
        }
    }
}
