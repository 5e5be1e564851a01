/*
 * Wraps each row of the user's Account table as an Account that owns its browser for fetching
 * statements, its sorted and filtered trade views, and the rules used when imported trades arrive.
 * Accounts holds the list for a User: Refresh rebuilds it from the table, and each Account
 * constructor appends itself to User.Accounts. An import calls BeginImport on the accounts before
 * fetching, and MakeRecord then adds each parsed trade, checking its date against the window
 * BeginImport fixed. For display, a collapsed table merges matching same-day trades and is rebuilt
 * when the trade table changes.
 */
using System;
using System.Diagnostics;
using System.Data;
using System.Windows.Forms;
using GlueWLib;

namespace FinBook
{
	/// <summary>
	/// Account の概要の説明です。
	/// </summary>
	public class Account
	{
		public readonly User	User;
		/// <summary>
		/// When true, DefaultView returns the merged view from CollapsedTable; OnDataRowChanged
		/// also reads it to decide whether to keep the merged table.
		/// </summary>
		public bool				Collapse;

		internal UserData.AccountRow _accountRow;

		private DataView		_view;
		private UserData.TradeDataTable _CollapsedTable;
		/// <summary>
		/// Kept in a field so the same delegate instance can be attached to, and later removed
		/// from, the trade table's RowChanged event.
		/// </summary>
		private DataRowChangeEventHandler
								DataRowChangeEventHandler;

		public delegate void AccountEvent( Account account );


		internal Account( User user, UserData.AccountRow row )
		{
			User = user;
			_accountRow = row;

#pragma warning disable 612
			// Moves data from a linked Action row into this account row: TypeName becomes
			// ActionID, AccountID fills a null or blank AccountID, and the action row is then
			// deleted.
			UserData.ActionRow action = row.ActionRow;
			if ( action != null )
			{
				row.ActionID = action.TypeName;
				if ( row.IsAccountIDNull() ||
					 row.AccountID.Trim().Length == 0 )
					row.AccountID = action.AccountID;
				action.Delete();
			}
#pragma warning restore 612

			// Registration is a side effect of construction; Accounts.Refresh and FindOrCreate
			// keep no other reference to the new object.
			User.Accounts.Add( this );

			// Newest first, deletes only, and limited by RowFilter to this account's trades.
			_view = CreateDataView( false, false );
			SetInitialState( _view, true );
			DataRowChangeEventHandler = new DataRowChangeEventHandler(OnDataRowChanged);
		}

		private Actions	Actions { get { return User.Actions; } }

		/// <summary>
		/// NewAccountRow runs before the chained constructor, so the row is already in the Account
		/// table when this object registers itself.
		/// </summary>
		internal Account( User user, WebBrowser wb )
		: this( user, NewAccountRow( user, wb ) )
		{
			// Keeping the browser lets GetStatements reuse it instead of creating one from
			// Actions.
			WebBrowser = wb;
			_accountRow.AccountID = wb.AccountID;
		}

		private static UserData.AccountRow NewAccountRow( User user, WebBrowser wb )
		{
			UserData.AccountDataTable dat = user.DataSet.Account;
			string name = wb.DisplayName;
			// Only a name already held by another account goes through User.UniqueName; a free
			// name is used as is.
			if ( user.Accounts.IndexOf(name) >= 0 )
				name = User.UniqueName( dat, dat.NameColumn, name + " {0}");

			UserData.AccountRow row = dat.NewAccountRow();
			row.Name = name;
			row.ActionID = wb.ActionID;
			row.AccountID = wb.AccountID;
			row.Exported = DateTime.MinValue;
			row.IsTrial = GlueWLib.Register.IsNotRegistered();
			dat.Rows.Add( row );
			return	row;
		}

		public void DisposeWebBrowser()
		{
			if ( WebBrowser == null )
				return;

			WebBrowser.Dispose();
			WebBrowser = null;
		}

		public int idAccount		{ get { return _accountRow.ID; } }

		public string Name
		{
			get { return _accountRow.Name; }
			set { _accountRow.Name = value; }
		}

