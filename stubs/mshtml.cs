// Stand-in for Internet Explorer's HTML document model (the mshtml interop assembly): only the
// interfaces and members that src/ calls, over pages parsed with HtmlAgilityPack. No layout,
// styling or scripting: offsets are 0, styles are kept as text, and one element class plays every
// element interface, as the real objects do.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using HtmlAgilityPack;

namespace mshtml {
	public interface IHTMLDocument2 {
		string readyState { get; }
		IHTMLFramesCollection2 frames { get; }
		IHTMLElementCollection all { get; }
		IHTMLElement body { get; }
		IHTMLElement createElement(string eTag);
	}

	public interface IHTMLFramesCollection2 {
		int length { get; }
		object item(ref object pvarIndex);
	}

	public interface IHTMLWindow2 {
		IHTMLDocument2 document { get; }
		string name { get; }
	}

	public interface IHTMLElement {
		string tagName { get; }
		string id { get; }
		object all { get; }
		IHTMLElement parentElement { get; }
		object getAttribute(string strAttributeName, int lFlags);
		string innerHTML { get; }
		void click();
		int offsetLeft { get; }
		int offsetTop { get; }
		IHTMLElement offsetParent { get; }
		object document { get; }
	}

	public interface IHTMLElementCollection {
		int length { get; }
		object tags(object tagName);
		object item(object name, object index);
	}

	public interface IHTMLDOMNode {
		string nodeName { get; }
		IHTMLDOMNode firstChild { get; }
		IHTMLDOMNode nextSibling { get; }
		IHTMLDOMNode insertBefore(IHTMLDOMNode newChild, object refChild);
		IHTMLDOMNode appendChild(IHTMLDOMNode newChild);
	}

	public interface IHTMLTable { IHTMLElementCollection rows { get; } }
	public interface IHTMLTableRow { IHTMLElementCollection cells { get; } }
	public interface IHTMLTableCell { }
	public interface IHTMLAnchorElement { string href { get; } }
	public interface IHTMLInputElement { string value { get; set; } }
	public interface IHTMLSelectElement { int selectedIndex { get; set; } }
	public interface IHTMLStyle { string cssText { get; set; } }

	public interface DispHTMLDivElement {
		string innerText { get; set; }
		string title { get; set; }
		IHTMLStyle style { get; }
	}

	public interface IHTMLEventObj { IHTMLElement srcElement { get; } }

	public delegate bool HTMLDocumentEvents2_onclickEventHandler(IHTMLEventObj pEvtObj);

	public interface HTMLDocumentEvents2_Event {
		event HTMLDocumentEvents2_onclickEventHandler onclick;
	}

	/// <summary>A window: the top one or a frame's. It is also the pDisp of DocumentComplete.</summary>
	internal class HTMLWindow : IHTMLWindow2, SHDocVw.IWebBrowser2 {
		internal HTMLDocument Doc;
		private readonly string _name;

		internal HTMLWindow(string name) { _name = name; }

		public IHTMLDocument2 document { get { return Doc; } }
		public string name { get { return _name; } }
		object SHDocVw.IWebBrowser2.Document { get { return Doc; } }

		internal HTMLWindow Find(string name) {
			if(Doc == null) {
				return null;
			}
			foreach(HTMLWindow w in Doc.Frames) {
				HTMLWindow found = w.name == name ? w : w.Find(name);
				if(found != null) {
					return found;
				}
			}
			return null;
		}
	}

	internal class FramesCollection : IHTMLFramesCollection2 {
		private readonly List<HTMLWindow> _frames;

		internal FramesCollection(List<HTMLWindow> frames) { _frames = frames; }

		public int length { get { return _frames.Count; } }

		public object item(ref object pvarIndex) {
			string name = pvarIndex as string;
			if(name == null) {
				return _frames[Convert.ToInt32(pvarIndex)];
			}
			HTMLWindow w = _frames.Find(f => f.name == name);
			if(w == null) {
				throw new ArgumentException("フレーム \"" + name + "\" はありません。");
			}
			return w;
		}
	}

	internal class HTMLElementCollection : IHTMLElementCollection {
		private readonly List<HTMLElement> _list;

		internal HTMLElementCollection(IEnumerable<HTMLElement> list) { _list = list.ToList(); }

		public int length { get { return _list.Count; } }

		public object tags(object tagName) {
			string tag = tagName.ToString().ToUpper();
			return new HTMLElementCollection(_list.Where(e => e.tagName == tag));
		}

