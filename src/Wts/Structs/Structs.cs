using Wts.MemOp;

namespace Wts.Structs
{
	public enum MessageTypes { MB_BOOT = 1, MB_LOAD = 2, MB_DISCONNECT = 3, MB_DISPLAY = 4, CLIENTBLOCK_SENDVIAHTTP = 5, MB_EVENT = 6 }

	public enum WtsResponses { NO_ERROR = 0, INVALID_FILENAME = 1, FILE_OPEN_FAILED = 2, FILE_UNAUTHORIZED_ACCESS = 3, FILE_ARGUMENT_EXCEPTION = 4, FILE_IO_ERROR = 5 }

	public enum WConnectStatus { BOOTED = 3 }

	/// <summary>
	/// Header of every packet, 80 bytes: ten little-endian ints, the rest zero.
	/// </summary>
	public class ProtoFld
	{
		public const int SIZE = 80;
		public int nOpCode, nUnionVar, nCtrlCurr, nCtrlNext, nCtrlPrev, nExecItems, nFonts, nColors, nControls, dwDlgID;

		public void FromByte( byte [] bt )
		{
			int [] n = new int[10];
			for ( int i=0; i < n.Length; i++ )
				n[i] = PackStruct.GetInt( bt, i*4 );
			nOpCode = n[0]; nUnionVar = n[1]; nCtrlCurr = n[2]; nCtrlNext = n[3]; nCtrlPrev = n[4];
			nExecItems = n[5]; nFonts = n[6]; nColors = n[7]; nControls = n[8]; dwDlgID = n[9];
		}

		public byte [] ToByte()
		{
			int [] n = { nOpCode, nUnionVar, nCtrlCurr, nCtrlNext, nCtrlPrev, nExecItems, nFonts, nColors, nControls, dwDlgID };
			byte [] bt = new byte[SIZE];
			for ( int i=0; i < n.Length; i++ )
				PackStruct.PutInt( bt, i*4, n[i] );
			return bt;
		}
	}

	/// <summary>
	/// Boot descriptor after the ProtoFld: dwFlags, then six char fields of PackStruct.SZ bytes.
	/// </summary>
	public class BootDesc
	{
		public int dwFlags;
		public char [] szUserName, szPasswd, szParams, szWorkDir, szRemoteInf1, szRemoteInf2;
	}

	/// <summary>
	/// Load descriptor after the ProtoFld: szProgram, szArg, then dwFlags.
	/// </summary>
	public class LoadDesc
	{
		public char [] szProgram, szArg;
		public int dwFlags;
	}

	/// <summary>
	/// A control of a form: nType is TEXT, INPUT or COMMAND, nFont and nColor index the form's fonts and colours.
	/// </summary>
	public class WtsControl
	{
		public const int TEXT = 0, INPUT = 1, COMMAND = 2;
		public const int SIZE = 16 + PackStruct.SZ;
		public int nID, nType, nFont, nColor;
		public string sText;
	}

	public class WtsFont
	{
		public const int SIZE = 8;
		public int nWeight;
		public bool bItalic;
	}

	public class WtsColor
	{
		public const int SIZE = 12;
		public int nRed, nGreen, nBlue;
	}
}
