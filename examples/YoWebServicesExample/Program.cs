/*
 * Calls EdmResources.Register before any use of the context, then enumerates vw_UserActiveDetails
 * once inside a using block that disposes the context, and writes one tab-separated line per row,
 * ending with active or inactive from User_Active.
 */
using System;
using Yo.Web.Services;

namespace YoWebServicesExample
{
    /// <summary>
    /// Lists the rows of the view vw_UserActiveDetails through OnlineChatEntities1.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            EntityFrameworkResources.EdmResources.Register();
            using (OnlineChatEntities1 entities = new OnlineChatEntities1())
            {
                foreach (vw_UserActiveDetails user in entities.vw_UserActiveDetails)
                {
                    // First and last name share one tab-separated field, joined by a space.
                    Console.WriteLine("{0}\t{1}\t{2} {3}\t{4}\t{5}", user.User_Id, user.User_Name, user.First_Name, user.Last_Name, user.Email, user.User_Active ? "active" : "inactive");
                }
            }
        }
    }
}
