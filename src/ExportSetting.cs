/*
 * Dialog that picks which trades of the main form's current account are written out through
 * OFXWriter. The trades can be those since the last export, all trades, or a date range,
 * optionally merged into single lines. OnLoad presets the start date and the merge option from
 * earlier state. OK runs Export, which builds the period bounds and filters the account's view. It
 * writes the file only when rows remain and then advances the account's LastExported. Errors
 * during writing are shown in a message box.
 */
using System;
using System.Data;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using GlueWLib;

namespace FinBook
{
	/// <summary>
	/// Summary description for ExportSetting.
	/// </summary>
	public class ExportSetting : System.Windows.Forms.Form
	{
		/// <summary>必要なデザイナ変数です。</summary>
		private System.ComponentModel.Container components = null;

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button bOK;
		private System.Windows.Forms.Button bCancel;
		private System.Windows.Forms.RadioButton chkAllTran;
		private System.Windows.Forms.RadioButton chkNextTran;
		private System.Windows.Forms.RadioButton chkDateRange;
		private System.Windows.Forms.DateTimePicker dtpFrom;
		private System.Windows.Forms.DateTimePicker dtpTo;
		private CheckBox chkCollapse;
		private frmMain MainForm = null;
		/// <summary>
		/// Null when the main form has no current account, in which case OK closes the dialog
		/// without exporting.
		/// </summary>
		public Account Account = null;

