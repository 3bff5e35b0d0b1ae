/*
 * Checks that the service view form opens, shows and has an icon.
 */
using ServiceManager;
using Xunit;

namespace WellavexTests
{
	public class ServiceManagerTests
	{
		[Fact]
		public void ServiceViewFormOpensWithItsIcon()
		{
			using (ServceViewForm locForm = new ServceViewForm())
			{
				locForm.Show();
				Assert.NotNull(locForm.Icon);
				Assert.True(locForm.Visible);
			}
		}
	}
}
