using Xunit;

namespace brataVik.Tests
{
    public class StartTests : AppTest
    {
        [Fact]
        public void J01_FirstLaunchShowsTheCarouselThenLoginAndARelaunchStartsOver()
        {
            var folder = NewDataFolder();
            var phone = StartPhone(folder);
            See(phone, "== CarouselPage");
            Tap(phone, "Get Started");
            See(phone, "== LoginPage");

            // Without a stored activity time and a valid PIN, a relaunch starts a new session.
            Quit(phone);
            phone = StartPhone(folder);
            See(phone, "== CarouselPage");
        }
    }
}
