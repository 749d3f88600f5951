// Stand-in for ASP.NET Mobile Controls (System.Web.Mobile), which Mono lacks and no registry serves:
// the page, the capabilities and the controls the site uses, each handing on to the System.Web
// class that does that work. Pages render plain HTML.
using System;
using System.Web;

namespace System.Web.Mobile
{
	public class MobileCapabilities : HttpBrowserCapabilities
	{
	}
}

namespace System.Web.UI.MobileControls
{
	public class MobilePage : Page
	{
		protected override void OnPreInit( EventArgs e )
		{
			System.Web.Mobile.MobileCapabilities caps = new System.Web.Mobile.MobileCapabilities();
			caps.Capabilities = Request.Browser.Capabilities;
			Request.Browser = caps;
			base.OnPreInit( e );
		}
	}

	public class Form : System.Web.UI.HtmlControls.HtmlForm {}
	public class Label : System.Web.UI.WebControls.Label {}
	public class Link : System.Web.UI.WebControls.HyperLink {}
	public class Image : System.Web.UI.WebControls.Image {}
	public class TextBox : System.Web.UI.WebControls.TextBox {}
	public class Command : System.Web.UI.WebControls.Button {}
}
