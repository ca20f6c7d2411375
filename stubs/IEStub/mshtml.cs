/*
 * STAND-IN for mshtml, Internet Explorer's document object model interop: a document
 * (IHTMLDocument2/3), element collections, elements and the event object, over a page parsed by
 * HtmlAgilityPack. Elements can be read, changed (setAttribute) and clicked; a click runs the
 * handlers attached through IEExample.DHTMLElement, bubbling to the parents as in IE. No script runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using Control = System.Windows.Forms.Control;
using HtmlAgilityPack;

namespace mshtml
{
	public interface IHTMLWindow2 { void focus(); }

	public interface IHTMLDocument2
	{
		IHTMLWindow2 parentWindow { get; }
		string title { get; }
		string url { get; }
		IHTMLElement body { get; }
	}

	public interface IHTMLDocument3
	{
		IHTMLElementCollection getElementsByTagName(string v);
		IHTMLElementCollection getElementsByName(string v);
		IHTMLElement getElementById(string v);
	}

	public interface IHTMLElementCollection : IEnumerable
	{
		int length { get; }
		/// <summary>By position (a number) or by id/name (a string, then the index-th such element).</summary>
		object item(object name, object index = null);
	}

	public interface IHTMLElement
	{
		string id { get; }
		string tagName { get; }
		string className { get; }
		string innerText { get; }
		string innerHTML { get; }
		IHTMLElement parentElement { get; }
		object getAttribute(string strAttributeName, int lFlags = 0);
		void setAttribute(string strAttributeName, object AttributeValue, int lFlags = 0);
		void click();
	}

	public interface IHTMLEventObj
	{
		IHTMLElement srcElement { get; }
		bool cancelBubble { get; set; }
	}

	/// <summary>The page's window: focus() focuses the browser control. It has none of the page's script functions.</summary>
	public class HTMLWindow2Class : IHTMLWindow2
	{
		private Control owner;
		public HTMLWindow2Class(Control owner) { this.owner = owner; }
		public void focus() { owner.Focus(); }
	}

	public class HTMLDocumentClass : IHTMLDocument2, IHTMLDocument3
	{
		private HtmlDocument hd = new HtmlDocument();
		private Dictionary<HtmlNode, HTMLElementClass> els = new Dictionary<HtmlNode, HTMLElementClass>();
		private IHTMLWindow2 win;

		public HTMLDocumentClass(Control owner, string html, string url)
		{
			hd.LoadHtml(html);
			win = new HTMLWindow2Class(owner);
			this.url = url;
		}

		/// <summary>One wrapper per node, so handlers attached to it are found again by click().</summary>
		internal HTMLElementClass El(HtmlNode n)
		{
			if (n == null || n.NodeType != HtmlNodeType.Element)
				return null;
			HTMLElementClass e;
			if (!els.TryGetValue(n, out e))
				els[n] = e = new HTMLElementClass(this, n);
			return e;
		}

		private HTMLElementCollectionClass Find(Predicate<HtmlNode> match)
		{
			HTMLElementCollectionClass c = new HTMLElementCollectionClass();
			foreach (HtmlNode n in hd.DocumentNode.Descendants())
				if (n.NodeType == HtmlNodeType.Element && match(n))
					c.list.Add(El(n));
			return c;
		}

		internal static bool Named(HtmlNode n, string v)
		{
			return n.GetAttributeValue("name", null) == v || n.GetAttributeValue("id", null) == v;
		}

		public IHTMLWindow2 parentWindow { get { return win; } }
		public string title
		{
			get
			{
				HtmlNode t = hd.DocumentNode.SelectSingleNode("//title");
				return t == null ? "" : HtmlEntity.DeEntitize(t.InnerText).Trim();
			}
		}
		public string url { get; private set; }
		public IHTMLElement body { get { return El(hd.DocumentNode.SelectSingleNode("//body") ?? hd.DocumentNode.SelectSingleNode("*")) ?? new HTMLElementClass(this, hd.CreateElement("body")); } }

		public IHTMLElementCollection getElementsByTagName(string v)
		{
			return Find(n => v == "*" || string.Equals(n.Name, v, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>As in old IE, an element whose id is the name is found too.</summary>
		public IHTMLElementCollection getElementsByName(string v) { return Find(n => Named(n, v)); }

		public IHTMLElement getElementById(string v)
		{
			return (IHTMLElement)getElementsByName(v).item(0);
		}
	}

	public class HTMLElementCollectionClass : IHTMLElementCollection
	{
		internal List<IHTMLElement> list = new List<IHTMLElement>();
		public int length { get { return list.Count; } }
		public IEnumerator GetEnumerator() { return list.GetEnumerator(); }
		public object item(object name, object index = null)
		{
			if (!(name is string))
			{
				int i = Convert.ToInt32(name);
				return i >= 0 && i < list.Count ? list[i] : null;
			}
			int k = index == null ? 0 : Convert.ToInt32(index);
			foreach (HTMLElementClass e in list)
				if (HTMLDocumentClass.Named(e.node, (string)name) && k-- == 0)
					return e;
			return null;
		}
	}

	public class HTMLEventObjClass : IHTMLEventObj
	{
		public HTMLEventObjClass(IHTMLElement src) { srcElement = src; }
		public IHTMLElement srcElement { get; private set; }
		public bool cancelBubble { get; set; }
	}

	public class HTMLElementClass : IHTMLElement
	{
		private static readonly Regex Blank = new Regex(@"[ \t\r]+");
		private static readonly HashSet<string> Blocks = new HashSet<string> { "p", "div", "br", "tr", "table", "li", "h1", "h2", "h3", "h4", "h5", "h6", "form", "title" };
		private static readonly HashSet<string> Cells = new HashSet<string> { "td", "th", "option" };
		private HTMLDocumentClass doc;
		internal HtmlNode node;
		/// <summary>Handlers attached through IEExample.DHTMLElement.</summary>
		internal event Action<IHTMLEventObj> Clicked;

		internal HTMLElementClass(HTMLDocumentClass doc, HtmlNode node) { this.doc = doc; this.node = node; }

		public string id { get { return node.GetAttributeValue("id", ""); } }
		public string tagName { get { return node.Name.ToUpper(); } }
		public string className { get { return node.GetAttributeValue("class", ""); } }
		public string innerHTML { get { return node.InnerHtml; } }
		public IHTMLElement parentElement { get { return doc.El(node.ParentNode); } }

		/// <summary>Text without scripts and styles, entities decoded, blanks collapsed, a line per block.</summary>
		public string innerText
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				Text(node, sb);
				string s = Blank.Replace(sb.ToString(), " ");
				return Regex.Replace(s, @" *\n[ \n]*", "\r\n").Trim();
			}
		}

		private static void Text(HtmlNode n, StringBuilder sb)
		{
			if (n.NodeType == HtmlNodeType.Text)
				sb.Append(HtmlEntity.DeEntitize(((HtmlTextNode)n).Text).Replace('\n', ' ').Replace('\u00a0', ' '));
			if (n.NodeType == HtmlNodeType.Comment || n.Name == "script" || n.Name == "style")
				return;
			if (n.Name == "select")
				n = Shown(n) ?? n.OwnerDocument.CreateTextNode("");
			foreach (HtmlNode c in n.ChildNodes)
				Text(c, sb);
			if (Blocks.Contains(n.Name))
				sb.Append('\n');
			else if (Cells.Contains(n.Name))
				sb.Append(' ');
		}

		/// <summary>A select's selected option, else its first.</summary>
		private static HtmlNode Shown(HtmlNode select)
		{
			return select.SelectSingleNode(".//option[@selected]") ?? select.SelectSingleNode(".//option");
		}

		/// <summary>
		/// "value" is the form value: a select's selected (else first) option, a textarea's text,
		/// an input's value attribute ("" when absent). Other names: the attribute, entities decoded, null when absent.
		/// </summary>
		public object getAttribute(string strAttributeName, int lFlags = 0)
		{
			if (!string.Equals(strAttributeName, "value", StringComparison.OrdinalIgnoreCase))
			{
				string a = node.GetAttributeValue(strAttributeName, null);
				return a == null ? null : HtmlEntity.DeEntitize(a);
			}
			if (node.Name == "textarea")
				return HtmlEntity.DeEntitize(node.InnerText);
			if (node.Name == "select")
			{
				HtmlNode opt = Shown(node);
				return opt == null ? "" : HtmlEntity.DeEntitize(opt.GetAttributeValue("value", opt.InnerText));
			}
			return HtmlEntity.DeEntitize(node.GetAttributeValue("value", ""));
		}

		/// <summary>"value" on a select selects the option with that value.</summary>
		public void setAttribute(string strAttributeName, object AttributeValue, int lFlags = 0)
		{
			string v = Convert.ToString(AttributeValue);
			if (node.Name == "select" && string.Equals(strAttributeName, "value", StringComparison.OrdinalIgnoreCase))
			{
				foreach (HtmlNode o in node.SelectNodes(".//option") ?? new HtmlNodeCollection(node))
				{
					o.Attributes.Remove("selected");
					if (o.GetAttributeValue("value", o.InnerText) == v)
						o.SetAttributeValue("selected", "selected");
				}
			}
			else if (node.Name == "textarea" && string.Equals(strAttributeName, "value", StringComparison.OrdinalIgnoreCase))
				node.InnerHtml = HtmlEntity.Entitize(v, true, true);
			else
				node.SetAttributeValue(strAttributeName, HtmlEntity.Entitize(v, true, true));
		}

		/// <summary>Runs the click handlers of this element, then of its parents until one cancels bubbling.</summary>
		public void click()
		{
			HTMLEventObjClass e = new HTMLEventObjClass(this);
			for (HtmlNode n = node; n != null && !e.cancelBubble; n = n.ParentNode)
			{
				HTMLElementClass el = doc.El(n);
				if (el != null && el.Clicked != null)
					el.Clicked(e);
			}
		}
	}
}