		public string ActionID		{ get { return _accountRow.ActionID; } }
		public string AccountID		{ get { return _accountRow.AccountID; } }
		public DateTime LastExported
		{
			get {
				return (_accountRow.IsExportedNull() ? DateTime.MinValue
												  : _accountRow.Exported);
			}
			set
			{
				_accountRow.Exported = value;
			}
		}

		public bool IsTrial
		{
			get { return (_accountRow.IsIsTrialNull() ? false
									: _accountRow.IsTrial); }
			set { _accountRow.IsTrial = value; }
		}


		/// <summary>
		/// Creates the browser on first use from the Action whose id equals ActionID; if Actions
		/// has none, a message box naming the ActionID is shown and nothing is fetched.
		/// </summary>
		public void GetStatements()
		{
			if ( WebBrowser == null )
			{
				Action action = Actions[ActionID];
				if ( action == null )
				{
					MessageBox.Show(User.OwnerWindow,
						String.Format(
							"{0} の構成ファイルが一時的に利用できなくなっています。" +
							"\n\n" +
							"準備ができたら、自動的に利用できるようになります。",
							ActionID),
						Application2.Title
					);
					return;
				}
				WebBrowser = action.CreateWebBrowser();
				WebBrowser.AccountID = AccountID;
			}
			WebBrowser.GetStatements();
		}

		private WebBrowser WebBrowser;

		public bool IsRunning
		{
			get { return(WebBrowser != null && WebBrowser.IsRunning); }
		}

		public void AbortAndLogout()
		{
			if ( WebBrowser != null )
				WebBrowser.AbortAndLogout();
		}

		public void Logout()
		{
			if ( WebBrowser != null )
				WebBrowser.Logout();
		}

		public void Clear()
		{
			// Deletes every trade row linked to this account through the AccountTrade relation.
			foreach ( DataRow r in _accountRow.GetChildRows(User.DataSet.Relations["AccountTrade"]) )
				r.Delete();
		}

		public string RowFilter
		{
			// With ID 7 the filter is "[idAccount]=7", so views on the trade table show only this
			// account's rows.
			get{ return "[idAccount]=" + idAccount; }
		}

		public static string GetSort( bool fAscending )
		{
			return fAscending	? "[Date], [ID]"
								: "[Date] DESC, [ID] DESC";
		}

		public DataView DefaultView
		{
			get { return GetDefaultView(Collapse); }
		}

		private DataView GetDefaultView( bool fCollapse )
		{
			return fCollapse ? CollapsedTable.DefaultView : _view;
		}

		private UserData.TradeDataTable GetDataTable( bool fCollapse )
		{
			UserData.TradeDataTable t = fCollapse ? CollapsedTable
											: User.DataSet.Trade;
			return	t;
		}

		public DataView CreateDataView( bool fCollapse, bool fAscending )
		{
			DataView view = new DataView( GetDataTable(fCollapse) );
			view.RowFilter = RowFilter;
			view.Sort = GetSort(fAscending);
			return	view;
		}

		private void SetInitialState( DataView view, bool fAllowDelete )
		{
			// The merged table's view gets deletes turned off; the base view allows them.
			view.AllowDelete = fAllowDelete;
			view.AllowEdit = false;
			view.AllowNew = false;
			view.Sort = GetSort(false);
		}


		// 記帳時に使うメソッドと変数

		private DateTime _dtMaxBeforeImport;
		/// <summary>
		/// Latest date an unregistered copy may import; MaxValue means no limit.
		/// </summary>
		private DateTime _dtMaxToImport;
		private DateTime _dtLastImport;		// ある日付部分のみ１つ記帳するためのダミー

		/// <summary>
		/// Must run before a batch of MakeRecord calls, which compare each trade date with the
		/// window captured here.
		/// </summary>
		public void BeginImport()
		{
			using ( DataView view = CreateDataView(false, false) )
			{
				int count = view.Count;
				_dtMaxToImport = DateTime.MaxValue;
				if ( count == 0 )
				{
					_dtMaxBeforeImport = DateTime.MinValue;
				}
				else
				{
					// The view is sorted newest first, so row 0 holds the newest date and row
					// count-1 the oldest.
					_dtMaxBeforeImport = (DateTime)view[0]["Date"];
					// If the oldest stored trade is day D, an unregistered copy may import only up
					// to D+30; an empty account keeps MaxValue.
					if ( Register.IsNotRegistered() )
						_dtMaxToImport = ((DateTime)view[count-1]["Date"]).AddDays(30);
				}
				_dtLastImport = DateTime.MinValue;
			}
		}

