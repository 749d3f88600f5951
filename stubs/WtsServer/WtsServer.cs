// Stand-in for the remote application server and its port controller, which can't be had here.
// WtsServer [PORT [MESSAGE]]: the port controller on localhost:PORT (2000) answers the boot query
// with the application port, PORT+1, where a plain application answers boot, load, event and
// disconnect packets, framed and encrypted as CSarAka.cs frames and encrypts them. Given a service
// MESSAGE it runs no application: it answers the boot query with 0, "supp" with its own port and
// "6" with the MESSAGE.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Wts.MemOp;
using Wts.Structs;

namespace Wts.Server
{
	class WtsServer
	{
		const int HEADER_SIZE = 8;
		const string KEY = "CRYPT_KEY_PLACEHOLDER";	// as in CSarAka.cs
		static int m_nPort = 2000;
		static string m_sMessage;

		static void Main( string [] args )
		{
			if ( args.Length > 0 )
				m_nPort = Int32.Parse( args[0] );
			if ( args.Length > 1 )
				m_sMessage = args[1];
			else
				new Thread( Application ).Start();
			TcpListener listener = new TcpListener( IPAddress.Loopback, m_nPort );
			listener.Start();
			Console.WriteLine( "Port controller on port {0}", m_nPort );
			for (;;)
				using ( TcpClient client = listener.AcceptTcpClient() )
				{
					NetworkStream stream = client.GetStream();
					byte [] data = new byte[10];
					stream.Read( data, 0, data.Length );
					byte [] bt;
					if ( data[0] == '6' )
						bt = Frame( CvtAnsiToString.Cvt( m_sMessage.ToCharArray() ), 0 );
					else
						bt = CvtAnsiToString.Cvt( ( data[0] == 's' ? m_nPort : m_sMessage == null ? m_nPort + 1 : 0 ).ToString().ToCharArray() );
					stream.Write( bt, 0, bt.Length );
				}
		}

		static void Application()
		{
			TcpListener listener = new TcpListener( IPAddress.Loopback, m_nPort + 1 );
			listener.Start();
			for (;;)
				using ( TcpClient client = listener.AcceptTcpClient() )
				{
					NetworkStream stream = client.GetStream();
					byte [] bt = Answer( stream, Receive( stream ) );
					if ( bt != null )
						Send( stream, bt, 2 );
				}
		}

		/// <summary>
		/// The answer to a packet, or null where a display block was the answer.
		/// </summary>
		static byte [] Answer( NetworkStream stream, byte [] bt )
		{
			PackStruct ps = new PackStruct();
			ProtoFld fld = ps.ParseResult( bt );
			int nPos = ProtoFld.SIZE + 4;
			if ( fld.nOpCode == (int)MessageTypes.MB_BOOT )
				Console.WriteLine( "Boot: {0}; {1}; {2}", PackStruct.GetStr( bt, nPos + 2*PackStruct.SZ ),
					PackStruct.GetStr( bt, nPos + 4*PackStruct.SZ ), PackStruct.GetStr( bt, nPos + 5*PackStruct.SZ ) );
			if ( fld.nOpCode == (int)MessageTypes.MB_DISCONNECT )
				Console.WriteLine( "Disconnect" );
			if ( fld.nOpCode == (int)MessageTypes.MB_LOAD )
				return Form( "Formulär " + PackStruct.GetStr( bt, ProtoFld.SIZE ), PackStruct.GetStr( bt, ProtoFld.SIZE + PackStruct.SZ ) );
			if ( fld.nOpCode != (int)MessageTypes.MB_EVENT )
				return fld.ToByte();

			// A field's value "display" asks for a display block, "file:NAME" for a file sent to the site
			string sText = "Kommando " + fld.nCtrlCurr + ":";
			foreach ( WtsControl ctrl in ps.GetControls( fld, bt ) )
				if ( ctrl.sText == "display" )
				{
					fld.nOpCode   = (int)MessageTypes.MB_DISPLAY;
					fld.nCtrlCurr = ctrl.nID;
					fld.nCtrlNext = ctrl.nID + 1;
					fld.nCtrlPrev = ctrl.nID - 1;
					Send( stream, fld.ToByte(), 2 | 32 );
					return null;
				}
				else if ( ctrl.sText.StartsWith( "file:" ) )
					sText = SendFile( stream, ctrl.sText.Substring( 5 ), sText );
				else
					sText += String.Format( " {0}={1}", ctrl.nID, ctrl.sText );
			return Form( sText, "" );
		}

