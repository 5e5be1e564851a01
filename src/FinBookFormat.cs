/*
 * Format provider whose custom formatter wraps each formatted value in asterisks. Formats starting
 * with "B" instead convert an integer to the base given by the digits that follow.
 */
using System;

namespace FinBook
{
	/// <summary>
	/// FinBookFormat の概要の説明です。
	/// </summary>
	public class FinBookFormat : IFormatProvider, ICustomFormatter, IFormattable
	{
		public FinBookFormat()
		{
		}

		#region IFormatProvider メンバ

		public object GetFormat(Type service)
		{
			// ICustomFormatterなら自分自身を返す
			if(service == typeof(ICustomFormatter))
				return this;
			else
				return null;
		}

		#endregion

		#region ICustomFormatter メンバ

		public string Format(string format, object arg, IFormatProvider sop)
		{
			// A null format gives "*value*" using the argument's default formatting.
			if(format == null) return  String.Format("*{0}*", arg);
			if(format.Length == 0) return String.Format("*{0:}*", arg);

			// 進数変換
			if(format.StartsWith("B"))
			{
				// Strips the B marker, leaving the base. For example "B16" with 255 gives "ff" and
				// "B2" with 5 gives "101". Convert.ToString accepts only bases 2, 8, 10 and 16.
				format = format.Trim(new char[]{'B'});
				int code = Convert.ToInt32(format);
				// The argument must be a boxed int, or the cast throws.
				return Convert.ToString((int)arg, code);
			}
			else
				return String.Format("*{0:" + format + "}*", arg);
		}

		#endregion

		#region IFormattable メンバ

		public string ToString(string format, IFormatProvider formatProvider)
		{
			// Ignores both arguments and returns object's default text, the type name.
			return base.ToString ();
		}

		#endregion
	}
}
