// Stand-in for Internet Explorer's WebBrowser ActiveX control (AxSHDocVw/SHDocVw): no browser
// engine. It loads file: and http: pages into the mshtml stand-in, loads their frames the same way,
// raises DocumentComplete through the message loop, and shows each page as plain text with a list
// of its links and buttons; activating one in the list clicks it. No rendering, scripting or styling.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using HtmlAgilityPack;
using HtmlDocument = HtmlAgilityPack.HtmlDocument;
using mshtml;

namespace SHDocVw {
	public interface IWebBrowser2 {
		object Document { get; }
	}
}

namespace AxSHDocVw {
	public delegate void DWebBrowserEvents2_DocumentCompleteEventHandler(object sender, DWebBrowserEvents2_DocumentCompleteEvent e);
	public delegate void DWebBrowserEvents2_StatusTextChangeEventHandler(object sender, DWebBrowserEvents2_StatusTextChangeEvent e);
	public delegate void DWebBrowserEvents2_TitleChangeEventHandler(object sender, DWebBrowserEvents2_TitleChangeEvent e);

	public class DWebBrowserEvents2_DocumentCompleteEvent {
		public object pDisp;
		public object uRL;
		public DWebBrowserEvents2_DocumentCompleteEvent(object pDisp, object uRL) {
			this.pDisp = pDisp;
			this.uRL = uRL;
		}
	}

	public class DWebBrowserEvents2_StatusTextChangeEvent {
		public string text;
		public DWebBrowserEvents2_StatusTextChangeEvent(string text) { this.text = text; }
	}

	public class DWebBrowserEvents2_TitleChangeEvent {
		public string text;
		public DWebBrowserEvents2_TitleChangeEvent(string text) { this.text = text; }
	}

	public class AxWebBrowser : Control {
		internal readonly HTMLWindow TopWindow = new HTMLWindow("");
		private readonly List<KeyValuePair<string, byte[]>> _history = new List<KeyValuePair<string, byte[]>>();
		private readonly CookieContainer _cookies = new CookieContainer();
		private readonly TextBox _text = new TextBox();
		private readonly ListBox _links = new ListBox();
		private bool _showPending;

		public event DWebBrowserEvents2_DocumentCompleteEventHandler DocumentComplete;
		public event DWebBrowserEvents2_StatusTextChangeEventHandler StatusTextChange;
		public event DWebBrowserEvents2_TitleChangeEventHandler TitleChange;

		public AxWebBrowser() {
			_text.Multiline = true;
			_text.ReadOnly = true;
			_text.ScrollBars = ScrollBars.Both;
			_text.WordWrap = false;
			_text.Dock = DockStyle.Fill;
			_links.Dock = DockStyle.Bottom;
			_links.Height = 96;
			_links.DoubleClick += delegate { ActivateLink(); };
			_links.KeyDown += delegate(object sender, KeyEventArgs e) {
				if(e.KeyCode == Keys.Enter) {
					ActivateLink();
				}
			};
			Controls.Add(_text);
			Controls.Add(_links);
		}

		public object Document { get { return TopWindow.Doc; } }

		/// <summary>
		/// Flags, TargetFrameName, PostData and Headers are ignored, and the page always loads into
		/// the top window. The real control sends PostData as a POST with the given Headers and can
		/// target a named frame. The page is also fetched before Navigate returns, whereas the real
		/// control returns at once and downloads in the background.
		/// </summary>
		public void Navigate(string URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers) {
			Load(TopWindow, URL, null);
		}

		public void GoBack() {
			if(_history.Count < 2) {
				throw new InvalidOperationException("戻るページがありません。");
			}
			_history.RemoveAt(_history.Count - 1);
			KeyValuePair<string, byte[]> page = _history[_history.Count - 1];
			_history.RemoveAt(_history.Count - 1);
			Load(TopWindow, page.Key, page.Value);
		}

