/*
 * Keeps one CGlobal per session in session state, logs any unhandled error and hands the request
 * to AppErr.aspx. When a session ends, it erases temporary files and, if the session stored a TCP
 * port, tells the remote application to disconnect.
 */
namespace Mobile
{
	using System;
	using System.ComponentModel;
	using System.Web;
	using System.Web.SessionState;
	using Mobile;
	using Wts.Connect;

	/// <summary>
	/// Summary description for Global.
	/// </summary>
	public class Global : System.Web.HttpApplication
	{

		/// <summary>
		/// The session's own CGlobal.
		/// </summary>
		public static CGlobal m_global
		{
			// Reads and writes the session entry "GLOBAL", so it needs a current request with
			// session state; it returns null until Session_Start stores a CGlobal.
			get { return (CGlobal)HttpContext.Current.Session["GLOBAL"]; }
			set { HttpContext.Current.Session["GLOBAL"] = value; }
		}

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public Global()
		{
			InitializeComponent();
		}	
		
		protected void Application_Start(Object sender, EventArgs e)
		{
		}

		protected void Session_Start(Object sender, EventArgs e)
		{
			m_global = new CGlobal();
		}

		protected void Application_BeginRequest(Object sender, EventArgs e)
		{

		}

		protected void Application_EndRequest(Object sender, EventArgs e)
		{

		}

		protected void Application_AuthenticateRequest(Object sender, EventArgs e)
		{

		}

		protected void Application_Error(Object sender, EventArgs e)
		{
			// GetBaseException walks to the innermost exception, so the log holds the root cause
			// rather than a wrapper.
			Exception lastexception  = Server.GetLastError().GetBaseException();
			
			go.ErrorString( lastexception.Message );
			go.ErrorString( lastexception.Source );
			go.ErrorString( lastexception.StackTrace );
					
			Server.Transfer("AppErr.aspx");
		}

		protected void Session_End(Object sender, EventArgs e)
		{
			go.EraseTempFiles();
			if ( Session["TCP"] != null )
			{
				Connect app = new Connect();

				string sPort = Session["TCP"].ToString();
				string sAdr = Session["INET"].ToString();

				go.LogString( String.Format("Disconnect Session ID: {0} adress: {1}:{2}", Session.SessionID, sAdr, sPort) );
				// Attach sets the address and port directly without Boot, so DisConnect reaches
				// the application this session used; Int32.Parse throws if the stored port is not
				// a number.
				app.Attach( sAdr, Int32.Parse( sPort ), 0);
				app.DisConnect();
			}
		}

		protected void Application_End(Object sender, EventArgs e)
		{

		}
			
		#region Web Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.components = new System.ComponentModel.Container();
		}
		#endregion
	}
}
