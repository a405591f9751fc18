using System;
using System.Globalization;

namespace DRAVATRO
{
	/// <summary>
	/// Loose conversions of results that come as plain objects (JSON values from MiniJSON, native
	/// plug-in answers, message parameters): a bool, any number, or a string of one. Nothing
	/// throws: what cannot be read gives false, 0 or "".
	/// </summary>
	public static class ResultConversion
	{
		#region Public Methods
		/// <summary>
		/// true for true, a non-zero number, and the strings "true" (any case) or a non-zero
		/// number; false for anything else, null included.
		/// </summary>
		public static bool ResultToBool(this object ao_Result)
		{
			if (ao_Result == null)
				return false;

			if (ao_Result is bool)
				return (bool)ao_Result;

			string l_String = ao_Result as string;
			if (l_String != null)
			{
				l_String = l_String.Trim();
				bool l_Bool;
				if (bool.TryParse(l_String, out l_Bool))
					return l_Bool;

				double l_Number;
				if (double.TryParse(l_String, NumberStyles.Float, CultureInfo.InvariantCulture, out l_Number))
					return l_Number != 0.0;

				return false;
			}

			double l_Value;
			return TryGetNumber(ao_Result, out l_Value) && l_Value != 0.0;
		}

		/// <summary>
		/// The number as an int (a fraction is cut off; an integer wider than int keeps its low
		/// 32 bits, so uint 0xFFFFFFFF gives -1), 1 or 0 for a bool, the number in a string; 0 for
		/// anything else, null included.
		/// </summary>
		public static int ResultToInt(this object ao_Result)
		{
			if (ao_Result == null)
				return 0;

			if (ao_Result is bool)
				return (bool)ao_Result ? 1 : 0;

			if (ao_Result is int)
				return (int)ao_Result;

			if (ao_Result is long || ao_Result is uint || ao_Result is ulong || ao_Result is short
				|| ao_Result is ushort || ao_Result is byte || ao_Result is sbyte)
				return unchecked((int)ToInt64Bits(ao_Result));

			string l_String = ao_Result as string;
			if (l_String != null)
			{
				l_String = l_String.Trim();
				long l_Long;
				if (long.TryParse(l_String, NumberStyles.Integer, CultureInfo.InvariantCulture, out l_Long))
					return unchecked((int)l_Long);

				double l_Parsed;
				if (double.TryParse(l_String, NumberStyles.Float, CultureInfo.InvariantCulture, out l_Parsed))
					return DoubleToInt(l_Parsed);

				return 0;
			}

			double l_Value;
			if (TryGetNumber(ao_Result, out l_Value))
				return DoubleToInt(l_Value);

			return 0;
		}

		/// <summary>
		/// The string itself, "true"/"false" for a bool, a number in the invariant culture, the
		/// ToString() of anything else; "" for null.
		/// </summary>
		public static string ResultToString(this object ao_Result)
		{
			if (ao_Result == null)
				return string.Empty;

			string l_String = ao_Result as string;
			if (l_String != null)
				return l_String;

			if (ao_Result is bool)
				return (bool)ao_Result ? "true" : "false";

			IFormattable l_Formattable = ao_Result as IFormattable;
			if (l_Formattable != null)
				return l_Formattable.ToString(null, CultureInfo.InvariantCulture);

			return ao_Result.ToString();
		}
		#endregion

		#region Private Methods
		private static bool TryGetNumber(object ao_Value, out double af_Number)
		{
			if (ao_Value is float || ao_Value is double || ao_Value is decimal || ao_Value is int
				|| ao_Value is long || ao_Value is uint || ao_Value is ulong || ao_Value is short
				|| ao_Value is ushort || ao_Value is byte || ao_Value is sbyte)
			{
				af_Number = Convert.ToDouble(ao_Value, CultureInfo.InvariantCulture);
				return true;
			}

			af_Number = 0.0;
			return false;
		}

		private static long ToInt64Bits(object ao_Value)
		{
			if (ao_Value is ulong)
				return unchecked((long)(ulong)ao_Value);
			return Convert.ToInt64(ao_Value, CultureInfo.InvariantCulture);
		}

		private static int DoubleToInt(double af_Value)
		{
			if (double.IsNaN(af_Value))
				return 0;
			if (af_Value >= int.MaxValue)
				return int.MaxValue;
			if (af_Value <= int.MinValue)
				return int.MinValue;
			return (int)af_Value;
		}
		#endregion
	}
}
