using System;
using System.Globalization;

namespace FinBook
{
	/// <summary>
	/// FinBookCultureInfo の概要の説明です。
	/// </summary>
	public class FinBookCultureInfo : CultureInfo
	{
		/// <summary>
		/// The current culture's LCID is taken when this object is constructed.
		/// </summary>
		public FinBookCultureInfo():
			base(CurrentCulture.LCID){}

		private FinBookFormat _format = new FinBookFormat();

		#region CultureInfo の上書き

		/// <summary>
		/// ICustomFormatter is served by FinBookFormat. Every other service is the culture's own.
		/// </summary>
		public override object GetFormat(Type service)
		{
			// ICustomFormatterなら書式クラスを返す
			if(service == typeof(ICustomFormatter))
				return _format;
			else
				return base.GetFormat(service);
		}

		public override NumberFormatInfo NumberFormat
		{
			get
			{
				return base.NumberFormat;
			}
		}

		#endregion
	}
}
