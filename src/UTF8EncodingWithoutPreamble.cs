/*
 * Makes a UTF-8 encoding whose preamble is empty, so writers that emit GetPreamble first write no
 * byte order mark.
 */
using System.Text;

namespace FinBook
{
	/// <summary>
	/// 改訂２．０５α
	/// System.Text.UTF8Encodingを継承し、メソッドGetPreambleをオーバーライドしたクラスです
	/// </summary>
	public class UTF8EncodingWithoutPreamble : UTF8Encoding
	{
		/// <summary>
		/// BOMを出力しないようにGetPreambleメソッドをオーバーライドしています
		/// </summary>
		public override byte[] GetPreamble()
		{
			return _preamble;
		}

		//※ここからインスタンス  
		public static UTF8EncodingWithoutPreamble Instance = new UTF8EncodingWithoutPreamble();

		/// <summary>
		/// Zero-length array shared by every call.
		/// </summary>
		private static byte[] _preamble = new byte[0] { };

	}
}
