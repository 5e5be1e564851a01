/*
 * The main window of a bookkeeping program for brokerage statements. It keeps one User object and
 * tracks the selected Account, the view mode, the display period and an optional custom row
 * filter. Each setter for these values calls RefreshDataBinding. That method picks a DataView (an
 * account's view, the security list, or a view built by a Position or Gain report), combines the
 * row filters, binds the grid, and then writes the row count and a column total to the status bar.
 * The File and View menus rebuild their dynamic items (recent files, account list, period radio
 * group) each time they open. Registration state decides whether statement fetching and export may
 * run.
 */
namespace FinBook {
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.Data;
	using System.Windows.Forms;
	using System.IO;
	using FinBook.Report;
	using System.Diagnostics;
	using System.Text;
	using System.Globalization;
	using GlueW32.Internet;
	using GlueWLib;

	/// <summary>
	/// FinBook のメインウィンドウです。
	/// </summary>
	public partial class frmMain : Form {

		/// <summary>
		/// Filled by RegistryAttribute.Load in InitializeGlueWLib and written back by
		/// RegistryAttribute.Save in OnClosed; the attribute supplies true when nothing is stored.
		/// </summary>
		[Registry(DefaultValue = true)]
		public bool OfxCollapse;
        
        #region --- MainMenu ---
        private MainMenu mainMenu;
        private MenuItem menuItemFile;
        private MenuItem menuItemActions;
        private MenuItem menuItemGetAllStatements;
        private MenuItem menuItemView;
        private MenuItem menuItem1;
        private MenuItem menuItemExportCsv;
        private MenuItem menuItemExportOfx;
        private MenuItem menuItem2;
        private MenuItem menuItemFileOpen;
        private MenuItem menuItemFileSave;
        private MenuItem menuItemFileSaveAs;
        private MenuItem menuItemSecurity;
        /// <summary>
        /// Holds the first account in the View menu. OnMenuPopupView reuses it for the first
        /// account and inserts clones right after it for the others. OnChangeAccount turns a
        /// clicked item's offset from this item into an account index.
        /// </summary>
        private MenuItem menuItemAccount0;
        private MenuItem menuItemAccountMax;
        private MenuItem menuItemExportExcel;
        private MenuItem menuItemEdit;
        private MenuItem menuItemDelete;
        private MenuItem menuItemHelp;
        private MenuItem menuItem5;
        private MenuItem menuItem6;
        private MenuItem menuItem7;
        private MenuItem menuItem8;
        private MenuItem menuItem10;
        private MenuItem menuItem11;
        /// <summary>
        /// Marks the start of the period radio group. SetupRadioMenu checks the item at this index
        /// + 1 + (int)Period, so the item for the enum's zero value must sit directly after this
        /// one.
        /// </summary>
        private MenuItem menuItemPeriodBegin;
        private MenuItem menuItemPeriod1;
        /// <summary>
        /// OnPeriod casts a clicked item's offset from this item to Period, so the period items
        /// must appear in the same order as the enum values.
        /// </summary>
        private MenuItem menuItemPeriod0;
        private MenuItem menuItemPosition;
        private MenuItem menuItemGain;
        private MenuItem menuItemCopy;
        private MenuItem menuItem3;
        private MenuItem menuItemSelectAll;
        private MenuItem menuItem12;
        private MenuItem menuItemPeriodEnd;
        /// <summary>
        /// While no custom filter is active, GetCustomRowFilter rewrites this item's text and
        /// enabled state from the current cell each time the View menu opens.
        /// </summary>
        private MenuItem menuItemCustomRowFilter;
        private MenuItem menuItemCustomRowFilterSeparator;
        private MenuItem menuItemCollapseSeparator;
        private MenuItem menuItemCollapse;
        private MenuItem menuItemNewAccount;
        private MenuItem menuItemTransaction;
        private MenuItem menuItemAccountLim;
        #endregion
        #region --- DataGridTableStyle ---
        private DataGridTableStyle TradeTableStyle;
        private DataGridTableStyle SecurityTableStyle;
        private DataGridTableStyle PositionTableStyle;
        private DataGridTableStyle GainTableStyle;
        #endregion
        #region --- DataGridTextBoxColumn ---
        private DataGridTextBoxColumn dataGridDateColumn;
        private DataGridTextBoxColumn dataGridAmountColumn;
        private DataGridTextBoxColumn dataGridSecurityColumn;
        private DataGridTextBoxColumn dataGridTradeTypeColumn;
        private DataGridTextBoxColumn dataGridQuantityColumn;
        private DataGridTextBoxColumn dataGridPriceColumn;
        private DataGridTextBoxColumn dataGridFeeColumn;
        private DataGridTextBoxColumn dataGridTaxColumn;
        private DataGridTextBoxColumn dataGridWithholdingColumn;
        private DataGridTextBoxColumn dataGridOtherColumn;
        private DataGridTextBoxColumn dataGridCostColumn;
        private DataGridTextBoxColumn dataGridCashBalanceColumn;
        private DataGridTextBoxColumn dataGridSymbolColumn;
        private DataGridTextBoxColumn dataGridTextBoxColumn1;
        private DataGridTextBoxColumn dataGridTextBoxColumn2;
        private DataGridTextBoxColumn dataGridTextBoxColumn3;
        private DataGridTextBoxColumn dataGridTextBoxColumn4;
        private DataGridTextBoxColumn dataGridTextBoxColumn5;
        private DataGridTextBoxColumn dataGridTextBoxColumn6;
        private DataGridTextBoxColumn dataGridTextBoxColumn7;
        private DataGridTextBoxColumn dataGridTextBoxColumn8;
        private DataGridTextBoxColumn dataGridTextBoxColumn9;
        private DataGridTextBoxColumn dataGridTextBoxColumn10;
        private DataGridTextBoxColumn dataGridTextBoxColumn11;
        private DataGridTextBoxColumn dataGridTextBoxColumn12;
        private DataGridTextBoxColumn dataGridTextBoxColumn13;
        private DataGridTextBoxColumn dataGridTextBoxColumn14;
        private DataGridTextBoxColumn dataGridTextBoxColumn15;
        private DataGridTextBoxColumn dataGridTextBoxColumn16;
        private DataGridTextBoxColumn dataGridQuoteCommissionColumn;
        private DataGridTextBoxColumn dataGridQuoteTaxColumn;
        private DataGridTextBoxColumn dataGridTextBoxColumn18;
        private DataGridTextBoxColumn dataGridBuyOrSellColumn;
        private DataGridTextBoxColumn dataGridPositionCostColumn;
        private DataGridTextBoxColumn dataGridGainColumn;
        #endregion
        #region --- StatusBar ---
        /// <summary>
        /// Written by UpdateStatusText after each rebind and by OnActionStatusTextChanged during
        /// web actions; the last writer decides what is shown.
        /// </summary>
        private StatusBar _statusBar;
        #endregion
        /// <summary>
        /// 最近使用したファイルの開始位置
        /// </summary>
        private MenuItem menuItemMRUBegin;
        /// <summary>
        /// 最近使用したファイルの終了位置
        /// </summary>
        private MenuItem menuItemMRUEnd;
        /// <summary>
        /// These fixed slots lie between menuItemMRUBegin and menuItemMRUEnd. OnMenuPopupFile fills
        /// or hides them, so no more recent paths are shown than there are slots.
        /// </summary>
        private MenuItem menuItemMRU0;
        private MenuItem menuItemMRU1;
        private MenuItem menuItemMRU2;
        private MenuItem menuItemMRU3;
        private MenuItem menuItemFileNew;
        private MenuItem menuItemQuit;
        /// <summary>
        /// GUI 外側を除く、全てを含んだデータ
        /// </summary>
        private UserData _data;
        /// <summary>
        /// 証券会社の一覧
        /// </summary>
        private Accounts Accounts {
            // Reads from _user, the same object RefreshDataBinding and the statement actions use,
            // not from _data.
            get { return _user.Accounts; }
        }
        /// <summary>
        /// frmMain で現在表示しているデータ
        /// </summary>
        private Account _account;
        /// <summary>
        /// 通帳、証券口座一覧、ポジション一覧、利益一覧
        /// </summary>
        private ViewMode _ViewMode = ViewMode.Account;
        /// <summary>
        /// DateGrid のマウスクリック処理で使った。
        /// </summary>
        private DataGrid.HitTestInfo _htDown = null;
        /// <summary>
        /// 表示期間
        /// </summary>
        private Period _Period = Period.All;
        /// <summary>
        /// 表示期間の開始
        /// </summary>
        private DateTime _DateFrom = DateTime.MinValue;
        /// <summary>
        /// 表示期間の終了
        /// </summary>
        private DateTime _DateTo = DateTime.MaxValue;

