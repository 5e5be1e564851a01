/*
 * Keeps named record values in a Hashtable and reads them back as string, int, double or DateTime,
 * optionally removing each entry as it is read. Set is the writing path used by ParseQueryString
 * and PreMakeRecord; it replaces entries and mirrors StatusText onto the browser form given to the
 * constructor. PreMakeRecord, run before a record is made, shows the date and converts an
 * AutoWithholding rate into Tax and Withholding.
 */
using System;
using System.Collections;

namespace FinBook
{
	/// <summary>
	/// 改訂２．０５α
	/// 変数名と変数値を管理するクラスです
	/// Bookが保持する辞書はディクショナリではなく、これを継承しています
	/// </summary>
	public class Variables : Hashtable
	{
		private WebBrowser _wb;

		/// <summary>
		/// コンストラクタです
		/// </summary>
		/// <param name="wb">親（フォーム）を指定します</param>
		public Variables(WebBrowser wb)
		{
			_wb = wb;
		}
		#region "入出力変換"
		/// <summary>
		/// 文字をIntに変換します
		/// </summary>
		/// <param name="val">文字の整数表現です.カンマ区切りのものでも対応しています</param>
		public static int ConvertToInt(string val)
		{
			// Commas are stripped before parsing, so "1,234" gives 1234; text that is still not an
			// integer makes int.Parse throw.
			return int.Parse(val.Replace(",", ""));
		}

		/// <summary>
		/// Objectをintに変換します
		/// </summary>
		/// <param name="val">整数表現のオブジェクトを指定します</param>
		/// <returns>変換されたIntです</returns>
		public static int ConvertToInt(object val)
		{
			return ConvertToInt(val.ToString());
		}
		#endregion

		#region "Delete & Get"
		/// <summary>
		/// 指定された変数名の変数値を取り出して削除します
		/// </summary>
		/// <param name="name">削除する変数名を指定します</param>
		/// <returns>取り出した変数値を返します</returns>
		public object GetAndRemove(string name)
		{
			object ret = this[name];
			// Hashtable's indexer yields null for a missing key, so a missing name returns null
			// without touching the table.
			if (ret != null)
			{
				this.Remove(name);
			}
			return ret;
		}

		/// <summary>
		/// 指定された変数名の変数値を取り出します
		/// </summary>
		/// <param name="name">変数名を指定します</param>
		/// <param name="fRemove">取り出して削除するかどうかを指定します</param>
		public string GetString(string name, bool fRemove)
		{
			object val = this[name];
			if (val == null)
			{
				return "";
			}
			if (fRemove)
			{
				this.Remove(name);
			}
			return val.ToString();
		}

		/// <summary>
		/// 指定された変数名の変数値を取り出します
		/// 削除はしません
		/// </summary>
		public string GetString(string name)
		{
			return GetString(name, false);
		}

		/// <summary>
		/// 指定された変数名の変数値を取り出して削除します
		/// </summary>
		public string GetStringAndRemove(string name)
		{
			return GetString(name, true);
		}

		/// <summary>
		/// 変数名の変数値を数値で取得します
		/// </summary>
		/// <param name="name">変数名を指定します</param>
		/// <param name="defaultValue">規定値を指定します</param>
		/// <param name="fRemove">取り出して削除するかどうかを指定します</param>
		public int GetInt(string name, int defaultValue, bool fRemove)
		{
			object val = this[name];
			if (val == null)
			{
				return defaultValue;
			}
			// Removal happens before conversion, so the entry is gone even if parsing then throws.
			if (fRemove)
			{
				this.Remove(name);
			}
			if (val.GetType() == typeof(int))
			{
				return (int)val;
			}
			return ConvertToInt(val.ToString());
		}

		/// <summary>
		/// 変数名の変数値を数値で取得します
		/// 削除はしません
		/// </summary>
		/// <param name="name">変数名を指定します</param>
		public int GetInt(string name)
		{
			return GetInt(name, 0, false);
		}

