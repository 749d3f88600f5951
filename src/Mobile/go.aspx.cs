using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Web;
using System.Web.Configuration;
using System.Web.Mobile;
using System.Web.UI;
using System.Web.UI.MobileControls;
using Wts.Connect;
using Wts.MemOp;
using Wts.Structs;

namespace Mobile
{
	/// <summary>
	/// The page that shows the remote application's forms, and the site's log and temporary files.
	/// </summary>
	public class go : MobilePage
	{
		protected System.Web.UI.MobileControls.Form Form1;

		private static ArrayList m_tempFiles = new ArrayList();

		private Connect Attach()
		{
			Connect app = new Connect();
			app.Attach( Session["INET"].ToString(), (int)Session["TCP"], Int32.Parse( WebConfigurationManager.AppSettings["Port"] ) );
			return app;
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			if ( IsPostBack )
			{
				// The form again, so that the pressed command's Click runs
				Show( (WtsControl [])Session["FORM"], null, null, (uint)Session["DLGID"] );
				return;
			}

			Connect app;
			if ( Session["TCP"] == null )
			{
				string sServer = WebConfigurationManager.AppSettings["Server"];
				bool bLargeDevice = !((MobileCapabilities)Request.Browser).IsMobileDevice;
				app = new Connect();
				int nPort = app.Boot( sServer, Int32.Parse( WebConfigurationManager.AppSettings["Port"] ), bLargeDevice, WebConfigurationManager.AppSettings["Application"] );
				if ( nPort == -1 )
				{
					ShowError( app.m_sErrMsg );
					return;
				}
				Session["TCP"] = nPort;
				Session["INET"] = sServer;
			}
			else
				app = Attach();

			string sArgs = Session["LOGINID"] == null ? "" : String.Format( "{0} {1}", Session["LOGINID"], Session["PASSWD"] );
			if ( app.LoadForm( WebConfigurationManager.AppSettings["Form"], sArgs, 0 ) )
				Show( app.m_controls, app.m_fonts, app.m_colors, app.m_dwDlgID );
			else
				ShowError( app.m_sErrMsg );
		}

		private void Command_Click(object sender, System.EventArgs e)
		{
			Global.m_global.SetCtrlID( Int32.Parse( ((Command)sender).ID.Substring( 1 ) ) );

			ArrayList fields = new ArrayList();
			foreach ( WtsControl ctrl in (WtsControl [])Session["FORM"] )
				if ( ctrl.nType == WtsControl.INPUT )
				{
					ctrl.sText = ((TextBox)Form1.FindControl( "c" + ctrl.nID )).Text;
					fields.Add( ctrl );
				}

			ProtoFld fld = new ProtoFld();
			fld.nOpCode   = (int)MessageTypes.MB_EVENT;
			fld.dwDlgID   = (int)(uint)Session["DLGID"];
			fld.nCtrlCurr = Global.m_global.GetCtrlID();

			Connect app = Attach();
			PackStruct ps = new PackStruct();
			if ( !app.Event( ps.MakeEventPacket( fld, (WtsControl [])fields.ToArray( typeof(WtsControl) ) ) ) )
			{
				ShowError( app.m_sErrMsg );
				return;
			}

			fld = ps.ParseResult( app.m_btResult );
			Show( ps.GetControls( fld, app.m_btResult ), ps.GetFonts( fld, app.m_btResult ), ps.GetColors( fld, app.m_btResult ), (uint)fld.dwDlgID );
		}

		/// <summary>
		/// Shows the remote form's controls in Form1, in their order, font and colour.
		/// </summary>
		private void Show( WtsControl [] controls, WtsFont [] fonts, WtsColor [] colors, uint dwDlgID )
		{
			Session["FORM"]  = controls;
			Session["DLGID"] = dwDlgID;
			Form1.Controls.Clear();
			foreach ( WtsControl ctrl in controls )
			{
				System.Web.UI.WebControls.WebControl wc;
				if ( ctrl.nType == WtsControl.INPUT )
				{
					TextBox tb = new TextBox();
					tb.Text = ctrl.sText;
					wc = tb;
				}
				else if ( ctrl.nType == WtsControl.COMMAND )
				{
					Command cmd = new Command();
					cmd.Text = ctrl.sText;
					cmd.Click += new System.EventHandler( this.Command_Click );
					wc = cmd;
				}
				else
				{
					Label lbl = new Label();
					lbl.Text = ctrl.sText;
					wc = lbl;
				}
				wc.ID = "c" + ctrl.nID;
				if ( fonts != null )
				{
					wc.Font.Bold   = fonts[ctrl.nFont].nWeight >= 700;
					wc.Font.Italic = fonts[ctrl.nFont].bItalic;
				}
				if ( colors != null )
					wc.ForeColor = Color.FromArgb( colors[ctrl.nColor].nRed, colors[ctrl.nColor].nGreen, colors[ctrl.nColor].nBlue );
				Form1.Controls.Add( wc );
				Form1.Controls.Add( new LiteralControl( "<br />" ) );
			}
		}

		private void ShowError( string sMess )
		{
			Form1.Controls.Clear();
			Label lbl = new Label();
			lbl.Text = sMess;
			Form1.Controls.Add( lbl );
		}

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

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}

		private void InitializeComponent()
		{
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