		/// <summary>By id or name: the index-th element that has it. By number: the index-th element.</summary>
		public object item(object name, object index) {
			// When index is omitted and several elements share a name, only the first one comes
			// back here, whereas Internet Explorer returns a collection of all of them.
			string s = name as string;
			if(s == null) {
				int i = Convert.ToInt32(name);
				return i >= 0 && i < _list.Count ? _list[i] : null;
			}
			int n = index == null ? 0 : Convert.ToInt32(index);
			foreach(HTMLElement e in _list) {
				if((e.id == s || e.Attr("name") == s) && n-- == 0) {
					return e;
				}
			}
			return null;
		}
	}

	internal class HTMLEventObj : IHTMLEventObj {
		private readonly IHTMLElement _src;
		internal HTMLEventObj(IHTMLElement src) { _src = src; }
		public IHTMLElement srcElement { get { return _src; } }
	}

	internal class HTMLDocument : IHTMLDocument2, HTMLDocumentEvents2_Event {
		internal readonly AxSHDocVw.AxWebBrowser Browser;
		internal readonly HTMLWindow Window;
		internal readonly string Url;
		internal readonly Encoding Encoding;
		internal readonly HtmlDocument Html;
		internal readonly List<HTMLWindow> Frames = new List<HTMLWindow>();
		/// <summary>
		/// Only "loading" and then "complete" occur here, whereas the real document also reports
		/// "interactive" while it loads.
		/// </summary>
		internal string ReadyState = "loading";
		private readonly Dictionary<HtmlNode, HTMLElement> _elements = new Dictionary<HtmlNode, HTMLElement>();

		static HTMLDocument() {
			// HtmlAgilityPack treats these as empty by default, which would put an option's text
			// and a form's fields outside them.
			HtmlNode.ElementsFlags.Remove("option");
			HtmlNode.ElementsFlags.Remove("form");
		}

		internal HTMLDocument(AxSHDocVw.AxWebBrowser browser, HTMLWindow window, string url, byte[] data, string charset) {
			Browser = browser;
			Window = window;
			Url = url;
			Encoding = Encoding.UTF8;
			try {
				if(charset != null) {
					Encoding = Encoding.GetEncoding(charset);
				}
			} catch(ArgumentException) {
			}
			Html = new HtmlDocument();
			Html.LoadHtml(Encoding.GetString(data));
			Encoding declared = Html.DeclaredEncoding;
			if(charset == null && declared != null && declared.WebName != Encoding.WebName) {
				Encoding = declared;
				Html = new HtmlDocument();
				Html.LoadHtml(Encoding.GetString(data));
			}
		}

		public string readyState { get { return ReadyState; } }
		public IHTMLFramesCollection2 frames { get { return new FramesCollection(Frames); } }
		public IHTMLElementCollection all { get { return Elements(Html.DocumentNode); } }

		public IHTMLElement body {
			get {
				HtmlNode n = Html.DocumentNode.Descendants().FirstOrDefault(d => d.Name == "body" || d.Name == "frameset");
				return Wrap(n);
			}
		}

		public IHTMLElement createElement(string eTag) { return Wrap(Html.CreateElement(eTag.ToLower())); }

		public event HTMLDocumentEvents2_onclickEventHandler onclick;

		/// <summary>Raises onclick; false when a handler cancels the default action.</summary>
		internal bool FireClick(HTMLElement e) {
			return onclick == null || onclick(new HTMLEventObj(e));
		}

		internal string Title {
			get {
				HtmlNode t = Html.DocumentNode.Descendants("title").FirstOrDefault();
				string s = t == null ? "" : HtmlEntity.DeEntitize(t.InnerText).Trim();
				return s.Length > 0 ? s : Url;
			}
		}

		/// <summary>The same node always gives the same object, so elements compare by reference.</summary>
		internal HTMLElement Wrap(HtmlNode n) {
			if(n == null || n.NodeType == HtmlNodeType.Document) {
				return null;
			}
			HTMLElement e;
			if(!_elements.TryGetValue(n, out e)) {
				e = new HTMLElement(this, n);
				_elements.Add(n, e);
			}
			return e;
		}

		internal HTMLElementCollection Elements(HtmlNode root) {
			return new HTMLElementCollection(root.Descendants().Where(n => n.NodeType == HtmlNodeType.Element).Select(Wrap));
		}

		internal string Resolve(string href) {
			return new Uri(new Uri(Url), href).AbsoluteUri;
		}

