using Xunit;
using static ZenteZo.Tests.Server;

namespace ZenteZo.Tests
{
	public class SmokeTests
	{
		[Fact]
		public void HelpReachesTheCaller()
		{
			var admin = Login("smokeadmin", admin: true);
			Say(admin, "/welbeto-Help", "welbeto-AllowedComms");
		}
	}
}