        /// <summary>
        /// 明細の日付範囲を取得するのに利用できる最も古い日付です。
        /// </summary>
        public static DateTime MinDate = DateTimePicker.MinimumDateTime;
        /// <summary>
        /// 日付関係に適用される文化情報です。
        /// </summary>
		public static CultureInfo CultureInfoForDate = new CultureInfo("ja-JP");
		/// <summary>
		/// The extra filter built by GetCustomRowFilter from the current cell; null means none. The
		/// ViewMode setter and OnChangeAccount clear the field directly, without a refresh, because
		/// each of them rebinds right afterwards.
		/// </summary>
		private string _CustomRowFilter;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Set by OnRegisterStateChanged to the registration state text; picExpireWarning is shown
		/// next to it when 30 or fewer days are left.
		/// </summary>
		private Label lExpire;
		private PictureBox picExpireWarning;
		private DataGrid dataGrid;

		/// <summary>
		/// The order matters: InitializeComponent must create the controls before
		/// InitializeGlueWLib adds items to menuItemHelp, and before the account setter binds the
		/// grid.
		/// </summary>
		public frmMain() {
			InitializeComponent();
            InitializeAdditionalComponent();
            InitializeGlueWLib();

			// Element 0 is the program path, so args[1] is the first user argument. It is passed
			// to User, or null when there is none.
			string[] args = Environment.GetCommandLineArgs();
			_user = new User(this, (1 < args.Length) ? args[1] : null);
			_user.Actions.StatusTextChanged = new WebBrowser.StatusTextChangedEvent(OnActionStatusTextChanged);
			_user.Accounts.AccountsChanged = new Account.AccountEvent(OnAccountChanged);

			// The CurrentAccount setter already rebinds; with no accounts it stores null and the
			// grid is unbound. The ViewMode assignment below then clears any custom filter and
			// rebinds again.
			CurrentAccount = ((0 < _user.Accounts.Count) ? _user.Accounts[0] : null);
            this.ViewMode = ViewMode.Account;
            // The handler is called once directly so the expiry label and warning icon are correct
            // before any registration change occurs.
            Register.StateChanged += new EventHandler(OnRegisterStateChanged);
            OnRegisterStateChanged(null, null);
            DataGridRelationParentTextBoxColumn.FixTextBoxColumns(dataGrid);
        }

        private void InitializeAdditionalComponent() {
        }

