using System;

using System.Web;
using System.Web.UI; //Page
using System.Web.UI.MobileControls;
using System.Web.Mobile; //MobileCapabilities
using System.IO;
using System.Net.Sockets;

using Mobile;
using Wts.MemOp;
using Wts.Structs;
using Wts.Connect;
using Wts.Crypt;


namespace Mobile
{
	public class CGlobal 
	{
		private int m_nCtrlID;

		public CGlobal()
		{
			m_nCtrlID = 0;
		}

		public int GetCtrlID() { return m_nCtrlID; }
		public void SetCtrlID(int nCtrlID) { m_nCtrlID = nCtrlID; }
	}
}

namespace Wts.Connect
{
	/// <summary>
	/// Internal class, do not use outside this dll.
	/// </summary>
	class WTSTime
	{
		private System.DateTime m_last;
		public WTSTime( int nValue ) 
		{	SetTime();	}

		public void SetTime() { m_last = System.DateTime.Now ; }
		public int Diff() 
			{ TimeSpan ts = new TimeSpan( System.DateTime.Now.Ticks - m_last.Ticks );
			  return (int)ts.TotalMinutes;
			}

	}

	/// <summary>
	/// Internal class, do not use outside this dll.
	/// </summary>
	class WTSEConnect
	{
		/// <summary>
		/// Every frame starts with 8 header bytes. Byte 0 holds flag bits and bytes 1 to 7 hold the
		/// payload length as decimal digits.
		/// </summary>
		const int HEADER_SIZE = 8;
		/// <summary>
		/// This is static, so one timer is shared by every WTSEConnect and every session in the
		/// process. Each successful Connect resets it, and the 20-minute logout test reads it.
		/// </summary>
		private static WTSTime m_wtstime = new WTSTime(0); 
		public string m_sError;
		private int		m_nPort=-1;
		private int		m_nServicePort=-1;
		private string	m_sServer="localhost";

		/// <summary>
		/// Save External Server info. Internal use only.
		/// </summary>
		/// <param name="nPort">TCP portnumber</param>
		/// <param name="nServicePort">Service Port (Holder of)</param>
		public void SetPort(int nPort, int nServicePort)
		{
			m_nPort = nPort;
			m_nServicePort = nServicePort;
		}

		/// <summary>
		/// Save External Server info. Internal use only.
		/// </summary>
		/// <param name="sServer">TCP Adress</param>
		public void SetINetAddr(string sServer)
		{
			m_sServer = sServer;
		}


		/// <summary>
		/// Encrypts btSend in place, so the caller's buffer holds ciphertext afterwards. The length
		/// is zero-padded to 8 digits and byte 0 is then overwritten with flag 2, so 1234 bytes
		/// gives '2','0','0','0','1','2','3','4'. The length must therefore fit in seven digits.
		/// </summary>
		private byte [] AddHeader( byte [] btSend )
		{
			// A new Crypt is made for every message because the cipher state advances with each
			// byte. Both ends must start each message from the same key state.
			Crypt.Crypt cCrypt = new Crypt.Crypt( "CRYPT_KEY_PLACEHOLDER".ToCharArray() );
			cCrypt.DoCrypt( btSend, btSend.Length, 0 );  

			byte [] btSendM = new byte[btSend.Length + HEADER_SIZE ];
			byte [] btHead;
			
			string strSize = btSend.Length.ToString();
			strSize = strSize.PadLeft(HEADER_SIZE, '0');
			btHead = CvtAnsiToString.Cvt( strSize.ToCharArray() );
			btHead[0] = 2;
			
			PackStruct.MemCopy( btHead, 0, btSendM, 0, btHead.Length );
			PackStruct.MemCopy( btSend, 0, btSendM, HEADER_SIZE, btSend.Length);

			return btSendM;
		}

		
		/// <summary>
		/// Flag bit 2 in byte 0 marks an encrypted payload. The result is nRecv bytes long but only
		/// its first nRecv-8 are filled, so the last 8 stay zero. The caller must pass nRecv of at
		/// least HEADER_SIZE.
		/// </summary>
		private byte [] RemoveHeader( byte [] btRecv, int nRecv )
		{
			byte [] btRecvM = new byte[nRecv];

			bool bEncrypt = ( btRecv[0] & 2 ) == 2 ;
			PackStruct.MemCopy( btRecv, HEADER_SIZE, btRecvM, 0, nRecv-HEADER_SIZE); 

			if ( bEncrypt )
			{
				Crypt.Crypt cCrypt = new Crypt.Crypt( "CRYPT_KEY_PLACEHOLDER".ToCharArray() );
				// The zero tail is decrypted as well, but zero bytes lie outside 32 to 126 and so
				// are left unchanged.
				cCrypt.DoCrypt( btRecvM, btRecvM.Length, Crypt.Crypt.CR_DECRYPT );  
			}
			
			return btRecvM;
		}

