<%@ Page Language="C#" Inherits="Webdisk.downcount" %>
<%@ Register TagPrefix="webdiyer" Namespace="Wuqi.Webdiyer" Assembly="Webdisk" %>
<html>
<head><title>下载记录</title>
<script type="text/javascript">function over(o) {}</script>
</head>
<body>
<form id="Form1" method="post" runat="server">
<div>下载记录保留 <asp:Label ID="lblcount" runat="server" /> 天</div>
<asp:DataGrid ID="DataGrid" runat="server" AutoGenerateColumns="False" AllowSorting="True">
<Columns>
<asp:BoundColumn DataField="FileURL" HeaderText="文件" SortExpression="FileURL" />
<asp:BoundColumn DataField="DownUser" HeaderText="下载者" SortExpression="DownUser" />
<asp:BoundColumn DataField="DownSize" HeaderText="大小" SortExpression="DownSize" />
<asp:BoundColumn DataField="DownTime" HeaderText="时间" SortExpression="DownTime" />
<asp:BoundColumn DataField="FromUrl" HeaderText="来源" SortExpression="FromUrl" />
</Columns>
</asp:DataGrid>
<webdiyer:AspNetPager ID="Pager" runat="server" />
</form>
</body>
</html>
