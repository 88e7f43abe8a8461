<%@ Page Language="C#" Inherits="Webdisk.uploadfile" %>
<html>
<head><title>上传码上传</title></head>
<body>
<form id="Form1" method="post" runat="server">
<asp:Panel ID="Panel1" runat="server">
上传码 <input type="text" id="code" runat="server" />
<input type="submit" id="Button1" runat="server" value="确定" />
</asp:Panel>
<asp:Panel ID="Panel2" runat="server" Visible="false">
<asp:Label ID="txtpath" runat="server" /><asp:Label ID="notype" runat="server" />
<input type="hidden" id="maxsize" runat="server" /><input type="hidden" id="Hidpath" runat="server" />
<asp:Button ID="btn_upload" runat="server" Text="上传" />
</asp:Panel>
<asp:Panel ID="Panel3" runat="server" Visible="false" />
</form>
</body>
</html>