        /// <summary>
        /// Configures the shared registration helper: the owner window for busy indicators, the
        /// three user-facing messages, and the Help menu items. It also loads the [Registry] fields
        /// of this form.
        /// </summary>
        private void InitializeGlueWLib() {
            BusyState.DefaultOwner = this;
            Register.TrialExpireIn = TimeSpan.Zero;
            Register.NotRegisteredMessage = 
                "本製品は未登録のため、以下の制限事項があります。\n\n"
				+ "・ 一度に記帳できるのは 1 日分の明細のみです。\n"
				+ "・ 30 日分以上の明細を記帳することはできません。\n"
				+ "・ Microsoft Money へ取り込むことはできません。";
            // Register fills placeholder {0} with a date shown as yyyy/M/d and placeholder {1}
            // with a number.
            Register.RegisteredMessage =
                "{0:yyyy/M/d} まで利用できます。あと {1} 日です。\n\n"
				+ "利用期限が近づきましたら、更新用の製品を購入の上、\n"
				+ "登録してください。";
            Register.ExpiredMessage =
                "利用期限を過ぎました。通帳記帳や取り込み、CSV 出力などは実行できません。\n\n"
				+ "更新用の製品を購入の上、登録してください。";

            Register.AddHelpMenuItems(menuItemHelp, true);
            // Loads fields marked [Registry], such as OfxCollapse, into this instance; OnClosed
            // saves them back.
            RegistryAttribute.Load(this);

            GlueW32.Internet.Autodial.Default.UseCountOnly();
        }

