/*
 * Dialog built at runtime from the child elements of an XML node. Each child adds a label from its
 * displayName attribute and a text box prefilled from the browser object's variable named by its
 * name attribute. The form grows by one row per parameter. _texts[i] always pairs with _params[i],
 * and OK writes each box's text back to the variable of the same name.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using GlueWLib;

namespace FinBook
{
	/// <summary>
	/// パラメータフォーム
	/// </summary>
	public class dlgParam : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button bOK;
		private System.Windows.Forms.Button bCancel;
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.TextBox[] _texts;  
		private WebBrowser _wb;
		System.Xml.XmlNodeList _params;
		private const int xLabel = 8;
		private const int xText = 120;
		private const int y0 = 16;
		private const int yStep = 32;

		//コンストラクタ
		public dlgParam(WebBrowser wb, System.Xml.XmlNode node)
		{
			InitializeComponent();
			_wb = wb;
			_params = node.ChildNodes;
			this.Text = _wb.DisplayName;
			// Runs after InitializeComponent, because it renumbers the tab order of the buttons
			// created there.
			SetupControls();
		}

		//Dispose
		protected override void Dispose(bool disposing)
		{
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region コントロールの初期化
		//コントロールイニシャライズ
		private void InitializeComponent()
		{
            this.bOK = new System.Windows.Forms.Button();
            this.bCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // bOK
            // 
            this.bOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.bOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.bOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.bOK.Location = new System.Drawing.Point(82, 16);
            this.bOK.Name = "bOK";
            this.bOK.TabIndex = 6;
            this.bOK.Text = "OK";
            this.bOK.Click += new System.EventHandler(this.bOK_Click);
            // 
            // bCancel
            // 
            this.bCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.bCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.bCancel.Location = new System.Drawing.Point(170, 16);
            this.bCancel.Name = "bCancel";
            this.bCancel.TabIndex = 7;
            this.bCancel.Text = "キャンセル";
            // 
            // dlgParam
            // 
            this.AcceptButton = this.bOK;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
            this.CancelButton = this.bCancel;
            this.ClientSize = new System.Drawing.Size(258, 48);
            this.Controls.Add(this.bCancel);
            this.Controls.Add(this.bOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "dlgParam";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "dlgParam";
            this.Activated += new System.EventHandler(this.OnActivated);
            this.ResumeLayout(false);

		}
		#endregion

		#region コントロールメッセージ
		//メッセージ処理
		private void OnActivated( object sender, System.EventArgs e )
		{
			foreach(TextBox t in _texts)
			{
				// Focus goes to the first empty box; if every box has text, focus is left where it
				// was.
				if ( t.Text.Length == 0 )
				{
					t.Focus();
					return;
				}
			}
		}
		#endregion

		//コントロールのセットアップ
		#region コントロールのセットアップ
		private bool CheckBoolValue( System.Xml.XmlAttributeCollection attrs, string name)
		{
			System.Xml.XmlAttribute node = attrs[name];
			if (node == null)
				return false;
			// Only the exact lowercase value "true" counts as set; a missing attribute counts as
			// false.
			return(node.Value == "true");
		}

		private void SetupControls()
		{
			SuspendLayout();
			int n = 0;
			int y = y0;
		
			//パラメータ数
			int count = _params.Count;
			_texts = new TextBox[count];
			for ( int i = 0; i < count; i++ )
			{
				Label label = new Label();
				TextBox text = new TextBox();
			
				System.Xml.XmlNode node = _params[i];
				System.Xml.XmlAttributeCollection attrs = node.Attributes;

				// Centers the label vertically on its text box. For example, a 19px box and a 12px
				// font give an offset of 3.
				label.Location = new Point( xLabel, y + (text.Height - label.Font.Height) / 2 );
				label.Name = "L"+ i;
				label.TabIndex = n++;
				// displayName and name must both be present on each parameter element, or reading
				// Value throws NullReferenceException.
				label.Text = attrs["displayName"].Value + " :";
				Controls.Add( label );
			
				text.Location = new Point( xText, y );
				text.Name = "T"+ i;
				text.TabIndex = n++;
				// '\0' turns masking off, so only parameters marked password="true" show
				// asterisks.
				text.PasswordChar = CheckBoolValue(node.Attributes, "password")?'*':'\0';
				text.Text = _wb.Variables.GetString( attrs["name"].Value );
				Controls.Add( text );

				_texts[i] = text;
				y += yStep;
			}
		
			// The buttons take the last tab indexes after every label and box. Because they are
			// anchored bottom-right, they move down as the height grows by yStep per parameter,
			// 96px for three parameters.
			bOK.TabIndex = n++;
			bCancel.TabIndex = n++;

			//サイズ調整
			this.Height += yStep * count;
			ResumeLayout();
		}
		#endregion

		#region コントロールイベント
		//ＯＫボタン押下
		private void bOK_Click(object sender, System.EventArgs e)
		{
			int n = _params.Count;
			for ( int i = 0; i < n; i++ )
			{
				string value = _texts[i].Text;
				System.Xml.XmlNode node = _params[i];
				System.Xml.XmlAttributeCollection attrs = node.Attributes;
				// Variables are set in parameter order; the button's DialogResult of OK then
				// closes the form.
				_wb.Variables.Set( attrs["name"].Value, value );
			}
		}
		#endregion
	}
}
