/*
 * Binds a DataGrid text box column to a plain column but shows the value of a column in the parent
 * row reached through a named relation. The mapping name takes the form
 * column.Parent(relation).parentColumn. FixTextBoxColumns swaps every matching column style in a
 * table style for an instance of this class, copying its display settings. Assigning MappingName
 * directly also parses it, through the MappingNameChanged handler. A flag keeps the handler from
 * re-entering when parsing writes back the bare column name. Painting and editing read the parent
 * row, and commits never write to the bound column.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using System.Text.RegularExpressions;

namespace FinBook
{
	/// <summary>
	///		親テーブル参照用カラムスタイル
	/// </summary>
	public class DataGridRelationParentTextBoxColumn : DataGridTextBoxColumn
	{
		/// <summary>
		///		コンストラクタ
		/// </summary>
		public DataGridRelationParentTextBoxColumn()
		{
			// The handler parses every later MappingName assignment, so code that sets the
			// combined name directly also gets the relation and parent column split out.
			this.MappingNameChanged += new EventHandler( OnMappingNameChanged );
		}

		/// <summary>
		///		設定されたマップ名を解析する
		/// </summary>
		/// <param name="match">マップ名</param>
		private void ParseParentMappingName( Match match )
		{
			_originalMappingName = match.Groups[0].Value;
			// Setting MappingName raises MappingNameChanged, and the flag makes that handler
			// return instead of parsing the bare name again. For example,
			// "Amount.Parent(Rel).Name" gives MappingName "Amount", relation "Rel" and parent
			// column "Name".
			_isInMappingNameChanged = true;
			this.MappingName = match.Groups[1].Value;
			_isInMappingNameChanged = false;
			_relationName = match.Groups[2].Value;
			_parentColumnName = match.Groups[3].Value;
		}

		/// <summary>
		///		マップ名が変更された時に生成されたMatchオブジェクトに、
		///		マップ名としてリレーション名が含まれるのを防ぐ
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnMappingNameChanged( object sender, EventArgs e )
		{
			if ( _isInMappingNameChanged ) {
				return;
			}
			// Called for any new mapping name, including the bare column name set during parsing,
			// which the flag above filters out.
			ParseParentMappingName( _reMappingName.Match( MappingName ) );
		}

		/// <summary>
		///		親テーブル参照カラムスタイルをDataGridTableStyle中のDataGridTextBoxColumnオブジェクトと置き換える。
		///		新規に作成した親テーブル参照カラムスタイルには、置き換えられた
		///		DataGridTextBoxColumnの以下のプロパティがコピーされている。
		///		Alignment、Format、FormatInfo、HeaderText、Width
		/// </summary>
		/// <param name="style">検索するDataGridTableStyleオブジェクト</param>
		public static void FixTextBoxColumns( DataGridTableStyle style )
		{
			GridColumnStylesCollection columns = style.GridColumnStyles;
			int count = columns.Count;
			// The styles are copied into an array so entries can be replaced by index while
			// looping; Clear and AddRange then restore them in their original order.
			DataGridColumnStyle[] data = new DataGridColumnStyle[ count ];
			columns.CopyTo( data, 0 );
			for ( int i = 0; i < count; i++ ) {
				DataGridColumnStyle source = data[ i ];
				// Columns whose mapping name does not match the pattern are kept unchanged in the
				// array.
				Match match = _reMappingName.Match( source.MappingName );
				if ( !match.Success ) {
					continue;
				}
				// A matching column must be a DataGridTextBoxColumn, or this cast throws
				// InvalidCastException.
				DataGridTextBoxColumn textBoxColumn = (DataGridTextBoxColumn)source;
				DataGridRelationParentTextBoxColumn parentColumn = new DataGridRelationParentTextBoxColumn();
				parentColumn.Alignment = textBoxColumn.Alignment;
				parentColumn.Format = textBoxColumn.Format;
				parentColumn.FormatInfo = textBoxColumn.FormatInfo;
				parentColumn.HeaderText = textBoxColumn.HeaderText;
				// Parsing sets MappingName to the bare column name, so the grid binds the new
				// style to a column that exists in the table.
				parentColumn.ParseParentMappingName( match );
				parentColumn.Width = textBoxColumn.Width;
				data[ i ] = parentColumn;
			}
			columns.Clear();
			columns.AddRange( data );
		}

		/// <summary>
		///		指定したグリッド中のすべてのDataGridTableStyleオブジェクトの
		///		DataGridTextBoxColumnを親テーブル参照カラムスタイルで置き換える
		/// </summary>
		/// <param name="dataGrid">DataGridオブジェクト</param>
		public static void FixTextBoxColumns( DataGrid dataGrid )
		{
			foreach ( DataGridTableStyle style in dataGrid.TableStyles ) {
				FixTextBoxColumns( style );
			}
		}

		/// <summary>
		/// Reaches the displayed row through the DataView of the manager's current row, with rowNum
		/// indexing that view. It follows the relation to the parent and returns the parent column
		/// as text, or "" when the row has no parent.
		/// </summary>
		private string GetParentText( CurrencyManager source, int rowNum )
		{
			DataRowView currentRow = (DataRowView)source.Current; // 現在の行
			currentRow = currentRow.DataView[ rowNum ];
			DataRow row = currentRow.Row;
			DataRow parentRow = row.GetParentRow(_relationName);
			if (parentRow == null){
				return "";
			}
			return parentRow[ _parentColumnName ].ToString();
		}

		/// <summary>
		/// Override Paint
		/// </summary>
		protected override void Paint( Graphics g, Rectangle bounds, CurrencyManager source, 
			int rowNum, Brush backBrush, Brush foreBrush, bool alignToRight )
		{
			// Draws the parent's text in place of the bound column's value.
			PaintText( g, bounds, GetParentText(source, rowNum), backBrush, foreBrush, alignToRight );
		}

		/// <summary>
		/// Override Edit
		/// </summary>
		protected override void Edit( CurrencyManager source, int rowNum, Rectangle bounds, 
			bool readOnly, string instantText, bool cellIsVisible )
		{
			base.Edit( source, rowNum, bounds, readOnly, instantText, cellIsVisible ) ;
			// The base call sets up the edit TextBox, and its text is then replaced so the editor
			// shows the same parent value that Paint draws.
			TextBox.Text = GetParentText( source, rowNum );
		}

		/// <summary>
		/// Override Commit
		/// </summary>
		protected override bool Commit( CurrencyManager dataSource, int rowNum )
		{
			// The text box holds the parent's value, so it is never written into the bound column.
			Abort( rowNum );
			// Returning true lets the grid leave edit mode as though the commit succeeded, even
			// though nothing is written.
			return true;
		}

		/// <summary>
		///		親テーブルを参照するマッピング名の形式を定義する正規表現パターン
		///		マッチしたときは以下のグループが取ることができる
		///		0. マッチした文字列全体
		///		1. カラム名
		///		2. リレーション名
		///		3. 親テーブルのカラム名
		/// </summary>
		static private Regex _reMappingName = new Regex( @"(\w+).Parent\((\w+)\).(\w+)" );

		/// <summary>原マップ名</summary>
		private string _originalMappingName;
		/// <summary>リレーション名</summary>
		private string _relationName;
		/// <summary>親テーブルのカラム名</summary>
		private string _parentColumnName;
		/// <summary>マップ名変更中であるかどうか</summary>
		private bool _isInMappingNameChanged = false;
	}
}
