// Stand-in for Mytaoyuan.Com.UI (TreeView server control): renders the nodes as nested <ul><li> with the node image and an
// <a href target> link; a node with children gets a +/- toggle that shows or hides them (Expanded = shown at first).
using System;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Mytaoyuan.Com.UI
{
	public class TreeViewNode
	{
		private string text = "";
		private string navigateUrl = "";
		private string target = "";
		private string imageUrl = "";
		private string expandedImageUrl = "";
		private bool expanded = false;
		private TreeViewNodeCollection nodes = new TreeViewNodeCollection();

		public string Text { get { return text; } set { text = value == null ? "" : value; } }
		public string NavigateUrl { get { return navigateUrl; } set { navigateUrl = value == null ? "" : value; } }
		public string Target { get { return target; } set { target = value == null ? "" : value; } }
		public string ImageUrl { get { return imageUrl; } set { imageUrl = value == null ? "" : value; } }
		public string ExpandedImageUrl { get { return expandedImageUrl; } set { expandedImageUrl = value == null ? "" : value; } }
		public bool Expanded { get { return expanded; } set { expanded = value; } }
		public TreeViewNodeCollection Nodes { get { return nodes; } }
	}

	public class TreeViewNodeCollection : IEnumerable
	{
		private ArrayList list = new ArrayList();

		public void Add(TreeViewNode node)
		{
			list.Add(node);
		}

		public int Count
		{
			get { return list.Count; }
		}

		public IEnumerator GetEnumerator()
		{
			return list.GetEnumerator();
		}
	}

	public class TreeView : WebControl
	{
		private TreeViewNodeCollection nodes = new TreeViewNodeCollection();

		public TreeView() : base(HtmlTextWriterTag.Div)
		{
		}

		public TreeViewNodeCollection Nodes
		{
			get { return nodes; }
		}

		protected override void RenderContents(HtmlTextWriter writer)
		{
			// 折叠/展开：切换子列表的显示，并换成相应的图片
			writer.Write("<script type=\"text/javascript\">function tvToggle(s){var li=s.parentNode;var ul=li.getElementsByTagName('ul')[0];var img=li.getElementsByTagName('img')[0];var open=ul.style.display=='none';ul.style.display=open?'':'none';s.innerHTML=open?'-':'+';if(img){var u=img.getAttribute(open?'data-open':'data-closed');if(u)img.src=u;}}</script>");
			RenderNodes(writer, nodes, true);
		}

		private void RenderNodes(HtmlTextWriter writer, TreeViewNodeCollection list, bool visible)
		{
			writer.Write("<ul style=\"list-style:none;padding-left:16px;margin:0;" + (visible ? "" : "display:none") + "\">");
			foreach (TreeViewNode node in list)
			{
				bool hasChildren = node.Nodes.Count > 0;
				writer.Write("<li>");
				if (hasChildren)
					writer.Write("<span style=\"cursor:pointer\" onclick=\"tvToggle(this)\">" + (node.Expanded ? "-" : "+") + "</span> ");
				string image = node.Expanded && node.ExpandedImageUrl != "" ? node.ExpandedImageUrl : node.ImageUrl;
				if (image != "")
				{
					writer.Write("<img src=\"" + HttpUtility.HtmlAttributeEncode(ResolveUrl(image)) + "\" border=\"0\"");
					if (node.ImageUrl != "")
						writer.Write(" data-closed=\"" + HttpUtility.HtmlAttributeEncode(ResolveUrl(node.ImageUrl)) + "\"");
					if (node.ExpandedImageUrl != "")
						writer.Write(" data-open=\"" + HttpUtility.HtmlAttributeEncode(ResolveUrl(node.ExpandedImageUrl)) + "\"");
					writer.Write("/> ");
				}
				if (node.NavigateUrl != "")
				{
					writer.Write("<a href=\"" + HttpUtility.HtmlAttributeEncode(node.NavigateUrl) + "\"");
					if (node.Target != "")
						writer.Write(" target=\"" + HttpUtility.HtmlAttributeEncode(node.Target) + "\"");
					writer.Write(">" + HttpUtility.HtmlEncode(node.Text) + "</a>");
				}
				else
				{
					writer.Write(HttpUtility.HtmlEncode(node.Text));
				}
				if (hasChildren)
					RenderNodes(writer, node.Nodes, node.Expanded);
				writer.Write("</li>");
			}
			writer.Write("</ul>");
		}
	}
}