		/// <summary>The window a link or form with this target loads into.</summary>
		internal HTMLWindow Target(string target) {
			if(string.IsNullOrEmpty(target) || target == "_self") {
				return Window;
			}
			// Any target other than the name of a frame loads into the top window. So _blank opens
			// no new window and _parent goes to the top, where Internet Explorer would open a
			// window or use the parent frame.
			return Browser.TopWindow.Find(target) ?? Browser.TopWindow;
		}

		internal void Submit(HtmlNode form, HtmlNode submitter) {
			List<string> fields = new List<string>();
			foreach(HtmlNode n in form.Descendants()) {
				string name = HTMLElement.Attr(n, "name");
				if(name == null || n.Attributes["disabled"] != null) {
					continue;
				}
				string type = (HTMLElement.Attr(n, "type") ?? "").ToLower();
				string value = null;
				switch(n.Name) {
				case "input":
					// An image button is sent as name=value here, whereas a browser sends the
					// click position as name.x and name.y instead.
					if(HTMLElement.IsButton(type)) {
						if(n == submitter) {
							value = HTMLElement.Attr(n, "value") ?? "";
						}
					} else if(type == "checkbox" || type == "radio") {
						if(n.Attributes["checked"] != null) {
							value = HTMLElement.Attr(n, "value") ?? "on";
						}
					} else if(type != "file") {
						value = HTMLElement.Attr(n, "value") ?? "";
					}
					break;
				case "button":
					if(n == submitter) {
						value = HTMLElement.Attr(n, "value") ?? "";
					}
					break;
				case "select":
					// Only one option is sent, even for a multiple select, where a browser sends a
					// field for each selected option.
					HtmlNode option = n.Descendants("option").ElementAtOrDefault(Wrap(n).selectedIndex);
					if(option != null) {
						value = HTMLElement.Attr(option, "value") ?? HtmlEntity.DeEntitize(option.InnerText).Trim();
					}
					break;
				case "textarea":
					value = HtmlEntity.DeEntitize(n.InnerText);
					break;
				}
				if(value != null) {
					fields.Add(Encode(name) + "=" + Encode(value));
				}
			}
			string data = string.Join("&", fields);
			string action = HTMLElement.Attr(form, "action");
			Uri uri = new Uri(string.IsNullOrEmpty(action) ? Url : Resolve(action));
			HTMLWindow target = Target(HTMLElement.Attr(form, "target"));
			if((HTMLElement.Attr(form, "method") ?? "").ToLower() == "post") {
				Browser.Load(target, uri.AbsoluteUri, Encoding.ASCII.GetBytes(data));
			} else {
				Browser.Load(target, uri.GetLeftPart(UriPartial.Path) + "?" + data, null);
			}
		}

		/// <summary>application/x-www-form-urlencoded, in the page's encoding.</summary>
		private string Encode(string s) {
			StringBuilder sb = new StringBuilder();
			foreach(byte b in Encoding.GetBytes(s)) {
				char c = (char)b;
				if(c < 0x80 && (char.IsLetterOrDigit(c) || "-_.*".IndexOf(c) >= 0)) {
					sb.Append(c);
				} else if(c == ' ') {
					sb.Append('+');
				} else {
					sb.Append('%').Append(b.ToString("X2"));
				}
			}
			return sb.ToString();
		}
	}

