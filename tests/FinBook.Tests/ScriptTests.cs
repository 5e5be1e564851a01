/*
 * Runs small LOGIN scripts, built from XML strings, through the browser that
 * Action.CreateWebBrowser makes, against pages in the test data folder. Scripts run while the
 * message loop is pumped; a test then checks the script's Variables and the dialog texts Modals
 * records. _wb holds the last browser started and is disposed with the test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using mshtml;
using Xunit;

namespace FinBook.Tests
{
	/// <summary>Site scripts run by WebBrowser on the stand-in browser over the pages in data/.</summary>
	public class ScriptTests : IDisposable
	{
		private static readonly string Site = new Uri(Reach.Data("")).AbsoluteUri.TrimEnd('/');
		private Func<Form, DialogResult> _answer = f => DialogResult.OK;
		private readonly Modals _modals;
		private readonly Form _owner = new Form();
		private WebBrowser _wb;

		public ScriptTests()
		{
			_modals = new Modals(f => _answer(f));
		}

		public void Dispose()
		{
			if (_wb != null)
				_wb.Dispose();
			_owner.Dispose();
			_modals.Dispose();
		}

		/// <summary>A user wired as frmMain wires it, over an empty ledger.</summary>
		private static User NewUser(Form owner)
		{
			User user = new User(owner, new Ledger().Save());
			user.NewFile();
			user.Actions.StatusTextChanged = delegate { };
			user.Accounts.AccountsChanged = delegate { };
			return user;
		}

		/// <summary>Starts a LOGIN script made of the given steps, with the other command sets given.</summary>
		private void Start(string steps, string sets = "")
		{
			XmlDocument doc = new XmlDocument();
			// The steps become the LOGIN set of an ACTIONS element, and any other sets, such as
			// LOGOUT, follow as its siblings.
			doc.LoadXml("<ACTIONS id='t' displayName='テスト'><LOGIN>" + steps.Replace("@SITE@", Site) + "</LOGIN>" + sets + "</ACTIONS>");
			_wb = new Action(NewUser(_owner), doc.DocumentElement).CreateWebBrowser();
			// Run does not wait for the script to end, so callers pump until IsRunning turns
			// false.
			_wb.Run("LOGIN");
		}

		/// <summary>Runs a LOGIN script made of the given steps and waits for it to end.</summary>
		private Variables Run(string steps)
		{
			Start(steps);
			// Pump stops after 60 seconds, so a stuck script fails at the assertions rather than
			// hanging.
			Reach.Pump(() => !_wb.IsRunning);
			return _wb.Variables;
		}

		private static DialogResult Fill(Form form, string text)
		{
			// The dialog's text box named T0 takes the value before OK is returned.
			form.Controls["T0"].Text = text;
			return DialogResult.OK;
		}

		[Fact]
		public void FetchRecordsTheNewestDayIntoANewAccount()
		{
			string settings = Path.Combine(Application.LocalUserAppDataPath, "FinBook.xml");
			// The settings copy points at the data folder and is deleted in finally, so it cannot
			// leak into other tests.
			File.WriteAllText(settings, File.ReadAllText(Reach.Data("FinBook.xml")).Replace("@SITE@", Site));
			try {
				User user = NewUser(_owner);
				_answer = f => f is dlgParam ? Fill(f, "taro") : DialogResult.OK;
				user.Accounts.NewAccount();
				// NewAccount runs its script in the background; pumping lets it finish.
				Reach.Pump(() => !user.Accounts.IsRunning);

				Assert.Equal(1, user.Accounts.Count);
				Assert.Equal("テスト証券", user.Accounts[0].Name);
				Assert.Equal("123-456", user.Accounts[0].AccountID);
				UserData.TradeDataTable trades = user.DataSet.Trade;
				Assert.Equal(2, trades.Count);
				Assert.Equal(-100300, trades[0].Amount);
				Assert.Equal(499500, trades[1].Amount);
				Assert.Equal(1, trades[1].TradeType);
				Assert.Equal(new DateTime(2026, 4, 8), trades[1].Date);
				Assert.Equal("北光電機", trades[1].SecName);
				Assert.Contains("1 日分だけ", string.Join("\n", _modals.Texts));

				_modals.Texts.Clear();
				// A second fetch asks only for the parameter and adds no trade, since that day is
				// already recorded.
				user.Accounts.GetStatements();
				Reach.Pump(() => !user.Accounts.IsRunning);
				Assert.Equal(2, trades.Count);
				Assert.Equal(new[] { "dlgParam" }, _modals.Texts);
				user.Accounts.DisposeWebBrowsers();
			} finally {
				File.Delete(settings);
			}
		}

		[Fact]
		public void LoopsBreakAndContinueAtTheirLevel()
		{
			// i runs 1 to 4 and skips n at i = 2, so n = 3. The inner loop continues at k = 1 and
			// 2, and at k = 3 break level 2 leaves both loops, so "never" is not set. Numeric
			// results of op are numbers, while a plain value stays the string "1".
			Variables vars = Run(
				"<set name='i' value='0'/><set name='n' value='0'/>" +
				"<loop><set name='i' value='$i' op='+' value2='1'/>" +
				"  <if><expr value='$i' op='==' value2='2'/><then><continue/></then></if>" +
				"  <set name='n' value='$n' op='+' value2='1'/>" +
				"  <if><expr value='$i' op='&gt;=' value2='4'/><then><break/></then></if></loop>" +
				"<set name='k' value='0'/>" +
				"<loop><loop><set name='k' value='$k' op='+' value2='1'/>" +
				"  <if><expr value='$k' op='&lt;' value2='3'/><then><continue/></then></if>" +
				"  <break level='2'/></loop>" +
				"  <set name='never' value='1'/></loop>" +
				"<set name='done' value='1'/>");
			Assert.Equal(4, vars["i"]);
			Assert.Equal(3, vars["n"]);
			Assert.Equal(3, vars["k"]);
			Assert.False(vars.ContainsKey("never"));
			Assert.Equal("1", vars["done"]);
		}

		[Fact]
		public void ValuesFollowOpsVariablesSelectAndDates()
		{
			// 1,200 × 3 = 3600, and 3600 / 7 truncates to 514, which is under 600. or is true
			// because 'x' is non-empty, and and is false because '' is empty. $$ yields a literal
			// $. "返済" matches before the else, and '.' fails on an empty value. The year-less
			// short date comes out in 2025, the value Year holds just before.
			Variables vars = Run(
				"<set name='a' value='1,200' op='*' value2='3'/>" +
				"<set name='d' value='$a' op='/' value2='7'/>" +
				"<set name='lt' value='$d' op='&lt;' value2='600'/>" +
				"<set name='or' value='0' op='or'><expr value=''/><expr value='x'/></set>" +
				"<set name='and' value='0' op='and'><expr value='x'/><expr value=''/></set>" +
				"<set name='copy' value='$a'/><set name='literal' value='$$a'/>" +
				"<select><expr value='信用返済'/>" +
				"  <case regexp='現物'><then><set name='t' value='0'/></then></case>" +
				"  <case regexp='返済'><then><set name='t' value='2'/></then></case>" +
				"  <else><set name='t' value='9'/></else></select>" +
				"<select><expr value=''/><case regexp='.'><then><set name='e' value='0'/></then></case>" +
				"  <else><set name='e' value='1'/></else></select>" +
				"<if><expr value='$lt'/><then><set name='then' value='1'/></then><else><set name='else' value='1'/></else></if>" +
				"<set name='Year' value='2025'/>" +
				"<set name='short' value='12/30' DateFormat='yyyy/M/d'/>" +
				"<set name='long' value='2026/1/5' DateFormat='yyyy/M/d'/>");
			Assert.Equal(3600, vars["a"]);
			Assert.Equal(514, vars["d"]);
			Assert.Equal(true, vars["lt"]);
			Assert.Equal(true, vars["or"]);
			Assert.Equal(false, vars["and"]);
			Assert.Equal("3600", vars["copy"]);
			Assert.Equal("$a", vars["literal"]);
			Assert.Equal("2", vars["t"]);
			Assert.Equal("1", vars["e"]);
			Assert.True(vars.ContainsKey("then") && !vars.ContainsKey("else"));
			Assert.Equal(new DateTime(2025, 12, 30), vars["short"]);
			Assert.Equal(new DateTime(2026, 1, 5), vars["long"]);
		}

		[Fact]
		public void PageStepsReadQueryStringsAndShowStepsThatDoNotFit()
		{
			// The missing third table shows one dialog naming the script and the step's XML, and
			// the script still goes on to set "after".
			Variables vars = Run(
				"<navigate href='@SITE@/history.html'/>" +
				"<parsequerystring prefix='q_'><a index='0'/></parsequerystring>" +
				"<set name='missing'><table index='2'/></set>" +
				"<set name='after' value='1'/>");
			Assert.Equal("7203", vars["q_code"]);
			Assert.Equal(true, vars["q_all"]);
			Assert.Single(_modals.Texts);
			Assert.Contains("テスト", _modals.Texts[0]);
			Assert.Contains("<table index=\"2\" />", _modals.Texts[0]);
			Assert.Equal("1", vars["after"]);
		}

		[Fact]
		public void MarkingLabelsEachLinkOnceByItsPath()
		{
			// Each link's marker div gets a title giving its path. T1R0C2A0 matches the table 1,
			// row 0, cell 2 path that ClickTracker records below.
			Run("<navigate href='@SITE@/history.html'/>");
			Reach.Call(_wb, "MarkElements");
			List<string> links = new List<string>();
			IHTMLElementCollection divs = (IHTMLElementCollection)_wb.Document.all.tags("div");
			for (int i = 0; i < divs.length; i++) {
				IHTMLElement div = (IHTMLElement)divs.item(i, null);
				if (div.innerHTML == "A")
					links.Add((string)div.getAttribute("title", 0));
			}
			Assert.Equal(new[] { "A0", "T1R0C1A0", "T1R0C2A0" }, links);
		}

		[Fact]
		public void ClickTrackerRecordsThePathOfAClickedLink()
		{
			Run("<navigate href='@SITE@/history.html'/>");
			using (ClickTracker tracker = new ClickTracker(Reach.Get<AxSHDocVw.AxWebBrowser>(_wb, "_wb"))) {
				// The menu item starts tracking; clicking the third link writes its path from HTML
				// down, each element with its index.
				Reach.Get<MenuItem>(tracker, "menuItem1").PerformClick();
				IHTMLElementCollection links = (IHTMLElementCollection)_wb.Document.all.tags("A");
				((IHTMLElement)links.item(2, null)).click();
				Assert.Equal("<HTML/><BODY index=\"0\"/><TABLE index=\"1\"/><TR index=\"0\"/><TD index=\"2\"/><A index=\"0\"/>\r\n",
					Reach.Get<TextBox>(tracker, "textBox").Text);
			}
		}

		[Fact]
		public void AbortAsksThenLogsOutAtTheNextPage()
		{
			// IsLogin is set so an abort runs LOGOUT; each wait holds the script until the next
			// page loads.
			Start("<set name='IsLogin' value='1'/><navigate href='@SITE@/history.html'/>" +
				"<wait/><set name='a' value='1'/><wait/><set name='b' value='1'/>",
				"<LOGOUT><set name='IsLogin' value=''/><set name='out' value='1'/></LOGOUT>");
			Reach.Pump(() => _wb.Document != null && _wb.Document.readyState == "complete");
			Button abort = Reach.Get<Button>(_wb, "bAbort");
			// Answering No keeps the script going, and the next page resumes it past the first
			// wait.
			_answer = f => DialogResult.No;
			Reach.Call(_wb, "bAbort_Click", abort, EventArgs.Empty);
			Reach.Call(_wb, "Navigate", Site + "/history.html");
			Reach.Pump(() => _wb.Variables.ContainsKey("a") || !_wb.IsRunning);
			Assert.Equal("1", _wb.Variables["a"]);

			// Yes does not stop at once: the run lasts until the next page, where LOGOUT runs
			// instead of setting "b". Both abort questions are recorded.
			_answer = f => DialogResult.Yes;
			Reach.Call(_wb, "bAbort_Click", abort, EventArgs.Empty);
			Assert.True(_wb.IsRunning);
			Reach.Call(_wb, "Navigate", Site + "/history.html");
			Reach.Pump(() => !_wb.IsRunning);
			Assert.Equal("1", _wb.Variables["out"]);
			Assert.False(_wb.Variables.ContainsKey("b"));
			Assert.Equal(2, _modals.Texts.Count);
		}

		[Fact]
		public void ParamsAreFilledOrCancelTheRun()
		{
			string steps = "<params><param name='UserID' displayName='ユーザー ID'/></params><set name='after' value='1'/>";
			_answer = f => Fill(f, "taro");
			Variables vars = Run(steps);
			Assert.Equal("taro", vars["UserID"]);
			Assert.Equal("1", vars["after"]);

			// Start replaces _wb, so the old browser is disposed first. Cancelling the parameter
			// dialog then ends the run before any step after params.
			_wb.Dispose();
			_answer = f => DialogResult.Cancel;
			vars = Run(steps);
			Assert.False(vars.ContainsKey("UserID"));
			Assert.False(vars.ContainsKey("after"));
		}
	}
}
