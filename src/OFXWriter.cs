/*
 * Writes trades as an OFX XML investment statement into a temporary file and opens that file with
 * the application Windows associates with .ofx. The constructor creates the file, writes the
 * header and sign-on response, and leaves the OFX root element open. Each Write call appends one
 * statement block followed by its own security list. Close ends the root, closes the file and
 * launches it, so calls must run constructor, then Write, then Close exactly once.
 */
using System;
using System.Collections;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Xml;
using Microsoft.Win32;

namespace FinBook
{
	/// <summary>
	/// 明細を OFX の投資明細書として書き出し、OFX に関連付けられたアプリケーションに渡します。
	/// </summary>
	public class OFXWriter
	{
		private readonly string			_fileName;
		private readonly XmlTextWriter	_writer;

		/// <summary>
		/// .ofx ファイルを開くアプリケーションが登録されているかどうか。
		/// </summary>
		public static bool IsOfxApplicationInstalled
		{
			get
			{
				// The result is true when HKEY_CLASSES_ROOT has a .ofx key, and the using block
				// releases the key.
				using ( RegistryKey key = Registry.ClassesRoot.OpenSubKey( ".ofx" ) )
					return key != null;
			}
		}

		public OFXWriter()
		{
			// The name is built from the current time down to the second and placed in the temp
			// folder.
			_fileName = Path.Combine( Path.GetTempPath(), "FinBook" + DateTime.Now.ToString( "yyyyMMddHHmmss" ) + ".ofx" );
			_writer = new XmlTextWriter( _fileName, UTF8EncodingWithoutPreamble.Instance );
			_writer.Formatting = Formatting.Indented;
			_writer.WriteStartDocument();
			// The OFX header goes out as a processing instruction, so it must be written before
			// the root element.
			_writer.WriteProcessingInstruction( "OFX",
				"OFXHEADER=\"200\" VERSION=\"211\" SECURITY=\"NONE\" OLDFILEUID=\"NONE\" NEWFILEUID=\"NONE\"" );
			_writer.WriteStartElement( "OFX" );
			_writer.WriteStartElement( "SIGNONMSGSRSV1" );
			_writer.WriteStartElement( "SONRS" );
			WriteStatus();
			_writer.WriteElementString( "DTSERVER", FormatDate( DateTime.Now ) );
			_writer.WriteElementString( "LANGUAGE", "JPN" );
			// These calls close SONRS and SIGNONMSGSRSV1, but the OFX root stays open until Close.
			_writer.WriteEndElement();
			_writer.WriteEndElement();
		}

		private static string FormatDate( DateTime dt )
		{
			// Dates are 14 digits of local time with no zone; for example 9:05:07 gives a value
			// ending in 090507.
			return dt.ToString( "yyyyMMddHHmmss" );
		}

		private void WriteStatus()
		{
			_writer.WriteStartElement( "STATUS" );
			_writer.WriteElementString( "CODE", "0" );
			_writer.WriteElementString( "SEVERITY", "INFO" );
			_writer.WriteEndElement();
		}

		private void WriteSecID( string symbol )
		{
			_writer.WriteStartElement( "SECID" );
			_writer.WriteElementString( "UNIQUEID", symbol );
			_writer.WriteElementString( "UNIQUEIDTYPE", "JP:SIC" );
			_writer.WriteEndElement();
		}

		private void WriteInt( string name, DataRow row, string column )
		{
			// A null column writes no element at all, rather than an empty one.
			if ( !row.IsNull( column ) )
				_writer.WriteElementString( name, row[column].ToString() );
		}