		/// <summary>
		/// Codes 1 to 3 match the errCode stages in Connect: connecting, sending and reading. 99 is
		/// a service message. Any other code, such as -1, leaves only sMess.
		/// </summary>
		private void MakeErr(int nErr, string sMess, string server, int nPort )
		{
			m_sError = "";
			if ( nErr == 1 )
				m_sError = String.Format("Kunde inte ansluta till '{0}:{1}'.",server, nPort);

			if ( nErr == 2 )
				m_sError = String.Format("Kunde ej skicka data till '{0}:{1}'.",server, nPort);

			if ( nErr == 3 )
				m_sError = String.Format("Kunde ej läsa data från '{0}:{1}'.",server, nPort);
 
			if ( nErr == 99 )
				m_sError = String.Format("Servicemeddelande från '{0}:{1}'.<BR>",server, nPort);

  
			m_sError += sMess;
		}

		/// <summary>
		/// Reads until the header plus the declared payload has arrived. nSize starts large so the
		/// loop runs until the first chunk has been parsed. The first Read must return the whole
		/// header.
		/// </summary>
		private byte [] ReceiveBuffered( NetworkStream stream )
		{
			int	   nBufferSize = 5000;
			int    nRead = 0;
			int    totalRead = 0;
			int    nSize = 99999;
			bool   bFirst = true;
			string strSize;
			byte [] btSize;
			byte [] btRecv = new byte[nBufferSize];

			while ( nSize + HEADER_SIZE > totalRead && nBufferSize > 0) 
			{
				nRead = stream.Read(btRecv, totalRead, nBufferSize);
				// A Read that returns 0 means the peer closed the connection. It is raised as a
				// SocketException so Connect reports it with the current stage code.
				if ( nRead == 0 )  // Closed before the whole reply came
					throw new SocketException( 10054 );  // WSAECONNRESET
				totalRead += nRead;               // Size of all chunks received
				nBufferSize -= nRead;

				if ( bFirst )
				{				
					btSize = new byte[25];
					// The length digits start at byte 1 because byte 0 carries flags.
					PackStruct.MemCopy( btRecv, 1, btSize, 0, HEADER_SIZE-1);  // Size in 1 to 7

					for ( int i=0;i< btSize.Length;i++ )
						if ( btSize[i] < '0' || btSize[i] > '9')
							btSize[i] = 0;
  
					strSize = CvtAnsiToString.Cvt(btSize);
					nSize   = System.Convert.ToInt32( strSize );  
					bFirst  = false;
				}

				// The buffer grows by 3000 bytes while keeping the data already read. After 5000
				// bytes are received, the buffer becomes 8000 bytes with 3000 free.
				if ( nBufferSize == 0 )  // Create new buffer
				{
					byte [] btTemp = new byte[totalRead+3000];
					PackStruct.MemCopy(btRecv, 0, btTemp, 0, totalRead);
					btRecv = btTemp;
					nBufferSize = 3000;
				}
			}

			Array.Resize( ref btRecv, totalRead );
			return btRecv;
		}

		/// <summary>
		/// The name takes PackStruct.SZ bytes at offset 88. PutFile reads the file data from
		/// directly after it, at 88 + SZ, so the two offsets must agree.
		/// </summary>
		private string ExtractTargetName( ProtoFld pRes, byte [] btResult )
		{
			byte [] btName = new byte[PackStruct.SZ];
			PackStruct.MemCopy( btResult, 
					88, btName, 0, PackStruct.SZ );
			return CvtAnsiToString.Cvt( btName );
		}

