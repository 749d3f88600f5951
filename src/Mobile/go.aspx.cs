using System;
using System.Collections;
using System.IO;
using System.Web;
using System.Web.UI.MobileControls;

namespace Mobile
{
	/// <summary>
	/// The page that shows the remote application's forms, and the site's log and temporary files.
	/// </summary>
	public class go : MobilePage
	{
		protected System.Web.UI.MobileControls.Form Form1;

		private static ArrayList m_tempFiles = new ArrayList();

		/// <summary>
		/// Appends a dated line to the site's log file.
		/// </summary>
		public static void LogString( string sText )
		{
			File.AppendAllText( HttpRuntime.AppDomainAppPath + "Mobile.log", String.Format( "{0:yyyy-MM-dd HH:mm:ss} {1}\n", DateTime.Now, sText ) );
		}

		public static void ErrorString( string sText )
		{
			LogString( "Fel: " + sText );
		}

		/// <summary>
		/// Remembers a file that the remote server sent, to be erased when the session ends.
		/// </summary>
		public static void AddTempFile( string sFile )
		{
			lock ( m_tempFiles )
				m_tempFiles.Add( sFile );
		}

		public static void EraseTempFiles()
		{
			lock ( m_tempFiles )
			{
				foreach ( string sFile in m_tempFiles )
					if ( File.Exists( sFile ) )
						File.Delete( sFile );
				m_tempFiles.Clear();
			}
		}
	}
}
