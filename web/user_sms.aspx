<%@ Page Language="C#" Inherits="Webdisk.user_sms" AutoEventWireup="false" %>
<%@ Register TagPrefix="webdiyer" Namespace="Wuqi.Webdiyer" Assembly="Webdisk" %>
<html>
<head><title>短消息</title>
<script type="text/javascript">
function over(o){}
function sel(){var v='';var c=document.getElementsByName('chk');for(var i=0;i<c.length;i++){if(c[i].checked)v+=','+c[i].value;}document.getElementById('HdnSelectedValues').value=v;}
function selall(b){var c=document.getElementsByName('chk');for(var i=0;i<c.length;i++){c[i].checked=b;}sel();}
</script>
</head>
<body>
<form id="Form1" method="post" runat="server">
<div>
<a href="user_sms.aspx?type=1">收件箱</a> |
<a href="user_sms.aspx?type=2">草稿箱</a> |
<a href="user_sms.aspx?type=3">已发送</a> |
<a href="user_sms.aspx?type=4">垃圾箱</a> |
<a href="sms_input.aspx">写短消息</a>
</div>
<h3><asp:Label ID="curr" runat="server" Text="收件箱" /></h3>
<asp:DataGrid ID="DataGrid" runat="server" AutoGenerateColumns="false" AllowSorting="true" Width="100%">
<Columns>
<asp:TemplateColumn><HeaderTemplate><input type="checkbox" onclick="selall(this.checked)" /></HeaderTemplate><ItemTemplate><input type="checkbox" name="chk" value='<%# DataBinder.Eval(Container.DataItem,"id") %>' onclick="sel()" /></ItemTemplate></asp:TemplateColumn>
<asp:TemplateColumn><ItemTemplate><%# ShowType(Convert.ToString(DataBinder.Eval(Container.DataItem,"InceptTime"))) %></ItemTemplate></asp:TemplateColumn>
<asp:BoundColumn DataField="To_User" HeaderText="收件人" SortExpression="To_User" />
<asp:BoundColumn DataField="From_User" HeaderText="发件人" SortExpression="From_User" />
<asp:TemplateColumn HeaderText="标题" SortExpression="Title"><ItemTemplate><a href='sms_show.aspx?id=<%# DataBinder.Eval(Container.DataItem,"id") %>'><%# DataBinder.Eval(Container.DataItem,"Title") %></a></ItemTemplate></asp:TemplateColumn>
<asp:BoundColumn DataField="SendTime" HeaderText="时间" SortExpression="SendTime" />
</Columns>
</asp:DataGrid>
<webdiyer:AspNetPager ID="Pager" runat="server" />
<div>
<input type="hidden" id="HdnSelectedValues" runat="server" />
<input type="submit" id="Submit1" runat="server" value="删除选中" onclick="sel();" />
</div>
<div style="display:none">
<asp:Label ID="Label1" runat="server" />
<asp:TextBox ID="key" runat="server" />
<asp:Button ID="Button2" runat="server" Text="" />
<asp:DropDownList ID="friend" runat="server" />
</div>
</form>
</body>
</html>