	/// <summary>Any node of a page: elements, and text for the DOM walk.</summary>
	internal class HTMLElement : IHTMLElement, IHTMLDOMNode, IHTMLTable, IHTMLTableRow, IHTMLTableCell,
		IHTMLAnchorElement, IHTMLInputElement, IHTMLSelectElement, DispHTMLDivElement, IHTMLStyle {
		internal readonly HtmlNode Node;
		private readonly HTMLDocument _doc;

		internal HTMLElement(HTMLDocument doc, HtmlNode node) {
			_doc = doc;
			Node = node;
		}

		internal static string Attr(HtmlNode n, string name) {
			string v = n.GetAttributeValue(name.ToLower(), null);
			return v == null ? null : HtmlEntity.DeEntitize(v);
		}

		internal string Attr(string name) { return Attr(Node, name); }

		/// <summary>An input type that is a button rather than a field.</summary>
		internal static bool IsButton(string type) {
			return type == "submit" || type == "image" || type == "button" || type == "reset";
		}

		private void SetAttr(string name, string value) {
			Node.SetAttributeValue(name, HtmlDocument.HtmlEncode(value ?? ""));
		}

		public string tagName { get { return Node.Name.ToUpper(); } }
		public string id { get { return Attr("id"); } }
		public object all { get { return _doc.Elements(Node); } }

		public IHTMLElement parentElement {
			get { return Node.ParentNode == null ? null : _doc.Wrap(Node.ParentNode); }
		}

		/// <summary>
		/// lFlags is ignored and the name is always matched without regard to case, whereas in the
		/// real method a flag of 1 asks for a case-sensitive match.
		/// </summary>
		public object getAttribute(string strAttributeName, int lFlags) { return Attr(strAttributeName); }
		public string innerHTML { get { return Node.InnerHtml; } }
		public int offsetLeft { get { return 0; } }
		public int offsetTop { get { return 0; } }
		/// <summary>
		/// The parent element stands in for the real offsetParent, which is the nearest positioned
		/// ancestor, table cell or body.
		/// </summary>
		public IHTMLElement offsetParent { get { return parentElement; } }
		public object document { get { return _doc; } }

		/// <summary>Raises onclick, then follows a link or submits the form of a submit button.</summary>
		public void click() {
			if(!_doc.FireClick(this)) {
				return;
			}
			// Only links and submit or image buttons act here. A checkbox or radio button is not
			// toggled and a reset button restores nothing, as clicking them would in Internet
			// Explorer.
			string type = (Attr("type") ?? (Node.Name == "button" ? "submit" : "")).ToLower();
			if(Node.Name == "a" && Attr("href") != null) {
				_doc.Browser.Load(_doc.Target(Attr("target")), href, null);
			} else if((Node.Name == "input" || Node.Name == "button") && (type == "submit" || type == "image")) {
				HtmlNode form = Node.Ancestors("form").FirstOrDefault();
				if(form != null) {
					_doc.Submit(form, Node);
				}
			}
		}

		public string nodeName {
			get { return Node.NodeType == HtmlNodeType.Element ? tagName : Node.Name; }
		}

		public IHTMLDOMNode firstChild { get { return _doc.Wrap(Node.FirstChild); } }
		public IHTMLDOMNode nextSibling { get { return _doc.Wrap(Node.NextSibling); } }

		public IHTMLDOMNode insertBefore(IHTMLDOMNode newChild, object refChild) {
			if(refChild == null) {
				return appendChild(newChild);
			}
			Node.InsertBefore(((HTMLElement)newChild).Node, ((HTMLElement)refChild).Node);
			_doc.Browser.PageChanged();
			return newChild;
		}

		public IHTMLDOMNode appendChild(IHTMLDOMNode newChild) {
			Node.AppendChild(((HTMLElement)newChild).Node);
			_doc.Browser.PageChanged();
			return newChild;
		}

		public IHTMLElementCollection rows {
			get {
				return new HTMLElementCollection(Node.Descendants("tr")
					.Where(tr => tr.Ancestors("table").First() == Node).Select(_doc.Wrap));
			}
		}

		public IHTMLElementCollection cells {
			get {
				return new HTMLElementCollection(Node.ChildNodes
					.Where(n => n.Name == "td" || n.Name == "th").Select(_doc.Wrap));
			}
		}

		public string href { get { return Attr("href") == null ? "" : _doc.Resolve(Attr("href")); } }

		public string value {
			get { return Attr("value") ?? ""; }
			set { SetAttr("value", value); }
		}

		public int selectedIndex {
			get {
				List<HtmlNode> options = Node.Descendants("option").ToList();
				int i = options.FindIndex(o => o.Attributes["selected"] != null);
				return i >= 0 || options.Count == 0 ? i : 0;
			}
			set {
				List<HtmlNode> options = Node.Descendants("option").ToList();
				for(int i = 0; i < options.Count; i++) {
					options[i].Attributes.Remove("selected");
					if(i == value) {
						options[i].SetAttributeValue("selected", "selected");
					}
				}
			}
		}

		public string innerText {
			get { return HtmlEntity.DeEntitize(Node.InnerText); }
			set { Node.InnerHtml = HtmlDocument.HtmlEncode(value ?? ""); }
		}

		public string title {
			get { return Attr("title") ?? ""; }
			set { SetAttr("title", value); }
		}

		public IHTMLStyle style { get { return this; } }

		public string cssText {
			get { return Attr("style") ?? ""; }
			set { SetAttr("style", value); }
		}
	}
}
