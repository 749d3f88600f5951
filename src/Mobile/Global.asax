<%@ Application Inherits="Mobile.Global" %>
