using System.IO;
using classroom;
using PhoneHost;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace classroom.Tests
{
    public class StartTests
    {
        [Fact]
        public void App_starts_on_the_login_page_bound_to_its_view_model()
        {
            System.Environment.SetEnvironmentVariable("CLASSROOM_DEVICE_DIR", Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
            var host = new Host(TextWriter.Null);

            var navigation = Assert.IsType<NavigationPage>(host.App.MainPage);
            var login = Assert.IsType<LoginPage>(navigation.CurrentPage);
            Assert.IsType<LoginViewModel>(login.BindingContext);
        }
    }
}
