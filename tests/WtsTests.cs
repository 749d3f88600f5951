using System;
using Wts.MemOp;
using Wts.Structs;
using Xunit;

public class WtsTests
{
	[Fact]
	public void CryptTurnsPrintableBytesAndBack()
	{
		byte [] btPlain = CvtAnsiToString.Cvt( "Hej anna\u0001~ 123".ToCharArray() );
		byte [] bt = (byte [])btPlain.Clone();
		new Wts.Crypt.Crypt( "KEY".ToCharArray() ).DoCrypt( bt, bt.Length, Wts.Crypt.Crypt.CR_ENCRYPT );
		Assert.NotEqual( btPlain, bt );
		Assert.Equal( 1, bt[8] );
		Assert.All( bt, b => Assert.True( b == 1 || ( b >= 32 && b <= 126 ) ) );
		new Wts.Crypt.Crypt( "KEY".ToCharArray() ).DoCrypt( bt, bt.Length, Wts.Crypt.Crypt.CR_DECRYPT );
		Assert.Equal( btPlain, bt );
	}

	[Fact]
	public void BootPacketPutsEachFieldAtItsOffset()
	{
		ProtoFld fld = new ProtoFld();
		fld.nOpCode = (int)MessageTypes.MB_BOOT;
		fld.nUnionVar = 80;
		BootDesc bdesc = new BootDesc();
		bdesc.dwFlags = 74;
		bdesc.szUserName = "?".ToCharArray();
		bdesc.szPasswd = "*wap*".ToCharArray();
		bdesc.szParams = new string( 'p', 300 ).ToCharArray();
		bdesc.szWorkDir = bdesc.szRemoteInf1 = "agent".ToCharArray();
		bdesc.szRemoteInf2 = "127.0.0.1".ToCharArray();

		byte [] bt = new PackStruct().MakeBootPacket( fld, bdesc );
		Assert.Equal( (int)MessageTypes.MB_BOOT, bt[0] );
		Assert.Equal( 80, PackStruct.GetInt( bt, 4 ) );
		Assert.Equal( 74, PackStruct.GetInt( bt, 80 ) );
		Assert.Equal( new string( 'p', PackStruct.SZ ), PackStruct.GetStr( bt, 84 + 2*PackStruct.SZ ) );
		Assert.Equal( "agent", PackStruct.GetStr( bt, 84 + 3*PackStruct.SZ ) );
		Assert.Equal( "127.0.0.1", PackStruct.GetStr( bt, 84 + 5*PackStruct.SZ ) );
	}

	[Fact]
	public void LoadResultIsParsedPastItsFontsAndColors()
	{
		ProtoFld fld = new ProtoFld();
		fld.nFonts = 1; fld.nColors = 2; fld.nControls = 2; fld.dwDlgID = 7;
		byte [] bt = new byte[ProtoFld.SIZE + WtsFont.SIZE + 2*WtsColor.SIZE + 2*WtsControl.SIZE];
		PackStruct.MemCopy( fld.ToByte(), 0, bt, 0, ProtoFld.SIZE );
		PackStruct.PutInt( bt, 80, 700 );
		PackStruct.PutInt( bt, 84, 1 );
		PackStruct.PutInt( bt, 88 + WtsColor.SIZE + 8, 255 );
		int nPos = 88 + 2*WtsColor.SIZE + WtsControl.SIZE;
		PackStruct.PutInt( bt, nPos, 3 );
		PackStruct.PutInt( bt, nPos + 4, WtsControl.COMMAND );
		PackStruct.PutStr( bt, nPos + 16, new string( 'x', PackStruct.SZ ).ToCharArray() );

		PackStruct ps = new PackStruct();
		fld = ps.ParseResult( bt );
		Assert.Equal( 7, fld.dwDlgID );
		Assert.True( ps.GetFonts( fld, bt )[0].bItalic );
		Assert.Equal( 255, ps.GetColors( fld, bt )[1].nBlue );
		WtsControl [] controls = ps.GetControls( fld, bt );
		Assert.Equal( 2, controls.Length );
		Assert.Equal( 3, controls[1].nID );
		Assert.Equal( WtsControl.COMMAND, controls[1].nType );
		Assert.Equal( new string( 'x', PackStruct.SZ ), controls[1].sText );
	}
}
