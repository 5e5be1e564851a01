/*
 * Holds the script step that did not match a loaded page, the browser window it ran in and a text
 * of what was found instead, so ShowError can report all three together. The overloads turn plain
 * text, an element's tag and inner markup, or an inner exception's message into that one
 * found-text field.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using mshtml;
using GlueWLib;

namespace FinBook
{
	/// <summary>
	/// スクリプトの手順がページの内容に合わないときに発生する例外です。
	/// </summary>
	public class InvalidHtmlException : Exception
	{
		private readonly WebBrowser	_wb;
		private readonly XmlNode	_node;
		private readonly string		_found;

		public InvalidHtmlException( WebBrowser wb, XmlNode node )
		: this( wb, node, (string)null )
		{
		}

		public InvalidHtmlException( WebBrowser wb, XmlNode node, string text )
		: base( text )
		{
			_wb = wb;
			_node = node;
			_found = text;
		}

		public InvalidHtmlException( WebBrowser wb, XmlNode node, IHTMLElement elem )
		: this( wb, node, elem == null ? null : "<" + elem.tagName + ">\n" + elem.innerHTML )
		{
		}

		/// <summary>
		/// The inner exception must not be null, because its Message becomes both this exception's
		/// message and the found text.
		/// </summary>
		public InvalidHtmlException( WebBrowser wb, XmlNode node, Exception inner )
		: base( inner.Message, inner )
		{
			_wb = wb;
			_node = node;
			_found = inner.Message;
		}

		/// <summary>
		/// サイト名、合わなかった手順の XML、代わりに見つかったものを表示します。
		/// </summary>
		public void ShowError()
		{
			string text = _wb.DisplayName + " のページが想定と異なります。\n\n" + _node.OuterXml;
			if ( _found != null )
				text += "\n\n" + _found;
			// Passing the browser window as owner keeps the warning box modal to that window.
			MessageBox.Show( _wb, text, Application2.Title, MessageBoxButtons.OK, MessageBoxIcon.Warning );
		}
	}
}
