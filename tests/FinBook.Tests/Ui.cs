using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FinBook.Tests
{
	/// <summary>
	/// Answers the modal dialogs a job opens: a Windows Forms timer finds each one, records its
	/// message and presses the button whose DialogResult the answer gives.
	/// </summary>
	sealed class Modals : IDisposable
	{
		public readonly List<string> Texts = new List<string>();
		private readonly Func<Form, DialogResult> _answer;
		private readonly Timer _timer = new Timer();

		public Modals(Func<Form, DialogResult> answer = null)
		{
			_answer = answer ?? (f => DialogResult.OK);
			_timer.Interval = 50;
			_timer.Tick += OnTick;
			_timer.Start();
		}

		private void OnTick(object sender, EventArgs e)
		{
			foreach (Form form in Application.OpenForms.Cast<Form>().ToList()) {
				if (!form.Modal || !form.Visible)
					continue;
				FieldInfo message = form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
				Texts.Add(message != null ? (string)message.GetValue(form) : form.GetType().Name);
				DialogResult result = _answer(form);
				if (result == DialogResult.None)
					continue;	// answered by the answer itself
				// Mono's message box gives its No button the DialogResult Cancel: answer it directly.
				Button button = message == null ? FindButton(form, result) : null;
				if (button != null)
					button.PerformClick();
				else
					form.DialogResult = result;
			}
		}

		/// <summary>Answers a file dialog's form with the path, as a user types it and presses its open or save button.</summary>
		public static DialogResult Choose(Form form, string path)
		{
			FileDialog dialog = Reach.Get<FileDialog>(form, "owner");
			Reach.Get<ComboBox>(dialog, "fileNameComboBox").Text = path;
			Reach.Get<Button>(dialog, "openSaveButton").PerformClick();
			return DialogResult.None;
		}

		private static Button FindButton(Control parent, DialogResult result)
		{
			foreach (Control c in parent.Controls) {
				Button b = c as Button ?? FindButton(c, result);
				if (b != null && b.DialogResult == result)
					return b;
			}
			return null;
		}

		public void Dispose()
		{
			_timer.Dispose();
		}
	}

	/// <summary>Reaches the program's private members the way its menus and handlers do.</summary>
	static class Reach
	{
		private const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

		public static T Get<T>(object obj, string name)
		{
			Type type = obj as Type ?? obj.GetType();
			FieldInfo field = null;
			for (Type t = type; field == null && t != null; t = t.BaseType)
				field = t.GetField(name, Any);	// a base class's private field too
			return (T)(field != null ? field.GetValue(obj) : type.GetProperty(name, Any).GetValue(obj, null));
		}

		public static object Call(object obj, string name, params object[] args)
		{
			Type type = obj as Type ?? obj.GetType();
			foreach (MethodInfo m in type.GetMethods(Any))
				if (m.Name == name && Fits(m.GetParameters(), args))
					return m.Invoke(obj is Type ? null : obj, args);
			throw new MissingMethodException(type.Name, name);
		}

		private static bool Fits(ParameterInfo[] parameters, object[] args)
		{
			if (parameters.Length != args.Length)
				return false;
			for (int i = 0; i < args.Length; i++)
				if (args[i] != null && !parameters[i].ParameterType.IsInstanceOfType(args[i]))
					return false;
			return true;
		}

		public static void Pump(Func<bool> until)
		{
			DateTime limit = DateTime.Now.AddSeconds(60);
			while (!until() && DateTime.Now < limit) {
				Application.DoEvents();
				System.Threading.Thread.Sleep(10);
			}
		}

		public static string Data(string name)
		{
			return Path.Combine(Path.GetDirectoryName(new Uri(typeof(Reach).Assembly.CodeBase).LocalPath), "data", name);
		}
	}
}

namespace FinBook.Tests
{
	/// <summary>Writes a small ledger file with one account, as the program saves one.</summary>
	sealed class Ledger
	{
		private readonly UserData _data = new UserData();
		private readonly UserData.AccountRow _account;

		public Ledger()
		{
			_account = _data.Account.NewAccountRow();
			_account.Name = "テスト口座";
			_account.ActionID = "test";
			_account.AccountID = "123-456";
			_account.IsTrial = true;
			_data.Account.AddAccountRow(_account);
		}

		public Ledger Add(DateTime date, string symbol, int type, int quantity, int price, int commission = 0)
		{
			if (_data.Security.FindBySymbol(symbol) == null)
				_data.Security.AddSecurityRow(symbol, "銘柄" + symbol);
			UserData.TradeRow row = _data.Trade.NewTradeRow();
			row.idAccount = _account.ID;
			row.Date = date;
			row.Symbol = symbol;
			row.TradeType = type;
			row.Quantity = quantity;
			row.Price = price;
			row.Commission = commission;
			row.Amount = -quantity * price - commission;
			_data.Trade.AddTradeRow(row);
			return this;
		}

		public string Save()
		{
			string path = System.IO.Path.GetTempFileName();
			_data.WriteXml(path);
			return path;
		}
	}
}
