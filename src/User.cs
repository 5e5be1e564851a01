/*
 * Keeps one open bookkeeping document and a registry-backed list of recently used files. The
 * document is a UserData dataset that is read from and written to XML, with an Accounts and an
 * Actions object attached to it. _Load is the path for every open. It closes the current document,
 * which may prompt to save, and replaces the dataset. It then reads the file and ensures the
 * trade-type rows exist. Next it attaches calculated columns and refreshes Accounts and Actions.
 * Last, it accepts changes so a freshly opened document counts as unmodified.
 */
namespace FinBook {
	using System;
	using System.ComponentModel;
	using System.Data;
	using System.Windows.Forms;
	using System.Diagnostics;
	using Trace = System.Diagnostics.Trace;
	using System.Threading;
	using CPath = System.IO.Path;
	using System.Collections;
	using Microsoft.Win32;
	using ApplicationData = System.Environment.SpecialFolder;
	using GlueWLib;
	using Application2 = GlueWLib.Application2;

		public class User {
			/// <summary>
			/// Accounts and Actions are built before any load because _Load refreshes them. LoadMRU
			/// runs first because the fallback opens PathMRU[0] when no path is given.
			/// </summary>
			public User(Form OwnerWindow, string path) {
				this.OwnerWindow = OwnerWindow;

				Accounts = new Accounts(this);
				Actions = new Actions(this);

				LoadMRU();
				if (path != null) {
					Load(path);
				} else if (PathMRU.Count > 0) {
					Load((string)PathMRU[0]);
				} else {
					NewFile();
				}
			}

		/// <summary>
		/// Caps the list at registry values MRU0 to MRU3.
		/// </summary>
		private const int MRUMax = 4;

		private UserData _data;
		private DataView _dvSecurity;

		private string _path;
		public readonly Accounts Accounts;
		public readonly Actions Actions;
		public readonly Form OwnerWindow;
		public readonly ArrayList PathMRU = new ArrayList();

		/// <summary>
		/// A column with an Expression is computed. Hidden mapping keeps it out of the XML that
		/// WriteXml produces.
		/// </summary>
		private static void SetCalculatedColumn(DataColumn column, string expression) {
			column.Expression = expression;
			column.ColumnMapping = MappingType.Hidden;
		}

		/// <summary>
		/// This must run on each new dataset, since _Load creates a fresh UserData every time.
		/// BuyOrSell takes the first label when Quantity is zero or positive.
		/// </summary>
		private void SetCalculatedColumns() {
			UserData data = _data;
			SetCalculatedColumn(data.Trade.Columns["SecName"], "Parent(SecurityTrade).Name");
			SetCalculatedColumn(data.Trade.Columns["TradeTypeName"], "Parent(TradeTypeTrade).TypeName");
			SetCalculatedColumn(data.Trade.Columns["BuyOrSell"], "IIF(Quantity >= 0, '買付', '売付')");
		}

		/// <summary>
		/// Each value's number is its index in TradeTypes and the ID stored in the TradeType table,
		/// so Cash is 0 and CashToMargin is 4.
		/// </summary>
		public enum TradeType {
			Cash,
			MarginNew,
			MarginReturn,
			MarginToCash,
			CashToMargin,
		}

		public static string[] TradeTypes = {
			"現物",
			"信用新規",
			"信用返済",
			"信用現引",
			"信用現渡",
		};

		public string Path {
			get { return _path; }
		}

		public UserData DataSet {
			get { return _data; }
		}

		public bool HasChanges() {
			return (_data != null && _data.HasChanges());
		}

		/// <summary>
		/// Gives each TradeTypes entry a row whose ID is its index. Missing rows are added and
		/// differing names are overwritten, so the third entry ends up as ID 2.
		/// </summary>
		private void SetupRequiredTables() {
			UserData data = _data;
			int tradeType = 0;
			foreach (string typeName in TradeTypes) {
				UserData.TradeTypeRow row = data.TradeType.FindByID(tradeType);
				if (row == null)
					data.TradeType.AddTradeTypeRow(tradeType, typeName);
				else if (row.TypeName != typeName)
					row.TypeName = typeName;
				++tradeType;
			}
		}

