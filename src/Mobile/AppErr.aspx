<%@ Page language="c#" Inherits="Mobile.AppErr" AutoEventWireup="false" %>
<%@ Register TagPrefix="mobile" Namespace="System.Web.UI.MobileControls" Assembly="System.Web.Mobile" %>
<mobile:Form id="Form1" runat="server">
	<mobile:Image id="Image1" runat="server" ImageUrl="blank.gif" AlternateText="" /><br />
	<mobile:Label id="Label1" runat="server">Ett fel har inträffat.</mobile:Label><br />
	<mobile:Label id="Label2" runat="server">Tjänsten kunde inte visa sidan.</mobile:Label><br />
	<mobile:Link id="Link1" runat="server">Starta om</mobile:Link>
</mobile:Form>
