<%@ Page Language="C#" Inherits="Webdisk.editpic_sel" %>
<html>
<head><title>选择图片</title>
<script type="text/javascript">
function returntu(name) {
  name = decodeURIComponent(name.replace(/\+/g, " "));
  window.returnValue = name;
  if (window.opener && window.opener.returntu) window.opener.returntu(name);
  window.close();
}
</script>
</head>
<body>
<form id="Form1" method="post" runat="server">
<asp:Table ID="Table1" runat="server" />
</form>
</body>
</html>