		/// <summary>
		/// Sends sContent to the site as the file sName, and gives back the site's answer.
		/// </summary>
		static string SendFile( NetworkStream stream, string sName, string sContent )
		{
			ProtoFld fld = new ProtoFld();
			fld.nOpCode    = (int)MessageTypes.CLIENTBLOCK_SENDVIAHTTP;
			fld.nExecItems = sContent.Length;
			byte [] bt = new byte[88 + PackStruct.SZ + sContent.Length];
			PackStruct.MemCopy( fld.ToByte(), 0, bt, 0, ProtoFld.SIZE );
			PackStruct.PutStr( bt, 88, sName.ToCharArray() );
			PackStruct.MemCopy( CvtAnsiToString.Cvt( sContent.ToCharArray() ), 0, bt, 88 + PackStruct.SZ, sContent.Length );
			Send( stream, bt, 2 | 32 );

			bt = Receive( stream );
			string sAnswer = String.Format( "PutFile {0}: {1}", new PackStruct().ParseResult( bt ).nCtrlCurr, PackStruct.GetStr( bt, ProtoFld.SIZE ) );
			Console.WriteLine( sAnswer );
			return sAnswer;
		}

		/// <summary>
		/// A form of a bold text line, an italic input field and a command, with two colours.
		/// </summary>
		static byte [] Form( string sText, string sValue )
		{
			ProtoFld fld = new ProtoFld();
			fld.nOpCode = (int)MessageTypes.MB_LOAD;
			fld.nFonts = 2;
			fld.nColors = 2;
			fld.nControls = 3;
			fld.dwDlgID = 1;
			int nPos = ProtoFld.SIZE + 2*WtsFont.SIZE + 2*WtsColor.SIZE;
			byte [] bt = new byte[nPos + 3*WtsControl.SIZE];
			PackStruct.MemCopy( fld.ToByte(), 0, bt, 0, ProtoFld.SIZE );
			PackStruct.PutInt( bt, ProtoFld.SIZE, 700 );
			PackStruct.PutInt( bt, ProtoFld.SIZE + 8, 400 );
			PackStruct.PutInt( bt, ProtoFld.SIZE + 12, 1 );
			PackStruct.PutInt( bt, ProtoFld.SIZE + 2*WtsFont.SIZE + 8, 128 );
			string [] sz = { sText, sValue, "OK" };
			for ( int i=0; i < sz.Length; i++ )
			{
				WtsControl ctrl = new WtsControl();
				ctrl.nID = i + 1;
				ctrl.nType = i;
				ctrl.nFont = ctrl.nColor = i % 2;
				ctrl.sText = sz[i];
				PackStruct.PutControl( bt, nPos + i*WtsControl.SIZE, ctrl );
			}
			return bt;
		}

		static void ReadFull( NetworkStream stream, byte [] bt )
		{
			for ( int nRead = 0; nRead < bt.Length; )
				nRead += stream.Read( bt, nRead, bt.Length - nRead );
		}

		static byte [] Receive( NetworkStream stream )
		{
			byte [] btHead = new byte[HEADER_SIZE];
			ReadFull( stream, btHead );
			btHead[0] = (byte)'0';
			byte [] bt = new byte[Int32.Parse( CvtAnsiToString.Cvt( btHead ) )];
			ReadFull( stream, bt );
			new Crypt.Crypt( KEY.ToCharArray() ).DoCrypt( bt, bt.Length, Crypt.Crypt.CR_DECRYPT );
			return bt;
		}

		static void Send( NetworkStream stream, byte [] bt, int nFlags )
		{
			new Crypt.Crypt( KEY.ToCharArray() ).DoCrypt( bt, bt.Length, Crypt.Crypt.CR_ENCRYPT );
			byte [] btSend = Frame( bt, nFlags );
			stream.Write( btSend, 0, btSend.Length );
		}

		static byte [] Frame( byte [] bt, int nFlags )
		{
			byte [] btSend = new byte[HEADER_SIZE + bt.Length];
			PackStruct.PutStr( btSend, 0, bt.Length.ToString().PadLeft( HEADER_SIZE, '0' ).ToCharArray() );
			btSend[0] = (byte)nFlags;
			PackStruct.MemCopy( bt, 0, btSend, HEADER_SIZE, bt.Length );
			return btSend;
		}
	}
}
