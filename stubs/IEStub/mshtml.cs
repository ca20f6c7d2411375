/*
 * STAND-IN for mshtml, Internet Explorer's document object model interop: a document
 * (IHTMLDocument2/3), element collections, elements and the event object, over a page parsed by
 * HtmlAgilityPack. The page's <script> blocks run in Jint (RunScripts) with window, document and
 * the element members these pages use; its window is the page's script object, whose type has a
 * method per function the page defines. Elements can be read, changed and clicked; a click runs
 * the onclick scripts and the handlers attached through IEExample.DHTMLElement, bubbling to the
 * parents as in IE, then a javascript: link's script or a submit button's form onsubmit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using System.Text;
using Control = System.Windows.Forms.Control;
using HtmlAgilityPack;
using Jint;
using Jint.Native;
using Jint.Native.Function;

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

	/// <summary>
	/// The page's window and script object: focus() focuses the browser control; a page with script
	/// gets a subclass made at run time (HTMLDocumentClass.RunScripts) with a public method per
	/// function the page defines, so it can be called by name through Type.InvokeMember, as in IE.
	/// </summary>
	public class HTMLWindow2Class : IHTMLWindow2
	{
		internal Control owner;
		internal Engine engine;
		public void focus() { owner.Focus(); }
		/// <summary>Called by the made methods: runs the page's function of that name.</summary>
		protected object Call(string name) { return engine.Invoke(name).ToObject(); }

		private static Dictionary<string, Type> types = new Dictionary<string, Type>();
		private static ModuleBuilder module;

		/// <summary>A window whose type has these functions as methods (one type per list of names).</summary>
		internal static HTMLWindow2Class New(List<string> functions)
		{
			string key = string.Join(",", functions.ToArray());
			Type t;
			lock (types)
				if (!types.TryGetValue(key, out t))
				{
					if (module == null)
						module = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("PageScripts"), AssemblyBuilderAccess.Run).DefineDynamicModule("PageScripts");
					TypeBuilder tb = module.DefineType("mshtml.PageScript" + types.Count, TypeAttributes.Public, typeof(HTMLWindow2Class));
					tb.DefineDefaultConstructor(MethodAttributes.Public);
					MethodInfo call = typeof(HTMLWindow2Class).GetMethod("Call", BindingFlags.NonPublic | BindingFlags.Instance);
					foreach (string f in functions)
					{
						ILGenerator il = tb.DefineMethod(f, MethodAttributes.Public, typeof(object), Type.EmptyTypes).GetILGenerator();
						il.Emit(OpCodes.Ldarg_0);
						il.Emit(OpCodes.Ldstr, f);
						il.Emit(OpCodes.Call, call);
						il.Emit(OpCodes.Ret);
					}
					types[key] = t = tb.CreateType();
				}
			return (HTMLWindow2Class)Activator.CreateInstance(t);
		}
	}

	/// <summary>Where an element's text lies in the view's text (View).</summary>
	internal class Span
	{
		internal int start, end;
		internal HTMLElementClass el;
	}

	public class HTMLDocumentClass : IHTMLDocument2, IHTMLDocument3
	{
		private HtmlDocument hd = new HtmlDocument();
		private Dictionary<HtmlNode, HTMLElementClass> els = new Dictionary<HtmlNode, HTMLElementClass>();
		private HTMLWindow2Class win = new HTMLWindow2Class();
		private Engine engine;
		/// <summary>Set by the browser: shows an element in its view (scrollIntoView).</summary>
		internal Action<HTMLElementClass> scrollTo;

		public HTMLDocumentClass(Control owner, string html, string url)
		{
			hd.LoadHtml(html);
			win.owner = owner;
			this.url = url;
		}

		/// <summary>
		/// Runs the page's script blocks (not those bound to an event with FOR/EVENT, nor other
		/// languages) with window (the global object, with event, alert and focus) and document;
		/// then makes the window the script object of the functions they defined. A script error
		/// is written to the error output, as IE reports it, and the page goes on.
		/// </summary>
		internal void RunScripts()
		{
			engine = new Engine();
			engine.SetValue("document", this);
			engine.SetValue("event", JsValue.Null);
			engine.SetValue("alert", new Action<object>(m => System.Windows.Forms.MessageBox.Show(Convert.ToString(m))));
			engine.SetValue("focus", new Action(win.focus));
			engine.Execute("var window = this;");
			HashSet<string> builtIn = new HashSet<string>(Names());
			foreach (HtmlNode n in hd.DocumentNode.Descendants("script"))
			{
				string lang = n.GetAttributeValue("language", n.GetAttributeValue("type", "javascript"));
				if (n.GetAttributeValue("for", null) != null || lang.IndexOf("javascript", StringComparison.OrdinalIgnoreCase) < 0)
					continue;
				try
				{
					engine.Execute(n.InnerHtml);
				}
				catch (Exception ex) when (ex is Jint.Runtime.JavaScriptException || ex is Jint.Parser.ParserException)
				{
					Console.Error.WriteLine("Script error in " + url + ": " + ex.Message);
				}
			}
			List<string> functions = new List<string>();
			foreach (string name in Names())
				if (!builtIn.Contains(name) && engine.GetValue(name).Is<FunctionInstance>() && typeof(HTMLWindow2Class).GetMember(name).Length == 0)
					functions.Add(name);
			Control owner = win.owner;
			win = HTMLWindow2Class.New(functions);
			win.owner = owner;
			win.engine = engine;
		}

		private List<string> Names()
		{
			List<string> names = new List<string>();
			foreach (KeyValuePair<string, Jint.Runtime.Descriptors.PropertyDescriptor> p in engine.Global.GetOwnProperties())
				names.Add(p.Key);
			return names;
		}

		/// <summary>Runs a handler's script with this = el and window.event = e (the outer event comes back after).</summary>
		private void Handler(HTMLElementClass el, string code, HTMLEventObjClass e)
		{
			if (engine == null || code == null)
				return;
			JsValue old = engine.GetValue("event");
			engine.SetValue("event", e);
			try
			{
				((FunctionInstance)engine.Function.Construct(new JsValue[] { HtmlEntity.DeEntitize(code) })).Call(JsValue.FromObject(engine, el), new JsValue[0]);
			}
			catch (Exception ex) when (ex is Jint.Runtime.JavaScriptException || ex is Jint.Parser.ParserException)
			{
				Console.Error.WriteLine("Script error in " + url + ": " + ex.Message);
			}
			finally
			{
				engine.SetValue("event", old);
			}
		}

		/// <summary>
		/// Raises click, dblclick or change on el: each element's on-attribute script and (click)
		/// the handlers attached through IEExample, from el up through its parents until one cancels
		/// bubbling (change does not bubble). Unless a handler set returnValue to false, a click then
		/// does its default action: the script of a javascript: link around el, or a submit
		/// button's form onsubmit.
		/// </summary>
		internal void Fire(HTMLElementClass el, string type)
		{
			HTMLEventObjClass e = new HTMLEventObjClass(el);
			for (HtmlNode n = el.node; n != null && !e.cancelBubble; n = type == "change" ? null : n.ParentNode)
			{
				HTMLElementClass p = El(n);
				if (p == null)
					continue;
				Handler(p, n.GetAttributeValue("on" + type, null), e);
				if (type == "click" && p.Clicked != null)
					p.Clicked(e);
			}
			if (type != "click" || !e.returnValue)
				return;
			bool submit = el.node.Name == "input" && el.node.GetAttributeValue("type", "") == "submit";
			foreach (HtmlNode n in el.node.AncestorsAndSelf())
			{
				string href = n.Name == "a" ? n.GetAttributeValue("href", "") : "";
				if (href.StartsWith("javascript:", StringComparison.OrdinalIgnoreCase))
					Handler(El(n), href.Substring(11), new HTMLEventObjClass(El(n)));
				if (submit && n.Name == "form")
					Handler(El(n), n.GetAttributeValue("onsubmit", null), new HTMLEventObjClass(El(n)));
			}
		}

		/// <summary>
		/// The text the browser's view shows (Text with spans); spans gets where each element's text
		/// lies, outer elements first.
		/// </summary>
		internal string View(List<Span> spans)
		{
			StringBuilder sb = new StringBuilder();
			Text(hd.DocumentNode, sb, spans);
			return sb.ToString();
		}

		/// <summary>
		/// Appends n's text: scripts, styles and comments left out, entities decoded, blanks
		/// collapsed, a line per block (a block's line may keep one trailing blank). A select gives
		/// its shown option's text; for the view (spans set) the title is left out, text inputs,
		/// selects and buttons show as [value] (hidden inputs not at all), images as [alt], and each
		/// element's span is recorded.
		/// </summary>
		internal void Text(HtmlNode n, StringBuilder sb, List<Span> spans)
		{
			if (n.NodeType == HtmlNodeType.Text)
				foreach (char c in HtmlEntity.DeEntitize(((HtmlTextNode)n).Text))
					if (" \t\r\n\u00a0".IndexOf(c) < 0)
						sb.Append(c);
					else if (sb.Length > 0 && sb[sb.Length - 1] != ' ' && sb[sb.Length - 1] != '\n')
						sb.Append(' ');
			if (n.NodeType == HtmlNodeType.Comment || n.Name == "script" || n.Name == "style" || spans != null && n.Name == "title")
				return;
			Span s = new Span { start = sb.Length, el = El(n) };
			if (spans != null && s.el != null)
				spans.Add(s);
			HtmlNode shown = n.Name == "select" ? HTMLElementClass.Shown(n) : null;
			if (spans != null && (n.Name == "select" || n.Name == "textarea" || n.Name == "input" && n.GetAttributeValue("type", "") != "hidden"))
			{
				string v = n.Name != "select" ? s.el.value.PadRight(n.Name == "input" && n.GetAttributeValue("type", "text") != "text" ? 0 : 8)
					: shown == null ? "" : HtmlEntity.DeEntitize(shown.InnerText).Trim() + " v";
				sb.Append("[" + v + "]");
			}
			else if (spans != null && n.Name == "img" && n.GetAttributeValue("alt", null) != null)
				sb.Append("[" + HtmlEntity.DeEntitize(n.GetAttributeValue("alt", "")) + "]");
			else if (n.Name == "select")
			{
				if (shown != null)
					Text(shown, sb, null);
			}
			else
				foreach (HtmlNode c in n.ChildNodes)
					Text(c, sb, spans);
			s.end = sb.Length;
			if (HTMLElementClass.Blocks.Contains(n.Name) && sb.Length > 0 && sb[sb.Length - 1] != '\n')
				sb.Append("\r\n");
			else if (HTMLElementClass.Cells.Contains(n.Name) && sb.Length > 0 && sb[sb.Length - 1] != ' ' && sb[sb.Length - 1] != '\n')
				sb.Append(' ');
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
		/// <summary>As in IE, a named element (such as a form) is a property of the document.</summary>
		public object this[string name] { get { return getElementsByName(name).item(0); } }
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
		public HTMLEventObjClass(IHTMLElement src) { srcElement = src; returnValue = true; }
		public IHTMLElement srcElement { get; private set; }
		public bool cancelBubble { get; set; }
		/// <summary>Set to false by a handler to cancel the default action.</summary>
		public bool returnValue { get; set; }
	}

	/// <summary>An element's style: the colour the page's script sets and reads back.</summary>
	public class HTMLStyleClass
	{
		public string backgroundColor { get; set; }
	}

	public class HTMLElementClass : IHTMLElement
	{
		internal static readonly HashSet<string> Blocks = new HashSet<string> { "p", "div", "br", "tr", "table", "li", "h1", "h2", "h3", "h4", "h5", "h6", "form", "title" };
		internal static readonly HashSet<string> Cells = new HashSet<string> { "td", "th", "option" };
		private HTMLDocumentClass doc;
		internal HtmlNode node;
		/// <summary>Handlers attached through IEExample.DHTMLElement.</summary>
		internal Action<IHTMLEventObj> Clicked;

		internal HTMLElementClass(HTMLDocumentClass doc, HtmlNode node) { this.doc = doc; this.node = node; }

		public string id { get { return node.GetAttributeValue("id", ""); } }
		public string tagName { get { return node.Name.ToUpper(); } }
		public string className { get { return node.GetAttributeValue("class", ""); } }
		public string innerHTML { get { return node.InnerHtml; } }
		public IHTMLElement parentElement { get { return doc.El(node.ParentNode); } }
		public HTMLStyleClass style { get; } = new HTMLStyleClass();
		/// <summary>The form value (getAttribute/setAttribute "value").</summary>
		public string value { get { return (string)getAttribute("value"); } set { setAttribute("value", value); } }
		/// <summary>The neighbouring element, as IE gives a table row's neighbour row.</summary>
		public IHTMLElement previousSibling { get { return Sibling(-1); } }
		public IHTMLElement nextSibling { get { return Sibling(1); } }
		/// <summary>As in IE, a form's named field is a property of the form.</summary>
		public object this[string name]
		{
			get
			{
				foreach (HtmlNode n in node.Descendants())
					if (HTMLDocumentClass.Named(n, name))
						return doc.El(n);
				return null;
			}
		}

		private IHTMLElement Sibling(int step)
		{
			HtmlNodeCollection all = node.ParentNode.ChildNodes;
			for (int i = all.IndexOf(node) + step; i >= 0 && i < all.Count; i += step)
				if (all[i].NodeType == HtmlNodeType.Element)
					return doc.El(all[i]);
			return null;
		}

		/// <summary>A table's i-th row (rows of tables inside it not counted).</summary>
		public IHTMLElement rows(int i)
		{
			foreach (HtmlNode n in node.Descendants("tr"))
			{
				HtmlNode table = n.ParentNode;
				while (table != null && table.Name != "table")
					table = table.ParentNode;
				if (table == node && i-- == 0)
					return doc.El(n);
			}
			return null;
		}

		public void scrollIntoView(object alignToTop)
		{
			if (doc.scrollTo != null)
				doc.scrollTo(this);
		}

		/// <summary>Text without scripts and styles, entities decoded, blanks collapsed, a line per block.</summary>
		public string innerText
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				doc.Text(node, sb, null);
				return sb.ToString().Replace(" \r\n", "\r\n").Trim();
			}
		}

		/// <summary>An option's value: its value attribute, else its text; entities decoded.</summary>
		internal static string OptionValue(HtmlNode option)
		{
			return HtmlEntity.DeEntitize(option.GetAttributeValue("value", option.InnerText));
		}

		/// <summary>A select's selected option, else its first.</summary>
		internal static HtmlNode Shown(HtmlNode select)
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
				return opt == null ? "" : OptionValue(opt);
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

		/// <summary>Raises a click on this element, as a click of its user does (HTMLDocumentClass.Fire).</summary>
		public void click()
		{
			doc.Fire(this, "click");
		}
	}
}
