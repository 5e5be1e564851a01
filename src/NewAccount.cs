/*
 * Lets the user pick one site for a new account from a modal list and returns it; ChooseAction
 * creates, shows and disposes the dialog in one call.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace FinBook
{
	/// <summary>
	/// 新しい口座を記帳するサイトを選ぶダイアログです。
	/// </summary>
	public class NewAccount : System.Windows.Forms.Form
	{
		/// <summary>必要なデザイナ変数です。</summary>
		private System.ComponentModel.Container components = null;

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ListBox lbActions;
		private System.Windows.Forms.Button bOK;
		private System.Windows.Forms.Button bCancel;

		public NewAccount( User user )
		{
			InitializeComponent();

			// DisplayMember is set before binding, so each list entry shows its DisplayName.
			lbActions.DisplayMember = "DisplayName";
			lbActions.DataSource = user.Actions;
		}

		/// <summary>
		/// 選ばれたサイトを返します。キャンセルされたか、何も選ばれていないときは null です。
		/// </summary>
		public static Action ChooseAction( User user )
		{
			using ( NewAccount dlg = new NewAccount( user ) ) {
				// Only the OK button, or Enter through AcceptButton, yields DialogResult.OK;
				// Cancel, Esc or closing the window all return null.
				if ( dlg.ShowDialog( user.OwnerWindow ) != DialogResult.OK )
					return null;
				// With no item selected, SelectedItem is null and the cast passes that null
				// through.
				return (Action)dlg.lbActions.SelectedItem;
			}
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
            this.label1 = new System.Windows.Forms.Label();
            this.lbActions = new System.Windows.Forms.ListBox();
            this.bOK = new System.Windows.Forms.Button();
            this.bCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(16, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(264, 16);
            this.label1.TabIndex = 0;
            this.label1.Text = "記帳する証券会社(&S) :";
            // 
            // lbActions
            // 
            this.lbActions.ItemHeight = 12;
            this.lbActions.Location = new System.Drawing.Point(16, 36);
            this.lbActions.Name = "lbActions";
            this.lbActions.Size = new System.Drawing.Size(264, 124);
            this.lbActions.TabIndex = 1;
            // 
            // bOK
            // 
            this.bOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.bOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.bOK.Location = new System.Drawing.Point(120, 172);
            this.bOK.Name = "bOK";
            this.bOK.TabIndex = 2;
            this.bOK.Text = "OK";
            // 
            // bCancel
            // 
            this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.bCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.bCancel.Location = new System.Drawing.Point(205, 172);
            this.bCancel.Name = "bCancel";
            this.bCancel.TabIndex = 3;
            this.bCancel.Text = "キャンセル";
            // 
            // NewAccount
            // 
            this.AcceptButton = this.bOK;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
            this.CancelButton = this.bCancel;
            this.ClientSize = new System.Drawing.Size(296, 208);
            this.Controls.Add(this.bCancel);
            this.Controls.Add(this.bOK);
            this.Controls.Add(this.lbActions);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NewAccount";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "新しい口座";
            this.ResumeLayout(false);

		}
		#endregion
	}
}
