using Xunit;

namespace DalsaVo.Tests
{
    public class StartTests
    {
        [Fact]
        public void Home_greets_the_guest_and_lists_the_news()
        {
            using var app = new AppSession();
            Assert.Contains("Hello, Guest", app.Screen);
            Assert.Contains("item: Quit rent due by 31 May", app.Screen);
            Assert.DoesNotContain("alert", app.Screen);
        }
    }
}