		public ExportSetting(frmMain main)
		{
			InitializeComponent();

			MainForm = main;
			Account = main.CurrentAccount;
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing ) {
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows フォーム デザイナで生成されたコード 
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
            this.chkCollapse = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.chkAllTran = new System.Windows.Forms.RadioButton();
            this.bOK = new System.Windows.Forms.Button();
            this.bCancel = new System.Windows.Forms.Button();
            this.chkDateRange = new System.Windows.Forms.RadioButton();
            this.dtpTo = new System.Windows.Forms.DateTimePicker();
            this.dtpFrom = new System.Windows.Forms.DateTimePicker();
            this.chkNextTran = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // chkCollapse
            // 
            this.chkCollapse.Checked = true;
            this.chkCollapse.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkCollapse.Location = new System.Drawing.Point(16, 136);
            this.chkCollapse.Name = "chkCollapse";
            this.chkCollapse.Size = new System.Drawing.Size(368, 32);
            this.chkCollapse.TabIndex = 7;
            this.chkCollapse.Text = "同日の連続した同一銘柄、同一価格の取引を一行にまとめる(&C)";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(128, 70);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(64, 23);
            this.label1.TabIndex = 3;
            this.label1.Text = "開始日(&F) :";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(128, 96);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(64, 23);
            this.label2.TabIndex = 5;
            this.label2.Text = "終了日(&T) :";
            // 
            // chkAllTran
            // 
            this.chkAllTran.Location = new System.Drawing.Point(16, 40);
            this.chkAllTran.Name = "chkAllTran";
            this.chkAllTran.Size = new System.Drawing.Size(120, 24);
            this.chkAllTran.TabIndex = 1;
            this.chkAllTran.Text = "すべての取引(&A)";
            this.chkAllTran.Click += new System.EventHandler(this.OnRangeChanged);
            // 
            // bOK
            // 
            this.bOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.bOK.Location = new System.Drawing.Point(208, 184);
            this.bOK.Name = "bOK";
            this.bOK.TabIndex = 11;
            this.bOK.Text = "取り込む";
            this.bOK.Click += new System.EventHandler(this.bOK_Click);
            // 
            // bCancel
            // 
            this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.bCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.bCancel.Location = new System.Drawing.Point(296, 184);
            this.bCancel.Name = "bCancel";
            this.bCancel.TabIndex = 12;
            this.bCancel.Text = "キャンセル";
            // 
            // chkDateRange
            // 
            this.chkDateRange.Location = new System.Drawing.Point(16, 64);
            this.chkDateRange.Name = "chkDateRange";
            this.chkDateRange.TabIndex = 2;
            this.chkDateRange.Text = "日付指定(&D)";
            this.chkDateRange.Click += new System.EventHandler(this.OnRangeChanged);
            // 
            // dtpTo
            // 
            this.dtpTo.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dtpTo.Location = new System.Drawing.Point(200, 96);
            this.dtpTo.Name = "dtpTo";
            this.dtpTo.Size = new System.Drawing.Size(128, 19);
            this.dtpTo.TabIndex = 6;
            // 
            // dtpFrom
            // 
            this.dtpFrom.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dtpFrom.Location = new System.Drawing.Point(200, 64);
            this.dtpFrom.Name = "dtpFrom";
            this.dtpFrom.Size = new System.Drawing.Size(128, 19);
            this.dtpFrom.TabIndex = 4;
            // 
            // chkNextTran
            // 
            this.chkNextTran.Checked = true;
            this.chkNextTran.Location = new System.Drawing.Point(16, 16);
            this.chkNextTran.Name = "chkNextTran";
            this.chkNextTran.Size = new System.Drawing.Size(120, 24);
            this.chkNextTran.TabIndex = 0;
            this.chkNextTran.TabStop = true;
            this.chkNextTran.Text = "前回からの続き(&L)";
            this.chkNextTran.Click += new System.EventHandler(this.OnRangeChanged);
            // 
            // ExportSetting
            // 
            this.AcceptButton = this.bOK;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
            this.CancelButton = this.bCancel;
            this.ClientSize = new System.Drawing.Size(386, 216);
            this.Controls.Add(this.bCancel);
            this.Controls.Add(this.bOK);
            this.Controls.Add(this.chkCollapse);
            this.Controls.Add(this.dtpTo);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.dtpFrom);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.chkDateRange);
            this.Controls.Add(this.chkNextTran);
            this.Controls.Add(this.chkAllTran);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ExportSetting";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Money へ取り込む";
            this.Load += new System.EventHandler(this.OnLoad);
            this.ResumeLayout(false);

		}
		#endregion

		private void OnLoad(object sender, System.EventArgs e)
		{
			if ( Account != null ) {
				DateTime dt = Account.LastExported;
				if ( dt != DateTime.MinValue ) {
					// A date is preset only when the account has been exported before
					// (LastExported is not MinValue), and then it is the day after.
					dtpFrom.Value = dt.AddDays(1);
				}
			}
			// The merge option is shared with the main form and is written back there on each
			// export.
			chkCollapse.Checked = MainForm.OfxCollapse;
		}

		private void bOK_Click(object sender, System.EventArgs e)
		{
			if ( Account != null ) {
				((Button)sender).Enabled = false;
				Export( Account );
			}
			DialogResult = DialogResult.OK;
		}

		private void OnRangeChanged(object sender, System.EventArgs e)
		{
			// Shared by all three radio buttons, so the date pickers are enabled only while the
			// date range mode is chosen.
			bool enabled = chkDateRange.Checked;
			dtpFrom.Enabled = enabled;
			dtpTo.Enabled = enabled;
		}

		public void Export( Account account )
		{
			DataSet dataSet = account.User.DataSet;
			DateTime from = dtpFrom.Value.Date;
			DateTime to = dtpTo.Value.Date;
			if ( !chkDateRange.Checked ) {
				to = DateTime.MaxValue;
				// Outside date range mode, "all" has no lower bound and "continue" starts one
				// second after the last exported trade's date.
				from = chkAllTran.Checked ?
					DateTime.MinValue : account.LastExported.AddSeconds(1);
			}

			bool collapse = chkCollapse.Checked;
			MainForm.OfxCollapse = collapse;
			using ( DataView view = account.CreateDataView( collapse, true ) ) {
				view.RowFilter = frmMain.ConcatRowFilters(
					view.RowFilter,
					frmMain.GetPeriodFromRowFilter( from ),
					frmMain.GetPeriodToRowFilter( to ) );

				// An empty period writes no file, shows no message and leaves LastExported
				// unchanged.
				if ( view.Count == 0 ) {
					return;
				}

				BusyState.Begin( "出力中です..." );
				try {
					try {
						Export( account, view );
					} catch ( Exception e ) {
						// The error is reported here, and the dialog still ends with
						// DialogResult.OK from the click handler.
						MessageBox.Show( this, "エラーが発生し、実行できませんでした\n\n"+ e.Message,
							Application2.Title, MessageBoxButtons.OK, MessageBoxIcon.Stop );
					}
				} finally {
					// The busy state is ended in finally, so it is cleared even when the message
					// box path runs.
					BusyState.End();
				}
			}
		}

		private void Export( Account account, DataView view )
		{	
			// The last row of the view supplies the new LastExported. It is set only after the file
			// is written, so a failed export leaves it unchanged.
			UserData.TradeRow lastTran = (UserData.TradeRow)view[ view.Count-1 ].Row;

			OFXWriter writer = new OFXWriter();
			writer.Write( account, view );
			writer.Close();
			account.LastExported = lastTran.Date;
		}
	}
}
