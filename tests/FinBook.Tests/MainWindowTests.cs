/*
 * Drives the main window as a user would: each test writes a small ledger with Ledger, loads it
 * into the window's private User, clicks menu items, then reads the bound DataView, the status bar
 * and the dialog texts Modals records. Private members are reached by name through Reach. Menu
 * popup handlers are called before check marks or menu texts are read, as opening the menu would
 * call them. _answer is reassigned before a click to choose how the next dialog is answered.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using GlueWLib;
using Xunit;

namespace FinBook.Tests
{
	/// <summary>The main window's jobs, driven through its menus on a small ledger.</summary>
	public class MainWindowTests : IDisposable
	{
		private static readonly DateTime Day = new DateTime(2026, 4, 6);
		/// <summary>
		/// Read through a lambda at each dialog, so a test can reassign it between clicks and the
		/// next dialog gets the new answer.
		/// </summary>
		private Func<Form, DialogResult> _answer = f => DialogResult.OK;
		private readonly Modals _modals;
		private readonly frmMain _main;

		public MainWindowTests()
		{
			_modals = new Modals(f => _answer(f));
			_main = new frmMain();	// the test host's own argument is refused as a ledger
			_main.Show();
			// Dialogs shown while the window opens are dropped, so Texts[0] in a test is the first
			// dialog that test caused.
			_modals.Texts.Clear();
		}

		public void Dispose()
		{
			_main.Dispose();
			_modals.Dispose();
		}

		private void Open(Ledger ledger)
		{
			// The file goes into the window's own User, the object its menus act on.
			Reach.Get<User>(_main, "_user").Load(ledger.Save());
		}

		private DataGrid Grid { get { return Reach.Get<DataGrid>(_main, "dataGrid"); } }
		private DataView View { get { return (DataView)Grid.DataSource; } }
		private string Status { get { return Reach.Get<StatusBar>(_main, "_statusBar").Text; } }

		private MenuItem Menu(string name)
		{
			return Reach.Get<MenuItem>(_main, name);
		}

		private void Popup(string menu)
		{
			Reach.Call(_main, "OnMenuPopup" + menu, Menu("menuItem" + menu), EventArgs.Empty);
		}

		/// <summary>
		/// Values come in the view's current filter and sort order, so equality checks also check
		/// order.
		/// </summary>
		private List<object> Column(string name)
		{
			List<object> values = new List<object>();
			foreach (DataRowView row in View)
				values.Add(row[name]);
			return values;
		}

		/// <summary>A press and release on the column's header, through the grid's own mouse events.</summary>
		private void ClickHeader(int column)
		{
			// A point 5 pixels above row 0's cell lies in the column header, and 5 pixels right of
			// the cell's left edge keeps it inside the column.
			Rectangle cell = Grid.GetCellBounds(0, column);
			MouseEventArgs args = new MouseEventArgs(MouseButtons.Left, 1, cell.X + 5, cell.Y - 5, 0);
			// Both halves of a click go straight to the protected handlers, since no mouse is
			// involved.
			Reach.Call(Grid, "OnMouseDown", args);
			Reach.Call(Grid, "OnMouseUp", args);
		}

		[Fact]
		public void PeriodsKeepTheirRows()
		{
			DateTime today = DateTime.Today;
			// today.AddDays(1 - today.Day) is the first of this month, and one day less is the
			// last of the previous one: on the 15th, AddDays(-14) then AddDays(-1).
			DateTime lastMonthEnd = today.AddDays(1 - today.Day).AddDays(-1);
			DateTime old = today.AddDays(-70);
			DateTime lastYear = new DateTime(today.Year - 1, 1, 1);
			Open(new Ledger().Add(today, "7203", 0, 100, 1000).Add(lastMonthEnd, "7203", 0, 100, 1000)
				.Add(old, "7203", 0, 100, 1000).Add(lastYear, "7203", 0, 100, 1000));
			Assert.Equal(4, View.Count);

			Menu("menuItemPeriod1").PerformClick();
			Assert.Equal(new object[] { today }, Column("Date"));
			Menu("menuItem5").PerformClick();
			Assert.Equal(new object[] { lastMonthEnd }, Column("Date"));
			Menu("menuItem8").PerformClick();
			Assert.Contains(today, Column("Date"));
			Assert.DoesNotContain(old, Column("Date"));

			// The range runs from the January row to the 70-day-old row, so today's and last
			// month's rows fall outside it, and rows come newest first.
			_answer = f => {
				PeriodDialog dlg = (PeriodDialog)f;
				dlg.DateFrom = lastYear;
				dlg.DateTo = old;
				return DialogResult.OK;
			};
			Menu("menuItemPeriodEnd").PerformClick();
			Assert.Equal(new object[] { old, lastYear }, Column("Date"));
			Popup("View");
			Assert.True(Menu("menuItemPeriodEnd").Checked);

			Menu("menuItemPeriod0").PerformClick();
			Assert.Equal(4, View.Count);
		}

		[Fact]
		public void LedgerFilesAreSavedOpenedRememberedAndSavedOnQuit()
		{
			User user = Reach.Get<User>(_main, "_user");
			Open(new Ledger().Add(Day, "7203", 0, 100, 1000).Add(Day.AddDays(1), "6758", 0, 100, 2000));
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".fbk");
			// Choose fills in the path and presses the dialog's own button, returning None so
			// Modals leaves the result alone; the same answer serves the later Open.
			_answer = f => Modals.Choose(f, path);
			Menu("menuItemFileSaveAs").PerformClick();
			Assert.True(File.Exists(path));

			Menu("menuItemFileNew").PerformClick();
			Assert.Equal(0, user.DataSet.Trade.Count);
			Menu("menuItemFileOpen").PerformClick();
			Assert.Equal(2, View.Count);

			Menu("menuItemFileNew").PerformClick();
			// The File popup rebuilds the recent-files list, whose first entry carries an
			// accelerator number before the path.
			Popup("File");
			Assert.Equal("&1 " + path, Menu("menuItemMRU0").Text);
			Menu("menuItemMRU0").PerformClick();
			Assert.Equal(2, View.Count);

			// Deleting one trade leaves an unsaved change, so Quit asks whether to save: Cancel
			// keeps the window open, and Yes saves to the same path and closes it, leaving one
			// trade in the file.
			_answer = f => DialogResult.Yes;
			Menu("menuItemDelete").PerformClick();
			_answer = f => DialogResult.Cancel;
			Menu("menuItemQuit").PerformClick();
			Assert.True(_main.Visible);
			_answer = f => DialogResult.Yes;
			Menu("menuItemQuit").PerformClick();
			Assert.True(_main.IsDisposed);
			UserData saved = new UserData();
			saved.ReadXml(path);
			Assert.Equal(1, saved.Trade.Count);
			File.Delete(path);
		}

		[Fact]
		public void HeaderClicksSortTheTradeView()
		{
			Open(new Ledger().Add(Day, "7203", 0, 100, 1000).Add(Day.AddDays(1), "6758", 0, 100, 2000)
				.Add(Day.AddDays(2), "9984", 0, 100, 3000));
			ClickHeader(1);
			Assert.Equal(new object[] { "6758", "7203", "9984" }, Column("Symbol"));
			ClickHeader(1);
			Assert.Equal(new object[] { "9984", "7203", "6758" }, Column("Symbol"));

			// Unlike Symbol, Date's first click gives newest first.
			ClickHeader(0);
			Assert.Equal(new object[] { Day.AddDays(2), Day.AddDays(1), Day }, Column("Date"));
			ClickHeader(0);
			Assert.Equal(new object[] { Day, Day.AddDays(1), Day.AddDays(2) }, Column("Date"));
		}

		[Fact]
		public void ValueFilterKeepsRowsWithTheCellValue()
		{
			Open(new Ledger().Add(Day, "7203", 0, 100, 1000).Add(Day, "6758", 0, 100, 2000)
				.Add(Day.AddDays(1), "7203", 0, -100, 1100));
			// Row 2 of the view, column 1 (Symbol), holds 7203, and the popup builds the filter
			// item's text from that cell; a second click on the checked item drops the filter.
			Grid.CurrentCell = new DataGridCell(2, 1);
			Popup("View");
			Assert.Equal("コード列が [7203] の行のみ(&F)", Menu("menuItemCustomRowFilter").Text);

			Menu("menuItemCustomRowFilter").PerformClick();
			Assert.Equal(new object[] { "7203", "7203" }, Column("Symbol"));
			Popup("View");
			Assert.True(Menu("menuItemCustomRowFilter").Checked);

			Menu("menuItemCustomRowFilter").PerformClick();
			Assert.Equal(3, View.Count);
		}

		[Fact]
		public void CollapseMergesSameDayTradesOfOneKind()
		{
			// Only the buys of 100 and 200 at 1000 merge, while the sale of 50 and the buy at 1010
			// stay apart, giving 3 rows. The merged row has commission 100 + 150 = 250 and amount
			// -100100 + -200150 = -300250.
			Open(new Ledger().Add(Day, "7203", 0, 100, 1000, 100).Add(Day, "7203", 0, 200, 1000, 150)
				.Add(Day, "7203", 0, -50, 1000, 80).Add(Day, "7203", 0, 100, 1010));
			Menu("menuItemCollapse").PerformClick();
			Assert.Equal(3, View.Count);
			DataRow merged = null;
			foreach (DataRowView row in View)
				if ((int)row["Quantity"] == 300)
					merged = row.Row;
			Assert.Equal(250, merged["Commission"]);
			Assert.Equal(-300250, merged["Amount"]);

			Menu("menuItemCollapse").PerformClick();
			Assert.Equal(4, View.Count);
		}

		[Fact]
		public void ReportsShowSecuritiesPositionsAndGains()
		{
			// Amounts are -300000, +120000 and +50000, summing to the -130000 in the status bar.
			Open(new Ledger().Add(Day, "7203", 0, 300, 1000).Add(Day.AddDays(1), "7203", 0, -100, 1200)
				.Add(Day.AddDays(2), "9984", 0, -100, 500));
			Assert.Equal("3 行表示中 - 受渡金額の合計=-130,000", Status);

			Menu("menuItemSecurity").PerformClick();
			Assert.Equal(new object[] { "7203", "9984" }, Column("Symbol"));

			// 9984 has only a sale, so the position report names it in a dialog and lists 7203
			// alone: 300 - 100 = 200 shares at 1000, a cost of 200000.
			Menu("menuItemPosition").PerformClick();
			Assert.Contains("9984", _modals.Texts[0]);
			Assert.Equal(new object[] { "7203" }, Column("Symbol"));
			Assert.Equal(new object[] { 200 }, Column("Quantity"));
			Assert.Equal(new object[] { 1000.0 }, Column("AverageCost"));
			Assert.Equal("1 行表示中 - 取得価額の合計=200,000", Status);

			// Selling 100 of 7203 at 1200 against a cost of 100 × 1000 = 100000 gains 20000; the
			// total is also 20000, so the 9984 row adds nothing.
			Menu("menuItemGain").PerformClick();
			Assert.Equal(new object[] { "9984", "7203" }, Column("Symbol"));
			Assert.Equal(20000, View[1]["Gain"]);
			Assert.Equal(100000L, View[1]["Cost"]);
			Assert.Equal("2 行表示中 - 損益の合計=20,000", Status);
		}

		[Fact]
		public void DeleteRemovesSelectedTradesAndWarnsWhenNewerOnesStay()
		{
			Open(new Ledger().Add(Day, "7203", 0, 100, 1000).Add(Day.AddDays(1), "7203", 0, 100, 1000)
				.Add(Day.AddDays(2), "7203", 0, 100, 1000));
			_answer = f => DialogResult.Yes;
			// Rows are newest first, so row 0 is the last trade; deleting it leaves nothing newer,
			// and the dialog lacks the warning text.
			Grid.Select(0);
			Menu("menuItemDelete").PerformClick();
			Assert.DoesNotContain("再度記帳はされません", _modals.Texts[0]);
			Assert.Equal(new object[] { Day.AddDays(1), Day }, Column("Date"));

			Grid.UnSelect(0);
			// Row 1 is now the first trade, and deleting it while a newer one stays adds the
			// warning to the count message.
			Grid.CurrentCell = new DataGridCell(1, 0);
			Menu("menuItemDelete").PerformClick();
			Assert.Contains("1 件の明細を削除します。", _modals.Texts[1]);
			Assert.Contains("再度記帳はされません", _modals.Texts[1]);
			Assert.Equal(new object[] { Day.AddDays(1) }, Column("Date"));
		}

		[Fact]
		public void CopySelectAllAndCsvWriteTheGridColumns()
		{
			// The second symbol holds a comma and quotes, so its CSV field, and the name built
			// from it, is quoted with the inner quotes doubled.
			Open(new Ledger().Add(Day, "7203", 0, 1000, 1500, 300).Add(Day.AddDays(1), "6758,\"B\"", 1, -100, 2000));
			string path = Path.GetTempFileName();
			Reach.Call(typeof(CSVWriter), "WriteToCSV", path, Grid);
			string[] lines = File.ReadAllLines(path, System.Text.Encoding.Default);
			Assert.Equal(3, lines.Length);
			Assert.StartsWith("日付,コード,銘柄名,取引,売買,数量,単価,手数料,", lines[0]);
			Assert.StartsWith("2026/4/7,\"6758,\"\"B\"\"\",\"銘柄6758,\"\"B\"\"\",信用新規,売付,-100,2000,0,", lines[1]);
			Assert.StartsWith("2026/4/6,7203,銘柄7203,現物,買付,1000,1500,300,", lines[2]);

			// With only the current cell on row 1, the oldest trade, Copy puts the header and that
			// row alone on the clipboard, and Select All then brings in every row.
			Grid.CurrentCell = new DataGridCell(1, 0);
			Menu("menuItemCopy").PerformClick();
			string copied = Clipboard.GetText();
			Assert.StartsWith("日付\tコード\t", copied);
			Assert.Contains("2026/4/6\t7203\t", copied);
			Assert.DoesNotContain("6758", copied);

			Menu("menuItemSelectAll").PerformClick();
			Menu("menuItemCopy").PerformClick();
			Assert.Contains("6758", Clipboard.GetText());
		}

		[Fact]
		public void MoneyExportIsRefusedUnregistered()
		{
			Open(new Ledger().Add(Day, "7203", 0, 100, 1000));
			Assert.NotNull(_main.CurrentAccount);
			Menu("menuItemExportOfx").PerformClick();
			Assert.Equal(new[] { Register.NotRegisteredMessage }, _modals.Texts);
		}
	}
}