		/// <summary>
		/// Returns true when the user cancels the save prompt. On a read failure it shows a
		/// message, clears _path and returns false, but the dataset is still set up and refreshed.
		/// </summary>
		private bool _Load(string fileName, CancelEventArgs cancel) {
			bool okay = true;
			Close(cancel);
			if (cancel != null && cancel.Cancel) return true;

			BusyState.Begin("ファイルを読み込んでいます...");
			if (_data != null) _data.Dispose();
			_data = new UserData();
			// Rows cannot be added or deleted through this view.
			_dvSecurity = new DataView(_data.Security);
			_dvSecurity.AllowNew = false;
			_dvSecurity.AllowDelete = false;

			_path = fileName;
			if (fileName != null) {
				try {
					_data.ReadXml(fileName);
					SaveMRU(fileName);
				} catch (Exception) {
					MessageBox.Show(String.Format("ファイル {0} を読み込めませんでした。", fileName));
					_path = null;
					okay = false;
				}
			}
			SetupRequiredTables();
			SetCalculatedColumns();
			Accounts.Refresh();
			Actions.Refresh();
			// Without this, the trade-type rows just added would make HasChanges true and trigger
			// a save prompt on the next close.
			_data.AcceptChanges();
			BusyState.End();
			return okay;
		}

		public void NewFile() {
			CancelEventArgs e = new CancelEventArgs();
			_Load(null, e);
		}

		public bool Load(string fileName) {
			CancelEventArgs e = new CancelEventArgs();
			return _Load(fileName, e);
		}

		public void Save() {
			if (_path != null)
				Save(_path);
			else
				SaveAs();
		}

		public void SaveAs() {
			SaveFileDialog dlg = new SaveFileDialog();
			dlg.DefaultExt = "fbk";
			dlg.Filter = "通帳ファイル (*.fbk)|*.fbk|すべてのファイル (*.*)|*.*";
			if (dlg.ShowDialog() != DialogResult.OK)
				return;
			Save(dlg.FileName);
		}

		/// <summary>
		/// Accepting changes after the write clears the modified state, so Close will not prompt
		/// again.
		/// </summary>
		public void Save(string fileName) {
			_data.WriteXml(fileName);
			_data.AcceptChanges();
			_path = fileName;
			SaveMRU(fileName);
		}

		public void Close() {
			Close(null);
		}

		/// <summary>
		/// A null e gives only Yes and No in the prompt. With e, Cancel sets e.Cancel and returns
		/// before the logout wait, although AbortAndLogout has already been called.
		/// </summary>
		public void Close(CancelEventArgs e) {
			if (_data == null)
				return;

			Accounts.AbortAndLogout();
			if (HasChanges()) {
				MessageBoxButtons buttons = (e == null) ? MessageBoxButtons.YesNo : MessageBoxButtons.YesNoCancel;
				DialogResult answer = MessageBox.Show(OwnerWindow, "ファイルは変更されています。保存しますか?", Application2.Title, buttons, MessageBoxIcon.Warning);
				if (answer == DialogResult.Cancel) {
					e.Cancel = true;
					return;
				} else if (answer == DialogResult.Yes)
					Save();
			}
			// Polls every 500 ms and pumps window messages so the UI keeps responding while
			// Accounts is still running.
			while (Accounts.IsRunning) {
				Trace.WriteLine("Waiting to logout...");
				Application.DoEvents();
				Thread.Sleep(500);
			}
			if (Accounts != null && Accounts.AccountsChanged != null)
				Accounts.AccountsChanged(null);
		}