		/// <summary>
		/// Skall direktoryt i en filsökväg ej existerar vid RENAME eller PUTFILE 
		/// så skall katalogstrukturen skapas av D3Win32. 
		/// (Ej i dotnet-server också ????). Men ej i WinCE
		/// Ingen felkontroll
		/// </summary>
		private bool DirCreate( string sComplete )
		{
			string sDir;
			// Only the part before the last backslash is treated as the directory. A path without
			// a backslash returns false and nothing is created.
			int pos = sComplete.LastIndexOf( "\\" );
			if ( pos < 0 )
				return false;

			sDir = sComplete.Substring(0, pos);
			DirectoryInfo mydir = new DirectoryInfo( sDir );
			bool bRetVal = true;
			try
			{
				if (!mydir.Exists)
					mydir.Create();
			}
			catch ( IOException ex )
			{
				go.LogString( ex.Message );
				bRetVal = false;
			}
			return bRetVal;
		}

		/// <summary>
		/// Writes the received file under the folder Server.MapPath(null) gives. The size is taken
		/// from nExecItems. The reply is a ProtoFld followed by the full path with a zero
		/// terminator, or just a terminator on failure.
		/// </summary>
		private byte[] PutFile(ProtoFld pRes, byte[] btResult)
		{
			byte[] btSend      = new byte[PackStruct.SZ + ProtoFld.SIZE];
			string sRootDir    = HttpContext.Current.Server.MapPath(null);
			string sCompleteFile = "";

			string sFileName = ExtractTargetName( pRes, btResult );

			ProtoFld pSend = new ProtoFld();

			if ( sFileName.Length <= 0 )
				pSend.nCtrlCurr    = (int)WtsResponses.INVALID_FILENAME;
			else
			{
				int    nFileSize = pRes.nExecItems;
		
				sCompleteFile  = sRootDir;
				sCompleteFile += @"\"; 
				sCompleteFile += sFileName;
				sCompleteFile = sCompleteFile.Trim();
				
				// This is the default result, so a failed DirCreate reports FILE_OPEN_FAILED.
				pSend.nCtrlCurr    = (int)WtsResponses.FILE_OPEN_FAILED;

				if (  DirCreate( sCompleteFile ) )
				{		
					FileStream fs = null;
					try
					{
            
						fs = System.IO.File.Create(sCompleteFile);
						fs.Write(btResult, 88 + PackStruct.SZ, nFileSize);
						pSend.nCtrlCurr = (int)WtsResponses.NO_ERROR;
					}
					catch (UnauthorizedAccessException ex)
					{
						go.LogString( ex.Message );

						pSend.nCtrlCurr  =(int)WtsResponses.FILE_UNAUTHORIZED_ACCESS;
					}
					catch (ArgumentException ex2)
					{
						go.LogString( ex2.Message );
						pSend.nCtrlCurr =(int)WtsResponses.FILE_ARGUMENT_EXCEPTION;
					}
					catch ( IOException ex3 )
					{
						go.LogString( ex3.Message );
						pSend.nCtrlCurr =(int)WtsResponses.FILE_IO_ERROR;
					}
					finally
					{
						if ( fs != null )
							fs.Close();
					}
				}
			}

			byte [] pSendByte = pSend.ToByte();

			// On any error the reply carries an empty name and AddTempFile receives an empty
			// string.
			if (  pSend.nCtrlCurr !=(int)WtsResponses.NO_ERROR )  // Fel!
				sCompleteFile = "";

			byte [] btCompleteFile = new byte[sCompleteFile.Length+1];

			PackStruct.MemCopy( CvtAnsiToString.Cvt( sCompleteFile.ToCharArray() ), 
				0, btCompleteFile, 0, sCompleteFile.Length ); 

			PackStruct.MemCopy( pSendByte, 0, btSend, 0, ProtoFld.SIZE ); 
			PackStruct.MemCopy( btCompleteFile, 0, btSend, ProtoFld.SIZE, btCompleteFile.Length ); 

			// Global.Session_End calls go.EraseTempFiles.
			go.AddTempFile( sCompleteFile );

			return btSend;
		}





