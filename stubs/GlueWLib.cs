// Stand-in for the maker's GlueWLib library, which cannot be had here: licence registration,
// busy state, application helpers and [Registry] settings. The licence part stands in for a
// licence service and is not rebuilt: it is never registered and refuses every key.
using System;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;

namespace GlueWLib
{
	public static class Register
	{
		public static TimeSpan TrialExpireIn;
		public static string NotRegisteredMessage;
		public static string RegisteredMessage;
		public static string ExpiredMessage;
		public static string AppSettingsVersion;

		/// <summary>Site scripts the licence server would hand out; none is delivered here.</summary>
		public static XmlNode AppSettings { get; set; }

#pragma warning disable 67	// the state never changes: nothing registers
		public static event EventHandler StateChanged;
#pragma warning restore 67

		public static int DaysLeft { get { return 0; } }
		public static bool IsNotRegistered() { return true; }
		public static bool IsRegistered() { return false; }
		public static bool IsExpired() { return false; }

		/// <summary>
		/// The flags say whether the feature is allowed in the trial period, when not registered
		/// and when expired. Here the state is always "not registered".
		/// </summary>
		public static bool CheckFeature(IWin32Window owner, bool inTrial, bool notRegistered, bool expired)
		{
			if (notRegistered)
				return true;
			MessageBox.Show(owner, NotRegisteredMessage, Application2.Title, MessageBoxButtons.OK, MessageBoxIcon.Information);
			return false;
		}

		public static void NotRegisteredError(string text)
		{
			MessageBox.Show(text, Application2.Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			MessageBox.Show(NotRegisteredMessage, Application2.Title, MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		public static void AddHelpMenuItems(MenuItem help, bool separator)
		{
			if (separator)
				help.MenuItems.Add("-");
			help.MenuItems.Add("バージョン情報(&A)...", delegate {
				MessageBox.Show(Application2.Title + " バージョン " + Application.ProductVersion, Application2.Title);
			});
		}

		/// <summary>The registration dialog: it takes a key and always refuses it.</summary>
		public static void OnHelpMenuRegister(object sender, EventArgs e)
		{
			using (Form dlg = new Form()) {
				TextBox key = new TextBox();
				Button ok = new Button();
				Button cancel = new Button();
				key.SetBounds(12, 12, 260, 20);
				ok.SetBounds(116, 44, 75, 23);
				ok.Text = "登録";
				ok.DialogResult = DialogResult.OK;
				cancel.SetBounds(197, 44, 75, 23);
				cancel.Text = "キャンセル";
				cancel.DialogResult = DialogResult.Cancel;
				dlg.Text = "登録キーの入力";
				dlg.ClientSize = new System.Drawing.Size(284, 79);
				dlg.FormBorderStyle = FormBorderStyle.FixedDialog;
				dlg.StartPosition = FormStartPosition.CenterParent;
				dlg.AcceptButton = ok;
				dlg.CancelButton = cancel;
				dlg.Controls.AddRange(new Control[] { key, ok, cancel });
				if (dlg.ShowDialog(BusyState.DefaultOwner) == DialogResult.OK)
					MessageBox.Show(dlg, "登録キーが正しくありません。", Application2.Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
	}

	public static class BusyState
	{
		public class State
		{
			private string _text = "";
			public string Text {
				get { return _text; }
				set { _text = value; Show(); }
			}
		}

		public static Form DefaultOwner;
		public static readonly State Current = new State();
		private static int _depth;
		private static string _ownerText;

		public static bool IsBusy { get { return _depth > 0; } }

		public static void Begin(string text)
		{
			if (_depth++ == 0 && DefaultOwner != null)
				_ownerText = DefaultOwner.Text;
			Current.Text = text;
		}

		public static void End()
		{
			if (_depth == 0 || --_depth > 0 || DefaultOwner == null)
				return;
			DefaultOwner.Text = _ownerText;
			DefaultOwner.Cursor = Cursors.Default;
		}

		public static void OnActivated(object sender, EventArgs e)
		{
			Show();
		}

		private static void Show()
		{
			if (!IsBusy || DefaultOwner == null)
				return;
			DefaultOwner.Cursor = Cursors.WaitCursor;
			DefaultOwner.Text = _ownerText + " - " + Current.Text;
		}
	}

	public static class Application2
	{
		public static string Title { get { return "FinBook"; } }
		public static RegistryKey UserAppDataRegistry { get { return Application.UserAppDataRegistry; } }

		public static void Run(Form form)
		{
			Application.Run(form);
		}
	}

	/// <summary>A field kept under Application2.UserAppDataRegistry by its own name.</summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class RegistryAttribute : Attribute
	{
		public object DefaultValue;

		private static FieldInfo[] GetFields(object obj)
		{
			return obj.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		}

		public static void Load(object obj)
		{
			RegistryKey key = Application2.UserAppDataRegistry;
			foreach (FieldInfo field in GetFields(obj)) {
				RegistryAttribute attr = (RegistryAttribute)GetCustomAttribute(field, typeof(RegistryAttribute));
				if (attr == null)
					continue;
				object value = key.GetValue(field.Name) ?? attr.DefaultValue;
				if (value != null)
					field.SetValue(obj, Convert.ChangeType(value, field.FieldType));
			}
		}

		public static void Save(object obj)
		{
			RegistryKey key = Application2.UserAppDataRegistry;
			foreach (FieldInfo field in GetFields(obj)) {
				object value = field.GetValue(obj);
				if (IsDefined(field, typeof(RegistryAttribute)) && value != null)
					key.SetValue(field.Name, value.ToString());
			}
		}
	}
}