		/// <summary>
		/// Returns true when the parsed values in vars become a new trade row, false when the trade
		/// is skipped, refused or fails.
		/// </summary>
		public bool MakeRecord( Variables vars )
		{
			User user = User;
			UserData dat = user.DataSet;
			UserData.TradeDataTable tradeTable = dat.Trade;
			try
			{
				//銘柄名は Security テーブルに入れるのでここで取り出す。
				string name = vars.GetStringAndRemove("SecName");
				// Removed before the column loop, so these keys never match a trade column by
				// name.
				int typeid = vars.GetIntAndRemove("TradeType");

				UserData.TradeRow newrow = tradeTable.NewTradeRow();

				// Columns of other types that appear in vars have their values removed without
				// being stored.
				foreach ( DataColumn col in tradeTable.Columns )
				{
					string name2 = col.ColumnName;
					if ( vars.ContainsKey(name2) )
					{
						Type t = col.DataType;
						if ( t == typeof(DateTime) )
						{
							newrow[col] = vars.GetDateTime(name2);
						}
						else if ( t == typeof(int) )
						{
							newrow[col] = vars.GetInt(name2);
						}
						else if ( t == typeof(string) )
						{
							newrow[col] = vars.GetString(name2);
						}
						vars.Remove(name2);
					}
					else if ( !col.AutoIncrement && col.Expression.Length == 0 )
					{
						newrow[col] = Convert.DBNull;
					}
				}

				DateTime dt = newrow.Date;
				// A trade dated on or before the newest stored date, the same day included, is
				// skipped, so a statement fetched twice adds nothing.
				if ( dt <= _dtMaxBeforeImport )		// Account にそれ以降の明細があれば
				{
					Trace.WriteLine( "Account.MakeRecord: Trade for " + newrow.Date + " already exists" );
					return	false;
				}

				if ( Register.IsNotRegistered() )
				{
					if ( _dtMaxToImport < dt )
					{
						Register.NotRegisteredError(
							"30 日分以上の明細が記録されているため、\n" +
				  			"体験版ではこれ以上記帳することはできません。"
						);
						return	false;
					}
					// The first accepted date fixes the day for this run, and any later trade with
					// another date stops it, so an unregistered copy records one day per run.
					if ( _dtLastImport == DateTime.MinValue )
					{
						_dtLastImport = dt;
					}
					else if ( _dtLastImport != dt )
					{
						Register.NotRegisteredError(
							"体験版で一度に記帳できる明細は 1 日分だけです。\n" +
							"1 日分を超える明細があったため、停止します。"
						);
						return	false;
					}
				}

				// Reached only after the date checks pass, so AddSecurity is never called for a
				// refused trade.
				newrow.AccountRow = _accountRow;
				newrow.SecurityRow = user.AddSecurity( newrow.Symbol, name );
				newrow.TradeTypeRow = user.GetTradeType(typeid);

				FixAmount(newrow);

				tradeTable.AddTradeRow( newrow );
			}
			catch ( Exception e )
			{
				// Any failure, such as a malformed value in vars, is logged and turned into false
				// instead of propagating.
				Trace.WriteLine( "Account.MakeRecord: Exception " + e.Message + e.StackTrace );
				return	false;
			}
			return	true;
		}

		private static readonly string[] FeeColumns =
			new string[]{ "Commission", "Tax", "Withholding", "Other" };

		/// <summary>
		/// Amount is -(Quantity × Price) minus each non-null fee; quantity 100 at 500 with
		/// commission 1000 and tax 50 gives -51050, and a null quantity or price leaves only the
		/// fees.
		/// </summary>
		internal static void FixAmount( UserData.TradeRow row )
		{
			int amt = 0;
			if ( !row.IsQuantityNull() && !row.IsPriceNull() )
				amt = -row.Quantity * row.Price;
			foreach ( string feeName in FeeColumns )
			{
				if ( !row.IsNull(feeName) )
					amt -= (int)row[feeName];
			}
			if ( row.IsAmountNull() || row.Amount != amt )
				row.Amount = amt;
		}