		/// <summary>
		/// MB_DISPLAY throws with the three control values joined by '/', such as "3/4/2".
		/// Connect's general catch turns this into m_sError. Any opcode other than
		/// CLIENTBLOCK_SENDVIAHTTP returns null.
		/// </summary>
		private byte [] ParseBlockCall( byte [] btResult )
		{		
			ProtoFld pRes = new ProtoFld();
			pRes.FromByte(btResult);

			if ( pRes.nOpCode == (int)MessageTypes.MB_DISPLAY )
			{
				m_sError = String.Format("{0}/{1}/{2}", pRes.nCtrlCurr, pRes.nCtrlNext, pRes.nCtrlPrev);
				throw new Exception( m_sError );
			}

			if ( pRes.nOpCode != (int)MessageTypes.CLIENTBLOCK_SENDVIAHTTP )
				return null;

			return PutFile(pRes, btResult);
		}

		private byte [] HandleBlockCall( byte [] btRecv )
		{ 
			return ParseBlockCall( btRecv );
		}

		/// <summary>
		/// Uses one TCP connection per call. While a reply has flag 32 in byte 0, it is a block
		/// call: it is handled and its answer is sent on the same connection, until a normal reply
		/// arrives. Returns the payload without its header, or null with m_sError set.
		/// </summary>
		public byte [] Connect( byte [] btSend )
		{
			int    errCode = 1;
			byte[] btRecv  = null;
			byte[] btSendM = null;
			int nRecv = 0;
			TcpClient client = null;

			try
			{
				client = new TcpClient( m_sServer, m_nPort );
				errCode++;
				bool bBlockCall = true;

				do
				{
					btSendM = AddHeader( btSend );
					
					NetworkStream stream = client.GetStream();
					stream.Write(btSendM, 0, btSendM.Length);
					errCode++;
				
					// Read the first batch of the TcpServer response bytes.
					btRecv = ReceiveBuffered(stream);				
					nRecv = btRecv.Length;

					if ( nRecv > HEADER_SIZE )
						if ( (btRecv[0] & 32) == 32 )
						{
							go.LogString("********* handleblockcall *********");
							btSend = HandleBlockCall( RemoveHeader(  btRecv, nRecv ) );
						}
						else
							bBlockCall = false;
					else
						bBlockCall = false;
				} while( bBlockCall );
				
				// Only a completed exchange reaches here, so only that clears errCode and restarts
				// the logout timer.
				errCode = 0;
				m_wtstime.SetTime();
			}
			catch( SocketException ex )
			{
				// When the last successful exchange is 20 or more minutes old, any socket error is
				// reported as an automatic logout.
				if ( m_wtstime.Diff() >= 20 )
					MakeErr( errCode, "Du är automatiskt utloggad.", m_sServer, m_nPort  );
				else
				{
					string sTemp = null;
					// When the connection is refused, a message is requested from the service
					// port. If one arrives, it is shown instead of the socket error.
					if ( ex.ErrorCode == 10061 ) // WSAECONNREFUSED ( och port 0 )
					{
						WTSSConnect wtss = new WTSSConnect();
						sTemp = wtss.Connect6( m_sServer, m_nServicePort  );
					}

					if ( sTemp != null )
						MakeErr( 99, sTemp, m_sServer, m_nPort  );
					else
						MakeErr( errCode, String.Format("{0} (Socketfel:{1})",ex.Message, ex.ErrorCode), m_sServer, m_nPort  );
				}
			}
			catch(Exception ex)
			{
				MakeErr( -1, ex.Message, m_sServer, m_nPort  );
			}
			finally
			{
				if ( client != null )
					client.Close();
			}
	
			if ( errCode == 0 && btRecv != null )
				return RemoveHeader(  btRecv, nRecv );
			else
				return null;
		}
	}

