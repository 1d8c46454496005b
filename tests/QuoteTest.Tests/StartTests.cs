using QuoteTest.Components.Login;
using QuoteTest.Components.ReflectPrinciplesApp;
using QuoteTest.Scripts.Models;
using Xamarin.Forms;
using Xunit;

namespace QuoteTest.Tests
{
    [Collection("app")]
    public class StartTests
    {
        [Fact]
        public void FirstStartRegistersAndSecondStartLogsTheSameUserIn()
        {
            var data = Directory.CreateTempSubdirectory("quotetest-").FullName;
            var phone = AppHarness.Start(data);
            Assert.IsType<LoginPage>(Application.Current.MainPage);

            phone.Tap("Continue");
            phone.Tap("Continue");
            phone.Tap("BtnNext");
            Assert.True(AppHarness.WaitFor(phone, () => Application.Current.MainPage is MainPage));
            var userId = UserModel.Instance.UserId;
            Assert.True(userId > 0);
            phone.Quit();

            phone = AppHarness.Start(data);
            Assert.True(AppHarness.WaitFor(phone, () => Application.Current.MainPage is MainPage));
            Assert.Equal(userId, UserModel.Instance.UserId);
            phone.Quit();
        }
    }
}