		/// <summary>
		/// Loads the page and its frames into the window now, and completes them later through the
		/// message loop: each frame's document, then the window's own, turns "complete" and raises
		/// DocumentComplete.
		/// </summary>
		internal void Load(HTMLWindow window, string url, byte[] post) {
			OnStatusTextChange(url + " を開いています...");
			HTMLDocument doc = Fetch(window, url, post);
			window.Doc = doc;
			if(window == TopWindow) {
				_history.Add(new KeyValuePair<string, byte[]>(doc.Url, post));
			}
			if(!IsHandleCreated) {
				CreateHandle();
			}
			BeginInvoke((MethodInvoker)delegate {
				if(window.Doc != doc) {
					return;	// a later load replaced it
				}
				ShowPage();
				if(TitleChange != null) {
					TitleChange(this, new DWebBrowserEvents2_TitleChangeEvent(TopWindow.Doc.Title));
				}
				OnStatusTextChange("ページが表示されました");
				Complete(doc);
			});
		}

		private void Complete(HTMLDocument doc) {
			foreach(HTMLWindow frame in doc.Frames) {
				Complete(frame.Doc);
			}
			doc.ReadyState = "complete";
			if(DocumentComplete != null) {
				DocumentComplete(this, new DWebBrowserEvents2_DocumentCompleteEvent(doc.Window, doc.Url));
			}
		}

		private void OnStatusTextChange(string text) {
			if(StatusTextChange != null) {
				StatusTextChange(this, new DWebBrowserEvents2_StatusTextChangeEvent(text));
			}
		}

		/// <summary>A file: URL ignores its query, as a static server would. A failed load gives an error page.</summary>
		private HTMLDocument Fetch(HTMLWindow window, string url, byte[] post) {
			byte[] data;
			string charset = null;
			try {
				Uri uri = new Uri(url);
				url = uri.AbsoluteUri;
				if(uri.Scheme == "about") {
					data = new byte[0];
				} else if(uri.IsFile) {
					data = File.ReadAllBytes(new Uri(uri.GetLeftPart(UriPartial.Path)).LocalPath);
				} else {
					HttpWebRequest req = (HttpWebRequest)WebRequest.Create(uri);
					// Cookies live only in this control's own container and go with it, whereas
					// the real control uses the system's internet cookie store, which it shares
					// with Internet Explorer.
					req.CookieContainer = _cookies;
					if(post != null) {
						req.Method = "POST";
						req.ContentType = "application/x-www-form-urlencoded";
						using(Stream s = req.GetRequestStream()) {
							s.Write(post, 0, post.Length);
						}
					}
					using(HttpWebResponse res = (HttpWebResponse)req.GetResponse())
					using(MemoryStream ms = new MemoryStream()) {
						res.GetResponseStream().CopyTo(ms);
						data = ms.ToArray();
						url = res.ResponseUri.AbsoluteUri;
						if((res.ContentType ?? "").ToLower().Contains("charset=")) {
							charset = res.CharacterSet;
						}
					}
				}
			} catch(Exception ex) {
				data = Encoding.UTF8.GetBytes("<html><head><title>エラー</title></head><body><p>"
					+ HtmlDocument.HtmlEncode(url + "\n" + ex.Message) + "</p></body></html>");
			}
			HTMLDocument doc = new HTMLDocument(this, window, url, data, charset);
			foreach(HtmlNode f in doc.Html.DocumentNode.Descendants().Where(n => n.Name == "frame" || n.Name == "iframe")) {
				HTMLWindow frame = new HTMLWindow(HTMLElement.Attr(f, "name") ?? "");
				string src = HTMLElement.Attr(f, "src");
				frame.Doc = Fetch(frame, src == null ? "about:blank" : doc.Resolve(src), null);
				doc.Frames.Add(frame);
			}
			return doc;
		}