        private void OnHelpMenuRegister(object sender, EventArgs e) {
            Register.OnHelpMenuRegister(sender, e);
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			// Only the designer container is disposed here; the controls are released by
			// base.Dispose.
			if( disposing ) {
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() {
			 // The STAThread attribute on Main puts the UI thread in a single-threaded apartment,
			 // which Windows Forms needs for common dialogs and the clipboard.
			 Application2.Run(new frmMain());
		}

		/// <summary>
		/// frmMain で現在表示しているデータ一覧。
		/// </summary>
		public ViewMode ViewMode {
			get { return _ViewMode; }
			// A custom filter names a column of the previously bound table. It is dropped before
			// rebinding because the new view might not have that column.
			set {
				_ViewMode = value;
                _CustomRowFilter = null;
				RefreshDataBinding();
			}
		}

		/// <summary>
		/// 表示期間の開始
		/// </summary>
		public DateTime DateFrom {
			get { 
				// MinValue means "no start". The getter maps it to DateTimePicker's minimum, so a
				// PeriodDialog seeded from it gets a value the picker accepts.
				return (_DateFrom == DateTime.MinValue) ? MinDate : _DateFrom;
			}
			set { _DateFrom = value; }
		}

		/// <summary>
		/// 表示期間の終了
		/// </summary>
		public DateTime DateTo {
			get {
				// MaxValue means "no end". The getter returns midnight of tomorrow instead, which
				// covers every row dated today. The setter stores the raw value, so after
				// OnPeriodCustom the end stays fixed.
				return (_DateTo == DateTime.MaxValue) ? DateTime.Now.Date.AddDays(1) : _DateTo;
			}
			set { _DateTo = value;  }
		}

        /// <summary>
        /// 表示期間
        /// </summary>
        public Period Period {
            get { return _Period; }
            set {
                _Period = value;
                // Custom keeps the dates OnPeriodCustom has set. Every other period is counted
                // from today; only last month and last year have an end, their last day.
                DateTime today = DateTime.Today;
                DateTime month = new DateTime(today.Year, today.Month, 1);
                DateTime year = new DateTime(today.Year, 1, 1);
                // Every period except Custom clears the end first. Values not listed in the
                // switch, Custom among them, leave _DateFrom unchanged.
                if (value != Period.Custom) {
                    _DateTo = DateTime.MaxValue;
                }
                switch (value) {
                    case Period.All:
                        _DateFrom = DateTime.MinValue;
                        break;
                    case Period.ThisMonth:
                        _DateFrom = month;
                        break;
                    case Period.LastMonth:
                        _DateFrom = month.AddMonths(-1);
                        // For any day in month M, the range runs from the 1st of M-1 to midnight
                        // of the last day of M-1. Because the filter uses <=, rows on that last
                        // day match only if their time part is midnight.
                        _DateTo = month.AddDays(-1);
                        break;
                    case Period.ThisYear:
                        _DateFrom = year;
                        break;
                    case Period.LastYear:
                        _DateFrom = year.AddYears(-1);
                        _DateTo = year.AddDays(-1);
                        break;
                    // This counts from today's midnight, not from the current time. Today plus the
                    // 30 days before it are included, with no upper bound.
                    case Period.Last30Days:
                        _DateFrom = today.AddDays(-30);
                        break;
                    case Period.Last3Months:
                        _DateFrom = today.AddMonths(-3);
                        break;
                    case Period.Last6Months:
                        _DateFrom = today.AddMonths(-6);
                        break;
                    case Period.Last12Months:
                        _DateFrom = today.AddMonths(-12);
                        break;
                }
                RefreshDataBinding();
            }
        }

        #region Row Filter

        /// <summary>
        /// Joins the non-empty parts with " AND " and strips the leading five characters. For
        /// example, ("A", null, "", "B") builds " AND A AND B" and returns "A AND B". When no part
        /// is left, the result is "".
        /// </summary>
        public static string ConcatRowFilters(params string[] filters) {
            StringBuilder sb = new StringBuilder();
            foreach (string filter in filters) {
                if (filter != null && filter.Length > 0) {
                    sb.Append(" AND " + filter);
                }
            }
            return (sb.Length == 0) ? "" : sb.ToString(5, sb.Length - 5);
        }

        /// <summary>
        /// Returns null when there is no usable start, meaning the MinValue sentinel or any date at
        /// or before MinDate. Otherwise it formats the date with the ja-JP culture inside the #
        /// delimiters that DataView expressions use for dates.
        /// </summary>
        public static string GetPeriodFromRowFilter(DateTime dt) {
            return
                (dt == DateTime.MinValue || dt <= MinDate) ? null
                : "[Date] >= #" + dt.ToString(CultureInfoForDate) + "#";
        }

        /// <summary>
        /// Only the MaxValue sentinel gives null; every other end date yields a &lt;= condition.
        /// </summary>
        public static string GetPeriodToRowFilter(DateTime dt) {
            return
                (dt == DateTime.MaxValue) ? null
                : "[Date] <= #" + dt.ToString(CultureInfoForDate) + "#";
        }

        /// <summary>
        /// This reads the raw field, not DateFrom, so the sentinel yields no condition instead of a
        /// condition on MinDate.
        /// </summary>
        public string PeriodFromRowFilter { get { return GetPeriodFromRowFilter(_DateFrom); } }

        public string PeriodToRowFilter { get { return GetPeriodToRowFilter(_DateTo); } }

        /// <summary>
        /// Combines both period bounds. For Period.All the result is "", for ThisMonth it is only
        /// the &gt;= part, and for LastMonth it is both parts.
        /// </summary>
        public string PeriodRowFilter { get { return ConcatRowFilters(PeriodFromRowFilter, PeriodToRowFilter); } }

        public string CustomRowFilter {
            get { return _CustomRowFilter; }
            // Setting null removes the extra filter. Any other value is appended to the view's
            // filter on the rebind that follows.
            set {
                _CustomRowFilter = value;
                RefreshDataBinding();
            }
        }
        #endregion

        /// <summary>
        /// Each read resets Sort on the Trade table's DefaultView, which is one shared object. Any
        /// other code using that DefaultView sees the same order.
        /// </summary>
        public DataView TradeDataView {
            get {
                DataView dv = _user.DataSet.Trade.DefaultView;
                dv.Sort = Account.GetSort(true);
                return dv;
            }
        }

		private DataGridCell CurrentCell { get { return dataGrid.CurrentCell; } }
        /// <summary>
        /// RefreshDataBinding only ever binds a DataView or null, so this is null while nothing is
        /// bound.
        /// </summary>
        private DataView CurrentDataView { get { return (DataView)dataGrid.DataSource; } }
		private DataGridTableStyle CurrentDataGridTableStyle { 
			get {
				// The style is looked up by the bound table's name. It works only when a
				// TableStyle has that table name as its MappingName.
				DataGridTableStyle dgts = dataGrid.TableStyles[CurrentDataView.Table.TableName];
				return dgts;
			}
		}
		private GridColumnStylesCollection CurrentGridColumnStylesCollection { 
			get {
				return CurrentDataGridTableStyle.GridColumnStyles;
			}
		}

        /// <summary>
        /// frmMain で現在選択している口座です。
        /// </summary>
        public Account CurrentAccount {
            get { return _account; }
            // Any assignment rebinds the grid, including one to the same account or to null.
            set {
                _account = value;
                RefreshDataBinding();
            }
        }

		private readonly User _user;
		/// <summary>
		/// 画面表示内容を更新します。
		/// </summary>
		private void RefreshDataBinding() {
			// Account and SecurityList take an existing view. Position and Gain create a report
			// object, and its Refresh builds the view. Each case also chooses the row filter to
			// apply.
			DataView view = null;
			string rfilter = null;
            Report.Report ext = null;
            
            switch (ViewMode) {
				// The account's own filter is combined with the period filter, so changing the
				// period narrows the transactions shown.
				case ViewMode.Account:
					if (_account != null) {
						view = _account.DefaultView;
						rfilter = 
							ConcatRowFilters(_account.RowFilter, PeriodRowFilter);
					}
					break;
				case ViewMode.SecurityList:
					// The security list ignores both the account and the period; only a custom
					// filter can narrow it.
					view = _user.SecurityDataView;
					break;
                case ViewMode.Position:
                    if (_account != null) {
                        ext = new Position();
                        // Position uses only the report's filter; the period is not applied.
                        rfilter = ext.RowFilter;
                    }
                    break;
                case ViewMode.Gain:
                    if (_account != null) {
                        ext = new Gain();
                        rfilter = ConcatRowFilters(ext.RowFilter, PeriodRowFilter);
                    }
                    break;
			}
            // The report receives this form, so it can read state such as the current account and
            // the period before building its view.
            if (ext != null) {
                view = ext.Refresh(this);
            }
            // Account, Position and Gain leave the view null when no account is selected, which
            // unbinds the grid.
            if (view == null) {
                dataGrid.SetDataBinding(null, "");
            } else {
                // RowFilter is replaced in full on each refresh, so no earlier condition survives.
                // For example, an account filter "A" with custom filter "[Name] = 'x'" gives "A
                // AND [Name] = 'x'".
                view.RowFilter = ConcatRowFilters(rfilter, CustomRowFilter);
                dataGrid.SetDataBinding(view, "");
            }
            UpdateStatusText();
		}

        #region Event Handlers

        private void UpdateStatusText() {
            string str = "";
            if (dataGrid.DataSource != null) {
                DataView view = (DataView)dataGrid.DataSource;
                // view.Count is the number of rows that pass the current filter. Only that number
                // appears in the text.
                str = string.Format("{0:#,##0} 行表示中", view.Count, view.Table.Rows.Count);
                DataGridColumnStyle style = null;
                // Only Account, Position and Gain have a column to total; in the SecurityList view
                // the status shows just the row count.
                switch (ViewMode) {
                    case ViewMode.Account:
                        style = dataGridAmountColumn;
                        break;
                    case ViewMode.Position:
                        style = dataGridPositionCostColumn;
                        break;
                    case ViewMode.Gain:
                        style = dataGridGainColumn;
                        break;
                }
                if (style != null) {
                    string mapping = style.MappingName;
                    long longSum = 0;
                    // The sum covers only the filtered rows and skips DBNull. Convert.ToInt64
                    // rounds fractions to the nearest integer with ties to even, so 2.5 adds 2 and
                    // 3.5 adds 4.
                    foreach (DataRowView rv in view) {
                        object value = rv[mapping];
                        if (value != null && !Convert.IsDBNull(value)) {
                            longSum += Convert.ToInt64(value);
                        }
                    }
                    str += string.Format(" - {0}の合計={1:#,##0}", style.HeaderText, longSum);
                }
            }
            _statusBar.Text = str;
        }

        private void OnActivated(object sender, EventArgs e) {
            BusyState.OnActivated(sender, e);
		}

        private void OnClosing(object sender, CancelEventArgs e) {
            // The same CancelEventArgs is handed to _user.Close, which can set Cancel to keep the
            // window open.
            _user.Close(e);
        }

        private void OnClosed(object sender, EventArgs e) {
            // This runs only after closing was not cancelled, and saves the [Registry] fields
            // loaded at startup.
            RegistryAttribute.Save(this);
        }

        /// <summary>
        /// Progress of a web action replaces the row-count text on the status bar until the next
        /// rebind. The same text is also put on the current busy indicator.
        /// </summary>
        private void OnActionStatusTextChanged(WebBrowser wb) {
			string text = wb.DisplayName + " : " + wb.StatusText;
			_statusBar.Text = text;
			BusyState.Current.Text = text;
		}

        private void OnRegisterStateChanged(object sender, EventArgs e) {
            int du = Register.DaysLeft;
            // The label shows "not registered" first, then "expired", and otherwise the remaining
            // days.
            lExpire.Text = Register.IsNotRegistered() ? "未登録"
                : Register.IsExpired() ? "利用期限を過ぎました"
                : string.Format("あと {0} 日利用できます", du);
            // The icon depends only on DaysLeft, in any of the three states. For example, 45 days
            // hides it and 30 shows it.
            picExpireWarning.Visible = (du <= 30);
		}

		private void OnAccountChanged(Account account) {
			// Switches the grid to the account reported by the Accounts collection, which rebinds
			// the view.
			CurrentAccount = account;
		}

		private void OnMouseDown(object sender, MouseEventArgs e) {
			DataGrid dg = dataGrid;
			// The hit is remembered so that OnMouseUp can require the press and the release to
			// land on the same header column.
			_htDown = dg.HitTest(e.X, e.Y);
		}

		private void OnMouseUp(object sender, MouseEventArgs e) {
			DataGrid dg = dataGrid;
			DataGrid.HitTestInfo ht = dg.HitTest(e.X, e.Y);
			switch (ht.Type) {
				case DataGrid.HitTestType.ColumnHeader:
					// Sorting happens only for a click that starts and ends on one column header,
					// and only when the table style turns off the grid's own sorting, so this
					// handler sorts instead.
					if (_htDown != null && _htDown.Type == ht.Type && _htDown.Column == ht.Column
						&& typeof(DataView).IsAssignableFrom(dg.DataSource.GetType())) {
						DataView dv = (DataView)dg.DataSource;
						DataGridTableStyle dgts = dg.TableStyles[dv.Table.TableName];
						if (dgts != null && dgts.AllowSorting == false) {
							string mappingName = dgts.GridColumnStyles[ht.Column].MappingName;

                            if (mappingName == "Date") {
                                // The Date column toggles between two orders. Descending date uses
                                // ascending ID as the tiebreaker, and ascending date uses
                                // descending ID.
                                dv.Sort = (dv.Sort == "[Date] DESC, [ID]") ? "[Date], [ID] DESC" : "[Date] DESC, [ID]";
                            }
                            else
                                dv.Sort = (dv.Sort == mappingName) ? mappingName + " DESC" : mappingName;
                        }
					}
					break;
			}
			// Cleared on every release so a stale press cannot pair with a later release.
			_htDown = null;
		}

        /// <summary>
        /// Removes every item from position index to the end. With five items and index 3, the
        /// items at positions 3 and 4 are removed.
        /// </summary>
        private static void RemoveItemsAfter(Menu menu, int index) {
            Menu.MenuItemCollection siblings = menu.MenuItems;
            while (siblings.Count > index) {
                siblings.RemoveAt(index);
            }
        }

        private void OnMenuPopupFile(object sender, EventArgs e) {
            // Save is enabled only while the user data has unsaved changes.
            menuItemFileSave.Enabled = _user.HasChanges();

            Menu.MenuItemCollection items = ((Menu)sender).MenuItems;
            ArrayList mru = _user.PathMRU;
            // The variable name says desktop, but the path is the Personal folder. A separator is
            // appended so that stripping the prefix leaves a relative name without a leading
            // separator.
            string desktopPath = Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            if (!desktopPath.EndsWith(Path.DirectorySeparatorChar.ToString())) {
                desktopPath += Path.DirectorySeparatorChar;
            }
            int prefixLength = desktopPath.Length;
            // itemIndex stays fixed while mruIndex counts up through the slots strictly between
            // the two markers. With markers at 5 and 10, slots 6 to 9 exist. With two recent
            // paths, "&1 …" and "&2 …" are shown and the other two slots are hidden.
            for (int itemIndex = menuItemMRUBegin.Index + 1, mruIndex = 0;
                        itemIndex + mruIndex < menuItemMRUEnd.Index; mruIndex++) {
                MenuItem item = items[itemIndex + mruIndex];
                if (mruIndex < mru.Count) {
                    string path = (string)mru[mruIndex];
                    if (path.StartsWith(desktopPath)) {
                        path = path.Substring(prefixLength);
                    }
                    item.Text = "&" + (mruIndex + 1) + " " + path;
                    item.Visible = true;
                } else {
                    item.Visible = false;
                }
            }

            // Export items depend on whether an account is selected, not on the view mode. OFX
            // export also requires OFXWriter.IsOfxApplicationInstalled.
            bool isAccountView = (null != CurrentAccount);
            menuItemExportCsv.Enabled = isAccountView;
            menuItemExportExcel.Enabled = isAccountView;
            menuItemExportOfx.Enabled = isAccountView && OFXWriter.IsOfxApplicationInstalled;
        }

        private void OnFileNew(object sender, EventArgs e) {
            _user.NewFile();
        }

        private void OnFileOpen(object sender, System.EventArgs e) {
			OpenFileDialog d = new OpenFileDialog();
			d.InitialDirectory = Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
			d.DefaultExt = "fbk";
            d.Filter = "通帳ファイル (*.fbk)|*.fbk|すべてのファイル (*.*)|*.*";
			// Cancelling the dialog leaves the current data untouched.
			if (DialogResult.OK != d.ShowDialog()) {
				return;
			}
			_user.Load(d.FileName);
		}

		private void OnFileOpenMRU(object sender, System.EventArgs e) {
			MenuItem item = (MenuItem)sender;
			// The clicked slot's offset from menuItemMRUBegin gives the list position. An offset
			// outside the list is ignored.
			int mruIndex = item.Index - menuItemMRUBegin.Index - 1;
			ArrayList mru = _user.PathMRU;
			if (0 <= mruIndex && mruIndex < mru.Count) {
				_user.Load((string)mru[mruIndex]);
			}
		}

		private void OnFileSave(object sender, System.EventArgs e) {
            _user.Save();
		}

		private void OnFileSaveAs(object sender, System.EventArgs e) {
            _user.SaveAs();
		}

        private void OnExportCsv(object sender, EventArgs e) {
            ExportCsv(false);
        }
        private void OnExportExcel(object sender, System.EventArgs e) {
            ExportCsv(true);
        }
        /// <summary>
        /// fStart is true when called from the Excel menu item and false from the CSV item. The
        /// method returns early when the registration check fails or no account is selected.
        /// </summary>
        private void ExportCsv(bool fStart) {
            if (!Register.CheckFeature(this, false, true, false)) return;
			if (CurrentAccount == null) return;
			CSVWriter.WriteToCSV(dataGrid, fStart);
		}

		private void OnExportOfx(object sender, System.EventArgs e) {
            if (!Register.CheckFeature(this, false, false, false)) return;
			// The dialog is modal, and the using block disposes it when it closes.
			using (ExportSetting es = new ExportSetting(this)) {
				es.ShowDialog(this);
			}
		}

        private void OnQuit(object sender, EventArgs e) {
            Close();
        }

        private void OnMenuPopupEdit(object sender, EventArgs e) {
            DataView tv = (DataView)dataGrid.DataSource;
            // Delete is enabled only when a view is bound and that view allows deletion.
            menuItemDelete.Enabled = (null != tv && tv.AllowDelete);
        }

		private void menuItemCopy_Click(object sender, System.EventArgs e) {
			CSVWriter.CopyToClipboard(dataGrid);
		}

        /// <summary>
        /// 現在のテーブルで選択されている行の番号一覧を返します。
        /// </summary>
        /// <returns>テーブルで現在選択されている行の番号</returns>
        private int[] GetSelectedRowIndexes() {
            ArrayList idxs = new ArrayList();
            DataGrid dg = dataGrid;
            DataView dv = (DataView)dg.DataSource;
            // The loop walks from the last row to the first, so the indexes come out in descending
            // order, which OnDelete relies on. When nothing is selected, the current row alone is
            // returned.
            for (int i = dv.Count - 1; 0 <= i; i--) {
                if (dg.IsSelected(i)) {
                    idxs.Add(i);
                }
            }
            if (0 == idxs.Count) {
                return new int[] { dg.CurrentRowIndex };
            }
            return (int[])idxs.ToArray(typeof(int));
        }

        /// <summary>
        /// Returns true when the oldest deleted date is later than the newest date kept. With dates
        /// D1&lt;D2&lt;D3, deleting D3 gives true and deleting D2 gives false. Equal dates give
        /// false, and an empty selection gives true. Every row in the view needs a DateTime in its
        /// Date column.
        /// </summary>
        private static bool IsSafeDelete(DataView dv, int[] rowidxs) {
            int count = dv.Count;
            DateTime deleted = DateTime.MaxValue;
            DateTime existing = DateTime.MinValue;
            for (int i = 0; i < count; i++) {
                DateTime date = (DateTime)dv[i]["Date"];
                if (Array.IndexOf(rowidxs, i) >= 0) {
                    if (deleted > date) {
                        deleted = date;
                    }
                } else {
                    if (existing < date) {
                        existing = date;
                    }
                }
            }
            return (deleted > existing);
        }

        /// <summary>
        /// 選択された明細レコード、または、スクロール行の 1 レコードを削除します。
        /// </summary>
		private void OnDelete(object sender, EventArgs e) {
			DataGrid dg = dataGrid;
            DataView dv = (DataView)dg.DataSource;
            int[] rowidxs = GetSelectedRowIndexes();
            
            string msg = string.Format("{0} 件の明細を削除します。\n\n", rowidxs.Length);
            // The extra paragraph is added only when a kept row is as new as or newer than a
            // deleted one; it warns that the deleted rows will not be fetched again.
            if (!IsSafeDelete(dv, rowidxs)) {
                msg +=
                    "次に記帳する場合、最も新しい明細の翌日から取得するため、"
                    + "\n今回削除する明細は再度記帳はされません。\n\n";
            }
            msg += 
                "[はい] をクリックすると、元に戻すことはできません。"
                + "\n削除してよろしいですか?";

            if (DialogResult.Yes != MessageBox.Show(
                    this, msg, "明細の削除", MessageBoxButtons.YesNo, MessageBoxIcon.Warning)) {
                return;
            }
            // Deleting a row shifts the rows after it up by one. Working through the indexes in
            // descending order keeps each remaining index pointing at the row that was selected.
            foreach (int idx in rowidxs) {
                dv.Delete(idx);
            }
		}

        /// <summary>
        /// 表示中のデータをすべて選択します。
        /// </summary>
        private void menuItemSelectAll_Click(object sender, EventArgs e) {
            // Select-all selects every row of the bound view with the grid's own Select. This
            // only happens when the grid accepts focus.
            if (dataGrid.Focus() && null != CurrentDataView) {
                for (int i = 0; i < CurrentDataView.Count; i++) {
                    dataGrid.Select(i);
                }
            }
        }

        /// <summary>
        /// Sets visibility on every item from iBegin to iEnd inclusive, the markers included. It
        /// checks the item at iBegin + 1 + iCurrent. For example, iBegin 20 and period value 3
        /// check item 24.
        /// </summary>
        private void SetupRadioMenu(Menu.MenuItemCollection items, int iBegin, int iEnd, bool fVisible, int iCurrent) {
            iCurrent += iBegin + 1;
            for (int i = iBegin; i <= iEnd; i++) {
                MenuItem item = items[i];
                item.Visible = fVisible;
                item.Checked = (i == iCurrent);
            }
        }

        #region ViewMenu

        /// <summary>
        /// カレントの CustomRowFilter 文字列を返します。
        /// item は、任意のメニュー項目を指定してください。 null でも構いません。
        /// 非 null 時は、可能な時には、メニュー項目の表示文字列を変更します。
        /// </summary>
        /// <param name="item">任意のメニュー項目</param>
        /// <returns>CustomRowFilter 文字列</returns>
        private string GetCustomRowFilter(MenuItem item) {
            DataGridCell ceCur = CurrentCell;
            int col = ceCur.ColumnNumber;
            int row = ceCur.RowNumber;
            // When no view is bound, or the cursor is on the grid's new-row line past the last
            // row, the menu item is disabled and there is no filter.
            if (null == CurrentDataView || row >= CurrentDataView.Count) {
                if (item != null) {
                    item.Enabled = false;
                }
                return null;
            }

            DataGridColumnStyle colCur = CurrentGridColumnStylesCollection[col];
            string name = colCur.MappingName;
            object obj = CurrentDataView[row][name];
            string strValue = obj.ToString();
            string filter;
            // A DBNull value becomes an IS NULL test, and the menu shows the column's NullText
            // instead of an empty string.
            if (Convert.IsDBNull(obj)) {
                filter = "[" + name + "] IS NULL";
                strValue = colCur.NullText;
            } else {
                // Single quotes are doubled for the expression syntax. For example, the value
                // O'Neil in column Name gives "[Name] = 'O''Neil'".
                filter = "[" + name + "] = '" + strValue.Replace("'", "''") + "'";
            }
            if (item != null) {
                item.Enabled = true;
                // The menu shows the column header and the value, so the user sees which filter a
                // click would apply.
                item.Text = string.Format("{0}列が [{1}] の行のみ(&F)", colCur.HeaderText, strValue);
            }
            return filter;
        }

        private void OnMenuPopupView(object sender, EventArgs e) {
            Menu menu = (Menu)sender;
            User user = _user;

            // 口座メニュー項目の個数を調整
            Menu.MenuItemCollection items = menu.MenuItems;
            int index = menuItemAccount0.Index;
            // Removing an item moves the next one into position i, so i never changes. The loop
            // stops at the first item whose text starts with '-', which means a separator must
            // follow the account list.
            for (int i = index + 1; ; ) {
                MenuItem item = items[i];
                if (item.Text[0] == '-') {
                    break;
                }
                items.Remove(item);
            }
            // 口座メニュー項目を設定
            menuItemAccount0.Visible = (0 != user.Accounts.Count);
            int iport = 0;
            foreach (Account port in user.Accounts) {
                string caption = port.Name;
                // Only the first ten accounts get accelerators, &1 to &10.
                if (iport < 10) {
                    // アクセラレータを設定
                    caption = "&" + (iport + 1) + " " + caption;
                }
                // The first account reuses the template item. The others get CloneMenu copies
                // inserted at index + iport, so their order matches Accounts and OnChangeAccount
                // can map an offset to an account.
                MenuItem item = menuItemAccount0;
                if (0 < iport) {
                    item = item.CloneMenu();
                }
                item.Text = caption;
                item.Checked = (port == CurrentAccount);
                if (0 < iport) {
                    items.Add(index + iport, item);
                }
                iport++;
            }

            #region 表示内容メニュー
            bool isAccountView = (ViewMode.Account == ViewMode);
            menuItemTransaction.Checked = isAccountView;
            menuItemSecurity.Checked = (ViewMode.SecurityList == ViewMode);
            menuItemPosition.Checked = (ViewMode.Position == ViewMode);
            menuItemGain.Checked = (ViewMode.Gain == ViewMode);
            // The collapse toggle appears only in the transaction view with an account selected,
            // and its check mirrors that account's Collapse flag.
            if (isAccountView && null != CurrentAccount) {
                menuItemCollapseSeparator.Visible = menuItemCollapse.Visible = true;
                menuItemCollapse.Checked = CurrentAccount.Collapse;
            } else {
                menuItemCollapseSeparator.Visible = menuItemCollapse.Visible = false;
            }
            // While no custom filter is set, the item's text is refreshed from the current cell.
            // While one is set, it stays checked with the text it had when the filter was chosen.
            if (null == CustomRowFilter) {
                menuItemCustomRowFilter.Checked = false;
                GetCustomRowFilter(menuItemCustomRowFilter);
            } else {
                menuItemCustomRowFilter.Checked = true;
            }

            // The period radio group is hidden in the security list, since that view ignores the
            // period.
            SetupRadioMenu(items, menuItemPeriodBegin.Index, menuItemPeriodEnd.Index
                ,(ViewMode != ViewMode.SecurityList), (int)Period);
            #endregion
        }

        private void OnChangeAccount(object sender, EventArgs e) {
			MenuItem item = (MenuItem)sender;
			// The offset from menuItemAccount0 equals the account's position in Accounts, given
			// the layout built by OnMenuPopupView.
			int iport = item.Index - menuItemAccount0.Index;
			Trace.WriteLine(string.Format("Account switched to {0}", iport));
            // The filter is cleared before the switch because the CurrentAccount setter rebinds
            // right away.
            _CustomRowFilter = null;
			CurrentAccount = _user.Accounts[iport];
		}

        private void OnViewTransaction(object sender, EventArgs e) {
            this.ViewMode = ViewMode.Account;
        }

        private void OnViewSecurityList(object sender, EventArgs e) {
            this.ViewMode = ViewMode.SecurityList;
        }

        private void menuItemPosition_Click(object sender, EventArgs e) {
            this.ViewMode = ViewMode.Position;
        }

        private void menuItemGain_Click(object sender, EventArgs e) {
            this.ViewMode = ViewMode.Gain;
        }

        private void menuItemCollapse_Click(object sender, EventArgs e) {
            // The local variable named user holds the current account. Its Collapse flag is
            // flipped, and the grid is rebound so the view reflects the new flag.
            Account user = CurrentAccount;
            if (null == user) return;
            user.Collapse = !user.Collapse;
            RefreshDataBinding();
        }

        private void menuItemCustomRowFilter_Click(object sender, EventArgs e) {
            // Toggles the filter: if one is set it is cleared, and otherwise one is built from the
            // current cell. Either way the setter rebinds.
            if (null != CustomRowFilter) {
                CustomRowFilter = null;
            } else {
                CustomRowFilter = GetCustomRowFilter(null);
            }
        }

        private void OnPeriod(object sender, EventArgs e) {
            MenuItem item = (MenuItem)sender;
            int i = item.Index - menuItemPeriod0.Index;
            // The cast trusts the menu layout: the n-th item after menuItemPeriod0 is Period value
            // n.
            this.Period = (Period)i;
        }

        private void OnPeriodCustom(object sender, EventArgs e) {
            using (PeriodDialog dlg = new PeriodDialog()) {
                // The dialog is seeded through the property getters, so the open-ended sentinels
                // arrive as MinDate and tomorrow.
                dlg.DateFrom = DateFrom;
                dlg.DateTo = DateTo;
                if (DialogResult.OK != dlg.ShowDialog(this)) return;

                DateFrom = dlg.DateFrom;
                DateTo = dlg.DateTo;
            }
            // The dates are stored first, and Period.Custom keeps them in the setter before
            // rebinding. Cancelling returns before any state changes.
            this.Period = Period.Custom;
        }
        #endregion
        #region Actions Menu
        private void OnMenuPopupActions(object sender, EventArgs e) {
            // Both fetch items stay disabled while the accounts report that an action is running.
            bool busy = Accounts.IsRunning;
            menuItemGetAllStatements.Enabled = menuItemNewAccount.Enabled = (false == busy);
        }

        /// <summary>
        /// すべての口座の記帳を開始します。
        /// </summary>
        private void OnGetAllStatements(bool fAlwaysNewAccount) {
            if (!Register.CheckFeature(this, true, true, true)) return;
            // Statements are fetched into the transaction view. A collapsed current account is
            // expanded and rebound first.
            if (ViewMode.Account != ViewMode) {
                ViewMode = ViewMode.Account;
            }
            if (ViewMode.Account == ViewMode
            && null != CurrentAccount
            && CurrentAccount.Collapse) {
                CurrentAccount.Collapse = false;
                RefreshDataBinding();
            }
            // The busy indicator brackets the fetch or the new-account action.
            BusyState.Begin("記帳を開始します...");
            // A new account is created when the caller asks for one or when no accounts exist yet;
            // otherwise statements are fetched for the existing accounts.
            if (fAlwaysNewAccount || (0 == _user.Accounts.Count)) {
                Accounts.NewAccount();
            } else {
                Accounts.GetStatements();
            }
            BusyState.End();
        }

        private void OnGetAllStatements(object sender, EventArgs e) {
            // The menu item for fetching all statements passes false, so a new account is created
            // only when none exists.
            OnGetAllStatements(false);
        }

        private void menuItemNewAccount_Click(object sender, EventArgs e) {
            // The new-account item forces account creation even when accounts already exist.
            OnGetAllStatements(true);
        }
        #endregion
        #endregion
    }
}
