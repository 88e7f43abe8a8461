<%@ Page Language="C#" Inherits="Webdisk.codelist" %>
<%@ Register TagPrefix="webdiyer" Namespace="Wuqi.Webdiyer" Assembly="Webdisk" %>
<html>
<head><title>我的提取码</title>
<script type="text/javascript">
function over(o) {}
function sel() {
  var s = "", a = document.getElementsByName("chk");
  for (var i = 0; i < a.length; i++) if (a[i].checked) s += "," + a[i].value;
  document.getElementById("HdnSelectedValues").value = s;
}
</script>
</head>
<body>
<form id="Form1" method="post" runat="server">
<input type="hidden" id="HdnSelectedValues" runat="server" />
<asp:DataGrid ID="DataGrid" runat="server" AutoGenerateColumns="False" AllowSorting="True">
<Columns>
<asp:BoundColumn DataField="id" HeaderText="编号" SortExpression="id" />
<asp:TemplateColumn>
<ItemTemplate><input type="checkbox" name="chk" onclick="sel()" value='<%# DataBinder.Eval(Container.DataItem, "id") %>' /></ItemTemplate>
</asp:TemplateColumn>
<asp:BoundColumn DataField="Postion" HeaderText="位置" SortExpression="Postion" />
<asp:BoundColumn DataField="FileName" HeaderText="文件" SortExpression="FileName" />
<asp:BoundColumn DataField="PickCode" HeaderText="提取码" SortExpression="PickCode" />
<asp:ButtonColumn Text="取消" CommandName="Delete" />
</Columns>
</asp:DataGrid>
<webdiyer:AspNetPager ID="Pager" runat="server" />
<div><input type="submit" id="Submit2" runat="server" value="取消所选" /><asp:Button ID="Button3" runat="server" Visible="false" /></div>
</form>
</body>
</html>