	/// <summary>
	///  Internal class, do not use outside this dll.
	/// </summary>
	class WTSSConnect // Perhaps LocatePort
	{
		private const int	HEADER_SIZE = 8;
		public	string		m_sError;

		private void MakeErr(int nErr, string sMess, string server, int nPort )
		{
			m_sError = "";
			if ( nErr == 1 )
				m_sError = String.Format("Kunde inte ansluta till '{0}:{1}'.",server, nPort);

			if ( nErr == 2 )
				m_sError = String.Format("Kunde ej skicka data till '{0}:{1}'.",server, nPort);

			if ( nErr == 3 )
				m_sError = String.Format("Kunde ej läsa data från '{0}:{1}'.",server, nPort);

			if ( nErr == 99 )
				m_sError = String.Format("Servicemeddelande från '{0}:{1}'.<BR>",server, nPort);

			m_sError += sMess;
		}

		/// <summary>
		/// Unlike WTSEConnect.RemoveHeader, this never decrypts. The caller must pass nRecv of at
		/// least HEADER_SIZE.
		/// </summary>
		private byte [] RemoveHeader( byte [] btRecv, int nRecv )
		{
			byte [] btRecvM = new byte[nRecv];
			PackStruct.MemCopy( btRecv, HEADER_SIZE, btRecvM, 0, nRecv-HEADER_SIZE); 

			return btRecvM;
		}

		// Special Case. Try to connect to the Service Port if Reseponsive Mode.
		public	string Connect6( string server, int nPort )
		{
			int    errCode = 1;
			byte[] data;
			TcpClient client = null;

			try
			{
				data  = new byte [10];
				
				// Skicka 'supp' för att samla service informationen.
				string strMode = "supp";
				PackStruct.MemCopy( CvtAnsiToString.Cvt( strMode.ToCharArray() ) , 0, data, 0, strMode.Length); 
				
				// Anropa Connect för att hämta informationen från Portstyraren.
				int nService = Connect( server, nPort, data, false );

				// Om Portstyraren ej returnerar någon information, avbryt request.
				if ( nService <= 0 )
					return null;

				// Skapa själva Socketen.
				client = new TcpClient( server, nService );

				// Skicka '6' som är Responsive Mode.
				strMode = "6";
				PackStruct.MemCopy( CvtAnsiToString.Cvt( strMode.ToCharArray() ) , 0, data, 0, strMode.Length); 

				// Start byteströmmen.
				NetworkStream stream = client.GetStream();	

				errCode++;

				// Sänd Responsive mode till Servicemottagaren.
				stream.Write(data, 0, data.Length);
				// The reply is read with a single Read of at most 1024 bytes.
				data = new byte [1024];

				errCode++;

				// Läs svaret.
				int bytes = stream.Read(data, 0, data.Length);

				// Konventera till sträng med servermeddelande.
				String strData = CvtAnsiToString.Cvt( RemoveHeader( data, bytes) );

				return strData;

			}
			catch( ArgumentNullException ex )
			{
				MakeErr( errCode, ex.Message, server, nPort );
			}
			catch( SocketException ex )
			{
				MakeErr( errCode, String.Format("{0} (Socketfel:{1})",ex.Message, ex.ErrorCode), server, nPort );
			}
			finally
			{
				if ( client != null )
					client.Close();
			}
			
			return null;
		}