		private class Link {
			internal HTMLElement Element;
			internal string Text;
			public override string ToString() { return Text; }
		}

		private void ActivateLink() {
			Link link = _links.SelectedItem as Link;
			if(link != null) {
				link.Element.click();
			}
		}

		/// <summary>Shows the page again, once the message loop is free, after its document changed.</summary>
		internal void PageChanged() {
			if(!_showPending) {
				_showPending = true;
				BeginInvoke((MethodInvoker)delegate {
					_showPending = false;
					ShowPage();
				});
			}
		}

		/// <summary>The page's text, plainly, and its links and buttons in the list below.</summary>
		private void ShowPage() {
			StringBuilder sb = new StringBuilder();
			_links.BeginUpdate();
			_links.Items.Clear();
			ShowDocument(TopWindow.Doc, sb);
			_links.EndUpdate();
			_text.Text = Regex.Replace(sb.ToString(), @"[ \t]*\r\n(\s*\r\n)+", "\r\n\r\n").Trim();
		}

		private void ShowDocument(HTMLDocument doc, StringBuilder sb) {
			ShowNode(doc, doc.Html.DocumentNode, sb);
			foreach(HTMLWindow frame in doc.Frames) {
				sb.Append("\r\n----- " + frame.name + " -----\r\n");
				ShowDocument(frame.Doc, sb);
			}
		}

		private void ShowNode(HTMLDocument doc, HtmlNode n, StringBuilder sb) {
			if(n.NodeType == HtmlNodeType.Text) {
				string s = Regex.Replace(HtmlEntity.DeEntitize(n.InnerText), @"\s+", " ");
				if(s.Trim().Length > 0) {
					sb.Append(s);
				}
				return;
			}
			string type = (HTMLElement.Attr(n, "type") ?? "").ToLower();
			string value = HTMLElement.Attr(n, "value") ?? "";
			switch(n.Name) {
			case "#comment": case "head": case "script": case "style":
				return;
			case "br":
				sb.Append("\r\n");
				return;
			case "a":
				if(HTMLElement.Attr(n, "href") != null) {
					HTMLElement a = doc.Wrap(n);
					AddLink(a, "リンク: " + HtmlEntity.DeEntitize(n.InnerText).Trim() + "  (" + a.href + ")");
				}
				break;
			case "button":
				AddLink(doc.Wrap(n), "ボタン: " + HtmlEntity.DeEntitize(n.InnerText).Trim());
				break;
			case "input":
				if(HTMLElement.IsButton(type)) {
					AddLink(doc.Wrap(n), "ボタン: " + value);
					sb.Append("[" + value + "]");
				} else if(type == "checkbox" || type == "radio") {
					sb.Append(n.Attributes["checked"] != null ? "[x]" : "[ ]");
				} else if(type != "hidden") {
					sb.Append("[" + (type == "password" ? new string('*', value.Length) : value) + "]");
				}
				return;
			case "select":
				sb.Append("[" + n.Descendants("option").Select(o => HtmlEntity.DeEntitize(o.InnerText).Trim())
					.ElementAtOrDefault(Math.Max(doc.Wrap(n).selectedIndex, 0)) + "]");
				return;
			}
			foreach(HtmlNode child in n.ChildNodes) {
				ShowNode(doc, child, sb);
			}
			string title = HTMLElement.Attr(n, "title");
			if(title != null) {
				sb.Append("(" + title + ")");	// as its tooltip would show it
			}
			switch(n.Name) {
			case "td": case "th":
				sb.Append("\t");
				break;
			case "p": case "div": case "tr": case "table": case "form": case "li": case "ul": case "ol":
			case "h1": case "h2": case "h3": case "h4": case "h5": case "h6": case "dt": case "dd": case "hr":
				sb.Append("\r\n");
				break;
			}
		}

		private void AddLink(HTMLElement e, string text) {
			_links.Items.Add(new Link { Element = e, Text = text });
		}
	}
}
