namespace FinBook
{
	partial class frmMain
	{
		#region Windows フォーム デザイナで生成されたコード 
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
            this.mainMenu = new System.Windows.Forms.MainMenu();
            this.menuItemFile = new System.Windows.Forms.MenuItem();
            this.menuItemFileNew = new System.Windows.Forms.MenuItem();
            this.menuItemFileOpen = new System.Windows.Forms.MenuItem();
            this.menuItemFileSave = new System.Windows.Forms.MenuItem();
            this.menuItemFileSaveAs = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.menuItemExportCsv = new System.Windows.Forms.MenuItem();
            this.menuItemExportExcel = new System.Windows.Forms.MenuItem();
            this.menuItemExportOfx = new System.Windows.Forms.MenuItem();
            this.menuItemMRUBegin = new System.Windows.Forms.MenuItem();
            this.menuItemMRU0 = new System.Windows.Forms.MenuItem();
            this.menuItemMRU1 = new System.Windows.Forms.MenuItem();
            this.menuItemMRU2 = new System.Windows.Forms.MenuItem();
            this.menuItemMRU3 = new System.Windows.Forms.MenuItem();
            this.menuItemMRUEnd = new System.Windows.Forms.MenuItem();
            this.menuItemQuit = new System.Windows.Forms.MenuItem();
            this.menuItemEdit = new System.Windows.Forms.MenuItem();
            this.menuItemCopy = new System.Windows.Forms.MenuItem();
            this.menuItemSelectAll = new System.Windows.Forms.MenuItem();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.menuItemDelete = new System.Windows.Forms.MenuItem();
            this.menuItemView = new System.Windows.Forms.MenuItem();
            this.menuItemTransaction = new System.Windows.Forms.MenuItem();
            this.menuItemSecurity = new System.Windows.Forms.MenuItem();
            this.menuItemPosition = new System.Windows.Forms.MenuItem();
            this.menuItemGain = new System.Windows.Forms.MenuItem();
            this.menuItemAccountLim = new System.Windows.Forms.MenuItem();
            this.menuItemAccount0 = new System.Windows.Forms.MenuItem();
            this.menuItemAccountMax = new System.Windows.Forms.MenuItem();
            this.menuItemCollapseSeparator = new System.Windows.Forms.MenuItem();
            this.menuItemCollapse = new System.Windows.Forms.MenuItem();
            this.menuItemCustomRowFilterSeparator = new System.Windows.Forms.MenuItem();
            this.menuItemCustomRowFilter = new System.Windows.Forms.MenuItem();
            this.menuItemPeriodBegin = new System.Windows.Forms.MenuItem();
            this.menuItemPeriod0 = new System.Windows.Forms.MenuItem();
            this.menuItemPeriod1 = new System.Windows.Forms.MenuItem();
            this.menuItem5 = new System.Windows.Forms.MenuItem();
            this.menuItem6 = new System.Windows.Forms.MenuItem();
            this.menuItem7 = new System.Windows.Forms.MenuItem();
            this.menuItem8 = new System.Windows.Forms.MenuItem();
            this.menuItem10 = new System.Windows.Forms.MenuItem();
            this.menuItem11 = new System.Windows.Forms.MenuItem();
            this.menuItem12 = new System.Windows.Forms.MenuItem();
            this.menuItemPeriodEnd = new System.Windows.Forms.MenuItem();
            this.menuItemActions = new System.Windows.Forms.MenuItem();
            this.menuItemGetAllStatements = new System.Windows.Forms.MenuItem();
            this.menuItemNewAccount = new System.Windows.Forms.MenuItem();
            this.menuItemHelp = new System.Windows.Forms.MenuItem();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.dataGrid = new System.Windows.Forms.DataGrid();
            this.TradeTableStyle = new System.Windows.Forms.DataGridTableStyle();
            this.dataGridDateColumn = new System.Windows.Forms.DataGridTextBoxColumn();
            this.dataGridSymbolColumn = new System.Windows.Forms.DataGridTextBoxColumn();
            this.dataGridSecurityColumn = new System.Windows.Forms.DataGridTextBoxColumn();
            this.dataGridTradeTypeColumn = new System.Windows.Forms.DataGridTextBoxColumn();
            this.dataGridBuyOrSellColumn = new System.Windows.Forms.DataGridTextBoxColumn();
            this.dataGridQuantityColumn = new System.Windows.Forms.DataGridTextBoxColumn();
            this.dataGridPriceColumn = new System.Windows.Forms.DataGridTextBoxColumn();
            this.dataGridFeeColumn = new System.Windows.Forms.DataGridTextBoxColumn();
            this.dataGridTaxColumn = new System.Windows.Forms.DataGridTextBoxColumn();
            this.dataGridWithholdingColumn = new System.Windows.Forms.DataGridTextBoxColumn();
            this.dataGridOtherColumn = new System.Windows.Forms.DataGridTextBoxColumn();
            this.dataGridAmountColumn = new System.Windows.Forms.DataGridTextBoxColumn();
            this.dataGridCostColumn = new System.Windows.Forms.DataGridTextBoxColumn();
            this.dataGridQuoteCommissionColumn = new System.Windows.Forms.DataGridTextBoxColumn();
            this.dataGridQuoteTaxColumn = new System.Windows.Forms.DataGridTextBoxColumn();
            this.dataGridCashBalanceColumn = new System.Windows.Forms.DataGridTextBoxColumn();
            this.SecurityTableStyle = new System.Windows.Forms.DataGridTableStyle();
            this.dataGridTextBoxColumn1 = new System.Windows.Forms.DataGridTextBoxColumn();
            this.dataGridTextBoxColumn2 = new System.Windows.Forms.DataGridTextBoxColumn();
            this.PositionTableStyle = new System.Windows.Forms.DataGridTableStyle();
            this.dataGridTextBoxColumn3 = new System.Windows.Forms.DataGridTextBoxColumn();
            this.dataGridTextBoxColumn4 = new System.Windows.Forms.DataGridTextBoxColumn();
            this.dataGridTextBoxColumn5 = new System.Windows.Forms.DataGridTextBoxColumn();
            this.dataGridTextBoxColumn6 = new System.Windows.Forms.DataGridTextBoxColumn();
            this.dataGridTextBoxColumn7 = new System.Windows.Forms.DataGridTextBoxColumn();
            this.dataGridPositionCostColumn = new System.Windows.Forms.DataGridTextBoxColumn();
            this.GainTableStyle = new System.Windows.Forms.DataGridTableStyle();
            this.dataGridTextBoxColumn8 = new System.Windows.Forms.DataGridTextBoxColumn();
            this.dataGridTextBoxColumn9 = new System.Windows.Forms.DataGridTextBoxColumn();
            this.dataGridTextBoxColumn10 = new System.Windows.Forms.DataGridTextBoxColumn();
            this.dataGridTextBoxColumn11 = new System.Windows.Forms.DataGridTextBoxColumn();
            this.dataGridTextBoxColumn12 = new System.Windows.Forms.DataGridTextBoxColumn();
            this.dataGridTextBoxColumn13 = new System.Windows.Forms.DataGridTextBoxColumn();
            this.dataGridTextBoxColumn14 = new System.Windows.Forms.DataGridTextBoxColumn();
            this.dataGridTextBoxColumn15 = new System.Windows.Forms.DataGridTextBoxColumn();
            this.dataGridTextBoxColumn16 = new System.Windows.Forms.DataGridTextBoxColumn();
            this.dataGridGainColumn = new System.Windows.Forms.DataGridTextBoxColumn();
            this.dataGridTextBoxColumn18 = new System.Windows.Forms.DataGridTextBoxColumn();
            this._statusBar = new System.Windows.Forms.StatusBar();
            this.lExpire = new System.Windows.Forms.Label();
            this.picExpireWarning = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.dataGrid)).BeginInit();
            this._statusBar.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picExpireWarning)).BeginInit();
            this.SuspendLayout();
            // 
            // mainMenu
            // 
            this.mainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemFile,
            this.menuItemEdit,
            this.menuItemView,
            this.menuItemActions,
            this.menuItemHelp});
            // 
            // menuItemFile
            // 
            this.menuItemFile.Index = 0;
            this.menuItemFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemFileNew,
            this.menuItemFileOpen,
            this.menuItemFileSave,
            this.menuItemFileSaveAs,
            this.menuItem2,
            this.menuItemExportCsv,
            this.menuItemExportExcel,
            this.menuItemExportOfx,
            this.menuItemMRUBegin,
            this.menuItemMRU0,
            this.menuItemMRU1,
            this.menuItemMRU2,
            this.menuItemMRU3,
            this.menuItemMRUEnd,
            this.menuItemQuit});
            this.menuItemFile.Text = "ファイル(&F)";
            this.menuItemFile.Popup += new System.EventHandler(this.OnMenuPopupFile);
            // 
            // menuItemFileNew
            // 
            this.menuItemFileNew.Index = 0;
            this.menuItemFileNew.Text = "新規作成(&N)";
            this.menuItemFileNew.Click += new System.EventHandler(this.OnFileNew);
            // 
            // menuItemFileOpen
            // 
            this.menuItemFileOpen.Index = 1;
            this.menuItemFileOpen.Text = "開く(&O)...";
            this.menuItemFileOpen.Click += new System.EventHandler(this.OnFileOpen);
            // 
            // menuItemFileSave
            // 
            this.menuItemFileSave.Index = 2;
            this.menuItemFileSave.Text = "上書き保存(&S)";
            this.menuItemFileSave.Click += new System.EventHandler(this.OnFileSave);
            // 
            // menuItemFileSaveAs
            // 
            this.menuItemFileSaveAs.Index = 3;
            this.menuItemFileSaveAs.Text = "名前を付けて保存(&A)...";
            this.menuItemFileSaveAs.Click += new System.EventHandler(this.OnFileSaveAs);
            // 
            // menuItem2
            // 
            this.menuItem2.Index = 4;
            this.menuItem2.Text = "-";
            // 
            // menuItemExportCsv
            // 
            this.menuItemExportCsv.Index = 5;
            this.menuItemExportCsv.Text = "CSV 形式で保存(&C)...";
            this.menuItemExportCsv.Click += new System.EventHandler(this.OnExportCsv);
            // 
            // menuItemExportExcel
            // 
            this.menuItemExportExcel.Index = 6;
            this.menuItemExportExcel.Text = "Excel で開く(&E)";
            this.menuItemExportExcel.Click += new System.EventHandler(this.OnExportExcel);
            // 
            // menuItemExportOfx
            // 
            this.menuItemExportOfx.Index = 7;
            this.menuItemExportOfx.Text = "Money へ取り込む(&M)...";
            this.menuItemExportOfx.Click += new System.EventHandler(this.OnExportOfx);
            // 
            // menuItemMRUBegin
            // 
            this.menuItemMRUBegin.Index = 8;
            this.menuItemMRUBegin.Text = "-";
            // 
            // menuItemMRU0
            // 
            this.menuItemMRU0.Index = 9;
            this.menuItemMRU0.Text = "&1";
            this.menuItemMRU0.Click += new System.EventHandler(this.OnFileOpenMRU);
            // 
            // menuItemMRU1
            // 
            this.menuItemMRU1.Index = 10;
            this.menuItemMRU1.Text = "&2";
            this.menuItemMRU1.Click += new System.EventHandler(this.OnFileOpenMRU);
            // 
            // menuItemMRU2
            // 
            this.menuItemMRU2.Index = 11;
            this.menuItemMRU2.Text = "&3";
            this.menuItemMRU2.Click += new System.EventHandler(this.OnFileOpenMRU);
            // 
            // menuItemMRU3
            // 
            this.menuItemMRU3.Index = 12;
            this.menuItemMRU3.Text = "&4";
            this.menuItemMRU3.Click += new System.EventHandler(this.OnFileOpenMRU);
            // 
            // menuItemMRUEnd
            // 
            this.menuItemMRUEnd.Index = 13;
            this.menuItemMRUEnd.Text = "-";
            // 
            // menuItemQuit
            // 
            this.menuItemQuit.Index = 14;
            this.menuItemQuit.Text = "終了(&X)";
            this.menuItemQuit.Click += new System.EventHandler(this.OnQuit);
            // 
            // menuItemEdit
            // 
            this.menuItemEdit.Index = 1;
            this.menuItemEdit.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemCopy,
            this.menuItemSelectAll,
            this.menuItem3,
            this.menuItemDelete});
            this.menuItemEdit.Text = "編集(&E)";
            this.menuItemEdit.Popup += new System.EventHandler(this.OnMenuPopupEdit);
            // 
            // menuItemCopy
            // 
            this.menuItemCopy.Index = 0;
            this.menuItemCopy.Shortcut = System.Windows.Forms.Shortcut.CtrlC;
            this.menuItemCopy.Text = "コピー(&C)";
            this.menuItemCopy.Click += new System.EventHandler(this.menuItemCopy_Click);
            // 
            // menuItemSelectAll
            // 
            this.menuItemSelectAll.Index = 1;
            this.menuItemSelectAll.Shortcut = System.Windows.Forms.Shortcut.CtrlA;
            this.menuItemSelectAll.Text = "すべて選択(&A)";
            this.menuItemSelectAll.Click += new System.EventHandler(this.menuItemSelectAll_Click);
            // 
            // menuItem3
            // 
            this.menuItem3.Index = 2;
            this.menuItem3.Text = "-";
            // 
            // menuItemDelete
            // 
            this.menuItemDelete.Index = 3;
            this.menuItemDelete.Shortcut = System.Windows.Forms.Shortcut.Del;
            this.menuItemDelete.Text = "削除(&D)";
            this.menuItemDelete.Click += new System.EventHandler(this.OnDelete);
            // 
            // menuItemView
            // 
            this.menuItemView.Index = 2;
            this.menuItemView.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemTransaction,
            this.menuItemSecurity,
            this.menuItemPosition,
            this.menuItemGain,
            this.menuItemAccountLim,
            this.menuItemAccount0,
            this.menuItemAccountMax,
            this.menuItemCollapseSeparator,
            this.menuItemCollapse,
            this.menuItemCustomRowFilterSeparator,
            this.menuItemCustomRowFilter,
            this.menuItemPeriodBegin,
            this.menuItemPeriod0,
            this.menuItemPeriod1,
            this.menuItem5,
            this.menuItem6,
            this.menuItem7,
            this.menuItem8,
            this.menuItem10,
            this.menuItem11,
            this.menuItem12,
            this.menuItemPeriodEnd});
            this.menuItemView.Text = "表示(&V)";
            this.menuItemView.Popup += new System.EventHandler(this.OnMenuPopupView);
            // 
            // menuItemTransaction
            // 
            this.menuItemTransaction.Index = 0;
            this.menuItemTransaction.Text = "取引明細(&T)";
            this.menuItemTransaction.Click += new System.EventHandler(this.OnViewTransaction);
            // 
            // menuItemSecurity
            // 
            this.menuItemSecurity.Index = 1;
            this.menuItemSecurity.Text = "銘柄一覧(&S)";
            this.menuItemSecurity.Click += new System.EventHandler(this.OnViewSecurityList);
            // 
            // menuItemPosition
            // 
            this.menuItemPosition.Index = 2;
            this.menuItemPosition.Text = "保有銘柄(&P)";
            this.menuItemPosition.Click += new System.EventHandler(this.menuItemPosition_Click);
            // 
            // menuItemGain
            // 
            this.menuItemGain.Index = 3;
            this.menuItemGain.Text = "売買損益(&G)";
            this.menuItemGain.Click += new System.EventHandler(this.menuItemGain_Click);
            // 
            // menuItemAccountLim
            // 
            this.menuItemAccountLim.Index = 4;
            this.menuItemAccountLim.Text = "-";
            // 
            // menuItemAccount0
            // 
            this.menuItemAccount0.Index = 5;
            this.menuItemAccount0.Text = "&1 口座";
            this.menuItemAccount0.Click += new System.EventHandler(this.OnChangeAccount);
            // 
            // menuItemAccountMax
            // 
            this.menuItemAccountMax.Index = 6;
            this.menuItemAccountMax.Text = "-";
            this.menuItemAccountMax.Visible = false;
            // 
            // menuItemCollapseSeparator
            // 
            this.menuItemCollapseSeparator.Index = 7;
            this.menuItemCollapseSeparator.Text = "-";
            // 
            // menuItemCollapse
            // 
            this.menuItemCollapse.Index = 8;
            this.menuItemCollapse.Text = "まとめて表示(&L)";
            this.menuItemCollapse.Click += new System.EventHandler(this.menuItemCollapse_Click);
            // 
            // menuItemCustomRowFilterSeparator
            // 
            this.menuItemCustomRowFilterSeparator.Index = 9;
            this.menuItemCustomRowFilterSeparator.Text = "-";
            // 
            // menuItemCustomRowFilter
            // 
            this.menuItemCustomRowFilter.Index = 10;
            this.menuItemCustomRowFilter.Text = "選択したセルの値の行のみ(&F)";
            this.menuItemCustomRowFilter.Click += new System.EventHandler(this.menuItemCustomRowFilter_Click);
            // 
            // menuItemPeriodBegin
            // 
            this.menuItemPeriodBegin.Index = 11;
            this.menuItemPeriodBegin.Text = "-";
            // 
            // menuItemPeriod0
            // 
            this.menuItemPeriod0.Index = 12;
            this.menuItemPeriod0.RadioCheck = true;
            this.menuItemPeriod0.Text = "すべて";
            this.menuItemPeriod0.Click += new System.EventHandler(this.OnPeriod);
            // 
            // menuItemPeriod1
            // 
            this.menuItemPeriod1.Index = 13;
            this.menuItemPeriod1.RadioCheck = true;
            this.menuItemPeriod1.Text = "今月";
            this.menuItemPeriod1.Click += new System.EventHandler(this.OnPeriod);
            // 
            // menuItem5
            // 
            this.menuItem5.Index = 14;
            this.menuItem5.RadioCheck = true;
            this.menuItem5.Text = "先月";
            this.menuItem5.Click += new System.EventHandler(this.OnPeriod);
            // 
            // menuItem6
            // 
            this.menuItem6.Index = 15;
            this.menuItem6.RadioCheck = true;
            this.menuItem6.Text = "今年";
            this.menuItem6.Click += new System.EventHandler(this.OnPeriod);
            // 
            // menuItem7
            // 
            this.menuItem7.Index = 16;
            this.menuItem7.RadioCheck = true;
            this.menuItem7.Text = "昨年";
            this.menuItem7.Click += new System.EventHandler(this.OnPeriod);
            // 
            // menuItem8
            // 
            this.menuItem8.Index = 17;
            this.menuItem8.RadioCheck = true;
            this.menuItem8.Text = "過去 30 日";
            this.menuItem8.Click += new System.EventHandler(this.OnPeriod);
            // 
            // menuItem10
            // 
            this.menuItem10.Index = 18;
            this.menuItem10.RadioCheck = true;
            this.menuItem10.Text = "過去 3 か月";
            this.menuItem10.Click += new System.EventHandler(this.OnPeriod);
            // 
            // menuItem11
            // 
            this.menuItem11.Index = 19;
            this.menuItem11.RadioCheck = true;
            this.menuItem11.Text = "過去 6 か月";
            this.menuItem11.Click += new System.EventHandler(this.OnPeriod);
            // 
            // menuItem12
            // 
            this.menuItem12.Index = 20;
            this.menuItem12.RadioCheck = true;
            this.menuItem12.Text = "過去 12 か月";
            this.menuItem12.Click += new System.EventHandler(this.OnPeriod);
            // 
            // menuItemPeriodEnd
            // 
            this.menuItemPeriodEnd.Index = 21;
            this.menuItemPeriodEnd.RadioCheck = true;
            this.menuItemPeriodEnd.Text = "期間を指定(&C)...";
            this.menuItemPeriodEnd.Click += new System.EventHandler(this.OnPeriodCustom);
            // 
            // menuItemActions
            // 
            this.menuItemActions.Index = 3;
            this.menuItemActions.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemGetAllStatements,
            this.menuItemNewAccount});
            this.menuItemActions.Text = "記帳(&A)";
            this.menuItemActions.Popup += new System.EventHandler(this.OnMenuPopupActions);
            // 
            // menuItemGetAllStatements
            // 
            this.menuItemGetAllStatements.Index = 0;
            this.menuItemGetAllStatements.Text = "すべての口座を記帳(&A)";
            this.menuItemGetAllStatements.Click += new System.EventHandler(this.OnGetAllStatements);
            // 
            // menuItemNewAccount
            // 
            this.menuItemNewAccount.Index = 1;
            this.menuItemNewAccount.Text = "新しい口座を記帳(&N)...";
            this.menuItemNewAccount.Click += new System.EventHandler(this.menuItemNewAccount_Click);
            // 
            // menuItemHelp
            // 
            this.menuItemHelp.Index = 4;
            this.menuItemHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem1});
            this.menuItemHelp.Text = "ヘルプ(&H)";
            // 
            // menuItem1
            // 
            this.menuItem1.Index = 0;
            this.menuItem1.Text = "登録(&R)...";
            this.menuItem1.Click += new System.EventHandler(this.OnHelpMenuRegister);
            // 
            // TradeTableStyle
            // 
            this.TradeTableStyle.AllowSorting = false;
            this.TradeTableStyle.DataGrid = this.dataGrid;
            this.TradeTableStyle.GridColumnStyles.AddRange(new System.Windows.Forms.DataGridColumnStyle[] {
            this.dataGridDateColumn,
            this.dataGridSymbolColumn,
            this.dataGridSecurityColumn,
            this.dataGridTradeTypeColumn,
            this.dataGridBuyOrSellColumn,
            this.dataGridQuantityColumn,
            this.dataGridPriceColumn,
            this.dataGridFeeColumn,
            this.dataGridTaxColumn,
            this.dataGridWithholdingColumn,
            this.dataGridOtherColumn,
            this.dataGridAmountColumn,
            this.dataGridCostColumn,
            this.dataGridQuoteCommissionColumn,
            this.dataGridQuoteTaxColumn,
            this.dataGridCashBalanceColumn});
            this.TradeTableStyle.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            this.TradeTableStyle.MappingName = "Trade";
            this.TradeTableStyle.ReadOnly = true;
            // 
            // dataGridDateColumn
            // 
            this.dataGridDateColumn.Format = "yyyy/MM/dd";
            this.dataGridDateColumn.FormatInfo = null;
            this.dataGridDateColumn.HeaderText = "日付";
            this.dataGridDateColumn.MappingName = "Date";
            this.dataGridDateColumn.NullText = "";
            this.dataGridDateColumn.ReadOnly = true;
            this.dataGridDateColumn.Width = 72;
            // 
            // dataGridSymbolColumn
            // 
            this.dataGridSymbolColumn.Format = "";
            this.dataGridSymbolColumn.FormatInfo = null;
            this.dataGridSymbolColumn.HeaderText = "コード";
            this.dataGridSymbolColumn.MappingName = "Symbol";
            this.dataGridSymbolColumn.NullText = "";
            this.dataGridSymbolColumn.ReadOnly = true;
            this.dataGridSymbolColumn.Width = 40;
            // 
            // dataGridSecurityColumn
            // 
            this.dataGridSecurityColumn.Format = "";
            this.dataGridSecurityColumn.FormatInfo = null;
            this.dataGridSecurityColumn.HeaderText = "銘柄名";
            this.dataGridSecurityColumn.MappingName = "SecName";
            this.dataGridSecurityColumn.NullText = "";
            this.dataGridSecurityColumn.ReadOnly = true;
            this.dataGridSecurityColumn.Width = 110;
            // 
            // dataGridTradeTypeColumn
            // 
            this.dataGridTradeTypeColumn.Format = "";
            this.dataGridTradeTypeColumn.FormatInfo = null;
            this.dataGridTradeTypeColumn.HeaderText = "取引";
            this.dataGridTradeTypeColumn.MappingName = "TradeTypeName";
            this.dataGridTradeTypeColumn.NullText = "";
            this.dataGridTradeTypeColumn.ReadOnly = true;
            this.dataGridTradeTypeColumn.Width = 60;
            // 
            // dataGridBuyOrSellColumn
            // 
            this.dataGridBuyOrSellColumn.Format = "";
            this.dataGridBuyOrSellColumn.FormatInfo = null;
            this.dataGridBuyOrSellColumn.HeaderText = "売買";
            this.dataGridBuyOrSellColumn.MappingName = "BuyOrSell";
            this.dataGridBuyOrSellColumn.NullText = "";
            this.dataGridBuyOrSellColumn.ReadOnly = true;
            this.dataGridBuyOrSellColumn.Width = 36;
            // 
            // dataGridQuantityColumn
            // 
            this.dataGridQuantityColumn.Alignment = System.Windows.Forms.HorizontalAlignment.Right;
            this.dataGridQuantityColumn.Format = "#,##0";
            this.dataGridQuantityColumn.FormatInfo = null;
            this.dataGridQuantityColumn.HeaderText = "数量";
            this.dataGridQuantityColumn.MappingName = "Quantity";
            this.dataGridQuantityColumn.NullText = "";
            this.dataGridQuantityColumn.ReadOnly = true;
            this.dataGridQuantityColumn.Width = 56;
            // 
            // dataGridPriceColumn
            // 
            this.dataGridPriceColumn.Alignment = System.Windows.Forms.HorizontalAlignment.Right;
            this.dataGridPriceColumn.Format = "#,##0";
            this.dataGridPriceColumn.FormatInfo = null;
            this.dataGridPriceColumn.HeaderText = "単価";
            this.dataGridPriceColumn.MappingName = "Price";
            this.dataGridPriceColumn.NullText = "";
            this.dataGridPriceColumn.ReadOnly = true;
            this.dataGridPriceColumn.Width = 56;
            // 
            // dataGridFeeColumn
            // 
            this.dataGridFeeColumn.Alignment = System.Windows.Forms.HorizontalAlignment.Right;
            this.dataGridFeeColumn.Format = "#,##0";
            this.dataGridFeeColumn.FormatInfo = null;
            this.dataGridFeeColumn.HeaderText = "手数料";
            this.dataGridFeeColumn.MappingName = "Commission";
            this.dataGridFeeColumn.NullText = "";
            this.dataGridFeeColumn.ReadOnly = true;
            this.dataGridFeeColumn.Width = 50;
            // 
            // dataGridTaxColumn
            // 
            this.dataGridTaxColumn.Alignment = System.Windows.Forms.HorizontalAlignment.Right;
            this.dataGridTaxColumn.Format = "#,##0";
            this.dataGridTaxColumn.FormatInfo = null;
            this.dataGridTaxColumn.HeaderText = "税";
            this.dataGridTaxColumn.MappingName = "Tax";
            this.dataGridTaxColumn.NullText = "";
            this.dataGridTaxColumn.ReadOnly = true;
            this.dataGridTaxColumn.Width = 44;
            // 
            // dataGridWithholdingColumn
            // 
            this.dataGridWithholdingColumn.Alignment = System.Windows.Forms.HorizontalAlignment.Right;
            this.dataGridWithholdingColumn.Format = "#,##0";
            this.dataGridWithholdingColumn.FormatInfo = null;
            this.dataGridWithholdingColumn.HeaderText = "源泉徴収";
            this.dataGridWithholdingColumn.MappingName = "Withholding";
            this.dataGridWithholdingColumn.NullText = "";
            this.dataGridWithholdingColumn.ReadOnly = true;
            this.dataGridWithholdingColumn.Width = 56;
            // 
            // dataGridOtherColumn
            // 
            this.dataGridOtherColumn.Alignment = System.Windows.Forms.HorizontalAlignment.Right;
            this.dataGridOtherColumn.Format = "#,##0";
            this.dataGridOtherColumn.FormatInfo = null;
            this.dataGridOtherColumn.HeaderText = "その他";
            this.dataGridOtherColumn.MappingName = "Other";
            this.dataGridOtherColumn.NullText = "";
            this.dataGridOtherColumn.ReadOnly = true;
            this.dataGridOtherColumn.Width = 44;
            // 
            // dataGridAmountColumn
            // 
            this.dataGridAmountColumn.Alignment = System.Windows.Forms.HorizontalAlignment.Right;
            this.dataGridAmountColumn.Format = "#,##0";
            this.dataGridAmountColumn.FormatInfo = null;
            this.dataGridAmountColumn.HeaderText = "受渡金額";
            this.dataGridAmountColumn.MappingName = "Amount";
            this.dataGridAmountColumn.NullText = "";
            this.dataGridAmountColumn.ReadOnly = true;
            this.dataGridAmountColumn.Width = 76;
            // 
            // dataGridCostColumn
            // 
            this.dataGridCostColumn.Alignment = System.Windows.Forms.HorizontalAlignment.Right;
            this.dataGridCostColumn.Format = "#,##0";
            this.dataGridCostColumn.FormatInfo = null;
            this.dataGridCostColumn.HeaderText = "取得単価";
            this.dataGridCostColumn.MappingName = "Cost";
            this.dataGridCostColumn.NullText = "";
            this.dataGridCostColumn.ReadOnly = true;
            this.dataGridCostColumn.Width = 56;
            // 
            // dataGridQuoteCommissionColumn
            // 
            this.dataGridQuoteCommissionColumn.Alignment = System.Windows.Forms.HorizontalAlignment.Right;
            this.dataGridQuoteCommissionColumn.Format = "#,##0";
            this.dataGridQuoteCommissionColumn.FormatInfo = null;
            this.dataGridQuoteCommissionColumn.HeaderText = "建手数料";
            this.dataGridQuoteCommissionColumn.MappingName = "QuoteCommission";
            this.dataGridQuoteCommissionColumn.NullText = "";
            this.dataGridQuoteCommissionColumn.ReadOnly = true;
            this.dataGridQuoteCommissionColumn.Width = 56;
            // 
            // dataGridQuoteTaxColumn
            // 
            this.dataGridQuoteTaxColumn.Alignment = System.Windows.Forms.HorizontalAlignment.Right;
            this.dataGridQuoteTaxColumn.Format = "#,##0";
            this.dataGridQuoteTaxColumn.FormatInfo = null;
            this.dataGridQuoteTaxColumn.HeaderText = "建税";
            this.dataGridQuoteTaxColumn.MappingName = "QuoteTax";
            this.dataGridQuoteTaxColumn.NullText = "";
            this.dataGridQuoteTaxColumn.ReadOnly = true;
            this.dataGridQuoteTaxColumn.Width = 44;
            // 
            // dataGridCashBalanceColumn
            // 
            this.dataGridCashBalanceColumn.Alignment = System.Windows.Forms.HorizontalAlignment.Right;
            this.dataGridCashBalanceColumn.Format = "#,##0";
            this.dataGridCashBalanceColumn.FormatInfo = null;
            this.dataGridCashBalanceColumn.HeaderText = "現金残高";
            this.dataGridCashBalanceColumn.MappingName = "CashBalance";
            this.dataGridCashBalanceColumn.NullText = "";
            this.dataGridCashBalanceColumn.ReadOnly = true;
            this.dataGridCashBalanceColumn.Width = 80;
            // 
            // SecurityTableStyle
            // 
            this.SecurityTableStyle.DataGrid = this.dataGrid;
            this.SecurityTableStyle.GridColumnStyles.AddRange(new System.Windows.Forms.DataGridColumnStyle[] {
            this.dataGridTextBoxColumn1,
            this.dataGridTextBoxColumn2});
            this.SecurityTableStyle.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            this.SecurityTableStyle.MappingName = "Security";
            this.SecurityTableStyle.ReadOnly = true;
            // 
            // dataGridTextBoxColumn1
            // 
            this.dataGridTextBoxColumn1.Format = "";
            this.dataGridTextBoxColumn1.FormatInfo = null;
            this.dataGridTextBoxColumn1.HeaderText = "コード";
            this.dataGridTextBoxColumn1.MappingName = "Symbol";
            this.dataGridTextBoxColumn1.NullText = "";
            this.dataGridTextBoxColumn1.ReadOnly = true;
            this.dataGridTextBoxColumn1.Width = 50;
            // 
            // dataGridTextBoxColumn2
            // 
            this.dataGridTextBoxColumn2.Format = "";
            this.dataGridTextBoxColumn2.FormatInfo = null;
            this.dataGridTextBoxColumn2.HeaderText = "銘柄名";
            this.dataGridTextBoxColumn2.MappingName = "Name";
            this.dataGridTextBoxColumn2.NullText = "";
            this.dataGridTextBoxColumn2.ReadOnly = true;
            this.dataGridTextBoxColumn2.Width = 200;
            // 
            // PositionTableStyle
            // 
            this.PositionTableStyle.DataGrid = this.dataGrid;
            this.PositionTableStyle.GridColumnStyles.AddRange(new System.Windows.Forms.DataGridColumnStyle[] {
            this.dataGridTextBoxColumn3,
            this.dataGridTextBoxColumn4,
            this.dataGridTextBoxColumn5,
            this.dataGridTextBoxColumn6,
            this.dataGridTextBoxColumn7,
            this.dataGridPositionCostColumn});
            this.PositionTableStyle.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            this.PositionTableStyle.MappingName = "Position";
            this.PositionTableStyle.ReadOnly = true;
            // 
            // dataGridTextBoxColumn3
            // 
            this.dataGridTextBoxColumn3.Format = "";
            this.dataGridTextBoxColumn3.FormatInfo = null;
            this.dataGridTextBoxColumn3.HeaderText = "コード";
            this.dataGridTextBoxColumn3.MappingName = "Symbol";
            this.dataGridTextBoxColumn3.NullText = "";
            this.dataGridTextBoxColumn3.ReadOnly = true;
            this.dataGridTextBoxColumn3.Width = 40;
            // 
            // dataGridTextBoxColumn4
            // 
            this.dataGridTextBoxColumn4.Format = "";
            this.dataGridTextBoxColumn4.FormatInfo = null;
            this.dataGridTextBoxColumn4.HeaderText = "銘柄名";
            this.dataGridTextBoxColumn4.MappingName = "SecName";
            this.dataGridTextBoxColumn4.NullText = "";
            this.dataGridTextBoxColumn4.ReadOnly = true;
            this.dataGridTextBoxColumn4.Width = 140;
            // 
            // dataGridTextBoxColumn5
            // 
            this.dataGridTextBoxColumn5.Format = "";
            this.dataGridTextBoxColumn5.FormatInfo = null;
            this.dataGridTextBoxColumn5.HeaderText = "種別";
            this.dataGridTextBoxColumn5.MappingName = "TypeName";
            this.dataGridTextBoxColumn5.NullText = "";
            this.dataGridTextBoxColumn5.ReadOnly = true;
            this.dataGridTextBoxColumn5.Width = 60;
            // 
            // dataGridTextBoxColumn6
            // 
            this.dataGridTextBoxColumn6.Alignment = System.Windows.Forms.HorizontalAlignment.Right;
            this.dataGridTextBoxColumn6.Format = "#,##0";
            this.dataGridTextBoxColumn6.FormatInfo = null;
            this.dataGridTextBoxColumn6.HeaderText = "数量";
            this.dataGridTextBoxColumn6.MappingName = "Quantity";
            this.dataGridTextBoxColumn6.NullText = "";
            this.dataGridTextBoxColumn6.ReadOnly = true;
            this.dataGridTextBoxColumn6.Width = 60;
            // 
            // dataGridTextBoxColumn7
            // 
            this.dataGridTextBoxColumn7.Alignment = System.Windows.Forms.HorizontalAlignment.Right;
            this.dataGridTextBoxColumn7.Format = "#,##0.##";
            this.dataGridTextBoxColumn7.FormatInfo = null;
            this.dataGridTextBoxColumn7.HeaderText = "平均取得単価";
            this.dataGridTextBoxColumn7.MappingName = "AverageCost";
            this.dataGridTextBoxColumn7.NullText = "";
            this.dataGridTextBoxColumn7.ReadOnly = true;
            this.dataGridTextBoxColumn7.Width = 84;
            // 
            // dataGridPositionCostColumn
            // 
            this.dataGridPositionCostColumn.Alignment = System.Windows.Forms.HorizontalAlignment.Right;
            this.dataGridPositionCostColumn.Format = "#,##0";
            this.dataGridPositionCostColumn.FormatInfo = null;
            this.dataGridPositionCostColumn.HeaderText = "取得価額";
            this.dataGridPositionCostColumn.MappingName = "Cost";
            this.dataGridPositionCostColumn.NullText = "";
            this.dataGridPositionCostColumn.ReadOnly = true;
            this.dataGridPositionCostColumn.Width = 90;
            // 
            // GainTableStyle
            // 
            this.GainTableStyle.DataGrid = this.dataGrid;
            this.GainTableStyle.GridColumnStyles.AddRange(new System.Windows.Forms.DataGridColumnStyle[] {
            this.dataGridTextBoxColumn8,
            this.dataGridTextBoxColumn9,
            this.dataGridTextBoxColumn10,
            this.dataGridTextBoxColumn11,
            this.dataGridTextBoxColumn12,
            this.dataGridTextBoxColumn13,
            this.dataGridTextBoxColumn14,
            this.dataGridTextBoxColumn15,
            this.dataGridTextBoxColumn16,
            this.dataGridGainColumn,
            this.dataGridTextBoxColumn18});
            this.GainTableStyle.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            this.GainTableStyle.MappingName = "Gain";
            this.GainTableStyle.ReadOnly = true;
            // 
            // dataGridTextBoxColumn8
            // 
            this.dataGridTextBoxColumn8.Format = "yyyy/MM/dd";
            this.dataGridTextBoxColumn8.FormatInfo = null;
            this.dataGridTextBoxColumn8.HeaderText = "日付";
            this.dataGridTextBoxColumn8.MappingName = "Date";
            this.dataGridTextBoxColumn8.NullText = "";
            this.dataGridTextBoxColumn8.ReadOnly = true;
            this.dataGridTextBoxColumn8.Width = 72;
            // 
            // dataGridTextBoxColumn9
            // 
            this.dataGridTextBoxColumn9.Format = "";
            this.dataGridTextBoxColumn9.FormatInfo = null;
            this.dataGridTextBoxColumn9.HeaderText = "コード";
            this.dataGridTextBoxColumn9.MappingName = "Symbol";
            this.dataGridTextBoxColumn9.NullText = "";
            this.dataGridTextBoxColumn9.ReadOnly = true;
            this.dataGridTextBoxColumn9.Width = 40;
            // 
            // dataGridTextBoxColumn10
            // 
            this.dataGridTextBoxColumn10.Format = "";
            this.dataGridTextBoxColumn10.FormatInfo = null;
            this.dataGridTextBoxColumn10.HeaderText = "銘柄名";
            this.dataGridTextBoxColumn10.MappingName = "SecName";
            this.dataGridTextBoxColumn10.NullText = "";
            this.dataGridTextBoxColumn10.ReadOnly = true;
            this.dataGridTextBoxColumn10.Width = 110;
            // 
            // dataGridTextBoxColumn11
            // 
            this.dataGridTextBoxColumn11.Format = "";
            this.dataGridTextBoxColumn11.FormatInfo = null;
            this.dataGridTextBoxColumn11.HeaderText = "種別";
            this.dataGridTextBoxColumn11.MappingName = "TypeName";
            this.dataGridTextBoxColumn11.NullText = "";
            this.dataGridTextBoxColumn11.ReadOnly = true;
            this.dataGridTextBoxColumn11.Width = 60;
            // 
            // dataGridTextBoxColumn12
            // 
            this.dataGridTextBoxColumn12.Alignment = System.Windows.Forms.HorizontalAlignment.Right;
            this.dataGridTextBoxColumn12.Format = "#,##0";
            this.dataGridTextBoxColumn12.FormatInfo = null;
            this.dataGridTextBoxColumn12.HeaderText = "数量";
            this.dataGridTextBoxColumn12.MappingName = "Quantity";
            this.dataGridTextBoxColumn12.NullText = "";
            this.dataGridTextBoxColumn12.ReadOnly = true;
            this.dataGridTextBoxColumn12.Width = 56;
            // 
            // dataGridTextBoxColumn13
            // 
            this.dataGridTextBoxColumn13.Alignment = System.Windows.Forms.HorizontalAlignment.Right;
            this.dataGridTextBoxColumn13.Format = "#,##0";
            this.dataGridTextBoxColumn13.FormatInfo = null;
            this.dataGridTextBoxColumn13.HeaderText = "単価";
            this.dataGridTextBoxColumn13.MappingName = "Price";
            this.dataGridTextBoxColumn13.NullText = "";
            this.dataGridTextBoxColumn13.ReadOnly = true;
            this.dataGridTextBoxColumn13.Width = 56;
            // 
            // dataGridTextBoxColumn14
            // 
            this.dataGridTextBoxColumn14.Alignment = System.Windows.Forms.HorizontalAlignment.Right;
            this.dataGridTextBoxColumn14.Format = "#,##0";
            this.dataGridTextBoxColumn14.FormatInfo = null;
            this.dataGridTextBoxColumn14.HeaderText = "売却金額";
            this.dataGridTextBoxColumn14.MappingName = "Amount";
            this.dataGridTextBoxColumn14.NullText = "";
            this.dataGridTextBoxColumn14.ReadOnly = true;
            this.dataGridTextBoxColumn14.Width = 76;
            // 
            // dataGridTextBoxColumn15
            // 
            this.dataGridTextBoxColumn15.Alignment = System.Windows.Forms.HorizontalAlignment.Right;
            this.dataGridTextBoxColumn15.Format = "#,##0.##";
            this.dataGridTextBoxColumn15.FormatInfo = null;
            this.dataGridTextBoxColumn15.HeaderText = "平均取得単価";
            this.dataGridTextBoxColumn15.MappingName = "AverageCost";
            this.dataGridTextBoxColumn15.NullText = "";
            this.dataGridTextBoxColumn15.ReadOnly = true;
            this.dataGridTextBoxColumn15.Width = 84;
            // 
            // dataGridTextBoxColumn16
            // 
            this.dataGridTextBoxColumn16.Alignment = System.Windows.Forms.HorizontalAlignment.Right;
            this.dataGridTextBoxColumn16.Format = "#,##0";
            this.dataGridTextBoxColumn16.FormatInfo = null;
            this.dataGridTextBoxColumn16.HeaderText = "取得価額";
            this.dataGridTextBoxColumn16.MappingName = "Cost";
            this.dataGridTextBoxColumn16.NullText = "";
            this.dataGridTextBoxColumn16.ReadOnly = true;
            this.dataGridTextBoxColumn16.Width = 76;
            // 
            // dataGridGainColumn
            // 
            this.dataGridGainColumn.Alignment = System.Windows.Forms.HorizontalAlignment.Right;
            this.dataGridGainColumn.Format = "#,##0";
            this.dataGridGainColumn.FormatInfo = null;
            this.dataGridGainColumn.HeaderText = "損益";
            this.dataGridGainColumn.MappingName = "Gain";
            this.dataGridGainColumn.NullText = "";
            this.dataGridGainColumn.ReadOnly = true;
            this.dataGridGainColumn.Width = 76;
            // 
            // dataGridTextBoxColumn18
            // 
            this.dataGridTextBoxColumn18.Alignment = System.Windows.Forms.HorizontalAlignment.Right;
            this.dataGridTextBoxColumn18.Format = "#,##0";
            this.dataGridTextBoxColumn18.FormatInfo = null;
            this.dataGridTextBoxColumn18.HeaderText = "源泉徴収";
            this.dataGridTextBoxColumn18.MappingName = "Withholding";
            this.dataGridTextBoxColumn18.NullText = "";
            this.dataGridTextBoxColumn18.ReadOnly = true;
            this.dataGridTextBoxColumn18.Width = 56;
            // 
            // dataGrid
            // 
            this.dataGrid.AllowSorting = false;
            this.dataGrid.CaptionVisible = false;
            this.dataGrid.DataMember = "";
            this.dataGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGrid.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            this.dataGrid.Location = new System.Drawing.Point(0, 0);
            this.dataGrid.Name = "dataGrid";
            this.dataGrid.Size = new System.Drawing.Size(760, 458);
            this.dataGrid.TabIndex = 0;
            this.dataGrid.TableStyles.AddRange(new System.Windows.Forms.DataGridTableStyle[] {
            this.TradeTableStyle,
            this.SecurityTableStyle,
            this.PositionTableStyle,
            this.GainTableStyle});
            this.dataGrid.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnMouseDown);
            this.dataGrid.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnMouseUp);
            // 
            // _statusBar
            // 
            this._statusBar.Controls.Add(this.picExpireWarning);
            this._statusBar.Controls.Add(this.lExpire);
            this._statusBar.Location = new System.Drawing.Point(0, 458);
            this._statusBar.Name = "_statusBar";
            this._statusBar.Size = new System.Drawing.Size(760, 22);
            this._statusBar.TabIndex = 1;
            // 
            // lExpire
            // 
            this.lExpire.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lExpire.Location = new System.Drawing.Point(584, 4);
            this.lExpire.Name = "lExpire";
            this.lExpire.Size = new System.Drawing.Size(156, 16);
            this.lExpire.TabIndex = 1;
            this.lExpire.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // picExpireWarning
            // 
            this.picExpireWarning.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.picExpireWarning.Image = System.Drawing.SystemIcons.Warning.ToBitmap();
            this.picExpireWarning.Location = new System.Drawing.Point(566, 4);
            this.picExpireWarning.Name = "picExpireWarning";
            this.picExpireWarning.Size = new System.Drawing.Size(16, 16);
            this.picExpireWarning.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.picExpireWarning.TabIndex = 0;
            this.picExpireWarning.TabStop = false;
            // 
            // frmMain
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
            this.ClientSize = new System.Drawing.Size(760, 480);
            this.Controls.Add(this.dataGrid);
            this.Controls.Add(this._statusBar);
            this.Menu = this.mainMenu;
            this.Name = "frmMain";
            this.Text = GlueWLib.Application2.Title;
            this.Activated += new System.EventHandler(this.OnActivated);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.OnClosing);
            this.Closed += new System.EventHandler(this.OnClosed);
            ((System.ComponentModel.ISupportInitialize)(this.dataGrid)).EndInit();
            this._statusBar.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.picExpireWarning)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion
	}
}