		/// <summary>
		/// Returns the port parsed from the controller's reply, or -1 on failure with m_sError set.
		/// The whole 256-byte reply is converted before parsing.
		/// </summary>
		public int Connect( string server, int nPort, byte[] data, bool bConnect6 )
		{
			int    errCode = 1;
			int	   nRetVal = -1;
			TcpClient client = null;

			try
			{
				client = new TcpClient( server, nPort );

				NetworkStream stream = client.GetStream();

				errCode++;
				stream.Write(data, 0, data.Length);

				data = new byte [256];
				
				errCode++;

				int bytes = stream.Read(data, 0, data.Length);

				string strData = CvtAnsiToString.Cvt(data);

				nRetVal = System.Convert.ToInt32(strData);

			}
			catch( ArgumentNullException ex )
			{
				MakeErr( errCode, ex.Message, server, nPort );
			}
			catch(SocketException ex)
			{
				MakeErr( errCode, String.Format("{0} (Socketfel:{1})",ex.Message, ex.ErrorCode), server, nPort );
			}
			catch( FormatException ex )
			{
				MakeErr( errCode, ex.Message, server, nPort );
			}
			finally
			{
				if ( client != null )
					client.Close();
			}

			// 0 means the controller holds a message. Connect6 calls this with bConnect6 false, so
			// the two methods cannot recurse endlessly.
			if  ( nRetVal == 0 ) 
				if ( bConnect6 )
				{
					// Om portstyraren returnerar informationsmeddelande
					// koppla upp Porten i Responsivt Mode.
					string sTemp = Connect6( server, nPort );
					if ( sTemp != null )
					{
						MakeErr( 99, sTemp, server, nPort );
						nRetVal = -1;
					}
				}
			return nRetVal;
		}
	}

	/// <summary>
	/// The class that makes up the interface to Mobile. 
	/// </summary>
	class Connect
	{
		private int			m_nStatus = 1;

		/// <summary>
		/// A Internal WTSEConnect
		/// </summary>
		/// 
		private WTSEConnect m_cWTSE;	
		/// <summary>
		/// The bytes sent from boot, load or event. 
		/// </summary>
		public	byte[]		m_btResult;
		/// <summary>
		/// m_controls are an array of WTSControl.
		/// </summary>
		public	WtsControl[] m_controls;
		/// <summary>
		/// m_fonts are an array of WTSFont.
		/// </summary>
		public  WtsFont[]    m_fonts;
		/// <summary>
		/// m_colors are an array of WTSColor.
		/// </summary>
		public  WtsColor[]   m_colors;
		/// <summary>
		/// Errormessages saved here if return false.
		/// </summary>
		public string m_sErrMsg;
		public uint   m_dwDlgID = 0;

		/// <summary>
		/// The Boot function is about starting your server. 
		/// Observe that Boot has to be called first.
		/// </summary>
		/// <param name="sServer">Remote server as in
		/// "localhost" or "127.0.0.1"</param>
		/// <param name="nPort">The number of Boot port to connect to Remote. Typically
		/// a number between in what is known as "2000"</param>
		/// <param name="bLargeDevice">Large device UI flag</param>
		/// <param name="sParams">The parameters sent to Remotes connection. Typically
		/// this is about the name of the application sent back from portstyrning. We
		/// want to connect to the Remote application named "login" at the remote ports. </param>
		public int Boot( string sServer, int nPort, bool bLargeDevice, string sParams )
		{
			WTSSConnect pConnect = new WTSSConnect();
			// Asks the port controller on nPort for the session port. nPort is then kept as the
			// service port for fetching service messages.
			int nSPort = pConnect.Connect( sServer, nPort, new byte[10], true );
			if ( nSPort == -1 )
			{
				m_sErrMsg = pConnect.m_sError;
				return -1;
			}

			m_nStatus++;
	
			m_cWTSE = new WTSEConnect();
			m_cWTSE.SetINetAddr( sServer );
			m_cWTSE.SetPort( nSPort, nPort );

			BootDesc bdesc = new BootDesc();
			ProtoFld fld   = new ProtoFld();

			// 16 is added to these flags for large devices.
			bdesc.dwFlags = 74 ;


			if ( bLargeDevice )
				bdesc.dwFlags |= 16;

			string sName = "?";
			bdesc.szUserName = sName.ToCharArray();

			sName = "*wap*";
			bdesc.szPasswd   = sName.ToCharArray();

			bdesc.szParams   = sParams.ToCharArray();

			string sAgent = HttpContext.Current.Request.ServerVariables["HTTP_USER_AGENT"]; 
			string sRemoteAdress = HttpContext.Current.Request.ServerVariables["REMOTE_ADDR"];

			MobileCapabilities hb = (MobileCapabilities)HttpContext.Current.Request.Browser;
			
			// Appends the screen size in characters, giving for example "agent; 20x8". The same
			// string is sent as both the work directory and remote info 1.
			sAgent = String.Format("{0}; {1}x{2}", sAgent, hb.ScreenCharactersWidth, hb.ScreenCharactersHeight); 

			bdesc.szWorkDir = sAgent.ToCharArray();
			bdesc.szRemoteInf1 = sAgent.ToCharArray();
			bdesc.szRemoteInf2 = sRemoteAdress.ToCharArray();
			
			fld.nOpCode   = (int) MessageTypes.MB_BOOT;
			fld.nUnionVar = 80 ;

			PackStruct ps = new PackStruct();
			m_btResult = m_cWTSE.Connect( ps.MakeBootPacket( fld, bdesc ) );

			if ( m_btResult == null )
			{
				m_sErrMsg = m_cWTSE.m_sError;
				return -1;
			}

			// Returns the session port, which callers can later pass to Attach.
			m_nStatus = (int)WConnectStatus.BOOTED;
			return nSPort;
		}

