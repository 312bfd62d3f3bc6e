using System.Linq;
using meltetix.Host;
using Xunit;

namespace meltetix.Tests
{
    public class LoginTests : AppTest
    {
        [Fact]
        public void DriverLogsInAndSeesTheHomePage()
        {
            var screen = Login();
            Assert.Equal("HomePage", screen.PageType);
            Assert.True(SessionManager.Instance.IsUserLogged);
        }
    }
}
