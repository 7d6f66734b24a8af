<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Default.aspx.cs" Inherits="Yo.Web.Default" %>
<!DOCTYPE html>
<html xmlns="http://www.w3.org/1999/xhtml">
<head id="Head1" runat="server">
    <title>Yo</title>
    <style type="text/css">
        html, body, form { height: 100%; margin: 0; overflow: hidden; }
    </style>
</head>
<body>
    <form id="form1" runat="server" style="height: 100%">
        <object data="data:application/x-silverlight-2," type="application/x-silverlight-2" width="100%" height="100%">
            <param name="source" value="ClientBin/Yo.xap" />
            <asp:Literal ID="ParamInitParams" runat="server"></asp:Literal>
            <param name="minRuntimeVersion" value="4.0.50826.0" />
            <param name="autoUpgrade" value="true" />
            <a href="http://go.microsoft.com/fwlink/?LinkID=149156" style="text-decoration: none">Get Microsoft Silverlight</a>
        </object>
    </form>
</body>
</html>
