using System;
using Wts.Structs;

namespace Wts.MemOp
{
	/// <summary>
	/// One byte a char, as the remote server reads and writes its strings.
	/// </summary>
	public class CvtAnsiToString
	{
		public static byte [] Cvt( char [] sz )
		{
			byte [] bt = new byte[sz.Length];
			for ( int i=0; i < sz.Length; i++ )
				bt[i] = (byte)sz[i];
			return bt;
		}

		/// <summary>
		/// The string up to the first zero byte.
		/// </summary>
		public static string Cvt( byte [] bt )
		{
			int nLen = Array.IndexOf( bt, (byte)0 );
			char [] sz = new char[nLen < 0 ? bt.Length : nLen];
			for ( int i=0; i < sz.Length; i++ )
				sz[i] = (char)bt[i];
			return new string( sz );
		}
	}

	/// <summary>
	/// Packs and parses the packets: a ProtoFld, then its descriptor or records,
	/// little-endian ints and char fields of SZ bytes.
	/// </summary>
	public class PackStruct
	{
		public const int SZ = 260;

		public static void MemCopy( byte [] btSrc, int nSrc, byte [] btDst, int nDst, int nCount )
		{
			Array.Copy( btSrc, nSrc, btDst, nDst, nCount );
		}

		public static void PutInt( byte [] bt, int nPos, int nValue )
		{
			BitConverter.GetBytes( nValue ).CopyTo( bt, nPos );
		}

		public static int GetInt( byte [] bt, int nPos )
		{
			return BitConverter.ToInt32( bt, nPos );
		}

		public static void PutStr( byte [] bt, int nPos, char [] sz )
		{
			MemCopy( CvtAnsiToString.Cvt( sz ), 0, bt, nPos, Math.Min( sz.Length, SZ ) );
		}

		public static string GetStr( byte [] bt, int nPos )
		{
			byte [] btStr = new byte[SZ];
			MemCopy( bt, nPos, btStr, 0, SZ );
			return CvtAnsiToString.Cvt( btStr );
		}

		public byte [] MakeBootPacket( ProtoFld fld, BootDesc bdesc )
		{
			byte [] bt = new byte[ProtoFld.SIZE + 4 + 6*SZ];
			MemCopy( fld.ToByte(), 0, bt, 0, ProtoFld.SIZE );
			PutInt( bt, ProtoFld.SIZE, bdesc.dwFlags );
			char [][] sz = { bdesc.szUserName, bdesc.szPasswd, bdesc.szParams, bdesc.szWorkDir, bdesc.szRemoteInf1, bdesc.szRemoteInf2 };
			for ( int i=0; i < sz.Length; i++ )
				PutStr( bt, ProtoFld.SIZE + 4 + i*SZ, sz[i] );
			return bt;
		}

		public byte [] MakeLoadPacket( ProtoFld fld, LoadDesc ldesc )
		{
			byte [] bt = new byte[ProtoFld.SIZE + 2*SZ + 4];
			MemCopy( fld.ToByte(), 0, bt, 0, ProtoFld.SIZE );
			PutStr( bt, ProtoFld.SIZE, ldesc.szProgram );
			PutStr( bt, ProtoFld.SIZE + SZ, ldesc.szArg );
			PutInt( bt, ProtoFld.SIZE + 2*SZ, ldesc.dwFlags );
			return bt;
		}

		public static void PutControl( byte [] bt, int nPos, WtsControl ctrl )
		{
			PutInt( bt, nPos, ctrl.nID );
			PutInt( bt, nPos + 4, ctrl.nType );
			PutInt( bt, nPos + 8, ctrl.nFont );
			PutInt( bt, nPos + 12, ctrl.nColor );
			PutStr( bt, nPos + 16, ctrl.sText.ToCharArray() );
		}

		/// <summary>
		/// The event packet: the ProtoFld, then a control record for each input field and its value.
		/// </summary>
		public byte [] MakeEventPacket( ProtoFld fld, WtsControl [] fields )
		{
			fld.nControls = fields.Length;
			byte [] bt = new byte[ProtoFld.SIZE + fields.Length*WtsControl.SIZE];
			MemCopy( fld.ToByte(), 0, bt, 0, ProtoFld.SIZE );
			for ( int i=0; i < fields.Length; i++ )
				PutControl( bt, ProtoFld.SIZE + i*WtsControl.SIZE, fields[i] );
			return bt;
		}

		public byte [] MakeDisconnectPacket( ProtoFld fld )
		{
			return fld.ToByte();
		}

		public ProtoFld ParseResult( byte [] btResult )
		{
			ProtoFld fld = new ProtoFld();
			fld.FromByte( btResult );
			return fld;
		}

		public WtsFont [] GetFonts( ProtoFld fld, byte [] btResult )
		{
			WtsFont [] fonts = new WtsFont[fld.nFonts];
			for ( int i=0; i < fonts.Length; i++ )
			{
				int nPos = ProtoFld.SIZE + i*WtsFont.SIZE;
				fonts[i] = new WtsFont();
				fonts[i].nWeight = GetInt( btResult, nPos );
				fonts[i].bItalic = GetInt( btResult, nPos + 4 ) != 0;
			}
			return fonts;
		}

		public WtsColor [] GetColors( ProtoFld fld, byte [] btResult )
		{
			WtsColor [] colors = new WtsColor[fld.nColors];
			for ( int i=0; i < colors.Length; i++ )
			{
				int nPos = ProtoFld.SIZE + fld.nFonts*WtsFont.SIZE + i*WtsColor.SIZE;
				colors[i] = new WtsColor();
				colors[i].nRed   = GetInt( btResult, nPos );
				colors[i].nGreen = GetInt( btResult, nPos + 4 );
				colors[i].nBlue  = GetInt( btResult, nPos + 8 );
			}
			return colors;
		}

		public WtsControl [] GetControls( ProtoFld fld, byte [] btResult )
		{
			WtsControl [] controls = new WtsControl[fld.nControls];
			for ( int i=0; i < controls.Length; i++ )
			{
				int nPos = ProtoFld.SIZE + fld.nFonts*WtsFont.SIZE + fld.nColors*WtsColor.SIZE + i*WtsControl.SIZE;
				controls[i] = new WtsControl();
				controls[i].nID    = GetInt( btResult, nPos );
				controls[i].nType  = GetInt( btResult, nPos + 4 );
				controls[i].nFont  = GetInt( btResult, nPos + 8 );
				controls[i].nColor = GetInt( btResult, nPos + 12 );
				controls[i].sText  = GetStr( btResult, nPos + 16 );
			}
			return controls;
		}
	}
}
