/*
 * Reads the vw_UserActiveDetails view through the Entity Framework context OnlineChatEntities1 and
 * checks that a user added by Backend.AddActiveUser appears there with the given first name, an
 * e-mail built from the user name, and the active flag set.
 */
using System.Linq;
using Xunit;
using Yo.Web.Services;

namespace Backend.Tests
{
    public class EntityModelTests
    {
        [Fact]
        public void OnlineChatEntities1ListsTheActiveUsersView()
        {
            EntityFrameworkResources.EdmResources.Register();
            string name = Backend.NewName("ef");
            Backend.AddActiveUser(name, "Edna", "Frank");
            using (OnlineChatEntities1 entities = new OnlineChatEntities1())
            {
                vw_UserActiveDetails user = Assert.Single(entities.vw_UserActiveDetails.Where(u => u.User_Name == name).ToList());
                Assert.Equal("Edna", user.First_Name);
                Assert.Equal(name + "@example.org", user.Email);
                Assert.True(user.User_Active);
            }
        }
    }
}
