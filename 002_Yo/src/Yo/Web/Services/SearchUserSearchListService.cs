/*
 * Exposes one query, GetUsers, that a client can call through a domain service. It runs the
 * GetSearchPersonList stored procedure with the caller's name and the searched name and fills a
 * DataTable. Each row is then copied into a ShowUserDetails, and the image file named in the row
 * is read from the server's disk into bytes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.IO;
using System.ServiceModel.DomainServices.Hosting;
using System.ServiceModel.DomainServices.Server;
using System.Web;
using System.Data.SqlClient;
using System.Configuration;
using System.Collections;

namespace Yo.Web.Services
{
    [EnableClientAccess()]
    public class SearchUserSearchListService : DomainService
    {
        public IEnumerable<ShowUserDetails> GetUsers(string currentperson, string personname)
        {
            // Reads the connection string by the name OnlineChatDatabase; if that entry is missing
            // the indexer returns null and reading ConnectionString throws.
            SqlConnection sc = new SqlConnection(ConfigurationManager.ConnectionStrings["OnlineChatDatabase"].ConnectionString);
            SqlCommand sf = new SqlCommand();
            SqlParameter cr = new SqlParameter("@currentname", currentperson);
            SqlParameter prn = new SqlParameter("@personname", personname);

            sf.CommandText = "GetSearchPersonList";
            sf.CommandType = CommandType.StoredProcedure;
            sf.Connection = sc;
            sf.Parameters.Add(cr);
            sf.Parameters.Add(prn);
            SqlDataAdapter adp = new SqlDataAdapter(sf);
            DataTable dt = new DataTable();
            // Fill opens the closed connection itself and closes it again when done.
            adp.Fill(dt);

            return ConvertDataTableToShowUserDetails(dt);
        }

        private List<ShowUserDetails> ConvertDataTableToShowUserDetails(DataTable dt)
        {
            // Stays null only if the table is null; a table with no rows yields an empty list.
            List<ShowUserDetails> collection = null;
            ShowUserDetails details = null;
            if(dt!=null)
            {
                collection = new List<ShowUserDetails>();
                foreach (DataRow drow in dt.Rows)
                {
                    details = new ShowUserDetails();
                    // Calling ToString on a DBNull column gives an empty string, so null columns
                    // arrive as "" and not null.
                    details.User_Id = drow["User_Id"].ToString();
                    details.User_Name = drow["User_Name"].ToString();
                    details.First_Name = drow["First_Name"].ToString();
                    details.Last_Name = drow["Last_Name"].ToString();
                    details.User_Active = drow["User_Active"].ToString();
                    details.User_Country = drow["User_Country"].ToString();
                    details.User_States = drow["User_States"].ToString();
                    // An empty or null IsExist leaves the property at its default of 0; any other
                    // text must parse as an integer or Convert throws.
                    if (!string.IsNullOrEmpty(drow["IsExist"].ToString()))
                    {
                        details.IsExist = Convert.ToInt32(drow["IsExist"].ToString());
                    }
                    details.Image_Url = drow["Image_Url"].ToString();
                    // Treats Image_Url as a path on the server's file system and embeds the file's
                    // bytes in each result.
                    details.ImageSource = GetImageStream(drow["Image_Url"].ToString());
                    collection.Add(details);
                }
            }

            return collection;
        }
        
        private byte[] GetImageStream(string filePath)
        {
            byte[] source = null;
            // Returns null for an empty path or a missing file, so ImageSource is null in those
            // cases.
            if(!string.IsNullOrEmpty(filePath))
            {
                if(File.Exists(filePath))
                {
                    FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                    if (fs != null)
                    {
                        source = new byte[fs.Length];
                        fs.Read(source, 0, (int)fs.Length);
                    }
                    fs.Close();
                }
            }

            return source;
        }
    }
}
