<%@ Page Language="C#" Inherits="Webdisk.editoffice" %>
<html>
<head><title>在线编辑</title>
<script type="text/javascript">
function opendoc() {
  try {
    var o = new ActiveXObject("SharePoint.OpenDocuments.1");
    o.EditDocument("<%= docpath %>");
  } catch (e) {
    window.open("<%= docpath %>");
  }
  return false;
}
</script>
</head>
<body>
<form id="Form1" method="post" runat="server">
<div><a href="<%= docpath %>" onclick="return opendoc()">编辑<%= type %>文档</a></div>
<div>编辑并保存文档后，点击 <input type="submit" id="Button1" runat="server" value="保存" /></div>
</form>
</body>
</html>
