/*
 * Hosts an embedded browser control and runs scripted command sets, read from XML nodes, against
 * the pages it loads: it navigates, clicks, reads values out of elements, fills in form fields and
 * makes records in an account. Pending work is kept in _cmds as Command cursors into XML sibling
 * lists. RunNextCommand drains that queue synchronously until a command starts page activity.
 * OnDocumentComplete resumes the queue once the top document and every reachable frame are
 * complete. Loops, if, select, break and continue all work by rewriting the head of the queue, and
 * values come from attributes with $ variable lookup or from elements located by FindElement's XML
 * path.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using mshtml;
using AxSHDocVw;
using GlueWLib;
using System.Text;
using System.Text.RegularExpressions;

namespace FinBook {
	public partial class WebBrowser : Form {

		#region constants

		/// <summary>
		/// CSS prefix for the label divs that MarkElement inserts; z-index, position, left and top
		/// are appended for each element.
		/// </summary>
		private const string MarkerStyleText = "border:1px solid #FFFF00; padding:1; color: #FF0000; background-color: #000080; font-size: 6pt; text-decoration: blink; font-family: Verdana; vertical-align: super; font-weight: bold; cursor: default; ";

		#endregion

		#region Fields

		/// <summary>
		/// Supplies the user, command sets, named element paths and display name, so it must be
		/// assigned before any property below is read.
		/// </summary>
		private Action Action;

		public readonly Variables Variables;

		/// <summary>
		/// Queue of Command values, with index 0 as the current cursor: GetNextCmd reads it and
		/// advances it to the node's next sibling, Call pushes a sub-list in front of it, and
		/// Schedule(params) appends whole command sets.
		/// </summary>
		private readonly ArrayList _cmds = new ArrayList();

		private bool _isRunning = false;

		/// <summary>
		/// Passed to Invoke from the document-complete handler so the queue resumes on the form's
		/// thread.
		/// </summary>
		private DelegateRunNextCommand _runNextCommand;

		private AxWebBrowser _wb;
		private TextBox tAddress;
		private StatusBar _statusBar;
		private Label label1;
		private Label lStatus;
		private PictureBox pictureBox1;
		private Button bAbort;

		#endregion

		#region Properties

		public User User {
			get {
				return Action.User;
			}
		}

		public Actions Actions {
			get {
				return User.Actions;
			}
		}

		public Accounts Accounts {
			get {
				return User.Accounts;
			}
		}

		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		#endregion

		#region constructor/destructor

		public WebBrowser(Action action) {
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();

			_runNextCommand = new DelegateRunNextCommand(RunNextCommand);
			this.Action = action;
			Variables = new Variables(this);

			// User reads Action, so this must follow the Action assignment above.
			Owner = User.OwnerWindow;
			Text = DisplayName;
		}

		/// <summary>
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		protected override void Dispose(bool disposing) {
			// ログアウトしていなかったらログアウトする。
			Logout();
			if(disposing) {
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Property

		public string ActionID {
			get {
				return Action.ActionID;
			}
		}

		#endregion

		public string DisplayName {
			get {
				return Action.DisplayName;
			}
		}

		private string _statusText;

		/// <summary>
		/// The setter updates the label and invokes StatusTextChanged with no null check, so a
		/// handler is expected to be attached before SetIsRunning first assigns a status.
		/// </summary>
		public string StatusText {
			get {
				return _statusText;
			}
			set {
				_statusText = value;
				lStatus.Text = value;
				StatusTextChanged(this);
			}
		}

		private delegate void DelegateRunNextCommand();

		public delegate void StatusTextChangedEvent(WebBrowser wb);
		public StatusTextChangedEvent StatusTextChanged;

		private ClickTracker _tracker;

		/// <summary>
		/// Returns null while the control has no document loaded.
		/// </summary>
		public IHTMLDocument2 Document {
			get {
				object obj = _wb.Document;
				if(obj == null) {
					return null;
				}
				return (IHTMLDocument2)obj;
			}
		}

		#region Events

		/// <summary>
		/// The same null object is passed by ref for the flags, target frame, post data and headers
		/// arguments.
		/// </summary>
		private void Navigate(string url) {
			Trace.WriteLine(string.Format("WebBrowser.Navigate({0})", url));
			object o = null;
			_wb.Navigate(url, ref o, ref o, ref o, ref o);
		}

		/// <summary>
		/// Recurses into every frame. A frame whose document access throws
		/// UnauthorizedAccessException is skipped and counted as complete. For example, with the
		/// top document complete, frame 0 complete and frame 1 still loading, the result is false.
		/// </summary>
		private static bool IsAllDocumentsCompleted(IHTMLDocument2 doc) {
			if(doc.readyState != "complete") {
				return false;
			}
			IHTMLFramesCollection2 col = (IHTMLFramesCollection2)doc.frames;
			int n = col.length;
			for(int i = 0; i < n; i++) {
				object index = i;
				IHTMLWindow2 win = (IHTMLWindow2)col.item(ref index);
				try {
					IHTMLDocument2 doc2 = win.document;
					if(!IsAllDocumentsCompleted(doc2)) {
						return false;
					}
					continue;
				} catch(UnauthorizedAccessException) {
				}
			}
			return true;
		}

		/// <summary>
		/// ドキュメントの読み込みが完了したときに発生します。
		/// </summary>
		private void OnDocumentComplete(object sender, DWebBrowserEvents2_DocumentCompleteEvent e) {
			tAddress.Text = (string)e.uRL;
			SHDocVw.IWebBrowser2 webBrowser = (SHDocVw.IWebBrowser2)e.pDisp;
			IHTMLDocument2 doc = (IHTMLDocument2)webBrowser.Document;
			Trace.WriteLine("WebBrowser.OnDownloadComplete");
			// DocumentComplete is raised for frames as well as the top page, so every event before
			// the last one finds some document incomplete and returns here without resuming the
			// queue.
			if(!IsAllDocumentsCompleted(this.Document)) {
				return;
			}
			// Invoke runs RunNextCommand synchronously on the UI thread, continuing the queue
			// after an asynchronous command.
			this.Invoke(_runNextCommand);
		}

		private void OnStatusTextChange(object sender, DWebBrowserEvents2_StatusTextChangeEvent e) {
			_statusBar.Text = e.text;
		}

		private void OnTitleChange(object sender, DWebBrowserEvents2_TitleChangeEvent e) {
			Text = DisplayName + " - " + e.text;
		}

		/// <summary>
		/// フォームが閉じられるときに発生します。
		/// </summary>
		private void OnClosing(object sender, CancelEventArgs e) {
			// The form is never really closed: the close is cancelled and the form is hidden for
			// reuse. When idle, the abort button is disabled, and Abort empties the queue so
			// RunNextCommand ends any leftover busy state. During a run, execution continues with
			// the window hidden.
			if(!bAbort.Enabled) {
				Abort();
			}
			e.Cancel = true;
			Hide();
		}

		/// <summary>
		/// "Enter" が押されたときに、Web サイトに接続します。
		/// </summary>
		private void OnKeyDown(object sender, KeyEventArgs e) {
			// The address box is read-only in normal statement mode. Only GetStatements'
			// Ctrl+Shift mode unlocks it, which enables Enter navigation and Ctrl+Shift+F12
			// marking.
			if(tAddress.ReadOnly) {
				return;
			}
			switch(e.KeyCode) {
			case Keys.Enter:
				Navigate(tAddress.Text);
				break;
			case Keys.F12:
				if(e.Shift && e.Control) {
					e.Handled = true;
					MarkElements();
				}
				break;
			}
		}

		#endregion

		/// <summary>
		/// Inserts a labelled div as elem's first child, with the path and any quoted id as its
		/// tooltip. Page coordinates are summed up the offsetParent chain: an element at offsetLeft
		/// 10 inside a parent at 100, whose own offsetParent is null, gets left 110.
		/// </summary>
		private void MarkElement(IHTMLElement elem, string text, string title) {
			string id = elem.id;
			if(id != null) {
				title += "\"" + id + "\"";
			}
			IHTMLDocument2 doc = (IHTMLDocument2)elem.document;
			DispHTMLDivElement elemCell = (DispHTMLDivElement)doc.createElement("div");
			elemCell.innerText = text;
			elemCell.title = title;
			int x = elem.offsetLeft;
			int y = elem.offsetTop;
			for(IHTMLElement parent = elem.offsetParent; parent != null; parent = parent.offsetParent) {
				x += parent.offsetLeft;
				y += parent.offsetTop;
			}
			elemCell.style.cssText = MarkerStyleText + "z-index: 1; position: absolute; left:" + x + "; top:" + y + ";";
			IHTMLDOMNode node = (IHTMLDOMNode)elem;
			IHTMLDOMNode childNode = node.firstChild;
			if(childNode != null) {
				node.insertBefore((IHTMLDOMNode)elemCell, childNode);
			} else {
				node.appendChild((IHTMLDOMNode)elemCell);
			}
		}

		/// <summary>
		/// Builds labels such as T0R2C3 and marks each cell. It then scans the cell's content with
		/// that label as the prefix, so a nested table inside it becomes T0R2C3T0R0C0.
		/// </summary>
		private void MarkTable(IHTMLTable tbl, string text) {
			text += "R";
			int rowCount = tbl.rows.length;
			for(int iRow = 0; iRow < rowCount; ++iRow) {
				string text2 = text + iRow + "C";
				IHTMLTableRow rw = (IHTMLTableRow)tbl.rows.item(iRow, null);
				int cellCount = rw.cells.length;
				for(int iCell = 0; iCell < cellCount; ++iCell) {
					IHTMLTableCell td = (IHTMLTableCell)rw.cells.item(iCell, null);
					string t3 = text2 + iCell;
					MarkElement((IHTMLElement)td, "C", t3);
					MarkElements(((IHTMLDOMNode)td).firstChild, t3);
				}
			}
		}

		/// <summary>
		/// Iterative depth-first walk, starting at node and continuing through its following
		/// siblings. Tables are not descended because MarkTable handles their cells; anchors are
		/// marked and descended.
		/// </summary>
		private void MarkElements(IHTMLDOMNode node, string text) {
			// パスを作り、その中の table 要素を探し、見つけたら、通し番号とパスの文字配列をつくり、
			Stack stack = new Stack();
			// The counters are local to each call, so numbering restarts inside every table cell
			// and frame.
			int nTable = 0;
			int nAnchor = 0;
			while(node != null) {
				bool descend = true;
				switch(node.nodeName.ToUpper()) {
				case "TABLE":
					MarkTable((IHTMLTable)node, text + "T" + (nTable++));
					descend = false;
					break;
				case "A":
					MarkElement((IHTMLElement)node, "A", text + "A" + nAnchor++);
					break;
				}
				// nextSibling may be null when it is pushed. The pop loop below skips such entries
				// until it reaches a real node or the stack is empty.
				if(descend && node.firstChild != null) {
					stack.Push(node.nextSibling);
					node = node.firstChild;
				} else {
					node = node.nextSibling;
					while(node == null && stack.Count > 0) {
						node = (IHTMLDOMNode)stack.Pop();
					}
				}
			}
		}

		/// <summary>
		/// Frames add F"name" to the prefix, and a frame whose document cannot be read is skipped.
		/// </summary>
		private void MarkTables(IHTMLDocument2 doc, string text) {
			MarkElements((IHTMLDOMNode)doc.body, text);
			IHTMLFramesCollection2 frames = (IHTMLFramesCollection2)doc.frames;
			for(int i = frames.length, n = 0; n < i; ++n) {
				object index = n;
				IHTMLWindow2 win = (IHTMLWindow2)frames.item(ref index);
				try {
					MarkTables(win.document, text + "F\"" + win.name + "\"");
				} catch(Exception) {
				}
			}
		}

		/// <summary>
		/// HTML ページとその中のテーブルに、識別用文字列をマーク付けします。
		/// </summary>
		private void MarkElements() {
			Cursor.Current = Cursors.WaitCursor;
			IHTMLDocument2 docTop = this.Document;
			if(docTop == null) {
				return;
			}
			MarkTables(docTop, "");
			Cursor.Current = Cursors.Default;
		}

		/// <summary>
		/// A value of "$name" is replaced by that variable's string. "$$x" escapes to the literal
		/// "$x". Anything else is returned unchanged, and a missing attribute yields null.
		/// </summary>
		private string GetAttributeString(XmlNode node, string attributeName) {
			XmlAttribute a = node.Attributes[attributeName];
			if(a == null) {
				return null;
			}
			string val = a.Value;
			if(val.Length > 0 && val[0] == '$') {
				val = val.Substring(1);
				if(val[0] != '$') {
					val = Variables.GetString(val);
				}
			}
			return val;
		}

		/// <summary>
		/// A missing attribute returns defaultValue; otherwise the text, after any $ lookup, goes
		/// through Variables.ConvertToInt.
		/// </summary>
		private int GetAttributeInt(XmlNode node, string attributeName, int defaultValue) {
			string val = GetAttributeString(node, attributeName);
			if(val == null) {
				return defaultValue;
			}
			return Variables.ConvertToInt(val);
		}

		/// <summary>
		/// Looks the frame up by name first. If that lookup throws, it compares names index by
		/// index. When no frame is found, it throws with the frame count and every readable frame
		/// name as diagnostic text.
		/// </summary>
		private IHTMLDocument2 FindFrameDocument(XmlNode node, IHTMLDocument2 doc, string name) {
			object index = name;
			IHTMLWindow2 frame = null;
			IHTMLFramesCollection2 frames = (IHTMLFramesCollection2)doc.frames;
			try {
				frame = (IHTMLWindow2)frames.item(ref index);
			} catch {
				int n = frames.length;
				for(int i = 0; i < n; ++i) {
					try {
						index = i;
						IHTMLWindow2 candidate = (IHTMLWindow2)frames.item(ref index);
						if(candidate.name == name) {
							frame = candidate;
							break;
						}
					} catch(Exception) {
					}
				}
			}
			if(frame == null) {
				StringBuilder sb = new StringBuilder();
				int n = frames.length;
				sb.Append("Frames.Length=" + n);
				for(int i = 0; i < n; ++i) {
					try {
						index = i;
						IHTMLWindow2 frame2 = (IHTMLWindow2)frames.item(ref index);
						sb.Append(", Frame[" + i + "]=" + frame2.name);
					} catch(Exception) {
					}
				}
				throw new InvalidHtmlException(this, node, sb.ToString());
			}
			return frame.document;
		}

		/// <summary>
		/// The XML node's children describe a path, each step narrowing the search. A nameref
		/// attribute first resolves a named element definition as the starting element. If no step
		/// yields an element, the lookup throws.
		/// </summary>
		private IHTMLElement FindElement(XmlNode node) {
			IHTMLDocument2 doc = this.Document;
			if(doc == null) {
				throw new InvalidHtmlException(this, node);
			}
			IHTMLElement elem = null;
			XmlAttribute aRef = node.Attributes["nameref"];
			if(aRef != null) {
				XmlNode element = this.Action.GetElement(aRef.Value);
				if(element == null) {
					throw new InvalidHtmlException(this, node);
				}
				elem = FindElement(element);
			}
			// On each step the search covers the current element's descendants, or the whole
			// current document when there is no current element.
			for(node = node.FirstChild; node != null; node = node.NextSibling) {
				string nodeName = node.Name;
				IHTMLElementCollection all;
				if(elem != null) {
					all = (IHTMLElementCollection)elem.all;
				} else {
					all = doc.all;
				}
				XmlAttributeCollection attrs = node.Attributes;
				XmlAttribute id = attrs["id"];
				if(id == null) {
					id = attrs["name"];
				}
				// Index selects among matches of the same tag or name and may itself be a $
				// variable, with 0 as the default.
				int index = GetAttributeInt(node, "index", 0);
				switch(nodeName.ToLower()) {
				// Needs an id or name attribute. It switches the search to that frame's document
				// and clears the current element.
				case "frame":
					doc = FindFrameDocument(node, doc, id.Value);
					if(doc == null) {
						throw new InvalidHtmlException(this, node);
					}
					elem = null;
					break;
				// The nested node is resolved by a fresh FindElement call, which starts again from
				// the top document, not from the current frame or element.
				case "element":
					elem = FindElement(node);
					break;
				// Any other child name is taken as a tag name: with id or name the element is
				// picked by that name and index, otherwise by index among the tags alone.
				default:
					all = (IHTMLElementCollection)all.tags(nodeName);
					IHTMLElement elem2;
					if(id != null) {
						elem2 = (IHTMLElement)all.item(id.Value, index);
					} else {
						elem2 = (IHTMLElement)all.item(index, null);
					}
					if(elem2 == null) {
						throw new InvalidHtmlException(this, node, elem);
					}
					elem = elem2;
					break;
				}
			}
			if(elem == null) {
				throw new InvalidHtmlException(this, node);
			}
			return elem;
		}

		/// <summary>
		/// Turns a failed lookup into null; exceptions of other types still propagate.
		/// </summary>
		private IHTMLElement FindElementOrNull(XmlNode node) {
			try {
				return FindElement(node);
			} catch(InvalidHtmlException) {
			}
			return null;
		}

		/// <summary>
		/// Prefers the named group v over the whole match. Pattern No\.(?&lt;v&gt;\d+) on "No.42"
		/// gives "42", and without the group it gives "No.42". A failed match returns null.
		/// </summary>
		private string GetRegexResult(string val, string pattern) {
			Regex regex = new Regex(pattern);
			Match m = regex.Match(val);
			if(!m.Success) {
				return null;
			}
			Group g = m.Groups["v"];
			if(g.Success) {
				val = g.Value;
			} else {
				val = m.Value;
			}
			return val;
		}

		/// <summary>
		/// A value attribute, after $ lookup, takes precedence, and an empty one means null.
		/// Otherwise the node must describe an element, by children or nameref, whose attribute or
		/// innerHTML is read, optionally filtered by regexp, and trimmed. Blank text yields null.
		/// </summary>
		private string GetValueString(XmlNode node) {
			string val = GetAttributeString(node, "value");
			if(val != null) {
				if(val == "") {
					return null;
				}
				return val;
			}
			if(node.FirstChild == null && node.Attributes["nameref"] == null) {
				throw new InvalidHtmlException(this, node);
			}
			IHTMLElement elem = FindElement(node);
			XmlAttributeCollection attrs = node.Attributes;
			XmlAttribute attr = attrs["attribute"];
			if(attr != null) {
				val = (string)elem.getAttribute(attr.Value, 0);
			} else {
				val = elem.innerHTML;
			}
			attr = attrs["regexp"];
			if(attr != null) {
				val = GetRegexResult(val, attr.Value);
				if(val == null) {
					throw new InvalidHtmlException(this, node, elem);
				}
			}
			val = val.Trim();
			if(val == "") {
				return null;
			}
			return val;
		}

		/// <summary>
		/// Returns null, a DateTime, an int, a bool or the raw string, depending on the DateFormat
		/// and op attributes.
		/// </summary>
		private object GetValue(XmlNode node) {
			XmlAttributeCollection attrs = node.Attributes;
			string t = GetValueString(node);
			if(t == null) {
				return null;
			}
			XmlAttribute a = attrs["DateFormat"];
			if(a != null) {
				// With a Year variable set, text with fewer than two slashes, such as month/day,
				// gets the year and a slash prepended before ParseExact. Text that already has two
				// slashes is parsed as it is.
				if(Variables.ContainsKey("Year")) {
					int iSlash = t.IndexOf('/');
					if(iSlash >= 0) {
						iSlash = t.IndexOf('/', iSlash + 1);
					}
					if(iSlash < 0) {
						t = Variables.GetString("Year") + "/" + t;
					}
				}
				DateTime dt = DateTime.ParseExact(t, a.Value, frmMain.CultureInfoForDate);
				return dt;
			}
			a = attrs["op"];
			if(a != null) {
				// Both operands go through ConvertToInt, and value2 defaults to 0. Arithmetic ops
				// return int, comparisons return bool, and an unknown op falls through to
				// returning the text.
				int v1 = Variables.ConvertToInt(t);
				int v2 = GetAttributeInt(node, "value2", 0);
				switch((string)a.Value) {
				case "+": return v1 + v2;
				case "-": return v1 - v2;
				case "*": return v1 * v2;
				case "/": return v1 / v2;
				case "==": return v1 == v2;
				case "!=": return v1 != v2;
				case ">": return v1 > v2;
				case "<": return v1 < v2;
				case ">=": return v1 >= v2;
				case "<=": return v1 <= v2;
				// The and/or branches short-circuit over child expr nodes. They are reached only
				// after the node's own value is non-empty and has been passed to ConvertToInt.
				case "or":
					foreach(XmlNode expr in node.SelectNodes("expr")) {
						if(EvalAsBool(expr)) {
							return true;
						}
					}
					return false;
				case "and":
					foreach(XmlNode expr in node.SelectNodes("expr")) {
						if(!EvalAsBool(expr)) {
							return false;
						}
					}
					return true;
				}
			}
			return t;
		}

		/// <summary>
		/// Null is false, a bool is used as is and a non-empty string is true. Any other type, such
		/// as the int from op "+", counts as false.
		/// </summary>
		private bool EvalAsBool(XmlNode node) {
			object v = GetValue(node);
			if(v == null) {
				return false;
			}
			Type t = v.GetType();
			if(typeof(bool) == t) {
				return (bool)v;
			} else if(typeof(string) == t) {
				return ((string)v).Length > 0;
			}
			return false;
		}

		#region Flow

		public bool IsRunning {
			get {
				return _isRunning;
			}
		}

		/// <summary>
		/// Repeated calls with the same value do nothing. When stopping while not running, it still
		/// ends a busy state that is open.
		/// </summary>
		private void SetIsRunning(bool val) {
			if(val) {
				if(!_isRunning) {
					_isRunning = true;
					BusyState.Begin("実行を開始しました");
					StatusText = "実行を開始しました";
					bAbort.Enabled = true;
				}
			} else {
				if(_isRunning) {
					bAbort.Enabled = false;
					_isRunning = false;
					StatusText = "実行終了しました";
					BusyState.End();
				} else if(BusyState.IsBusy) {
					BusyState.End();
				}
			}
		}

		/// <summary>
		/// Node is the next node to run in its sibling list. IsEnterLoop marks an entry that
		/// re-runs its loop node when GetNextCmd reaches it.
		/// </summary>
		struct Command {
			public XmlNode Node;
			public bool IsEnterLoop;
			public Command(XmlNode node) {
				Node = node;
				IsEnterLoop = false;
			}
		};

		private void Schedule(XmlNode node) {
			_cmds.Add(new Command(node));
		}

		/// <summary>
		/// Goes in front of the current cursor. GetNextCmd has already advanced that cursor, so
		/// execution returns there after the sub-list ends.
		/// </summary>
		private void Call(XmlNode node) {
			_cmds.Insert(0, new Command(node));
		}

		/// <summary>
		/// Stops at the first unknown ID and returns false; sets appended before it stay queued.
		/// </summary>
		private bool Schedule(params string[] cmds) {
			// 二度目からは LOGIN しないで Schedule するだけ。
			bool firstTime = true;
			// 実行すべき CommandSet のきちんとノードを探して、Schedule する。
			foreach(string commandSetID in cmds) {
				XmlNode commandSet = Action.GetCommandSet(commandSetID);
				if(commandSet == null) {
					return false;
				}
				if(firstTime) {
					firstTime = false;
					// A run whose first set is not LOGIN gets LOGIN queued ahead of it when not
					// logged in. Run("STATEMENT", "LOGOUT") then queues LOGIN, STATEMENT, LOGOUT.
					if(commandSetID != "LOGIN" && !IsLogin) {
						Schedule("LOGIN");
					}
				}
				Trace.WriteLine(
					"WebBrowser[" + ActionID + "] Task '" + commandSetID + "' scheduled"
					);
				_cmds.Add(new Command(commandSet.FirstChild));

			}
			return true;
		}

		public void Run(params string[] cmds) {
			if(!Schedule(cmds)) {
				return;
			}
			Show();
			// During a run the new sets are only queued, and the active loop reaches them.
			// Otherwise execution starts synchronously here.
			if(!IsRunning) {
				RunNextCommand();
			}
		}

		/// <summary>
		/// With the queue empty, RunNextCommand only ends the running state and hides the form
		/// unless logged in.
		/// </summary>
		public void Abort() {
			_cmds.Clear();
			RunNextCommand();
		}

		/// <summary>
		/// Logout queues LOGOUT onto the emptied queue and starts it only if logged in.
		/// </summary>
		public void AbortAndLogout() {
			_cmds.Clear();
			Logout();
		}

		/// <summary>
		/// Returns the head node and advances the head to its next sibling, dropping the entry when
		/// the list ends. A head at &lt;a/&gt; followed by &lt;b/&gt; returns a and leaves b.
		/// </summary>
		private XmlNode GetNextCmd() {
			if(_cmds.Count == 0) {
				return null;
			}
			Command cmd = (Command)_cmds[0];
			XmlNode node = cmd.Node;
			XmlNode next = node.NextSibling;
			if(next != null) {
				_cmds[0] = new Command(next);
			} else {
				_cmds.RemoveAt(0);
			}
			return node;
		}

		private void EnterLoop(XmlNode node) {
			Command cmd = new Command(node);
			cmd.IsEnterLoop = true;
			// GetNextCmd has already replaced the head with the loop's next sibling or removed it,
			// so the marker either takes that slot or is inserted. Reaching the marker later
			// re-enters the loop, and a marker is consumed only by ExitLoop.
			if(node.NextSibling != null) {
				_cmds[0] = cmd;
			} else {
				_cmds.Insert(0, cmd);
			}
			// The body's first child runs before the marker, which makes the loop repeat until a
			// break.
			node = node.FirstChild;
			if(node != null) {
				_cmds.Insert(0, new Command(node));
			}
		}

		private void ExitLoop(XmlNode node) {
			int level = GetAttributeInt(node, "level", 1);
			ExitLoop(level);
		}

		/// <summary>
		/// Removes body cursors and consumes level loop markers, replacing each marker with the
		/// node after its loop. With level 2, the inner marker becomes the position after the inner
		/// loop, that cursor is dropped, and the outer marker becomes the position after the outer
		/// loop.
		/// </summary>
		private void ExitLoop(int level) {
			while(level > 0) {
				if(_cmds.Count == 0) {
					return;
				}
				Command command = (Command)_cmds[0];
				if(command.IsEnterLoop) {
					XmlNode next = command.Node.NextSibling;
					if(next != null) {
						_cmds[0] = new Command(next);
					} else {
						_cmds.RemoveAt(0);
					}
					level--;
				} else {
					_cmds.RemoveAt(0);
				}
			}
		}

		private void ContinueLoop(XmlNode node) {
			int level = GetAttributeInt(node, "level", 1);
			// Leaves the outer level-1 loops first, then drops the current body cursor so the next
			// entry is the marker that restarts the loop.
			if(level > 1) {
				ExitLoop(level - 1);
			}
			if(_cmds.Count == 0) {
				return;
			}
			// When continue is the last body node, the cursor is already gone and the marker is at
			// the head.
			if(((Command)_cmds[0]).IsEnterLoop) {
				// continue
			} else {
				_cmds.RemoveAt(0);
			}
		}

		private void IfElse(XmlNode nodeExpr, XmlNode node) {
			IfElse(EvalAsBool(nodeExpr), node);
		}

		/// <summary>
		/// Runs the first child of then or else through Call; a missing branch does nothing.
		/// </summary>
		private void IfElse(bool expr, XmlNode node) {
			XmlNode subNode;
			if(expr) {
				subNode = node.SelectSingleNode("then");
			} else {
				subNode = node.SelectSingleNode("else");
			}
			if(subNode != null) {
				Call(subNode.FirstChild);
			}
		}

		private void SelectCase(XmlNode node) {
			XmlNode nodeExpr = node.SelectSingleNode("expr");
			// The expr child is evaluated once, and every case tests its regexp against the string
			// form of that value.
			object value = GetValue(nodeExpr);
			foreach(XmlNode caseNode in node.ChildNodes) {
				switch(caseNode.Name) {
				case "expr":
				case "else":
				case "#comment":
					break;
				case "case":
					XmlAttribute regexpAttr = caseNode.Attributes["regexp"];
					// Only cases with a regexp and at most one child node are tested, in document
					// order. The first match runs its then and returns.
					if(regexpAttr != null && caseNode.ChildNodes.Count <= 1) {
						string val = GetRegexResult(Convert.ToString(value), regexpAttr.Value);
						if(val != null) {
							XmlNode thenNode = caseNode.SelectSingleNode("then");
							if(thenNode != null) {
								Call(thenNode.FirstChild);
							}
							return;
						}
					}
					break;
				}
			}
			{
				// When no case matches, an else child is required; without one, the value text is
				// reported in the exception.
				XmlNode elseNode = node.SelectSingleNode("else");
				if(elseNode == null) {
							throw new InvalidHtmlException(this, node, Convert.ToString(value));
				}
				elseNode = elseNode.FirstChild;
				if(elseNode != null) {
					Call(elseNode);
				}
			}
		}

		private void ParseQueryString(XmlNode node) {
			IHTMLElement elem = FindElement(node);
			// The element must be an anchor. Its href query parameters become variables, with the
			// optional prefix applied.
			if(elem.tagName != "A") {
				throw new InvalidHtmlException(this, node, elem);
			}
			IHTMLAnchorElement a = (IHTMLAnchorElement)elem;
			string href = a.href;
			Uri uri = new Uri(href, true);
			XmlAttribute prefixAttr = node.Attributes["prefix"];
			Variables.ParseQueryString(uri, (prefixAttr == null) ? null : prefixAttr.Value);
		}

		// Account を使わずに AccountID を取得する方法は存在しない。
		public string AccountID {
			get {
				return (string)Variables.GetString("AccountID");
			}
			set {
				Variables.Set("AccountID", value);
			}
		}

		private void MakeRecord(XmlNode node) {
			Account account = Accounts.FindOrCreate(this);
			// When this check is true, no record is made and no then or else branch runs.
			if(Register.IsExpired()) {
				return;
			}
			// A trial account written to by a registered product must be cleared and re-imported
			// after confirmation; Cancel aborts and logs out. An unregistered product continues
			// writing to a trial account.
			if(account.IsTrial) {
				if(Register.IsRegistered()) {
					DialogResult result = MessageBox.Show(
						"このファイルは体験版で記帳されたファイルです。\n" +
						"このファイルに登録済みの製品で追記すると記帳されない取引が\n" +
						"発生する場合がありますので、追記することはできません。\n\n" +
						"現在記録されている内容をすべて破棄して、すべての取引を最初から\n" +
						"記帳し直してよろしいですか?\n\n" +
						"なお取引件数が多い場合、時間がかかる場合があります。",
						Application2.Title,
						MessageBoxButtons.OKCancel
						);
					if(result == DialogResult.Cancel) {
						AbortAndLogout();
						return;
					}
					account.Clear();
					account.IsTrial = false;
					account.BeginImport();
				}
			} else {
				// A non-trial account cannot be written to by an unregistered product, so the run
				// is aborted and logged out.
				if(!Register.IsRegistered()) {
					MessageBox.Show(
						this,
						"このファイルは登録済みの製品で記帳されたファイルです。\n\n" +
						"登録済みの製品で記帳されたファイルに\n" +
						"体験版で追記することはできません。\n\n" +
						"新しく記帳する場合は、[ファイル] メニューから\n" +
						"[新規作成] をクリックしてください。",
						Application2.Title
						);
					AbortAndLogout();
					return;
				}
			}
			// The boolean from account.MakeRecord selects the then or else branch.
			Variables.PreMakeRecord();
			bool v = account.MakeRecord(Variables);
			IfElse(v, node);
			// 明細データの読み込みが行われるため、最前面ウィンドウがアクティブにならないため、明示的に。
			Form formActive = Form.ActiveForm;
			if(formActive == null) {
				formActive = this;
			}
			formActive.BringToFront();
			Application.DoEvents();
		}

		/// <summary>
		/// Returns false for navigate, click, back and wait, which pause the queue until the next
		/// complete page event. Everything else returns true to continue immediately, and unknown
		/// names are ignored.
		/// </summary>
		private bool RunCommand(XmlNode node) {
			XmlAttributeCollection attrs = node.Attributes;
			Trace.WriteLine("WebBrowser.RunCommand[" + node.Name + "]" + node.InnerXml);
			switch(node.Name.ToLower()) {
			case "#comment":
				break;
			case "loop":
				EnterLoop(node);
				break;
			case "break":
				// elem は無視する。
				IHTMLElement elem = FindElementOrNull(node);
				// Breaks only when the described element is absent. A bare break has no path, so
				// FindElement throws, the result is null and the loop always exits.
				if(elem != null) {
					break;
				}
				ExitLoop(node);
				break;
			case "continue":
				ContinueLoop(node);
				break;
			case "if":
				XmlNode nodeExpr = node.SelectSingleNode("expr");
				IfElse(nodeExpr, node);
				break;
			case "select":
				SelectCase(node);
				break;
			case "assert":
				if(!EvalAsBool(node)) {
					throw new InvalidHtmlException(this, node);
				}
				break;
			case "navigate":
				string href = ((XmlAttribute)attrs["href"]).Value;
				Navigate(href);
				return false;
			case "click":
				elem = FindElement(node);
				elem.click();
				return false;
			case "back":
				_wb.GoBack();
				return false;
			case "wait":
				if(node.InnerText != null && node.InnerText.Length > 0) {
					MessageBox.Show(this, node.InnerText, Application2.Title);
				}
				return false;
			case "set":
				// With a name attribute the value is stored as a variable. Otherwise it is written
				// to the element: INPUT receives its text, with null as empty, SELECT receives it
				// as selectedIndex, and other tags are left untouched.
				object value = GetValue(node);
				XmlAttribute a = attrs["name"];
				if(a != null) {
					Variables.Set(a.Value, value);
					break;
				}
				elem = FindElement(node);
				switch(elem.tagName) {
				case "INPUT":
					IHTMLInputElement input = (IHTMLInputElement)elem;
					if(input == null) {
						throw new InvalidHtmlException(this, node, elem);
					}
					input.value = (value != null) ? value.ToString() : "";
					break;
				case "SELECT":
					IHTMLSelectElement select = (IHTMLSelectElement)elem;
					if(select == null) {
						throw new InvalidHtmlException(this, node, elem);
					}
					select.selectedIndex = Variables.ConvertToInt(value);
					break;
				}
				break;
			case "params":
				dlgParam dlg = new dlgParam(this, node);
				// The dialog is owned by this form when visible, otherwise by the user's owner
				// window.
				Form owner = Visible ? (Form)this : User.OwnerWindow;
				// Cancel empties the queue. The LOGOUT that AbortAndLogout may queue is then run
				// by the enclosing loop, because this case returns true.
				if(dlg.ShowDialog(owner) == DialogResult.Cancel) {
					AbortAndLogout();
				}
				break;
			case "parsequerystring":
				ParseQueryString(node);
				break;
			case "makerecord":
				MakeRecord(node);
				break;
			case "msgbox":
				MessageBox.Show(this, node.InnerText, Application2.Title);
				break;
			default:
				break;
			}
			return true;
		}

		/// <summary>
		/// キューから次のコマンドを実行します。
		/// キューが空であるか、非同期で処理継続の場合は、メソッドから抜けます。
		/// </summary>
		private void RunNextCommand() {
			Trace.WriteLine("WebBrowser.RunNextCommand() Started...");
			SetIsRunning(true);
			for(; ; ) {
				XmlNode node = GetNextCmd();
				if(node == null) {
					Trace.WriteLine("WebBrowser.RunNextCommand: no more commands left");
					break;
				}
				try {
					// A false result leaves the running state set. OnDocumentComplete calls back
					// in later to continue.
					if(!RunCommand(node)) {
						return;
					}
				} catch(InvalidHtmlException ex) {
					ex.ShowError();
				} catch(Exception ex) {
					InvalidHtmlException ex2 = new InvalidHtmlException(this, node, ex);
					ex2.ShowError();
				}
			}

			SetIsRunning(false);
			// The window stays visible while logged in, as after the debug-mode LOGIN run.
			if(!IsLogin) {
				Hide();
			}
			Trace.WriteLine("WebBrowser.RunNextCommand() Done");
		}

		/// <summary>
		/// Depends only on whether the IsLogin variable holds a non-null value.
		/// </summary>
		public bool IsLogin {
			get {
				return Variables["IsLogin"] != null;
			}
		}

		/// <summary>
		/// Run also shows the form and, during a run, only appends LOGOUT to the queue.
		/// </summary>
		public void Logout() {
			if(!IsLogin) {
				return;
			}
			Run("LOGOUT");
		}
		#endregion

		public void GetStatements() {
			// With Ctrl+Shift held, only LOGIN runs, with the address box editable and the click
			// tracker shown, which leaves the session open for inspection. Otherwise statements
			// are fetched and the session is logged out.
			if((ModifierKeys & (Keys.Control | Keys.Shift)) == (Keys.Control | Keys.Shift)) {
				tAddress.ReadOnly = false;
				if(_tracker == null) {
					_tracker = new ClickTracker(_wb);
				}
				_tracker.Show();
				Run("LOGIN");
			} else {
				tAddress.ReadOnly = true;
				Run("STATEMENT", "LOGOUT");
			}
		}

		private void bAbort_Click(object sender, EventArgs e) {
			// The confirmation defaults to No, and No leaves the run untouched.
			if(MessageBox.Show(
				this,
				"現在実行中です。\n\n" +
				"中断すると、記帳漏れとなる明細が発生する場合があります。\n\n" +
				"中断してよろしいですか?",
				Application2.Title + " - " + DisplayName,
				MessageBoxButtons.YesNo,
				MessageBoxIcon.Warning,
				MessageBoxDefaultButton.Button2) 
				== DialogResult.No) {
				return;
			}
			((Button)sender).Enabled = false;
			// Ctrl+Shift aborts but keeps the session logged in; a plain click also queues LOGOUT.
			if((ModifierKeys & (Keys.Control | Keys.Shift)) == (Keys.Control | Keys.Shift)) {
				Abort();
			} else {
				AbortAndLogout();
			}
		}
	}
}