		/// <summary>
		/// Cost 400, quantity -100 and quote commission 300 give |40000 + 300| = 40300; a null Cost
		/// returns 0 whatever the other columns hold.
		/// </summary>
		internal static long GetCost( UserData.TradeRow row )
		{
			if ( row.IsCostNull() )
				return	0;

			long c = row.Cost;
			c = c * (-row.Quantity);
			if ( !row.IsQuoteCommissionNull() )
				c += row.QuoteCommission;
			if ( !row.IsQuoteTaxNull() )
				c += row.QuoteTax;

			return	Math.Abs(c);
		}


		#region まとめて表示

		private UserData.TradeDataTable CollapsedTable
		{
			get
			{
				if ( _CollapsedTable == null )
					RefreshCollapsedTable();
				return	_CollapsedTable;
			}
		}

		/// <summary>
		/// Copies this account's trades, newest first, folding each run of consecutive rows with
		/// equal date, symbol, type, price and cost and same-sign quantities into one row.
		/// </summary>
		private UserData.TradeDataTable RefreshCollapsedTable()
		{
			UserData.TradeDataTable t = _CollapsedTable;
			if ( t == null )
			{
				// On first build the new table's view is made read-only and the handler starts
				// tracking trade table changes.
				t = _CollapsedTable = new UserData.TradeDataTable();
				SetInitialState( t.DefaultView, false );
				User.DataSet.Trade.RowChanged += DataRowChangeEventHandler;
			}
			else
				t.Clear();

			using ( DataView view = CreateDataView(false, false) )
			{
				UserData.TradeRow prev = null;
				foreach ( DataRowView rowview in view )
				{
					UserData.TradeRow row = (UserData.TradeRow)rowview.Row;
					// Rows are compared with the merged row so far, so three buys of 100 end as
					// one row of 300; a zero quantity never matches.
					if ( prev != null && row.Date == prev.Date
						&& row.Symbol == prev.Symbol
						&& row.TradeType == prev.TradeType
						&& IsEqual( row, prev, "Price" )
						&& row.Quantity * prev.Quantity > 0
						&& IsEqual( row, prev, "Cost" ) )
					{
						AddColumn( prev, row, _columnsToMerge );
						FixAmount( prev );
					}
					else
					{
						prev = t.NewTradeRow();
						foreach ( DataColumn col in t.Columns )
						{
							if ( !col.AutoIncrement )
								prev[col] = row[col.ColumnName];
						}
						t.AddTradeRow( prev );
					}
				}
			}

			return	t;
		}

		/// <summary>
		/// Both null counts as equal, one null as different; otherwise the values are compared as
		/// int.
		/// </summary>
		private static bool IsEqual( DataRow row1, DataRow row2, string columnName )
		{
			bool n1 = row1.IsNull(columnName);
			bool n2 = row2.IsNull(columnName);
			if ( n1 )
				if ( n2 )
					return	true;
			return n1 == n2 && (int)row1[columnName] == (int)row2[columnName];
		}

		private static string[] _columnsToMerge = new string[]{
			"Quantity", "Commission", "Tax", "Other", "Withholding",
			"QuoteCommission", "QuoteTax", "CashBalance"
		};

		private static void AddColumn( DataRow row1, DataRow row2, string[] columns )
		{
			foreach ( string c in columns )
			{
				AddColumn( row1, row2, c );
			}
		}

		/// <summary>
		/// A null in row2 leaves row1 unchanged; a null in row1 counts as 0.
		/// </summary>
		private static void AddColumn( DataRow row1, DataRow row2, string column )
		{
			if ( row2.IsNull(column) )
				return;
			else
				row1[column] = (int)row2[column]
							+ (row1.IsNull(column) ? 0 : (int)row1[column]);
		}

