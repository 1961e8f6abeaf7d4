// Jobs 1 to 7: start and account.
using System.Linq;
using Cytazo.Apps.Views;
using WindowsAzure.Messaging;
using Xamarin.Forms;
using Xunit;

namespace Cytazo.Apps.Tests
{
	public class StartAndAccountTests : AppTest
	{
		[Fact]
		public void Start_shows_login_and_then_restores_the_stored_attendee_and_event()
		{
			Launch();
			var login = Page<LoginView>();
			Assert.IsType<ApplicationView>(Application.Current.MainPage);
			Assert.False(NavigationPage.GetHasNavigationBar(login));

			Enter();
			var userId = App.Context.CurrentUser.UserId;

			Launch();
			Until(() => Shown is SocialFeedView, "Home");
			Assert.IsType<RootPage>(Application.Current.MainPage);
			Assert.Equal(userId, App.Context.CurrentUser.UserId);
			Assert.Equal(1, App.Context.CurrentConference.EventId);
			Until(() => NotificationHub.Registrations.Any(r => r.Tags.SequenceEqual(new[] { "user:" + userId, "1" })), "push tags");
		}
	}
}
