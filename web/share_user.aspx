<%@ Page Language="C#" Inherits="Webdisk.share_user" %>
<%@ Register TagPrefix="webdiyer" Namespace="Wuqi.Webdiyer" Assembly="Webdisk" %>
<html>
<head><title>选择用户</title>
<script type="text/javascript">
function over(o) {}
function AddRemoveValues(c) {
  var h = document.getElementById("HdnSelectedValues");
  var v = c.value + ",";
  if (c.checked) {
    if (("," + h.value).indexOf("," + v) < 0) h.value += v;
  } else {
    h.value = ("," + h.value).replace("," + v, ",").substring(1);
  }
}
function ok() {
  var v = document.getElementById("HdnSelectedValues").value;
  if (v == "") { alert("请选择用户"); return false; }
  var o = window.opener ? window.opener : window.dialogArguments;
  if (o) {
    o.document.getElementById("Hidden1").value = v;
    o.document.getElementById("type").value = document.getElementById("type").value;
    o.document.forms[0].submit();
  }
  window.close();
  return false;
}
</script>
</head>
<body>
<form id="Form1" method="post" runat="server">
<input type="hidden" id="HdnSelectedValues" runat="server" /><input type="hidden" id="type" runat="server" />
<div>用户名 <input type="text" id="key" runat="server" /> <input type="submit" id="Submit2" runat="server" value="查找" />
<asp:Label ID="Label1" runat="server" /></div>
<asp:DataGrid ID="DataGrid" runat="server" AutoGenerateColumns="False" AllowSorting="True">
<Columns>
<asp:TemplateColumn>
<ItemTemplate><input type="checkbox" id="ChkSelect" runat="server" value='<%# DataBinder.Eval(Container.DataItem, "uusername") %>' onclick="AddRemoveValues(this)" /></ItemTemplate>
</asp:TemplateColumn>
<asp:TemplateColumn HeaderText="用户名" SortExpression="uusername">
<ItemTemplate><asp:Literal ID="TitleShow" runat="server" Text='<%# DataBinder.Eval(Container.DataItem, "uusername") %>' /></ItemTemplate>
</asp:TemplateColumn>
<asp:BoundColumn DataField="realname" HeaderText="姓名" SortExpression="realname" />
</Columns>
</asp:DataGrid>
<webdiyer:AspNetPager ID="Pager" runat="server" />
<div><asp:Button ID="Button2" runat="server" Text="确定" OnClientClick="return ok();" /></div>
</form>
</body>
</html>
