/*
 * Checks CommonFunction results that need no database: the hash format, how GetUrl resolves a link
 * against a base, and the default check settings.
 */
using PageAcc.BusinessFacade;
using Xunit;

namespace PageAcc.Tests
{
	public class HelperTests
	{
		[Fact]
		public void HashUrlAndSettingDefaults()
		{
			// The expected digest is 32 uppercase hex characters for the input "abc".
			Assert.Equal("900150983CD24FB0D6963F7D28E17F72", CommonFunction.GetHashValue("abc"));
			// A relative link is joined under the base with "/" and gets "&reload=1" after its
			// query, while an absolute http or https link replaces the base and gets "?reload=1".
			Assert.Equal("http://a/b/c.aspx?x=1&reload=1", CommonFunction.GetUrl("http://a/b", "c.aspx?x=1"));
			Assert.Equal("http://z/y?reload=1", CommonFunction.GetUrl("http://a/b", "http://z/y"));
			Assert.Equal("https://z/y?reload=1", CommonFunction.GetUrl("http://a/b", "https://z/y"));
			Assert.Equal(300, CommonFunction.GetCheckTimeSeconds());
			Assert.Equal(1, CommonFunction.GetAlertErrorCount());
			Assert.Equal(@"c:\PageAccLog.dat", CommonFunction.GetCheckLogTimePointFile());
		}
	}
}