		/// <summary>
		/// view の明細を、その並び順のまま、口座の投資明細書として書き出します。
		/// </summary>
		public void Write( Account account, DataView view )
		{
			// This first pass finds the earliest and latest trade dates, and each row's Date must
			// be a non-null DateTime. On an empty view start stays at MaxValue and end at
			// MinValue, and both are written as they are.
			DateTime start = DateTime.MaxValue;
			DateTime end = DateTime.MinValue;
			foreach ( DataRowView rowView in view )
			{
				DateTime date = (DateTime)rowView["Date"];
				if ( date < start ) start = date;
				if ( end < date ) end = date;
			}

			_writer.WriteStartElement( "INVSTMTMSGSRSV1" );
			_writer.WriteStartElement( "INVSTMTTRNRS" );
			_writer.WriteElementString( "TRNUID", "0" );
			WriteStatus();
			_writer.WriteStartElement( "INVSTMTRS" );
			_writer.WriteElementString( "DTASOF", FormatDate( end ) );
			_writer.WriteElementString( "CURDEF", "JPY" );
			_writer.WriteStartElement( "INVACCTFROM" );
			_writer.WriteElementString( "BROKERID", account.ActionID );
			_writer.WriteElementString( "ACCTID", account.AccountID );
			_writer.WriteEndElement();
			_writer.WriteStartElement( "INVTRANLIST" );
			_writer.WriteElementString( "DTSTART", FormatDate( start ) );
			_writer.WriteElementString( "DTEND", FormatDate( end ) );

			Hashtable securities = new Hashtable();
			ArrayList symbols = new ArrayList();
			foreach ( DataRowView rowView in view )
			{
				UserData.TradeRow row = (UserData.TradeRow)rowView.Row;
				// A null or non-negative quantity counts as a buy; Quantity -100 makes a SELLSTOCK
				// with INVSELL.
				bool buy = row.IsQuantityNull() || row.Quantity >= 0;
				// A null TradeType or Cash selects the CASH sub-account for both security and
				// funds; any other type selects MARGIN.
				bool cash = row.IsTradeTypeNull() || row.TradeType == (int)User.TradeType.Cash;
				string subAccount = cash ? "CASH" : "MARGIN";

				_writer.WriteStartElement( buy ? "BUYSTOCK" : "SELLSTOCK" );
				_writer.WriteStartElement( buy ? "INVBUY" : "INVSELL" );
				_writer.WriteStartElement( "INVTRAN" );
				// Account idAccount 3 and row ID 17 give the FITID "3-17".
				_writer.WriteElementString( "FITID", account.idAccount + "-" + row.ID );
				_writer.WriteElementString( "DTTRADE", FormatDate( row.Date ) );
				_writer.WriteEndElement();
				WriteSecID( row.Symbol );
				WriteInt( "UNITS", row, "Quantity" );
				WriteInt( "UNITPRICE", row, "Price" );
				WriteInt( "COMMISSION", row, "Commission" );
				WriteInt( "TAXES", row, "Tax" );
				WriteInt( "FEES", row, "Other" );
				// Withholding is written only inside a sell.
				if ( !buy )
					WriteInt( "WITHHOLDING", row, "Withholding" );
				WriteInt( "TOTAL", row, "Amount" );
				_writer.WriteElementString( "SUBACCTSEC", subAccount );
				_writer.WriteElementString( "SUBACCTFUND", subAccount );
				// This closes INVBUY or INVSELL, so BUYTYPE or SELLTYPE becomes its sibling inside
				// BUYSTOCK or SELLSTOCK.
				_writer.WriteEndElement();
				// A MarginReturn buy becomes BUYTOCOVER, and a MarginNew sell becomes SELLSHORT.
				if ( buy )
					_writer.WriteElementString( "BUYTYPE",
						row.TradeType == (int)User.TradeType.MarginReturn ? "BUYTOCOVER" : "BUY" );
				else
					_writer.WriteElementString( "SELLTYPE",
						row.TradeType == (int)User.TradeType.MarginNew ? "SELLSHORT" : "SELL" );
				_writer.WriteEndElement();

				// The Hashtable removes duplicate symbols, and the ArrayList keeps them in
				// first-seen order. The name comes from the first row for each symbol and falls
				// back to the symbol when SecName is null.
				if ( !securities.ContainsKey( row.Symbol ) )
				{
					securities[row.Symbol] = row.IsSecNameNull() ? row.Symbol : row.SecName;
					symbols.Add( row.Symbol );
				}
			}

			_writer.WriteEndElement();	// INVTRANLIST
			_writer.WriteEndElement();	// INVSTMTRS
			_writer.WriteEndElement();	// INVSTMTTRNRS
			_writer.WriteEndElement();	// INVSTMTMSGSRSV1

			_writer.WriteStartElement( "SECLISTMSGSRSV1" );
			_writer.WriteStartElement( "SECLIST" );
			foreach ( string symbol in symbols )
			{
				_writer.WriteStartElement( "STOCKINFO" );
				_writer.WriteStartElement( "SECINFO" );
				WriteSecID( symbol );
				_writer.WriteElementString( "SECNAME", (string)securities[symbol] );
				_writer.WriteElementString( "TICKER", symbol );
				_writer.WriteEndElement();
				_writer.WriteEndElement();
			}
			_writer.WriteEndElement();
			_writer.WriteEndElement();
		}

		/// <summary>
		/// ファイルを閉じ、OFX に関連付けられたアプリケーションで取り込みます。
		/// </summary>
		public void Close()
		{
			// This closes the OFX root opened by the constructor.
			_writer.WriteEndElement();	// OFX
			_writer.WriteEndDocument();
			_writer.Close();
			// Starting the file path lets the shell open it with the associated application.
			Process.Start( _fileName );
		}
	}
}