		/// <summary>
		/// Reading stops at the first missing value, so a gap drops every later entry.
		/// </summary>
		private void LoadMRU() {
			PathMRU.Clear();
			RegistryKey rk = Application2.UserAppDataRegistry;
			for (int cnt = 0; cnt < MRUMax; cnt++) {
				object value = rk.GetValue("MRU" + cnt);
				if (value == null) return;
				PathMRU.Add(value);
			}
		}

		/// <summary>
		/// When fileName is already first, nothing is written. Otherwise it moves or inserts the
		/// name at the front. For example, [a,b,c,d] with c becomes [c,a,b,d]. A new e gives
		/// [e,a,b,c,d], which is trimmed to [e,a,b,c].
		/// </summary>
		private void SaveMRU(string fileName) {
			if (PathMRU.Count == 0 || PathMRU[0].ToString() != fileName) {
				int oldIndex = PathMRU.IndexOf(fileName);
				if (oldIndex > 0) PathMRU.RemoveAt(oldIndex);
				// The list is trimmed to MRUMax, the entries SaveMRU writes and LoadMRU reads back.
				PathMRU.Insert(0, fileName);
				if (PathMRU.Count > MRUMax) PathMRU.RemoveAt(MRUMax);
				SaveMRU();
			}
		}

		/// <summary>
		/// Slots beyond the current count are deleted. The false argument suppresses an error when
		/// a slot is already absent.
		/// </summary>
		private void SaveMRU() {
			RegistryKey rk = Application2.UserAppDataRegistry;
			int cnt;
			for (cnt = 0; cnt < PathMRU.Count; cnt++)
				rk.SetValue("MRU" + cnt, PathMRU[cnt].ToString());
			for (; cnt < MRUMax; cnt++)
				rk.DeleteValue("MRU" + cnt, false);
		}

		/// <summary>
		/// Returns one more than the largest value in col, or 1 for an empty table. For example,
		/// IDs 3 and 7 give 8. Each value must be an int.
		/// </summary>
		internal static int UniqueID(DataTable tbl, DataColumn col) {
			string titleColumn = col.ColumnName;
			int id = 1;
			foreach (DataRow row in tbl.Rows) {
				int cur = (int)row[col];
				if (id <= cur) {
					id = cur + 1;
				}
			}
			return id;
		}

		internal static int UniqueID(DataTable tbl, string columnName) {
			return UniqueID(tbl, tbl.Columns[columnName]);
		}

		/// <summary>
		/// Tries format with 1, 2 and so on, and returns the first result not present in col. If
		/// "Acct 1" exists, "Acct {0}" yields "Acct 2".
		/// </summary>
		internal static string UniqueName(DataTable tbl, DataColumn col, string format) {
			for (int cnt = 1; ; ++cnt) {
				string name = String.Format(format, cnt);
				bool okay = true;
				foreach (DataRow row in tbl.Rows) {
					if (name == (string)row[col]) {
						okay = false;
						break;
					}
				}
				if (okay) return name; 
			}
		}
		internal static string UniqueName(DataTable tbl, string columnName, string format) {
			return UniqueName(tbl, tbl.Columns[columnName], format);
		}

		public DataView SecurityDataView {
			get { return _dvSecurity; }
		}

		internal UserData.SecurityRow GetSecurityRow(string symbol) {
			UserData.SecurityDataTable tbl = _data.Security;
			return tbl.FindBySymbol(symbol);
		}

		/// <summary>
		/// An existing symbol returns its row unchanged, and the name argument is ignored.
		/// </summary>
		internal UserData.SecurityRow AddSecurity(string symbol, string name) {
			UserData.SecurityRow row = GetSecurityRow(symbol);
			if (row == null)
				row = _data.Security.AddSecurityRow(symbol, name);
			return row;
		}

		/// <summary>
		/// Returns null when no row has that ID.
		/// </summary>
		internal UserData.TradeTypeRow GetTradeType(int tradeType) {
			UserData.TradeTypeRow row = _data.TradeType.FindByID((int)tradeType);
			return row;
		}
	}
}
