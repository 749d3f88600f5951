using System.IO;
using Wts.MemOp;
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

	[Fact]
	public void FileSentBlockLandsInTheSite()
	{
		string sFile = Site.m_sRoot + "src/Mobile/\\fil.txt";
		using ( StandIn standIn = new StandIn() )
		{
			Phone phone = new Phone();
			phone.Get( "Start.aspx" );
			Assert.Contains( "PutFile 0: " + sFile, phone.Press( "file:fil.txt" ) );
			Assert.Equal( "Kommando 3:", Site.Get( "fil.txt", Site.PHONE, null ) );
			Assert.Contains( "PutFile 0: " + sFile, standIn.Output );
			Assert.Contains( "PutFile 1: <", phone.Press( "file:" ) );
		}
		File.Delete( Site.m_sRoot + "src/Mobile/fil.txt" );
	}

	[Fact]
	public void ServiceMessageAtBootAndMidSession()
	{
		Phone phone = new Phone();
		using ( new StandIn() )
			phone.Get( "Start.aspx" );
		using ( new StandIn( "\"Stängt för underhåll\"" ) )
		{
			Assert.Contains( "Servicemeddelande från 'localhost:2000'.<BR>Stängt för underhåll", new Phone().Get( "go.aspx" ) );
			Assert.Contains( "Servicemeddelande från 'localhost:2001'.<BR>Stängt för underhåll", phone.Press( "x" ) );
		}
	}

	[Fact]
	public void DisplayBlockShowsItsCodes()
	{
		using ( new StandIn() )
		{
			Phone phone = new Phone();
			phone.Get( "Start.aspx" );
			Assert.Contains( "<span>2/3/1</span>", phone.Press( "display" ) );
		}
	}

	[Fact]
	public void ReplyInSegmentsIsReadWholeAndOneCutShortIsAReadError()
	{
		using ( new FakeApp( 8, false ) )
			Assert.Contains( ">" + new string( 'x', PackStruct.SZ ) + "<", new Phone().Get( "go.aspx" ) );
		using ( new FakeApp( 100, true ) )
			Assert.Contains( "Kunde ej läsa data från 'localhost:2001'.Connection reset by peer", new Phone().Get( "go.aspx" ) );
	}
}
