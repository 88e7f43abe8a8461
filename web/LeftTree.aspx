<%@ Page Language="C#" Inherits="Webdisk.LeftTree" AutoEventWireup="false" %>
<%@ Register TagPrefix="mytaoyuan" Namespace="Mytaoyuan.Com.UI" Assembly="Webdisk" %>
<html>
<head><link rel="stylesheet" type="text/css" href="<%= Webdisk.xml.GetStyle() %>" /><title>菜单</title>
<script type="text/javascript">
function showContents(url) {
	if (parent && parent.frames['content']) parent.frames['content'].location.href = url;
	else window.location.href = url;
}
</script>
</head>
<body>
<form id="Form1" method="post" runat="server">
<asp:Label ID="user" runat="server" />
<mytaoyuan:TreeView ID="TreeView1" runat="server" />
</form>
</body>
</html>
