using System.IO;
using System.Net;
using Xunit;

[Collection( "Site" )]
public class PageTests
{
	[Fact]
	public void StartSendsPhonesToGoAndDesktopsToMobileHtm()
	{
		Assert.Contains( "action=\"/go.aspx\"", Site.Get( "Start.aspx", Site.PHONE, new CookieContainer() ) );
		Assert.Contains( "href=\"go.aspx\"", Site.Get( "Start.aspx", Site.DESKTOP, new CookieContainer() ) );
	}

	[Fact]
	public void FailedRequestIsLoggedAndAnsweredByAppErr()
	{
		File.Delete( Site.m_sRoot + "src/Mobile/Mobile.log" );
		string sPage = Site.Get( "Start.aspx?login=%3Cb", Site.PHONE, null );
		Assert.Contains( "id=\"Link1\" href=\"http://localhost/Start.aspx\"", sPage );
		Assert.Contains( "Fel: A potentially dangerous Request.QueryString value was detected from the client (login=\"<b\")",
			File.ReadAllText( Site.m_sRoot + "src/Mobile/Mobile.log" ) );
	}
}
