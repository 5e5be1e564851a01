/*
 * Loads action definitions from an XML settings file in the user's local application data, or from
 * an embedded resource when that fails, and exposes each ACTIONS node not marked as test as an
 * Action that creates a WebBrowser. When the registration state changes, settings from Register
 * replace the document, the list is rebuilt and the file is saved. ClickTracker is a window that
 * hooks clicks in a browser document and its frames and logs a tag path for each clicked element.
 * CSVWriter writes a DataGrid's DataView rows, in grid column order, to a CSV file or to the
 * clipboard as tab-separated text.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Reflection;
using System.IO;
using System.Text;
using System.Xml;
using System.Diagnostics;
using System.Windows.Forms;
using GlueWLib;
using SHDocVw;
using mshtml;

namespace FinBook
{
	/// <summary>
	///  認識する処理の集合
	/// </summary>
	public class Action
	{
		public readonly User	User;
		/// <summary>
		/// One ACTIONS element of the settings document; every property and lookup reads from it.
		/// </summary>
		private readonly XmlNode	_nodeActions;

		public Actions	Actions { get { return User.Actions; } }
		public Accounts	Accounts { get { return User.Accounts; } }

		public Action( User user, XmlNode actions )
		{
			User = user;
			_nodeActions = actions;
		}

		public string ActionID { get { return _nodeActions.Attributes["id"].Value; } }
		public string DisplayName { get { return _nodeActions.Attributes["displayName"].Value; } }
		public override string ToString() { return DisplayName; }

		/// <summary>
		/// The browser gets the StatusTextChanged delegate Actions holds at this moment; a later
		/// change to that property doesn't reach browsers already created.
		/// </summary>
		public WebBrowser CreateWebBrowser()
		{
			WebBrowser wb = new WebBrowser( this );
			wb.StatusTextChanged += Actions.StatusTextChanged;
			return	wb;
		}

		/// <summary>
		/// commandName is an XPath relative to the ACTIONS node; null when nothing matches.
		/// </summary>
		public XmlNode GetCommandSet( string commandName )
		{
			return	_nodeActions.SelectSingleNode( commandName );
		}

		/// <summary>
		/// Finds the child element whose name attribute equals elementName, or null.
		/// </summary>
		public XmlNode GetElement( string elementName )
		{
			XmlNode node = _nodeActions.SelectSingleNode(
				"element[@name=\"" + elementName + "\"]" );
			return	node;
		}
	}


	public class Actions : IEnumerable, IListSource
	{
		public readonly User			User;
		private Action[]				_actions;
		/// <summary>
		/// LoadXml fills it at construction and OnRegisterStateChanged replaces it.
		/// </summary>
		private readonly XmlDocument	_doc = new XmlDocument();
		private WebBrowser.StatusTextChangedEvent
										_statusTextChanged;

		private Accounts Accounts { get { return User.Accounts; } }

		/// <summary>
		/// User.Accounts must already be set, because LoadXml ends in Refresh, which disposes the
		/// accounts' browsers.
		/// </summary>
		public Actions( User user )
		{
			User = user;

			LoadXml();

			Register.StateChanged += new EventHandler( OnRegisterStateChanged );
		}

		private string AppSettingsPath
		{
			get
			{
				return Path.Combine( Application.LocalUserAppDataPath, "FinBook.xml" );
			}
		}

		/// <summary>
		/// Any failure reading the local copy, whether it is absent or unparsable, falls back to
		/// the FinBook.xml resource scoped to the Actions type's namespace.
		/// </summary>
		private void LoadXml()
		{
			try
			{
				//xmlを読み込む
				_doc.Load( AppSettingsPath );
			}
			catch ( Exception ) // ファイルは元々ないか破損しているので
			{
				//assemblyからxmlを読み込む
				Assembly assem = Assembly.GetExecutingAssembly();
				Stream stream = assem.GetManifestResourceStream(typeof(Actions), "FinBook.xml");
				_doc.Load( stream );
				stream.Close();
			}

			XmlAttribute attrVersion = _doc.DocumentElement.Attributes["version"];
			if ( attrVersion != null )
				Register.AppSettingsVersion = attrVersion.Value;

			Refresh();
		}

		private void OnRegisterStateChanged( object sender, EventArgs e )
		{
			// New settings from Register are applied, saved locally so the next start loads them,
			// and then cleared so they are applied once.
			XmlNode node = Register.AppSettings;
			if ( node == null )
				return;
			_doc.LoadXml( node.OuterXml );
			Refresh();
			// 更新があれば保存する
			_doc.Save( AppSettingsPath );
			Register.AppSettings = null;
		}

		public void Refresh()
		{
			// Browsers are disposed first because each was built from an Action object that is
			// about to be replaced.
			Accounts.DisposeWebBrowsers();
			User user = User;
			ArrayList actions = new ArrayList();
			XmlNodeList nodeActionsList = _doc.DocumentElement.SelectNodes(@"ACTIONS");
			foreach (XmlNode nodeActions in nodeActionsList)
			{
				XmlAttribute attrState = nodeActions.Attributes["state"];
				if ( attrState != null && attrState.Value == "test" )
					continue;

				Action action = new Action( user, nodeActions );
				actions.Add( action );

				Trace.WriteLine( "CreateAction: created " + action.ActionID );
			}

			// The whole list is replaced, so indexes from before a Refresh no longer apply.
			_actions = (Action[])actions.ToArray( typeof(Action) );
		}

		public IEnumerator GetEnumerator()
		{
			return	_actions.GetEnumerator();
		}

		/// <summary>
		/// Reports a flat list, so binding shows the actions themselves, each shown through
		/// ToString.
		/// </summary>
		public bool ContainsListCollection { get { return false; } }

		public IList GetList()
		{
			return	_actions;
		}

		public int Count { get { return _actions.Length; } }

		public int IndexOf( string id )
		{
			int count = _actions.Length;
			for ( int i = 0; i < count; i++ )
				if ( _actions[i].ActionID == id )
					return	i;
			return -1;
		}

		public Action this[int index] { get { return _actions[index]; } }

		public Action this[string id]
		{
			get
			{
				int index = IndexOf(id);
				// An unknown id gives null, which Account.GetStatements checks for.
				return	index < 0 ? null : this[index];
			}
		}

		public WebBrowser.StatusTextChangedEvent StatusTextChanged
		{
			get	{ return _statusTextChanged; }
			set { _statusTextChanged = value; }
		}
	}


	/// <summary>
	/// A window listing, one line per click, the element path clicked in the given browser; the Add
	/// Event menu item attaches the hooks.
	/// </summary>
	public class ClickTracker : Form
	{
		private AxSHDocVw.AxWebBrowser		_wb;
		private ClickTrackerForDoc			_default;
		private System.Windows.Forms.TextBox textBox;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.ComponentModel.Container components = null;

		public ClickTracker( AxSHDocVw.AxWebBrowser wb )
		{
			InitializeComponent();
			_wb = wb;
			// The root tracker has an empty prefix, so paths from the top document carry no frame
			// step.
			_default = new ClickTrackerForDoc(this, "");
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.textBox = new System.Windows.Forms.TextBox();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.SuspendLayout();
			// 
			// textBox
			// 
			this.textBox.Dock = System.Windows.Forms.DockStyle.Top;
			this.textBox.Multiline = true;
			this.textBox.Name = "textBox";
			this.textBox.ReadOnly = true;
			this.textBox.Size = new System.Drawing.Size(312, 269);
			this.textBox.TabIndex = 0;
			this.textBox.Text = "";
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.menuItem1});
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 0;
			this.menuItem1.Text = "&Add Event";
			this.menuItem1.Click += new System.EventHandler(this.OnAddEvent);
			// 
			// ClickTracker
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.ClientSize = new System.Drawing.Size(312, 269);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.textBox});
			this.Menu = this.mainMenu1;
			this.Name = "ClickTracker";
			this.Text = "ClickTracker";
			this.ResumeLayout(false);

		}
		#endregion

		public IHTMLDocument2 Document
		{
			get
			{
				object doc = _wb.Document;
				return   doc == null ? null : (IHTMLDocument2)doc;
			}
		}

		/// <summary>
		/// Hooks go onto the documents loaded at the moment of the call.
		/// </summary>
		public void AddEvent()
		{
			_default.AddEvent( Document );
		}

		internal void Add( string text )
		{
			textBox.AppendText( text );
			textBox.AppendText( "\r\n" );
		}

		private void OnAddEvent(object sender, EventArgs e)
		{
			AddEvent();
		}

		private class ClickTrackerForDoc
		{
			private string									Prefix;
			private ClickTracker							ClickTracker;
			/// <summary>
			/// Trackers for the frames of the last hooked document, rebuilt on each AddEvent.
			/// </summary>
			private System.Collections.ArrayList			Children = new System.Collections.ArrayList();

			public ClickTrackerForDoc( ClickTracker tracker, string prefix )
			{
				this.ClickTracker = tracker;
				Prefix = prefix;
			}

			/// <summary>
			/// Hooks the document's click event, and that of each frame's document through a child
			/// whose prefix is the frame step a script uses, for example &lt;frame name="main"/&gt;.
			/// </summary>
			public void AddEvent( IHTMLDocument2 doc )
			{
				if ( doc == null )
					return;
				HTMLDocumentEvents2_Event events = (HTMLDocumentEvents2_Event)doc;
				// Removing first keeps repeated AddEvent calls from attaching the handler twice.
				events.onclick -= new HTMLDocumentEvents2_onclickEventHandler( OnBrowserClick );
				events.onclick += new HTMLDocumentEvents2_onclickEventHandler( OnBrowserClick );

				Children.Clear();
				IHTMLFramesCollection2 frames = (IHTMLFramesCollection2)doc.frames;
				for ( int i = 0; i < frames.length; i++ )
				{
					object index = i;
					// item takes its index by reference as an object, hence the boxed local.
					IHTMLWindow2 win = (IHTMLWindow2)frames.item( ref index );
					ClickTrackerForDoc child = new ClickTrackerForDoc( ClickTracker,
						Prefix + "<frame name=\"" + win.name + "\"/>" );
					Children.Add( child );
					child.AddEvent( win.document );
				}
			}

			private bool OnBrowserClick(IHTMLEventObj e)
			{
				IHTMLElement elem = e.srcElement;
				if ( elem != null )
				{
					ClickTracker.Add( GetXmlFromElement( elem ) );
				}
				return true;
			}
	
			/// <summary>
			/// Walks from the clicked element up through its parents, writing one tag per level
			/// with id, name and index, then reverses so the frame prefix and outermost element
			/// come first, ending with something like &lt;A index="2"/&gt;.
			/// </summary>
			private string GetXmlFromElement( IHTMLElement elem )
			{
				ArrayList array = new ArrayList();
				StringBuilder str = new StringBuilder();
				while ( elem != null )
				{
					str.Length = 0;
					string tag = elem.tagName;
					str.Append( "<" + tag );

					CopyAttribute( str, elem, "id" );
					CopyAttribute( str, elem, "name" );

					IHTMLElement parent = elem.parentElement;
					if ( parent != null )
					{
						IHTMLElementCollection all = (IHTMLElementCollection)parent.all;
						// all holds every descendant of the parent, so the index counts same-tag
						// elements at any depth below it.
						all = (IHTMLElementCollection)all.tags(tag);
						int count = all.length;
						for ( int i = 0; i < count; i++ )
						{
							IHTMLElement e = (IHTMLElement)all.item(i,null);
							if ( elem == e )
							{
								str.Append( " index=\"" + i + "\"" );
								break;
							}
						}
					}

					str.Append( "/>" );
					array.Add( str.ToString() );
					elem = parent;
				}

				// Added last so the reversal puts it in front.
				if ( Prefix != null && Prefix.Length > 0 )
					array.Add( Prefix );

				string[] reversed = (string[])array.ToArray( typeof(string) );
				Array.Reverse( reversed );
				return	string.Join( "", reversed );
			}

			/// <summary>
			/// Appends only a non-empty string value; a non-string value fails the cast and, like
			/// any other error, is ignored.
			/// </summary>
			private void CopyAttribute( StringBuilder str, IHTMLElement elem, string attrName )
			{
				try
				{
					string attrValue = (string)elem.getAttribute( attrName, 0 );
					if ( attrValue != null && attrValue.Length > 0 )
						str.Append( " " + attrName + "=\"" + attrValue + "\"" );
				}
				catch
				{
				}
			}
		}

	}


	/// <summary>
	/// データグリッドの内容を CSV に出力する
	/// </summary>
	public class CSVWriter
	{
		/// <summary>
		/// Returns the saved file name, or null when the dialog is cancelled; with fStart the file
		/// is opened through the shell.
		/// </summary>
		public static string WriteToCSV( DataGrid dg, bool fStart )
		{
			string fileName = WriteToCSV( dg );
			if ( fileName != null )
				if ( fStart )
					System.Diagnostics.Process.Start( fileName );
			return	fileName;
		}

		private static string WriteToCSV( DataGrid dg )
		{
			SaveFileDialog saveFileDialog = new SaveFileDialog();
			saveFileDialog.DefaultExt = "CSV";
			saveFileDialog.Filter = "CSV ファイル (*.CSV)|*.CSV|すべてのファイル (*.*)|*.*";
			saveFileDialog.FilterIndex = 1;
			if ( saveFileDialog.ShowDialog() != DialogResult.OK )
				return	null;

			// Pending window messages are processed before writing begins.
			Application.DoEvents();
			string fileName = saveFileDialog.FileName;

			WriteToCSV( fileName, dg );

			return	fileName;
		}

		private static void WriteToCSV( string fileName, DataGrid dg )
		{
			// Overwrites any existing file, using the system's default ANSI encoding.
			System.IO.StreamWriter stm = new System.IO.StreamWriter( fileName, false, System.Text.Encoding.Default );
			CSVWriter writer = new CSVWriter();
			writer.Write( stm, dg, false );
			stm.Close();
		}

		/// <summary>
		/// Tab-separated, with header, holding only the selected rows and the current row.
		/// </summary>
		public static void CopyToClipboard( DataGrid dg )
		{
			System.IO.StringWriter stm = new System.IO.StringWriter();
			CSVWriter writer = new CSVWriter();
			writer.Separator = "\t";
			writer.Write( stm, dg, true );
			stm.Close();
			Clipboard.SetDataObject( stm.ToString() );
		}

		public	string		Separator = ",";

		/// <summary>
		/// Writes nothing when the grid, its DataView, the table style named after the table or its
		/// column styles are absent.
		/// </summary>
		private void Write( System.IO.TextWriter stm, DataGrid dg, bool selectedRowsOnly )
		{
			if ( dg == null )
				return;
			DataView dataView = (DataView)dg.DataSource;
			if ( dataView == null )
				return;
			DataColumnCollection columns = dataView.Table.Columns;
			DataGridTableStyle tableStyle = dg.TableStyles[dataView.Table.TableName];
			if ( tableStyle == null )
				return;
			GridColumnStylesCollection columnStyles = tableStyle.GridColumnStyles;
			if ( columnStyles == null )
				return;

			WriteHeader( stm, columnStyles );
			// A field holding one of these characters is quoted, with its quotes doubled.
			char[] quotedChars = ( Separator + "\"\r\n" ).ToCharArray();

			// The position in the view, the number IsSelected and CurrentCell.RowNumber are
			// compared against.
			int rowIndex = -1;
			DataGridCell current = dg.CurrentCell;
			int currentRow = current.RowNumber;

			foreach ( DataRowView rowView in dataView )
			{
				rowIndex++;
				if ( selectedRowsOnly )
				{
					if ( !dg.IsSelected(rowIndex) && rowIndex != currentRow )
						continue;
				}
				StringBuilder str = new StringBuilder();
				DataRow row = rowView.Row;
				foreach ( DataGridColumnStyle col in columnStyles )
				{
					DataColumn column = columns[col.MappingName];
					object obj = row[column];

					// Every field gets a leading separator and the first is cut when the line is
					// written: 10 and a,b become ",10,\"a,b\"" and then 10,"a,b".
					str.Append( Separator );
					string text;
					// Nulls use the column's NullText; dates are written as yyyy/M/d in
					// frmMain.CultureInfoForDate.
					if ( Convert.IsDBNull(obj) )
						text = col.NullText;
					else if ( obj.GetType() == typeof(DateTime) )
						text = ((DateTime)obj).ToString("yyyy/M/d", frmMain.CultureInfoForDate);
					else
						text = obj.ToString();
					if ( text.IndexOfAny( quotedChars ) >= 0 )
						text = "\"" + text.Replace( "\"", "\"\"" ) + "\"";
					str.Append( text );
				}
				stm.WriteLine( str.ToString( 1, str.Length - 1 ) );
			}
		}

		/// <summary>
		/// Header text is written as is, without the quoting used for data fields.
		/// </summary>
		private void WriteHeader( System.IO.TextWriter stm, GridColumnStylesCollection columnStyles )
		{
			StringBuilder str = new StringBuilder();
			foreach ( DataGridColumnStyle col in columnStyles )
			{
				string name = col.HeaderText;
				str.Append( Separator + name );
			}
			stm.WriteLine( str.ToString( 1, str.Length - 1 ) );
		}
	}
}