		/// <summary>
		/// Attach informs Mobile where to look for portstyrning. Typically it's still where we look for TCPHandler.
		/// </summary>
		/// <param name="sServer">The server as before.</param>
		/// <param name="nPort">The Boot Port as currently returned from portstyrning.</param>
		/// <param name="nServicePort">The Service Port.</param>
		public void Attach( string sServer, int nPort, int nServicePort )
		{
			// Reuses an existing remote session without Boot, as Global.Session_End does with
			// service port 0.
			m_cWTSE = new WTSEConnect();
			m_cWTSE.SetINetAddr( sServer );
			m_cWTSE.SetPort( nPort, nServicePort );
		}

		/// <summary>
		/// DisConnect will kill the application on remote side.
		/// </summary>
		public bool DisConnect()
		{
			ProtoFld fld   = new ProtoFld();
			fld.nOpCode    = (int)MessageTypes.MB_DISCONNECT;

			PackStruct ps = new PackStruct();
			m_btResult = m_cWTSE.Connect( ps.MakeDisconnectPacket( fld ) );
			// Always reports true, whatever the reply.
			return true;
		}

		/// <summary>
		/// Sends an event packet to the remote application.
		/// </summary>
		/// <param name="btEvent">The event packet to send.</param>
		public bool Event( byte [] btEvent )
		{
			m_btResult = m_cWTSE.Connect( btEvent );
			// m_sErrMsg is only overwritten on failure, so after a success it can still hold an
			// older message.
			if ( m_btResult == null )
				m_sErrMsg = m_cWTSE.m_sError;

			return m_btResult != null;
		}

		/// <summary>
		/// After Boot you normally load your first form.
		/// </summary>
		/// <param name="sForm">The name of the form to load.</param>
		/// <param name="sArgs">Optional parameters to your application. Observe this is not
		/// information sent to forms, exept in the sense that its overridden by the load info.</param>
		public bool LoadForm( string sForm, string sArgs, int dwFlags)
		{
			ProtoFld fld   = new ProtoFld();
			LoadDesc ldesc = new LoadDesc();
			fld.nOpCode    = (int)MessageTypes.MB_LOAD;
			fld.nUnionVar  = 80 ;

			ldesc.szProgram   = sForm.ToCharArray();
			ldesc.szArg		  = sArgs.ToCharArray();  
			ldesc.dwFlags	  = dwFlags;

			PackStruct ps = new PackStruct();
			m_btResult = m_cWTSE.Connect( ps.MakeLoadPacket( fld, ldesc ) );
			if ( m_btResult == null )
			{
				m_sErrMsg = m_cWTSE.m_sError;
				return false;
			}

			fld = ps.ParseResult( m_btResult );
			// Fonts, colors and controls are only replaced when the reply contains some. m_dwDlgID
			// changes only together with the controls.
			if ( fld.nFonts > 0 )
				m_fonts = ps.GetFonts( fld, m_btResult );

			if ( fld.nColors > 0 )
				m_colors = ps.GetColors( fld, m_btResult );

			if ( fld.nControls > 0 )
			{
				m_controls = ps.GetControls( fld, m_btResult );
				m_dwDlgID = (uint)fld.dwDlgID;
			}

			return true;
		}
	}
}
