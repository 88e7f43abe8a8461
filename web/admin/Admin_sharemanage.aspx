<%@ Page Language="C#" Inherits="Webdisk.sharemanage" EnableEventValidation="false" %>
<%@ Register TagPrefix="uc" TagName="admin_check" Src="admin_check.ascx" %>
<%@ Register TagPrefix="webdiyer" Namespace="Wuqi.Webdiyer" Assembly="Webdisk" %>
<html>
<head><title>共享目录管理</title>
<script type="text/javascript">
function sel(){var v='';var c=document.getElementsByName('chk');for(var i=0;i<c.length;i++){if(c[i].checked)v+=','+c[i].value;}document.getElementById('HdnSelectedValues').value=v;}
function selall(b){var c=document.getElementsByName('chk');for(var i=0;i<c.length;i++){c[i].checked=b;}sel();}
</script>
</head>
<body>
<form id="Form1" method="post" runat="server">
<uc:admin_check runat="server" ID="Admin_check1" />
<h3>共享目录管理</h3>
<div>目录名：<asp:TextBox ID="key" runat="server" /> <asp:Button ID="Button2" runat="server" Text="查找" /> <a href="admin_share_file.aspx">共享文件管理</a></div>
<asp:DataGrid ID="DataGrid" runat="server" AutoGenerateColumns="false" AllowSorting="true" Width="100%">
<Columns>
<asp:TemplateColumn><HeaderTemplate><input type="checkbox" onclick="selall(this.checked)" /></HeaderTemplate><ItemTemplate><input type="checkbox" name="chk" value='<%# DataBinder.Eval(Container.DataItem,"id") %>' onclick="sel()" /></ItemTemplate></asp:TemplateColumn>
<asp:TemplateColumn HeaderText="目录" SortExpression="DirName"><ItemTemplate><%# ShowDirName(Convert.ToString(DataBinder.Eval(Container.DataItem,"username")),Convert.ToString(DataBinder.Eval(Container.DataItem,"Postion")),Convert.ToString(DataBinder.Eval(Container.DataItem,"DirName"))) %></ItemTemplate></asp:TemplateColumn>
<asp:TemplateColumn HeaderText="位置" SortExpression="Postion"><ItemTemplate><%# Server.HtmlEncode(Convert.ToString(DataBinder.Eval(Container.DataItem,"Postion"))) %></ItemTemplate></asp:TemplateColumn>
<asp:BoundColumn DataField="username" HeaderText="用户" SortExpression="username" />
<asp:TemplateColumn HeaderText="共享方式" SortExpression="Share"><ItemTemplate><%# showtype(Convert.ToString(DataBinder.Eval(Container.DataItem,"Share"))) %></ItemTemplate></asp:TemplateColumn>
<asp:TemplateColumn HeaderText="置顶"><ItemTemplate><%# showtop(Convert.ToString(DataBinder.Eval(Container.DataItem,"top"))) %></ItemTemplate></asp:TemplateColumn>
<asp:TemplateColumn HeaderText="推荐"><ItemTemplate><%# showtop(Convert.ToString(DataBinder.Eval(Container.DataItem,"good"))) %></ItemTemplate></asp:TemplateColumn>
</Columns>
</asp:DataGrid>
<webdiyer:AspNetPager ID="Pager" runat="server" />
<input type="hidden" id="HdnSelectedValues" runat="server" />
<div>
<asp:Button ID="btnlock" runat="server" Text="置顶" />
<asp:Button ID="btnunlock" runat="server" Text="取消置顶" />
<asp:Button ID="btnmark" runat="server" Text="推荐" />
<asp:Button ID="btnunmark" runat="server" Text="取消推荐" />
<asp:Button ID="btncancel" runat="server" Text="取消共享" />
<asp:Button ID="btndel" runat="server" Text="删除目录" />
</div>
<div style="display:none"><asp:LinkButton ID="share1" runat="server" Visible="false" /><asp:LinkButton ID="share2" runat="server" Visible="false" /><asp:LinkButton ID="share3" runat="server" Visible="false" /><asp:Button ID="Button1" runat="server" Visible="false" /></div>
</form>
</body>
</html>
