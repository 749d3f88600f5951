using Xunit;

[Collection( "Site" )]
public class GoTests
{
	[Fact]
	public void PhoneGoesThroughFirstFormAndTwoEvents()
	{
		using ( StandIn standIn = new StandIn() )
		{
			Phone phone = new Phone();
			string sPage = phone.Get( "Start.aspx?login=anna&passwd=x" );
			Assert.Contains( "Formulär login", sPage );
			Assert.Contains( "value=\"anna x\"", sPage );
			Assert.Contains( "Kommando 3: 2=ett", phone.Press( "ett" ) );
			Assert.Contains( "Kommando 3: 2=två", phone.Press( "två" ) );
			Assert.Contains( "Boot: login; " + Site.PHONE + "; 12x6; 127.0.0.1", standIn.Output );
		}
	}

	[Fact]
	public void GoShowsWhyItCouldNotConnect()
	{
		Assert.Contains( "Kunde inte ansluta till 'localhost:2000'.", new Phone().Get( "go.aspx" ) );
	}
}
