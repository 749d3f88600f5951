using System;
using System.Web.UI.MobileControls;

namespace Mobile
{
	public class AppErr : MobilePage
	{
		protected System.Web.UI.MobileControls.Link Link1;
		protected System.Web.UI.MobileControls.Image Image1;
		protected System.Web.UI.MobileControls.Label Label1;
		protected System.Web.UI.MobileControls.Label Label2;
		protected System.Web.UI.MobileControls.Form Form1;
	
		private void Page_Load(object sender, System.EventArgs e)
		{
			string sServer = Request.ServerVariables["SERVER_NAME"];
			string sUrl    = Request.ServerVariables["URL"];

			// Builds an absolute link back to this page from the request's host name and path. The
			// scheme is always http, and the path comes from the URL server variable.
			Link1.NavigateUrl = "http://" + sServer + sUrl; 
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
