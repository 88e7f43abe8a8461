<%@ Page Language="C#" Inherits="Webdisk.ContentPane" AutoEventWireup="false" %>
<html>
<head><link rel="stylesheet" type="text/css" href="<%= Webdisk.xml.GetStyle() %>" /><title>文件管理</title>
<script type="text/javascript">
var linkset = new Array();
<%= currstring %>
function AddRemoveValues(c) {
	var h = document.getElementById('HdnSelectedValues');
	var a = h.value == '' ? [] : h.value.substring(1).split(',');
	var r = [];
	for (var i = 0; i < a.length; i++) if (a[i] != c.value) r.push(a[i]);
	if (c.checked) r.push(c.value);
	h.value = r.length ? ',' + r.join(',') : '';
}
function SelectAll(el) {
	var c = el.tagName == 'INPUT' ? el : el.getElementsByTagName('input')[0];
	var l = document.getElementsByName('checkbox');
	for (var i = 0; i < l.length; i++) { l[i].checked = c.checked; AddRemoveValues(l[i]); }
}
function over(r) { r.style.backgroundColor = r.style.backgroundColor == '' ? '#eeeeee' : ''; }
function show(t, f, u) {
	var d = document.getElementById('tipdiv');
	if (f) { d.innerHTML = '<img src="' + u + '" width="120" />'; d.style.display = 'block'; } else d.style.display = 'none';
}
var menuTimer;
function showmenu(e, h) {
	if (!h) return;
	clearTimeout(menuTimer);
	var d = document.getElementById('menudiv');
	d.innerHTML = h;
	d.style.left = (e.pageX || e.clientX) + 'px';
	d.style.top = (e.pageY || e.clientY) + 'px';
	d.style.display = 'block';
}
function delayhidemenu() { menuTimer = setTimeout(function () { document.getElementById('menudiv').style.display = 'none'; }, 800); }
function std_playUrl(u, c) {
	if (c) window.open('shorturl.aspx?txt=' + encodeURIComponent(u.replace(/#$/, '')) + '&url=' + encodeURIComponent(c), '', 'width=500,height=160');
	else window.prompt('复制以下地址', u);
}
window.onload = function () { document.getElementById('HdnSelectedValues').value = ''; };
</script>
</head>
<body>
<form id="Form1" method="post" runat="server">
<div><%= adv4 %></div>
<table>
<tr>
<td><asp:ImageButton ID="GoRoot" runat="server" ImageUrl="pics/root.gif" AlternateText="根目录" /></td>
<td><asp:ImageButton ID="UpBtn" runat="server" ImageUrl="pics/up.gif" AlternateText="上一级" /></td>
<td><asp:ImageButton ID="RefreshBtn" runat="server" ImageUrl="pics/refresh.gif" AlternateText="刷新" /></td>
<td><asp:ImageButton ID="newdir" runat="server" ImageUrl="pics/newdir.gif" AlternateText="新建文件夹" /></td>
<td><asp:ImageButton ID="upload" runat="server" ImageUrl="pics/upload.gif" AlternateText="上传" /></td>
<td><asp:ImageButton ID="del" runat="server" ImageUrl="pics/del.gif" AlternateText="删除" /></td>
<td><asp:ImageButton ID="cut" runat="server" ImageUrl="pics/cut.gif" AlternateText="剪切" /></td>
<td><asp:ImageButton ID="copy" runat="server" ImageUrl="pics/copy.gif" AlternateText="复制" /></td>
<td><asp:ImageButton ID="pas" runat="server" ImageUrl="pics/paste.gif" AlternateText="粘贴" /></td>
<td><asp:ImageButton ID="search" runat="server" ImageUrl="pics/search.gif" AlternateText="搜索" /></td>
<td id="tdshare" runat="server"><asp:ImageButton ID="share" runat="server" ImageUrl="pics/share.gif" AlternateText="共享" /></td>
<td id="tdshare1" runat="server"><asp:Label ID="lblshare" runat="server" Text="共享" /></td>
<td id="tdcode" runat="server"><asp:ImageButton ID="code" runat="server" ImageUrl="pics/code.gif" AlternateText="提取码" /></td>
<td id="tdcode1" runat="server"><asp:Label ID="lblcode" runat="server" Text="提取码" /></td>
<td><asp:ImageButton ID="send" runat="server" ImageUrl="pics/send.gif" AlternateText="发送" /></td>
<td id="tdzip" runat="server"><asp:ImageButton ID="zip" runat="server" ImageUrl="pics/zip.gif" AlternateText="压缩" /></td>
<td id="tdzip1" runat="server">压缩</td>
<td id="tdunzip" runat="server"><asp:ImageButton ID="unzip" runat="server" ImageUrl="pics/unzip.gif" AlternateText="解压" /></td>
<td id="tdunzip1" runat="server">解压</td>
<td><asp:ImageButton ID="pic" runat="server" ImageUrl="pics/pic.gif" AlternateText="切换视图" /><asp:Label ID="sltxt" runat="server" /></td>
<td><a href="user_sms.aspx"><img id="IMG2" runat="server" src="pics/mail.gif" alt="新短信" /></a></td>
</tr>
</table>
<div>
当前位置：<asp:Label ID="labpostion" runat="server" /><%= Postion %>
<asp:TextBox ID="currentPathTxt" runat="server" />
<asp:ImageButton ID="GoButton" runat="server" ImageUrl="pics/go.gif" AlternateText="转到" Visible="false" />
<asp:ImageButton ID="Imagebutton2" runat="server" ImageUrl="pics/go.gif" AlternateText="" Visible="false" />
<img id="IMG1" runat="server" src="pics/folderopen.gif" alt="" />
<asp:Label ID="info" runat="server" /> <asp:Label ID="lblsize" runat="server" /> <asp:Label ID="MessageLbl" runat="server" />
</div>
<div>
排序：<asp:DropDownList ID="sort1" runat="server" AutoPostBack="true">
<asp:ListItem Value="name">名称</asp:ListItem>
<asp:ListItem Value="size">大小</asp:ListItem>
<asp:ListItem Value="update">修改时间</asp:ListItem>
</asp:DropDownList>
<asp:DropDownList ID="sort2" runat="server" AutoPostBack="true">
<asp:ListItem Value="asc">升序</asp:ListItem>
<asp:ListItem Value="desc">降序</asp:ListItem>
</asp:DropDownList>
<asp:Panel ID="Panel1" runat="server">
每行显示：<asp:DropDownList ID="sort3" runat="server" AutoPostBack="true">
<asp:ListItem Value="2">2</asp:ListItem>
<asp:ListItem Value="3">3</asp:ListItem>
<asp:ListItem Value="4" Selected="True">4</asp:ListItem>
<asp:ListItem Value="5">5</asp:ListItem>
<asp:ListItem Value="6">6</asp:ListItem>
<asp:ListItem Value="7">7</asp:ListItem>
<asp:ListItem Value="8">8</asp:ListItem>
</asp:DropDownList>
</asp:Panel>
</div>
<asp:CheckBox ID="CheckBox1" runat="server" Text="全选" onclick="SelectAll(this)" />
<asp:DataGrid ID="DataGrid" runat="server" AutoGenerateColumns="false" AllowSorting="true" Width="100%">
<Columns>
<asp:TemplateColumn><ItemTemplate><%# DataBinder.Eval(Container.DataItem,"checked") %></ItemTemplate></asp:TemplateColumn>
<asp:TemplateColumn><ItemTemplate><%# DataBinder.Eval(Container.DataItem,"pic") %></ItemTemplate></asp:TemplateColumn>
<asp:TemplateColumn HeaderText="名称" SortExpression="name"><ItemTemplate><%# DataBinder.Eval(Container.DataItem,"name") %></ItemTemplate></asp:TemplateColumn>
<asp:TemplateColumn HeaderText="大小" SortExpression="size"><ItemTemplate><%# ShowSize(Convert.ToInt64(DataBinder.Eval(Container.DataItem,"size"))) %></ItemTemplate></asp:TemplateColumn>
<asp:TemplateColumn HeaderText="修改时间" SortExpression="update"><ItemTemplate><%# DataBinder.Eval(Container.DataItem,"update") %></ItemTemplate></asp:TemplateColumn>
<asp:TemplateColumn HeaderText="改名"><ItemTemplate><%# DataBinder.Eval(Container.DataItem,"rename") %></ItemTemplate></asp:TemplateColumn>
<asp:TemplateColumn HeaderText="备注"><ItemTemplate><%# DataBinder.Eval(Container.DataItem,"note") %></ItemTemplate></asp:TemplateColumn>
<asp:TemplateColumn Visible="false"><ItemTemplate><%# DataBinder.Eval(Container.DataItem,"link") %></ItemTemplate></asp:TemplateColumn>
<asp:TemplateColumn HeaderText="地址"><ItemTemplate><%# DataBinder.Eval(Container.DataItem,"copyurl") %></ItemTemplate></asp:TemplateColumn>
</Columns>
</asp:DataGrid>
<asp:DataList ID="DataList" runat="server" RepeatDirection="Horizontal">
<ItemTemplate><%# DataBinder.Eval(Container.DataItem,"link") %><br /><%# DataBinder.Eval(Container.DataItem,"checked") %><%# DataBinder.Eval(Container.DataItem,"newname") %></ItemTemplate>
</asp:DataList>
<asp:Panel ID="Panel3" runat="server" Visible="false">此目录下没有图片或文件夹</asp:Panel>
<asp:PlaceHolder ID="imagesHolder" runat="server" />
<div>
<asp:ImageButton ID="ImageButton1" runat="server" CommandArgument="0" ImageUrl="pics/first.gif" AlternateText="首页" />
<asp:ImageButton ID="ImageButton3" runat="server" CommandArgument="prev" ImageUrl="pics/prev.gif" AlternateText="上一页" />
<asp:ImageButton ID="ImageButton4" runat="server" CommandArgument="next" ImageUrl="pics/next.gif" AlternateText="下一页" />
<asp:ImageButton ID="ImageButton5" runat="server" CommandArgument="last" ImageUrl="pics/last.gif" AlternateText="末页" />
<asp:Label ID="lblCurrentIndex" runat="server" /> <asp:Label ID="lblPageCount" runat="server" />
</div>
<input type="hidden" id="cmd" runat="server" />
<input type="hidden" id="pathurl" runat="server" />
<input type="hidden" id="HdnSelectedValues" runat="server" />
<input type="hidden" id="temp" runat="server" />
<div id="tipdiv" style="display:none;position:fixed;right:10px;top:10px"></div>
<div id="menudiv" style="display:none;position:absolute;background:#ffffff;border:1px solid #999999" onmouseover="clearTimeout(menuTimer)" onmouseout="delayhidemenu()"></div>
</form>
</body>
</html>
