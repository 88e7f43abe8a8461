<%@ Page Language="C#" Inherits="Webdisk.upload" %>
<html>
<head><title>上传文件</title>
<script type="text/javascript">
var urls = "";
function addurl() {
  var n = document.getElementById("Text1"), u = document.getElementById("Text3");
  if (n.value == "" || u.value == "") return;
  urls += n.value + "," + u.value + ",";
  document.getElementById("urllist").innerHTML += n.value + " = " + u.value + "<br>";
  n.value = ""; u.value = "";
}
function mkurl() {
  addurl();
  document.getElementById("hidurl").value = ",," + urls;
}
</script>
</head>
<body>
<form id="Form1" method="post" enctype="multipart/form-data" runat="server">
<asp:Panel ID="Panel1" runat="server">
<table>
<tr><td>上传到</td><td><asp:Label ID="txtpath" runat="server" /></td></tr>
<tr><td></td><td><asp:Label ID="notype" runat="server" /> <asp:Label ID="Label1" runat="server" /></td></tr>
<tr><td>文件</td><td>
<input type="file" name="m_file" /><br />
<input type="file" name="m_file" /><br />
<input type="file" name="m_file" /><br />
<input type="file" name="m_file" /><br />
<input type="file" name="m_file" />
</td></tr>
<tr><td></td><td><asp:Button ID="btn_upload" runat="server" Text="上传" />
<asp:Button ID="btn_return" runat="server" Text="返回" Visible="false" /><asp:Button ID="btn_return1" runat="server" Text="返回" Visible="false" />
<asp:LinkButton ID="LinkButton1" runat="server" Visible="false" /></td></tr>
</table>
<input type="hidden" id="allowsize" runat="server" /><input type="hidden" id="usesize" runat="server" />
<input type="hidden" id="Hidpath" runat="server" /><input type="hidden" id="Hidpath2" runat="server" />
<input type="hidden" id="Hiduploadsize" runat="server" /><input type="hidden" id="maxsize" runat="server" />
<input type="file" id="file1" runat="server" visible="false" /><input type="file" id="files" runat="server" visible="false" />
<input type="button" id="Submit1" runat="server" visible="false" /><input type="button" id="Submit2" runat="server" visible="false" />
</asp:Panel>
<table>
<tr><td>网址名称</td><td><input type="text" id="Text1" runat="server" /></td></tr>
<tr><td>网址</td><td><input type="text" id="Text3" runat="server" /> <input type="button" id="Button1" runat="server" value="添加" onclick="addurl()" /></td></tr>
<tr><td></td><td><div id="urllist"></div><input type="hidden" id="hidurl" runat="server" />
<input type="submit" id="Submit" runat="server" value="保存网址" onclick="mkurl()" /></td></tr>
</table>
</form>
</body>
</html>