		/// <summary>
		/// 変数名の変数値を数値で取得します
		/// 削除します
		/// </summary>
		/// <param name="name">変数名を指定します</param>
		public int GetIntAndRemove(string name)
		{
			return GetInt(name, 0, true);
		}

		/// <summary>
		/// 変数名の変数値を数値で取得します
		/// </summary>
		/// <param name="name">変数名を指定します</param>
		/// <param name="defaultValue">規定値を指定します</param>
		/// <param name="fRemove">取り出して削除するかどうかを指定します</param>
		public double GetDouble(string name, double defaultValue, bool fRemove)
		{
			object val = this[name];
			if (val == null)
			{
				return defaultValue;
			}
			if (fRemove)
			{
				this.Remove(name);
			}
			return double.Parse(val.ToString());
		}

		/// <summary>
		/// 変数名の変数値を日時の型で取得します
		/// </summary>
		/// <param name="name">変数名を指定します</param>
		public DateTime GetDateTime(string name)
		{
			// Unlike the other getters there is no default: the stored value must be a boxed
			// DateTime for the cast to succeed.
			return (DateTime)this[name];
		}
		#endregion

		/// <summary>
		/// 値を総記録対象の変数値として設定します
		/// </summary>
		/// <param name="name">変数名を指定します</param>
		/// <param name="val">変数値を指定します</param>
		public void Set(string name, object val)
		{
			// Hashtable.Add throws on an existing key, so any old entry is removed first; a null
			// or empty value therefore just deletes the name.
			if (this.ContainsKey(name))
			{
				this.Remove(name);
			}
			if (val != null && val.ToString() != "")
			{
				this.Add(name, val);
			}
			switch (name)
			{
				case "StatusText":
					//ステータステキストだけは更新する
					_wb.StatusText = val.ToString();
					break;
			}
		}

		#region "QueryString関連"
		private static char[] _querySep = new char[] { '=' };
		/// <summary>
		/// クエリストリングを解析し、変数名に格納します
		/// </summary>
		/// <param name="uri">解析対象のURLを指定します</param>
		/// <param name="prefix">先頭に自動的に付ける文字を指定します</param>
		public void ParseQueryString(Uri uri, string prefix)
		{
			if (prefix == null)
			{
				prefix = "";
			}
			string query = uri.Query;
			if (query.Length > 0 && query[0] == '?')
			{
				//先頭の「?」は削除する
				query = query.Substring(1);
			}
			foreach (string param in query.Split('&'))
			{
				// Splitting into at most two parts keeps later '=' characters in the value, so
				// "c=x=y" stores "x=y"; a parameter with no '=' is stored as the boolean true.
				// Values are stored without URL decoding.
				string[] param2 = param.Split(_querySep, 2);
				string name = prefix + param2[0];
				if (param2.Length == 2)
				{
					this.Set(name, param2[1]);
				}
				else
				{
					this.Set(name, true);
				}
			}
		}
		#endregion

		#region "記録の直前処理"
		/// <summary>
		/// 記録の直前直前処理
		/// </summary>
		public void PreMakeRecord()
		{
			DateTime date = GetDateTime("Date");
			_wb.StatusText = string.Format("{0:yyyy/M/d} 分を記帳中です...", date);

			// The rate is read with removal, so the withholding is applied only once per stored
			// rate; a missing rate reads as 0 and skips the step.
			double wRate = GetDouble("AutoWithholding", 0, true);
			if (wRate > 0 )
			{
				int withholdingSource = GetInt("CashBalance");
				//現金の場合のみ源泉徴収対象
				if (withholdingSource > 0)
				{
					// Treats CashBalance as the amount after withholding and grosses it up: with
					// 9000 and a rate of 0.1, 9000 / 0.9 * 0.1 = 1000, floored to an int, which is
					// subtracted from Tax and stored as Withholding.
					int tax = (int)Math.Floor((withholdingSource / (1 - wRate) * wRate));
					int totalTax = GetInt("Tax");
					totalTax = totalTax - tax;
					this.Set("Tax", totalTax);
					this.Set("Withholding", tax);
				}
				else
				{
					this.Set("Withholding", 0);
					return;
				}
			}
		}
		#endregion
	}
}
