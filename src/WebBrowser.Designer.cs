namespace FinBook {
	partial class WebBrowser {

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent() {
			this._wb = new AxSHDocVw.AxWebBrowser();
			this.tAddress = new System.Windows.Forms.TextBox();
			this._statusBar = new System.Windows.Forms.StatusBar();
			this.label1 = new System.Windows.Forms.Label();
			this.lStatus = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.bAbort = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// _wb
			// 
			this._wb.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this._wb.Location = new System.Drawing.Point(0, 72);
			this._wb.Name = "_wb";
			this._wb.Size = new System.Drawing.Size(632, 358);
			this._wb.TabIndex = 5;
			this._wb.DocumentComplete += new AxSHDocVw.DWebBrowserEvents2_DocumentCompleteEventHandler(this.OnDocumentComplete);
			this._wb.StatusTextChange += new AxSHDocVw.DWebBrowserEvents2_StatusTextChangeEventHandler(this.OnStatusTextChange);
			this._wb.TitleChange += new AxSHDocVw.DWebBrowserEvents2_TitleChangeEventHandler(this.OnTitleChange);
			// 
			// tAddress
			// 
			this.tAddress.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.tAddress.Location = new System.Drawing.Point(72, 8);
			this.tAddress.Name = "tAddress";
			this.tAddress.ReadOnly = true;
			this.tAddress.Size = new System.Drawing.Size(552, 19);
			this.tAddress.TabIndex = 1;
			this.tAddress.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnKeyDown);
			// 
			// _statusBar
			// 
			this._statusBar.Location = new System.Drawing.Point(0, 430);
			this._statusBar.Name = "_statusBar";
			this._statusBar.Size = new System.Drawing.Size(632, 22);
			this._statusBar.TabIndex = 6;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 11);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(64, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "アドレス(&D)";
			// 
			// lStatus
			// 
			this.lStatus.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lStatus.Location = new System.Drawing.Point(48, 42);
			this.lStatus.Name = "lStatus";
			this.lStatus.Size = new System.Drawing.Size(488, 16);
			this.lStatus.TabIndex = 3;
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = System.Drawing.SystemIcons.Information.ToBitmap();
			this.pictureBox1.Location = new System.Drawing.Point(8, 34);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(32, 32);
			this.pictureBox1.TabIndex = 2;
			this.pictureBox1.TabStop = false;
			// 
			// bAbort
			// 
			this.bAbort.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.bAbort.Enabled = false;
			this.bAbort.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.bAbort.Location = new System.Drawing.Point(549, 38);
			this.bAbort.Name = "bAbort";
			this.bAbort.TabIndex = 4;
			this.bAbort.Text = "中断";
			this.bAbort.Click += new System.EventHandler(this.bAbort_Click);
			// 
			// WebBrowser
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.ClientSize = new System.Drawing.Size(632, 452);
			this.Controls.Add(this.bAbort);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.lStatus);
			this.Controls.Add(this.label1);
			this.Controls.Add(this._statusBar);
			this.Controls.Add(this.tAddress);
			this.Controls.Add(this._wb);
			this.Name = "WebBrowser";
			this.ShowInTaskbar = false;
			this.Text = "WebBrowser";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.OnClosing);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
