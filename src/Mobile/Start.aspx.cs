using System;
using System.Web;
using System.Web.UI; //Page
using System.Web.SessionState;
using System.Web.Mobile;
using System.Web.UI.MobileControls;


namespace Mobile
{
	/// <summary>
	/// Start page
	/// </summary>
	public class start : MobilePage
	{
		protected System.Web.UI.MobileControls.Form Form1;

		private void CheckQueryStringID()
		{
			string sUser;
			string sPassWd;			
			sUser   = Request.QueryString["login"];
			sPassWd = Request.QueryString["passwd"];
			if(sUser != null)
			{
				// Values are HTML-encoded before they are stored. When a key is absent, the
				// earlier session value is kept.
				sUser = Server.HtmlEncode(sUser);
				Session["LOGINID"] = sUser;
			}
			if(sPassWd != null)
			{
				sPassWd = Server.HtmlEncode(sPassWd);
				Session["PASSWD"] = sPassWd;
			}
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			//Check login-id and password if any
			CheckQueryStringID();

			MobileCapabilities myCapabilities = (MobileCapabilities)Request.Browser;
	
			// Mobile devices, and screens of 60 or fewer columns or 20 or fewer rows, get go.aspx.
			// Every other browser gets mobile.htm.
			if ( myCapabilities.IsMobileDevice || myCapabilities.ScreenCharactersWidth <= 60 || myCapabilities.ScreenCharactersHeight <= 20 )
				Server.Transfer("go.aspx");
			else
				Server.Transfer("mobile.htm");
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}

}
