/*
 * Tests how an account records imported trades held in script Variables, and how
 * Variables.PreMakeRecord derives withholding tax from a cash balance.
 */
using System;
using System.Windows.Forms;
using GlueWLib;
using Xunit;

namespace FinBook.Tests
{
	public class RecordTests
	{
		/// <summary>
		/// Builds the variables a site script would leave, with comma-grouped strings such as
		/// "2,500" that MakeRecord must parse.
		/// </summary>
		private static Variables Trade(DateTime date, string quantity)
		{
			Variables vars = new Variables(null);
			vars.Set("Date", date);
			vars.Set("Symbol", "6758");
			vars.Set("SecName", "銘柄6758");
			vars.Set("TradeType", "0");
			vars.Set("Quantity", quantity);
			vars.Set("Price", "2,500");
			vars.Set("Commission", "300");
			return vars;
		}

		[Fact]
		public void MakeRecordKeepsRecordedDaysAndTheTrialLimits()
		{
			DateTime first = new DateTime(2026, 1, 5);
			string path = new Ledger().Add(first, "7203", 0, 100, 1000).Save();
			using (Form owner = new Form())
			using (Modals modals = new Modals()) {
				User user = new User(owner, path);
				Account account = user.Accounts[0];
				UserData.TradeDataTable trades = user.DataSet.Trade;

				// The first day is already in the ledger, so it is refused. The next day is new,
				// and both its trades are accepted. A second new day in the same import run is
				// refused, and its dialog mentions the one-day limit.
				account.BeginImport();
				Assert.False(account.MakeRecord(Trade(first, "100")));
				Assert.True(account.MakeRecord(Trade(first.AddDays(1), "-1,000")));
				Assert.True(account.MakeRecord(Trade(first.AddDays(1), "200")));
				Assert.Empty(modals.Texts);
				Assert.False(account.MakeRecord(Trade(first.AddDays(2), "100")));
				Assert.Contains("1 日分だけ", modals.Texts[0]);
				Assert.Equal(3, trades.Count);
				// A sale of 1000 at 2500 yields a positive amount: -(-1000) × 2500 - 300.
				Assert.Equal(2500000 - 300, trades[1].Amount);
				Assert.Equal("銘柄6758", user.DataSet.Security.FindBySymbol("6758").Name);

				modals.Texts.Clear();
				// In a new run, a day 30 after the first is accepted and day 31 is refused, with a
				// dialog naming the 30-day limit.
				account.BeginImport();
				Assert.True(account.MakeRecord(Trade(first.AddDays(30), "100")));
				Assert.False(account.MakeRecord(Trade(first.AddDays(31), "100")));
				Assert.Contains("30 日分以上", modals.Texts[0]);
				Assert.Equal(4, trades.Count);
			}
		}

		[Fact]
		public void PreMakeRecordTakesWithholdingFromTheCashBalance()
		{
			using (Form owner = new Form()) {
				User user = new User(owner, new Ledger().Save());
				// An empty handler stands where the window would listen, as ScriptTests' NewUser
				// also sets.
				user.Actions.StatusTextChanged = delegate { };
				System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
				doc.LoadXml("<ACTIONS id='t' displayName='テスト'/>");
				WebBrowser wb = new Action(user, doc.DocumentElement).CreateWebBrowser();
				Variables vars = wb.Variables;

				vars.Set("Date", new DateTime(2026, 3, 31));
				vars.Set("AutoWithholding", "0.2");
				vars.Set("CashBalance", "8,000");
				vars.Set("Tax", "-100");
				vars.PreMakeRecord();
				// 2000 is 8,000 × 0.2 ÷ 0.8, not 8,000 × 0.2, and it is added to the existing -100
				// tax. AutoWithholding is removed so a second call does not take it again.
				Assert.Equal(2000, vars.GetInt("Withholding"));
				Assert.Equal(-2100, vars.GetInt("Tax"));
				Assert.False(vars.ContainsKey("AutoWithholding"));
				Assert.Equal("2026/3/31 分を記帳中です...", wb.StatusText);

				vars.Set("AutoWithholding", "0.2");
				vars.Set("CashBalance", "-5");
				// A negative balance yields zero withholding.
				vars.PreMakeRecord();
				Assert.Equal(0, vars.GetInt("Withholding"));
				wb.Dispose();
			}
		}
	}
}