		/// <summary>
		/// The handler sits on the whole trade table, so changes to other accounts' rows rebuild
		/// this table too.
		/// </summary>
		private void OnDataRowChanged( object sender, DataRowChangeEventArgs e )
		{
			switch ( e.Action )
			{
			case DataRowAction.Nothing:
			case DataRowAction.Commit:
				return;
			}
			if ( _CollapsedTable == null )
				return;

			// With merging off, the table is disposed and the handler detached, and
			// RefreshCollapsedTable then builds a new table and attaches it again.
			if ( !Collapse )
			{
				((System.ComponentModel.IComponent)_CollapsedTable).Dispose();
				_CollapsedTable = null;
				User.DataSet.Trade.RowChanged -= DataRowChangeEventHandler;
			}
			RefreshCollapsedTable();
		}

		#endregion
	}



	/// <summary>
	/// 複数の Account のコレクション
	/// </summary>
	public class Accounts : System.Collections.IEnumerable
	{
		private readonly User		User;
		/// <summary>
		/// Raised by Refresh with the first account or null, and by FindOrCreate with the account
		/// it created.
		/// </summary>
		public Account.AccountEvent	AccountsChanged;

		private readonly System.Collections.ArrayList _accounts =
							new System.Collections.ArrayList();

		public Accounts( User user )
		{
			User = user;
		}

		internal void Refresh()
		{
			DisposeWebBrowsers();
			_accounts.Clear();
			UserData.AccountDataTable dat = User.DataSet.Account;
			int count = dat.Rows.Count;
			for ( int i = 0; i < count; i++ )
				new Account( User, (UserData.AccountRow)dat.Rows[i] );
			if ( AccountsChanged != null )
				AccountsChanged((_accounts.Count > 0 ? this[0] : null));
		}

		public int		Count	{ get { return _accounts.Count; } }

		public System.Collections.IEnumerator GetEnumerator()
		{
			return _accounts.GetEnumerator();
		}

		public Account this[int i]
		{
			get { return (Account) _accounts[i]; }
		}

		private Account	this[WebBrowser wb]
		{
			get {
				string actionID = wb.ActionID;
				string accountID = wb.AccountID;
				foreach ( Account a in _accounts )
					if ( a.ActionID == actionID && a.AccountID == accountID )
						return	a;
				return	null;
			}
		}

		public int IndexOf( string name )
		{
			int count = _accounts.Count;
			for ( int i = 0; i < count; i++ )
				if ( this[i].Name == name )
					return i;
			return -1;
		}

		internal void Add( Account account )
		{
			_accounts.Add( account );
		}

		/// <summary>
		/// A new account gets BeginImport at once, so with no stored trades it accepts every date.
		/// </summary>
		public Account FindOrCreate( WebBrowser wb )
		{
			Account account = this[wb];
			if ( account != null )
				return account;

			account = new Account( User, wb );
			AccountsChanged(account);
			account.BeginImport();

			return account;
		}

		private void BeginImport()
		{
			foreach ( Account account in this )
				account.BeginImport();
		}

		/// <summary>
		/// A null from ChooseAction leaves everything unchanged; the new browser belongs to this
		/// collection, not to any Account, and replaces the earlier one.
		/// </summary>
		public void NewAccount()
		{
			Action action = FinBook.NewAccount.ChooseAction(User);
			if ( action == null )
				return;

			if ( WebBrowser != null )
				WebBrowser.Dispose();

			WebBrowser = action.CreateWebBrowser();

			this.BeginImport();
			WebBrowser.GetStatements();
		}

		private WebBrowser WebBrowser;

		public bool IsRunning
		{
			get
			{
				if ( WebBrowser != null && WebBrowser.IsRunning )
					return true;
				foreach ( Account account in this )
					if ( account.IsRunning )
						return true;
				return false;
			}
		}

		public void DisposeWebBrowsers()
		{
			if ( WebBrowser != null )
			{
				WebBrowser.Dispose();
				WebBrowser = null;
			}

			foreach ( Account account in this )
				account.DisposeWebBrowser();
		}

		public void GetStatements()
		{
			// All windows are fixed first, so each reflects only rows stored before this run.
			BeginImport();

			foreach ( Account account in this )
				account.GetStatements();
		}

		public void AbortAndLogout()
		{
			if ( WebBrowser != null )
				WebBrowser.AbortAndLogout();

			foreach ( Account account in this )
				account.AbortAndLogout();
		}

		public void Logout()
		{
			if ( WebBrowser != null )
				WebBrowser.Logout();

			foreach ( Account account in this )
				account.Logout();
		}
	}
}
