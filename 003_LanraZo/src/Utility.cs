using System;
using System.Data.SqlTypes;
using System.Text.RegularExpressions;
using System.IO;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using AlnoNo;

namespace LanraZo
{
	/// <summary>
	/// Contains miscellaneous utility methods.
	/// </summary>
	public sealed class Utility
	{
		/// <summary>
		/// Phone extension label, so that users without CSS see "ext" instead of the more cumbersome "<abbr title="extension">ext</abbr>".
		/// </summary>
		private const string PhoneExtensionLabel = "<abbr title=\"extension\">ext</abbr>";

		/// <summary>
		/// The lowest valid <see cref="DateTime"/> value.  It is equivalent to <see cref="SqlDateTime.MinValue"/>.
		/// </summary>
		public static readonly DateTime MinDate;

		/// <summary>
		/// The highest valid <see cref="DateTime"/> value.  It is equivalent to <see cref="SqlDateTime.MaxValue"/>.
		/// </summary>
		public static readonly DateTime MaxDate;

		static Utility()
		{
			MinDate = SqlDateTime.MinValue.Value;
			MaxDate = SqlDateTime.MaxValue.Value;
		}

		#region GetBit

		/// <summary>
		/// Converts an arbitrary object to an integer representation
		/// of a bit value, or 0 if the given
		/// object could not be converted.
		/// </summary>
		/// <param name="value">An arbitrary object that should be converted
		/// to a integer representation of a bit value.</param>
		/// <returns>An integer representation of a bit value, or
		/// 0 if the conversion failed.</returns>
		public static int GetBit(object value)
		{
			return GetBit(value, 0);
		}

		/// <summary>
		/// Converts an arbitrary object to an integer representation
		/// of a bit value, or some default value if the given object
		/// could not be converted.
		/// </summary>
		/// <param name="value">An arbitrary object that should be converted
		/// to an integer representation of a bit value.</param>
		/// <param name="defaultValue">A default value of type integer.</param>
		/// <returns>An integer representation of a bit value, or the
		/// default value if the conversion failed.</returns>
		/// <exception cref="InvalidCastException"><paramref name="defaultValue"/>
		/// cannot be cast to type '<see cref="Int32"/>'.</exception>
		public static int GetBit(object value, int defaultValue)
		{
			return (int)GetBit(value, (object)defaultValue);
		}

		/// <summary>
		/// Converts an arbitrary object to an integer representation
		/// of a bit value, or some default value if the given object
		/// could not be converted.
		/// </summary>
		/// <param name="value">An arbitrary object that should be converted
		/// to an integer representation of a bit value.</param>
		/// <param name="defaultValue">A default value of any object.</param>
		/// <returns>An integer representation of a bit value, or the
		/// default value if the conversion failed.</returns>
		/// <exception cref="InvalidCastException"><paramref name="defaultValue"/>
		/// cannot be cast to type '<see cref="Int32"/>'.</exception>
		public static object GetBit(object value, object defaultValue)
		{
			if (value == null || value.ToString().Trim().Length == 0)
			{
				return defaultValue;
			}
			else if (Regex.IsMatch(value.ToString().Trim(), "^(true|yes|on|1)$", RegexOptions.IgnoreCase))
			{
				return 1;
			}
			else if (Regex.IsMatch(value.ToString().Trim(), "^(false|no|off|0)$", RegexOptions.IgnoreCase))
			{
				return 0;
			}
			else
			{
				try
				{
					return Convert.ToInt32(Convert.ToBoolean(value));
				}
				catch
				{
					return defaultValue;
				}
			}
		}

		/// <summary>
		/// Indicates whether the specified value can be converted
		/// to an integer representation of a bit value.
		/// </summary>
		/// <param name="value">An object that may be able to be
		/// converted to an integer representation of a bit value.</param>
		/// <returns>True if the object can be converted to an integer
		/// representation of a bit value, or false if it cannot.</returns>
		public static bool IsBit(object value)
		{
			return GetBit(value, null) != null;
		}

		#endregion

		#region GetBoolean

		/// <summary>
		/// Converts an arbitrary object to its Boolean representation, 
		/// or false if the given
		/// object could not be converted.
		/// </summary>
		/// <param name="value">An arbitrary object that should be converted
		/// to a Boolean representation.</param>
		/// <returns>A Boolean representation of the object, or
		/// false if the conversion failed.</returns>
		public static bool GetBoolean(object value)
		{
			return GetBoolean(value, false);
		}

		/// <summary>
		/// Converts an arbitrary object to a Boolean representation,
		/// or some default value if the given object could not be converted.
		/// </summary>
		/// <param name="value">An arbitrary object that should be converted
		/// to a Boolean representation.</param>
		/// <param name="defaultValue">A default value of type Boolean.</param>
		/// <returns>A Boolean representation of the object, or the
		/// default value if the conversion failed.</returns>
		/// <exception cref="InvalidCastException"><paramref name="defaultValue"/>
		/// cannot be cast to type '<see cref="Boolean"/>'.</exception>
		public static bool GetBoolean(object value, bool defaultValue)
		{
			return (bool)GetBoolean(value, (object)defaultValue);
		}

		/// <summary>
		/// Converts an arbitrary object to a Boolean representation,
		/// or some default value if the given object could not be converted.
		/// </summary>
		/// <param name="value">An arbitrary object that should be converted
		/// to a Boolean representation.</param>
		/// <param name="defaultValue">A default value of any object.</param>
		/// <returns>A Boolean representation of the object as an object, or 
		/// <see cref="Boolean">Boolean</see> representation of the
		/// default value if the conversion failed.</returns>
		/// <exception cref="InvalidCastException"><paramref name="defaultValue"/>
		/// cannot be cast to type '<see cref="Boolean"/>'.</exception>
		public static object GetBoolean(object value, object defaultValue)
		{
			if (value == null || value.ToString().Trim().Length == 0)
			{
				return defaultValue;
			}
			else if (Regex.IsMatch(value.ToString().Trim(), "^(true|yes|on|1)$", RegexOptions.IgnoreCase))
			{
				return true;
			}
			else if (Regex.IsMatch(value.ToString().Trim(), "^(false|no|off|0)$", RegexOptions.IgnoreCase))
			{
				return false;
			}
			else
			{
				try
				{
					return Convert.ToBoolean(Convert.ToDouble(value));
				}
				catch
				{
					return defaultValue;
				}
			}
		}

		/// <summary>
		/// Indicates whether the specified value can be converted
		/// to a Boolean representation.
		/// </summary>
		/// <param name="value">An object that may be able to be
		/// converted to a Boolean representation.</param>
		/// <returns>True if the object can be converted to a Boolean
		/// representation, or false if it cannot.</returns>
		public static bool IsBoolean(object value)
		{
			return GetBoolean(value, null) != null;
		}

		#endregion

		#region GetDateTime

		/// <summary>
		/// Converts an arbitrary object to a <see cref="DateTime">DateTime</see>,
		/// or <see cref="MinDate"/> if the given
		/// object could not be converted.
		/// </summary>
		/// <param name="value">An arbitrary object that should be converted
		/// to a <see cref="DateTime">DateTime</see>.</param>
		/// <returns>A <see cref="DateTime">DateTime</see> representation
		/// of the object, or <see cref="MinDate"/>
		/// if the conversion failed.</returns>
		public static DateTime GetDateTime(object value)
		{
			return GetDateTime(value, MinDate);
		}

		/// <summary>
		/// Converts an arbitrary object to a <see cref="DateTime">DateTime</see>,
		/// or some default value if the given object could not be converted.
		/// </summary>
		/// <param name="value">An arbitrary object that should be converted
		/// to a <see cref="DateTime">DateTime</see>.</param>
		/// <param name="defaultValue">A default value of type <see cref="DateTime">DateTime</see>.</param>
		/// <returns>A <see cref="DateTime">DateTime</see> representation
		/// of the object, or the default value if the conversion failed.</returns>
		/// <exception cref="InvalidCastException"><paramref name="defaultValue"/>
		/// cannot be cast to type '<see cref="DateTime">DateTime</see>'.</exception>
		public static DateTime GetDateTime(object value, DateTime defaultValue)
		{
			return (DateTime)GetDateTime(value, (object)defaultValue);
		}

		/// <summary>
		/// Converts an arbitrary object to a <see cref="DateTime">DateTime</see>,
		/// or some default value if the given object could not be converted.
		/// </summary>
		/// <param name="value">An arbitrary object that should be converted
		/// to a <see cref="DateTime">DateTime</see>.</param>
		/// <param name="defaultValue">A default value of any type.</param>
		/// <returns>A <see cref="DateTime">DateTime</see> representation
		/// of the object as an object, or <see cref="DateTime">DateTime</see>
		/// representation of the default value if the conversion failed.</returns>
		/// <exception cref="InvalidCastException"><paramref name="defaultValue"/>
		/// cannot be cast to type '<see cref="DateTime">DateTime</see>'.</exception>
		public static object GetDateTime(object value, object defaultValue)
		{
			if (value == null || value.ToString().Trim().Length == 0)
			{
				return defaultValue;
			}
			else
			{
				try
				{
					DateTime newDate = Convert.ToDateTime(value);
					if (newDate >= MinDate && newDate <= MaxDate)
					{
						return newDate;
					}
					return defaultValue;
				}
				catch
				{
					return defaultValue;
				}
			}
		}

		/// <summary>
		/// Indicates whether the specified value can be converted
		/// to a <see cref="DateTime">DateTime</see> representation.
		/// </summary>
		/// <param name="value">An object that may be able to be
		/// converted to a <see cref="DateTime">DateTime</see> representation.</param>
		/// <returns>True if the object can be converted to a <see cref="DateTime">DateTime</see>
		/// representation, or false if it cannot.</returns>
		public static bool IsDateTime(object value)
		{
			return GetDateTime(value, null) != null;
		}

		/// <summary>
		/// Indicates whether the specified value can be converted
		/// to a <see cref="DateTime">DateTime</see> representation that can be
		/// stored in SQL <see cref="DateTime"/> fields.
		/// </summary>
		/// <param name="possibleDate">A string that may be able to be
		/// converted to a SQL-valid <see cref="DateTime">DateTime</see>
		/// representation.</param>
		/// <returns>True if the string can be converted to a SQL-valid
		/// <see cref="DateTime">DateTime</see> representation, or false
		/// if it cannot.</returns>
		public static bool IsSqlDate(string possibleDate)
		{
			if (possibleDate == null) return false;
			string trimmedDate = possibleDate.Trim();
			if (trimmedDate == String.Empty) return false;
			SqlDateTime sqlDate;
			try
			{
				sqlDate = SqlDateTime.Parse(trimmedDate);
				if (SqlDateTime.GreaterThanOrEqual(sqlDate, SqlDateTime.MinValue) == SqlBoolean.False) return false;
				if (SqlDateTime.LessThanOrEqual(sqlDate, SqlDateTime.MaxValue) == SqlBoolean.False) return false;
			}
			catch (System.Exception)
			{
				return false;
			}
			return true;
		}

		#endregion

		#region GetDecimal

		/// <summary>
		/// Converts an arbitrary object to a <see cref="decimal">decimal</see>
		/// value, or 0 if the given object could not be converted.
		/// </summary>
		/// <param name="value">An arbitrary object that should be converted
		/// to a <see cref="decimal">decimal</see> value.</param>
		/// <returns>A <see cref="decimal">decimal</see> value representation
		/// of the object or 0 if the conversion failed.</returns>
		public static decimal GetDecimal(object value)
		{
			return GetDecimal(value, new decimal(0));
		}

		/// <summary>
		/// Converts an arbitrary object to a <see cref="decimal">decimal</see>
		/// value, or some default value if the given object could not be
		/// converted.
		/// </summary>
		/// <param name="value">An arbitrary object that should be converted
		/// to a <see cref="decimal">decimal</see> value.</param>
		/// <param name="defaultValue">A default value of type
		/// <see cref="decimal">decimal</see>.</param>
		/// <returns>A <see cref="decimal">decimal</see> value representation
		/// of the object or the default value if the conversion failed.</returns>
		/// <exception cref="InvalidCastException"><paramref name="defaultValue"/>
		/// cannot be cast to type '<see cref="decimal"/>'.</exception>
		public static decimal GetDecimal(object value, decimal defaultValue)
		{
			return (decimal)GetDecimal(value, (object)defaultValue);
		}

		/// <summary>
		/// Converts an arbitrary object to a <see cref="decimal">decimal</see>
		/// value, or some default value if the given object could not be
		/// converted.
		/// </summary>
		/// <param name="value">An arbitrary object that should be converted
		/// to a <see cref="decimal">decimal</see> value.</param>
		/// <param name="defaultValue">A default value of any type.</param>
		/// <returns>A <see cref="decimal">decimal</see> value representation
		/// of the object as an object, or <see cref="decimal">decimal</see>
		/// value representation of the default value if the conversion
		/// failed.</returns>
		/// <exception cref="InvalidCastException"><paramref name="defaultValue"/>
		/// cannot be cast to type '<see cref="decimal"/>'.</exception>
		public static object GetDecimal(object value, object defaultValue)
		{
			if (value == null || value.ToString().Trim().Length == 0)
			{
				return defaultValue;
			}
			else
			{
				try
				{
					return Convert.ToDecimal(value);
				}
				catch
				{
					return defaultValue;
				}
			}
		}

		/// <summary>
		/// Indicates whether the specified value can be converted
		/// to a <see cref="decimal">decimal</see> value.
		/// </summary>
		/// <param name="value">An object that may be able to be
		/// converted to a <see cref="decimal">decimal</see> value.</param>
		/// <returns>True if the object can be converted to a
		/// <see cref="decimal">decimal</see> value representation,
		/// or false if it cannot.</returns>
		public static bool IsDecimal(object value)
		{
			return GetDecimal(value, null) != null;
		}

		#endregion

		#region GetDouble

		/// <summary>
		/// Converts an arbitrary object to a <see cref="double">double</see>
		/// value, or 0 if the given object could not be converted.
		/// </summary>
		/// <param name="value">An arbitrary object that should be converted
		/// to a <see cref="double">double</see> value.</param>
		/// <returns>A <see cref="double">double</see> value representation
		/// of the object or 0 if the conversion failed.</returns>
		public static double GetDouble(object value)
		{
			return (double)GetDouble(value, 0.0);
		}

		/// <summary>
		/// Converts an arbitrary object to a <see cref="double">double</see>
		/// value, or some default value if the given object could not be
		/// converted.
		/// </summary>
		/// <param name="value">An arbitrary object that should be converted
		/// to a <see cref="double">double</see> value.</param>
		/// <param name="defaultValue">A default value of type
		/// <see cref="double">double</see>.</param>
		/// <returns>A <see cref="double">double</see> value representation
		/// of the object or the default value if the conversion failed.</returns>
		/// <exception cref="InvalidCastException"><paramref name="defaultValue"/>
		/// cannot be cast to type '<see cref="double"/>'.</exception>
		public static double GetDouble(object value, double defaultValue)
		{
			return (double)GetDouble(value, (object)defaultValue);
		}

		/// <summary>
		/// Converts an arbitrary object to a <see cref="double">double</see>
		/// value, or some default value if the given object could not be
		/// converted.
		/// </summary>
		/// <param name="value">An arbitrary object that should be converted
		/// to a <see cref="double">double</see> value.</param>
		/// <param name="defaultValue">A default value of any type.</param>
		/// <returns>A <see cref="double">double</see> value representation
		/// of the object as an object, or <see cref="double">double</see>
		/// value representation of the default value if the conversion
		/// failed.</returns>
		/// <exception cref="InvalidCastException"><paramref name="defaultValue"/>
		/// cannot be cast to type '<see cref="double"/>'.</exception>
		public static object GetDouble(object value, object defaultValue)
		{
			if (value == null || value.ToString().Trim().Length == 0)
			{
				return defaultValue;
			}
			else
			{
				try
				{
					return Convert.ToDouble(value);
				}
				catch
				{
					return defaultValue;
				}
			}
		}

		/// <summary>
		/// Indicates whether the specified value can be converted
		/// to a <see cref="double">double</see> value.
		/// </summary>
		/// <param name="value">An object that may be able to be
		/// converted to a <see cref="double">double</see> value.</param>
		/// <returns>True if the object can be converted to a
		/// <see cref="double">double</see> value representation,
		/// or false if it cannot.</returns>
		public static bool IsDouble(object value)
		{
			return GetDouble(value, null) != null;
		}

		#endregion

		#region GetFloat

		/// <summary>
		/// Converts an arbitrary object to a <see cref="float">float</see>
		/// value, or 0 if the given object could not be converted.
		/// </summary>
		/// <param name="value">An arbitrary object that should be converted
		/// to a <see cref="float">float</see> value.</param>
		/// <returns>A <see cref="float">float</see> value representation
		/// of the object or 0 if the conversion failed.</returns>
		public static float GetFloat(object value)
		{
			return (float)GetFloat(value, 0.0f);
		}

		/// <summary>
		/// Converts an arbitrary object to a <see cref="float">float</see>
		/// value, or some default value if the given object could not be
		/// converted.
		/// </summary>
		/// <param name="value">An arbitrary object that should be converted
		/// to an <see cref="float">float</see> value.</param>
		/// <param name="defaultValue">A default value of type
		/// <see cref="float">float</see>.</param>
		/// <returns>An <see cref="float">float</see> value representation
		/// of the object or the default value if the conversion failed.</returns>
		/// <exception cref="InvalidCastException"><paramref name="defaultValue"/>
		/// cannot be cast to type '<see cref="float"/>'.</exception>
		public static float GetFloat(object value, float defaultValue)
		{
			return (float)GetFloat(value, (object)defaultValue);
		}

		/// <summary>
		/// Converts an arbitrary object to a <see cref="float">float</see>
		/// value, or some default value if the given object could not be
		/// converted.
		/// </summary>
		/// <param name="value">An arbitrary object that should be converted
		/// to a <see cref="float">float</see> value.</param>
		/// <param name="defaultValue">A default value of any type.</param>
		/// <returns>A <see cref="float">float</see> value representation
		/// of the object as an object, or <see cref="float">float</see>
		/// value representation of the default value if the conversion
		/// failed.</returns>
		/// <exception cref="InvalidCastException"><paramref name="defaultValue"/>
		/// cannot be cast to type '<see cref="float"/>'.</exception>
		public static object GetFloat(object value, object defaultValue)
		{
			if (value == null || value.ToString().Trim().Length == 0)
			{
				return defaultValue;
			}
			else
			{
				try
				{
					return Convert.ToSingle(value);
				}
				catch
				{
					return defaultValue;
				}
			}
		}

		/// <summary>
		/// Indicates whether the specified value can be converted
		/// to a <see cref="float">float</see> value.
		/// </summary>
		/// <param name="value">An object that may be able to be
		/// converted to a <see cref="float">float</see> value.</param>
		/// <returns>True if the object can be converted to a
		/// <see cref="float">float</see> value representation,
		/// or false if it cannot.</returns>
		public static bool IsFloat(object value)
		{
			return GetFloat(value, null) != null;
		}

		#endregion

		#region GetInt

		/// <summary>
		/// Converts an arbitrary object to an integer value, or 0
		/// if the given object could not be converted.
		/// </summary>
		/// <param name="value">An arbitrary object that should be converted
		/// to an integer value.</param>
		/// <returns>An integer value representation of the object or 0
		/// if the conversion failed.</returns>
		public static int GetInt(object value)
		{
			return GetInt(value, 0);
		}

		/// <summary>
		/// Converts an arbitrary object to an integer value, or some default
		/// value if the given object could not be converted.
		/// </summary>
		/// <param name="value">An arbitrary object that should be converted
		/// to an integer value.</param>
		/// <param name="defaultValue">A default value of type integer.</param>
		/// <returns>An integer value representation of the object or the
		/// default value if the conversion failed.</returns>
		/// <exception cref="InvalidCastException"><paramref name="defaultValue"/>
		/// cannot be cast to type '<see cref="integer"/>'.</exception>
		public static int GetInt(object value, int defaultValue)
		{
			return (int)GetInt(value, (object)defaultValue);
		}

		/// <summary>
		/// Converts an arbitrary object to an integer value, or some default
		/// value if the given object could not be converted.
		/// </summary>
		/// <param name="value">An arbitrary object that should be converted
		/// to an integer value.</param>
		/// <param name="defaultValue">A default value of any type.</param>
		/// <returns>An integer value representation of the object as an object,
		/// or integer value representation of the default value if the
		/// conversion failed.</returns>
		/// <exception cref="InvalidCastException"><paramref name="defaultValue"/>
		/// cannot be cast to type '<see cref="Int32"/>'.</exception>
		public static object GetInt(object value, object defaultValue)
		{
			if (value == null || value.ToString().Trim().Length == 0)
			{
				return defaultValue;
			}
			else
			{
				try
				{
					return Convert.ToInt32(value);
				}
				catch
				{
					return defaultValue;
				}
			}
		}

		/// <summary>
		/// Indicates whether the specified value can be converted
		/// to an integer value.
		/// </summary>
		/// <param name="value">An object that may be able to be
		/// converted to an integer value.</param>
		/// <returns>True if the object can be converted to an integer
		/// value representation, or false if it cannot.</returns>
		public static bool IsInt(object value)
		{
			return GetInt(value, null) != null;
		}

		#endregion

		#region GetLong

		/// <summary>
		/// Converts an arbitrary object to a long value, or 0
		/// if the given object could not be converted.
		/// </summary>
		/// <param name="value">An arbitrary object that should be converted
		/// to a long value.</param>
		/// <returns>A long value representation of the object or 0
		/// if the conversion failed.</returns>
		public static long GetLong(object value)
		{
			return GetLong(value, 0);
		}

		/// <summary>
		/// Converts an arbitrary object to a long value, or some default
		/// value if the given object could not be converted.
		/// </summary>
		/// <param name="value">An arbitrary object that should be converted
		/// to a long value.</param>
		/// <param name="defaultValue">A default value of type long.</param>
		/// <returns>A long value representation of the object or the
		/// default value if the conversion failed.</returns>
		/// <exception cref="InvalidCastException"><paramref name="defaultValue"/>
		/// cannot be cast to type '<see cref="long"/>'.</exception>
		public static long GetLong(object value, long defaultValue)
		{
			return (long)GetLong(value, (object)defaultValue);
		}

		/// <summary>
		/// Converts an arbitrary object to a long value, or some default
		/// value if the given object could not be converted.
		/// </summary>
		/// <param name="value">An arbitrary object that should be converted
		/// to a long value.</param>
		/// <param name="defaultValue">A default value of any type.</param>
		/// <returns>A long value representation of the object as an object,
		/// or long value representation of the default value if the
		/// conversion failed.</returns>
		/// <exception cref="InvalidCastException"><paramref name="defaultValue"/>
		/// cannot be cast to type '<see cref="long"/>'.</exception>
		public static object GetLong(object value, object defaultValue)
		{
			if (value == null || value.ToString().Trim().Length == 0)
			{
				return defaultValue;
			}
			else
			{
				try
				{
					return Convert.ToInt64(value);
				}
				catch
				{
					return defaultValue;
				}
			}
		}

		/// <summary>
		/// Indicates whether the specified value can be converted
		/// to a long value.
		/// </summary>
		/// <param name="value">An object that may be able to be
		/// converted to a long value.</param>
		/// <returns>True if the object can be converted to a long
		/// value representation, or false if it cannot.</returns>
		public static bool IsLong(object value)
		{
			return GetLong(value, null) != null;
		}

		#endregion

		#region GetID

		/// <summary>
		/// Converts an arbitrary object to an integer value, or 0
		/// if the given object could not be converted.
		/// </summary>
		/// <param name="value">An arbitrary object that should be converted
		/// to an ID value.</param>
		/// <returns>An integer value representation of the object or 0
		/// if the conversion failed.</returns>
		public static int GetID(object value)
		{
			return GetID(value, 0);
		}

		/// <summary>
		/// Converts an arbitrary object to an integer value, or some default
		/// value if the given object could not be converted.
		/// </summary>
		/// <param name="value">An arbitrary object that should be converted
		/// to an ID value.</param>
		/// <param name="defaultValue">A default value of type integer.</param>
		/// <returns>An integer value representation of the object or the
		/// default value if the conversion failed.</returns>
		/// <exception cref="InvalidCastException"><paramref name="defaultValue"/>
		/// cannot be cast to type '<see cref="integer"/>'.</exception>
		public static int GetID(object value, int defaultValue)
		{
			return (int)GetID(value, (object)defaultValue);
		}

		/// <summary>
		/// Converts an arbitrary object to an integer value, or some default
		/// value if the given object could not be converted.
		/// </summary>
		/// <param name="value">An arbitrary object that should be converted
		/// to an ID value.</param>
		/// <param name="defaultValue">A default value of any type.</param>
		/// <returns>An integer value representation of the object as an object,
		/// or integer value representation of the default value if the
		/// conversion failed.</returns>
		/// <exception cref="InvalidCastException"><paramref name="defaultValue"/>
		/// cannot be cast to type '<see cref="Int32"/>'.</exception>
		public static object GetID(object value, object defaultValue)
		{
			if (value == null || value.ToString().Trim().Length == 0)
			{
				return defaultValue;
			}
			else
			{
				try
				{
					return Math.Abs(Convert.ToInt32(value));
				}
				catch
				{
					return defaultValue;
				}
			}
		}

		/// <summary>
		/// Indicates whether the specified value can be converted
		/// to an ID value.
		/// </summary>
		/// <param name="value">An object that may be able to be
		/// converted to an ID value.</param>
		/// <returns>True if the object can be converted to an ID
		/// value representation, or false if it cannot.</returns>
		public static bool IsID(object value)
		{
			return GetID(value, null) != null;
		}

		#endregion

		#region GetString

		/// <summary>
		/// Converts an arbitrary object to its default <see cref="string">string</see>
		/// representation, or an empty <see cref="string">string</see> if
		/// the given object could not be converted.
		/// </summary>
		/// <param name="value">An arbitrary object that should be converted
		/// to a <see cref="string">string</see> representation.</param>
		/// <returns>A <see cref="string">string</see> representation of the
		/// object, or an empty <see cref="string">string</see> if
		/// the conversion failed.</returns>
		public static string GetString(object value)
		{
			return GetString(value, "", 0);
		}

		/// <summary>
		/// Converts an arbitrary object to its <see cref="string">string</see>
		/// representation, or some default string if the given object
		/// could not be converted.
		/// </summary>
		/// <param name="value">An arbitrary object that should be converted
		/// to a <see cref="string">string</see> representation.</param>
		/// <param name="defaultValue">A default string.</param>
		/// <returns>A <see cref="string">string</see> representation of the
		/// object, or the default string if the conversion failed.</returns>
		/// <exception cref="InvalidCastException"><paramref name="defaultValue"/>
		/// cannot be cast to type '<see cref="System.String"/>'.</exception>
		public static string GetString(object value, string defaultValue)
		{
			return GetString(value, defaultValue, 0);
		}

		/// <summary>
		/// Converts an arbitrary object to its default <see cref="string">string</see>
		/// representation, or an empty <see cref="string">string</see> if
		/// the given object could not be converted, and generates a new
		/// string no longer than the specified maximum length.
		/// </summary>
		/// <param name="value">An arbitrary object that should be converted
		/// to a <see cref="string">string</see> representation.</param>
		/// <param name="maxLength">A length equal to or less than the longest
		/// string that should be returned.</param>
		/// <returns>A <see cref="string">string</see> representation of the
		/// object, or an empty <see cref="string">string</see> if
		/// the conversion failed.</returns>
		/// <exception cref="InvalidCastException"><paramref name="maxLength"/>
		/// cannot be cast to type '<see cref="Int32"/>'.</exception>
		public static string GetString(object value, int maxLength)
		{
			return GetString(value, "", maxLength);
		}

		/// <summary>
		/// Converts an arbitrary object to its <see cref="string">string</see>
		/// representation, or some default string if the given object
		/// could not be converted, and generates a new string no longer
		/// than the specified maximum length.
		/// </summary>
		/// <param name="value">An arbitrary object that should be converted
		/// to a <see cref="string">string</see> representation.</param>
		/// <param name="defaultValue">A default string.</param>
		/// <param name="maxLength">A length equal to or less than the longest
		/// string that should be returned.</param>
		/// <returns>A <see cref="string">string</see> representation of the
		/// object, or the default string if the conversion failed.</returns>
		/// <exception cref="InvalidCastException"><paramref name="defaultValue"/>
		/// cannot be cast to type '<see cref="System.String"/>' or
		/// <paramref name="maxLength"/> cannot be cast to type '<see cref="Int32"/>'.</exception>
		public static string GetString(object value, string defaultValue, int maxLength)
		{
			return (string)GetString(value, (object)defaultValue, (object)maxLength);
		}

		/// <summary>
		/// Converts an arbitrary object to its <see cref="string">string</see>
		/// representation, or some default string if the given object
		/// could not be converted, and generates a new string no longer
		/// than the specified maximum length.
		/// </summary>
		/// <param name="value">An arbitrary object that should be converted
		/// to a <see cref="string">string</see> representation.</param>
		/// <param name="defaultValue">A default object.</param>
		/// <param name="maxLength">A length equal to or less than the longest
		/// string that should be returned.</param>
		/// <returns>A <see cref="string">string</see> representation of the
		/// object as an object, or <see cref="string">string</see>
		/// representation of the default string if the conversion
		/// failed.</returns>
		/// <exception cref="InvalidCastException"><paramref name="defaultValue"/>
		/// cannot be cast to type '<see cref="System.String"/>' or
		/// <paramref name="maxLength"/> cannot be cast to type '<see cref="Int32"/>'.</exception>
		public static object GetString(object value, object defaultValue, object maxLength)
		{
			if (value == null || value.ToString().Length == 0)
			{
				return defaultValue;
			}
			else
			{
				try
				{
					string newString = value.ToString();
					int max = GetInt(maxLength, 0);
					if (max < 1 || max > newString.Length)
					{
						return newString;
					}
					else
					{
						return newString.Substring(0, max);
					}
				}
				catch
				{
					return defaultValue;
				}
			}
		}

		/// <summary>
		/// Indicates whether the specified value can be converted
		/// to a <see cref="string">string</see> representation.
		/// </summary>
		/// <param name="value">An object that may be able to be
		/// converted to a <see cref="string">string</see> representation.</param>
		/// <returns>True if the object can be converted to a
		/// <see cref="string">string</see> representation, or
		/// false if it cannot.</returns>
		public static bool IsString(object value)
		{
			return GetString(value, null) != null;
		}

		#endregion

		#region GetText

		/// <summary>
		/// Converts an arbitrary object to its default plain text string representation, or an empty string
		/// if the specified value is a <see cref="DBNull"/> or empty string or
		/// the given object could not be converted.  Converting removes all HTML, and optionally performs extra options.
		/// </summary>
		/// <param name="value">An arbitrary object that should be converted
		/// to default plain text string representation; must not be a string.</param>
		/// <returns>A string representation of the object; an empty string if the value is a
		/// <see cref="DBNull"/> or empty string; an empty string if the conversion failed.</returns>
		public static string GetText(object value)
		{
			return GetText(value, "", 0, TextOptions.Default);
		}

		/// <summary>
		/// Converts an arbitrary object to its plain text string representation, or some default string if
		/// the specified value is a <see cref="DBNull"/> or empty string or the given object
		/// could not be converted.  Converting removes all HTML, and optionally performs extra options.
		/// </summary>
		/// <param name="value">An arbitrary object that should be converted
		/// to a string representation.</param>
		/// <param name="defaultValue">A default string.</param>
		/// <returns>A string representation of the object; the default string if the value is
		/// a <see cref="DBNull"/> or empty string; the default string if the conversion failed.</returns>
		public static string GetText(object value, string defaultValue)
		{
			return GetText(value, defaultValue, 0, TextOptions.Default);
		}

		/// <summary>
		/// Converts an arbitrary object to its default plain text string representation, or an empty string
		/// if the specified value is a <see cref="DBNull"/> or empty string or the given object could not be converted,
		/// and generates a new string no longer than the specified maximum length.
		/// Converting removes all HTML, and optionally performs extra options.
		/// </summary>
		/// <param name="value">An arbitrary object that should be converted to a plain text string
		/// representation; must not be a string.</param>
		/// <param name="maxLength">A length equal to or less than the longest string that should be created,
		/// ignored if less than 1.</param>
		/// <returns>A string representation of the object; the empty string if the value is a
		/// <see cref="DBNull"/> or empty string; the empty string if the conversion failed.</returns>
		/// <exception cref="InvalidCastException"><paramref name="maxLength"/> cannot be cast to type
		/// '<see cref="Int32"/>'.</exception>
		public static string GetText(object value, int maxLength)
		{
			return GetText(value, "", maxLength, TextOptions.Default);
		}

		/// <summary>
		/// Converts an arbitrary object to its default plain text string representation, or an empty string
		/// if the specified value is a <see cref="DBNull"/> or empty string or the given object could not be converted.
		/// Converting removes all HTML, and optionally performs extra options.
		/// </summary>
		/// <param name="value">An arbitrary object that should be converted to a plain text string
		/// representation; must not be a string.</param>
		/// <param name="options">Options used to perform conversion; will ignore
		/// <see cref="TextOptions.PreserveAltText"/> if <paramref name="value"/> is not HTML.</param>
		/// <returns>A string representation of the object; the empty string if the value is a
		/// <see cref="DBNull"/> or empty string; the empty string if the conversion failed.</returns>
		public static string GetText(object value, TextOptions options)
		{
			return GetText(value, "", 0, options);
		}

		/// <summary>
		/// Converts an arbitrary object to its plain text string representation, or some default string if
		/// the specified value is a <see cref="DBNull"/> or empty string or the given object could not be converted,
		/// and generates a new string no longer than the specified maximum length.  Converting removes all
		/// HTML, and optionally performs extra options.
		/// </summary>
		/// <param name="value">An arbitrary object that should be converted to a plain text string representation.</param>
		/// <param name="defaultValue">A default string.</param>
		/// <param name="maxLength">A length equal to or less than the longest string that should be created,
		/// ignored if less than 1.</param>
		/// <returns>A string representation of the object; the default string if the value is
		/// a <see cref="DBNull"/> or and empty string; the default string if the conversion failed.</returns>
		/// <exception cref="InvalidCastException"><paramref name="maxLength"/> cannot be cast to type '<see cref="Int32"/>'.</exception>
		public static string GetText(object value, string defaultValue, int maxLength)
		{
			return GetText(value, defaultValue, maxLength, TextOptions.Default);
		}

		/// <summary>
		/// Converts an arbitrary object to its plain text string representation, or some default string if
		/// the specified value is a <see cref="DBNull"/> or empty string or the given object could not be converted.
		/// Converting removes all HTML, and optionally performs extra options.
		/// </summary>
		/// <param name="value">An arbitrary object that should be converted to a plain text string representation.</param>
		/// <param name="defaultValue">A default string.</param>
		/// <param name="options">Options used to perform conversion; will ignore
		/// <see cref="TextOptions.PreserveAltText"/> if <paramref name="value"/> is not HTML.</param>
		/// <returns>A string representation of the object; the default string if the value is
		/// a <see cref="DBNull"/> or and empty string; the default string if the conversion failed.</returns>
		public static string GetText(object value, string defaultValue, TextOptions options)
		{
			return GetText(value, defaultValue, 0, options);
		}

		/// <summary>
		/// Converts an arbitrary object to its default plain text string representation, or an empty string
		/// if the specified value is a <see cref="DBNull"/> or empty string or the given object could not be converted,
		/// and generates a new string no longer than the specified maximum length, and optionally performs extra options.
		/// Converting removes all HTML, and optionally performs extra options.
		/// </summary>
		/// <param name="value">An arbitrary object that should be converted to a plain text string
		/// representation; must not be a string.</param>
		/// <param name="maxLength">A length equal to or less than the longest string that should be created,
		/// ignored if less than 1.</param>
		/// <param name="options">Options used to perform conversion; will ignore
		/// <see cref="TextOptions.PreserveAltText"/> if <paramref name="value"/> is not HTML.</param>
		/// <returns>A string representation of the object; an empty string if the value is a
		/// <see cref="DBNull"/> or empty string; an empty string if the conversion failed.</returns>
		/// <exception cref="InvalidCastException"><paramref name="maxLength"/> cannot be cast to type
		/// '<see cref="Int32"/>'.</exception>
		public static string GetText(object value, int maxLength, TextOptions options)
		{
			return GetText(value, "", maxLength, options);
		}

		/// <summary>
		/// Converts an arbitrary object to its plain text string representation, or some default string if
		/// the specified value is a <see cref="DBNull"/> or empty string or the given object
		/// could not be converted, and generates a new string no longer than the specified maximum
		/// length, and optionally performs extra options.  Converting removes all HTML, and optionally
		/// performs extra options.
		/// </summary>
		/// <param name="value">An arbitrary object that should be converted to a plain text string
		/// representation; must not be a string.</param>
		/// <param name="defaultValue">A default string.</param>
		/// <param name="maxLength">A length equal to or less than the longest string that should be created,
		/// ignored if less than 1.</param>
		/// <param name="options">Options used to perform conversion; will ignore
		/// <see cref="TextOptions.PreserveAltText"/> if <paramref name="value"/> is not HTML.</param>
		/// <returns>A string representation of the object; the default string if the value is
		/// a <see cref="DBNull"/> or and empty string; the default string if the conversion failed.</returns>
		/// <exception cref="InvalidCastException"><paramref name="maxLength"/> cannot be cast to type '<see cref="Int32"/>'.</exception>
		public static string GetText(object value, string defaultValue, int maxLength, TextOptions options)
		{
			return (string)GetText(value, (object)defaultValue, (object)maxLength, options);
		}

		/// <summary>
		/// Converts an arbitrary object to its plain text string representation, or as close to a plain text
		/// string as possible but never an instance of <see cref="DBNull"/>, and that will not exceed maximum
		/// length, if the specified value is a <see cref="DBNull"/> or empty string. Converting removes all HTML,
		/// and optionally performs extra options.
		/// </summary>
		/// <param name="value">An arbitrary object that should be converted to a plain text string
		/// representation; must not be a string.</param>
		/// <param name="defaultValue">A default value.</param>
		/// <param name="maxLength">A length equal to or less than the longest string that should be created,
		/// ignored if less than 1.</param>
		/// <param name="options">Options used to perform conversion; will ignore
		/// <see cref="TextOptions.PreserveAltText"/> if <paramref name="value"/> is not HTML.</param>
		/// <returns>A plain text string representation, or the default value if the specified value is a
		/// <see cref="DBNull"/> or empty string or if conversion failed.</returns>
		/// <exception cref="InvalidCastException"><paramref name="maxLength"/> cannot be cast to type '<see cref="Int32"/>'.</exception>
		public static object GetText(object value, object defaultValue, object maxLength, TextOptions options)
		{
			if (value == null || value.ToString().Trim().Length == 0)
			{
				return defaultValue;
			}
			else
			{
				try
				{
					// get the source string and convert the other parameters
					string newString = value.ToString();
					int max = GetInt(maxLength, 0);
					bool preserveHtml = (options & TextOptions.PreserveHtml) == TextOptions.PreserveHtml;
					bool preserveAltText = (options & TextOptions.PreserveAltText) == TextOptions.PreserveAltText;
					bool preserveWhitespace = (options & TextOptions.PreserveWhitespace) == TextOptions.PreserveWhitespace;
					bool encodeHtml = (options & TextOptions.EncodeHtml) == TextOptions.EncodeHtml;

					// remove any possible tags
					if (!preserveHtml)
					{
						// remove start and end tags, put in space where alt text is found
						if (preserveAltText)
						{
							// double quotes
							newString = Regex.Replace(newString, "alt=\"([^\"]*)\"", "> $1 <", RegexOptions.IgnoreCase);

							// single quotes
							newString = Regex.Replace(newString, "alt='([^']*)'", "> $1 <", RegexOptions.IgnoreCase);

							// no quotes
							newString = Regex.Replace(newString, "alt=([^\\W]*)\\W", "> $1 <", RegexOptions.IgnoreCase);
						}

						// remove start and end tags, ignore alt text since it is being removed as well
						newString = Regex.Replace(newString, "<[^<>]*>", "");
						newString = Regex.Replace(newString, "(&nbsp;)+", " ", RegexOptions.IgnoreCase);
					}
					

					// condense whitespace
					if (!preserveWhitespace) newString = Regex.Replace(newString, "\\s+", " ").Trim();

					// encode string
					if (encodeHtml) newString = System.Web.HttpUtility.HtmlEncode(newString);

					// make substring of new string if max != 0
					if (max < 1 || max > newString.Length)
					{
						return newString;
					}
					return encodeHtml ? Regex.Replace(newString.Substring(0, max), "&[^;]*$", "") : newString.Substring(0, max);     // no entity cut in half
				}
				catch
				{
					return defaultValue;
				}
			}
		}

		/// <summary>
		/// Indicates whether the specified value can be converted
		/// to a plain text string representation.
		/// </summary>
		/// <param name="value">An object that may be able to be
		/// converted to a plain text string representation.</param>
		/// <returns>True if the object can be converted to a
		/// plain text string representation, or false if it cannot.</returns>
		public static bool IsText(object value)
		{
			return GetText(value, null) != null;
		}

		#endregion

		#region GetDate

		/// <summary>
		/// Converts an arbitrary object to a date string using the
		/// "d" string format (i.e. month/day/year), or an empty string if the object could not be converted.
		/// </summary>
		/// <param name="value">An arbitrary object that should be converted
		/// to a date string.</param>
		/// <returns>A date string created with the "d" string format (i.e. month/day/year),
		/// or an empty string if the conversion failed.</returns>
		public static string GetDate(object value)
		{
			return GetDate(value, "");
		}

		/// <summary>
		/// Converts an arbitrary object to a date string using the
		/// "d" string format (i.e. month/day/year), or a default string if the object could not be converted.
		/// </summary>
		/// <param name="value">An arbitrary object that should be converted
		/// to a date string.</param>
		/// <param name="defaultValue">A default value of any type.</param>
		/// <returns>A date string created with the "d" string format (i.e. month/day/year),
		/// or a default string if the conversion failed.</returns>
		/// <exception cref="InvalidCastException"><paramref name="defaultValue"/>
		/// cannot be cast to type '<see cref="string">string</see>'.</exception>
		public static string GetDate(object value, string defaultValue)
		{
			return (string)GetDate(value, (object)defaultValue);
		}

		/// <summary>
		/// Converts an arbitrary object to a date string using the
		/// "d" string format (i.e. month/day/year), or a default string if the object could not be converted.
		/// </summary>
		/// <param name="value">An arbitrary object that should be converted
		/// to a date string.</param>
		/// <param name="defaultValue">A default value of any type.</param>
		/// <returns>A date string created with the "d" string format (i.e. month/day/year)
		/// or the default object if the conversion failed.</returns>
		/// <exception cref="InvalidCastException"><paramref name="defaultValue"/>
		/// cannot be cast to type '<see cref="string">string</see>'.</exception>
		public static object GetDate(object value, object defaultValue)
		{
			if (value == null || value.ToString().Trim().Length == 0)
			{
				return defaultValue;
			}
			else
			{
				try
				{
					return Convert.ToDateTime(value).ToString("d");
				}
				catch
				{
					return defaultValue;
				}
			}
		}

		/// <summary>
		/// Converts an arbitrary object to a long date string using the
		/// "%NAME %DAY, %YEAR" format, or an empty string if the object could not be converted.
		/// </summary>
		/// <param name="value">An arbitrary object that should be converted
		/// to a long date string.</param>
		/// <returns>A long date string created with the "%NAME %DAY, %YEAR" format,
		/// or an empty string if the conversion failed.</returns>
		public static string GetLongDate(object value)
		{
			return GetLongDate(value, "");
		}

		/// <summary>
		/// Converts an arbitrary object to a long date string using the
		/// "%NAME %DAY, %YEAR" format, or a default string if the object could not be converted.
		/// </summary>
		/// <param name="value">An arbitrary object that should be converted
		/// to a long date string.</param>
		/// <param name="defaultValue">A default value of any type.</param>
		/// <returns>A long date string created with the "%NAME %DAY, %YEAR" format,
		/// or a default string if the conversion failed.</returns>
		/// <exception cref="InvalidCastException"><paramref name="defaultValue"/>
		/// cannot be cast to type '<see cref="string">string</see>'.</exception>
		public static string GetLongDate(object value, string defaultValue)
		{
			return (string)GetLongDate(value, (object)defaultValue);
		}

		/// <summary>
		/// Converts an arbitrary object to a long date string using the "MMMM d, yyyy"
		/// format, or a default string if the object could not be converted.
		/// </summary>
		/// <param name="value">An arbitrary object that should be converted
		/// to a long date string.</param>
		/// <param name="defaultValue">A default value of any type.</param>
		/// <returns>A long date string created with the "MMMM d, yyyy" format,
		/// or the <paramref name="defaultValue"/> if the conversion failed.</returns>
		/// <exception cref="InvalidCastException"><paramref name="defaultValue"/>
		/// cannot be cast to type '<see cref="string">string</see>'.</exception>
		public static object GetLongDate(object value, object defaultValue)
		{
			if (value == null || value.ToString().Trim().Length == 0)
			{
				return defaultValue;
			}
			else
			{
				try
				{
					return Convert.ToDateTime(value).ToString("MMMM d, yyyy");
				}
				catch
				{
					return defaultValue;
				}
			}
		}

		/// <summary>
		/// Converts an arbitrary object to a short time string using the
		/// "t" string format (i.e. hours:minutes %AM/PM), or an empty string if the object could not be converted.
		/// </summary>
		/// <param name="value">An arbitrary object that should be converted
		/// to a time string.</param>
		/// <returns>A time string created with the "t" string format (i.e. hours:minutes %AM/PM),
		/// or an empty string if the conversion failed.</returns>
		public static string GetTime(object value)
		{
			return GetTime(value, "");
		}

		/// <summary>
		/// Converts an arbitrary object to a time string using the
		/// "t" string format (i.e. hours:minutes %AM/PM), or a default string if the object could not be converted.
		/// </summary>
		/// <param name="value">An arbitrary object that should be converted
		/// to a time string.</param>
		/// <param name="defaultValue">A default value of any type.</param>
		/// <returns>A time string created with the "t" string format (i.e. hours:minutes %AM/PM),
		/// or a default string if the conversion failed.</returns>
		/// <exception cref="InvalidCastException"><paramref name="defaultValue"/>
		/// cannot be cast to type '<see cref="string">string</see>'.</exception>
		public static string GetTime(object value, string defaultValue)
		{
			return (string)GetTime(value, (object)defaultValue);
		}

		/// <summary>
		/// Converts an arbitrary object to a short time string using the
		/// "t" string format (i.e. hours:minutes %AM/PM), or a default string if the object could not be converted.
		/// </summary>
		/// <param name="value">An arbitrary object that should be converted
		/// to a time string.</param>
		/// <param name="defaultValue">A default value of any type.</param>
		/// <returns>A time string created with the "t" string format (i.e. hours:minutes %AM/PM),
		/// or a default string if the conversion failed.</returns>
		/// <exception cref="InvalidCastException"><paramref name="defaultValue"/>
		/// cannot be cast to type '<see cref="string">string</see>'.</exception>
		public static object GetTime(object value, object defaultValue)
		{
			if (value == null || value.ToString().Trim().Length == 0)
			{
				return defaultValue;
			}
			else
			{
				try
				{
					return Convert.ToDateTime(value).ToString("t");
				}
				catch
				{
					return defaultValue;
				}
			}
		}

		#endregion

		#region GetDateRange

		/// <summary>
		/// Gets a date range string from two values that can be converted to a long date.
		/// </summary>
		/// <param name="startDateTimeValue">The starting range datetime that must be able to be converted into a long date.</param>
		/// <param name="endDateTimeValue">The ending range datetime that must be able to be converted into a long date.</param>
		/// <returns>A date range string, or an empty string if the conversion failed.</returns>
		public static string GetDateRange(object startDateTimeValue, object endDateTimeValue)
		{
			return GetDateRange(startDateTimeValue, endDateTimeValue, "");
		}

		/// <summary>
		/// Gets a date range string from two values that can be converted to long dates.
		/// </summary>
		/// <param name="startDateTimeValue">The starting range datetime that must be able to be converted into a long date..</param>
		/// <param name="endDateTimeValue">The ending range datetime that must be able to be converted into a long date..</param>
		/// <param name="defaultValue">A default string.</param>
		/// <returns>A date range string, or the <paramref name="defaultValue"/> if either of the given parameters could not be converted into long dates.</returns>
		/// <exception cref="InvalidCastException">The <paramref name="defaultValue"/> cannot be cast to type '<see cref="string">string</see>'.</exception>
		public static string GetDateRange(object startDateTimeValue, object endDateTimeValue, string defaultValue)
		{
			return (string)GetDateRange(startDateTimeValue, endDateTimeValue, (object)defaultValue);
		}

		/// <summary>
		/// Gets a date range string from two values that can be converted to long dates.
		/// </summary>
		/// <param name="startDateValue">The starting range datetime that must be able to be converted into a long date..</param>
		/// <param name="endDateValue">The ending range datetime that must be able to be converted into a long date..</param>
		/// <param name="defaultValue">A default object.</param>
		/// <returns>A date range string, or the <paramref name="defaultValue"/> if either of the given parameters could not be converted into long dates.</returns>
		/// <exception cref="InvalidCastException"><paramref name="defaultValue"/>
		/// cannot be cast to type '<see cref="string">string</see>'.</exception>
		public static object GetDateRange(object startDateValue, object endDateValue, object defaultValue)
		{
			if ((startDateValue == null) || (endDateValue == null) || (startDateValue.ToString().Trim().Length == 0) || (endDateValue.ToString().Trim().Length == 0))
			{
				return defaultValue;
			}
			else
			{
				try
				{
					DateTime startDate = Convert.ToDateTime(startDateValue);
					DateTime endDate = Convert.ToDateTime(endDateValue);
					if (startDate.Date == endDate.Date)
					{
						return string.Format("{0:d}", startDate, endDate);
					}
					else
					{
						return string.Format("{0:d} - {1:d}", startDate, endDate);
					}
				}
				catch
				{
					return defaultValue;
				}
			}
		}

		/// <summary>
		/// Gets a date time range string from two values that can be converted to long dates and times.
		/// </summary>
		/// <param name="startDateTimeValue">The starting range datetime that must be able to be converted into a long date and time.</param>
		/// <param name="endDateTimeValue">The ending range datetime that must be able to be converted into a long date and time.</param>
		/// <returns>A date time range string, or an empty string (<seealso cref="String.Empty"/>) if either of the given parameters could not be converted into long dates and times.</returns>
		public static string GetDateTimeRange(object startDateTimeValue, object endDateTimeValue)
		{
			return GetDateTimeRange(startDateTimeValue, endDateTimeValue, "");
		}

		/// <summary>
		/// Gets a date time range string from two values that can be converted to long dates and times.
		/// </summary>
		/// <param name="startDateTimeValue">The starting range datetime that must be able to be converted into a long date and time.</param>
		/// <param name="endDateTimeValue">The ending range datetime that must be able to be converted into a long date and time.</param>
		/// <param name="defaultValue">The default date and time range string.</param>
		/// <returns>A date time range string, or a default value if either of the given parameters could not be converted into long dates and times.</returns>
		/// <exception cref="InvalidCastException"><paramref name="defaultValue"/>
		/// cannot be cast to type '<see cref="string">string</see>'.</exception>
		public static string GetDateTimeRange(object startDateTimeValue, object endDateTimeValue, string defaultValue)
		{
			return (string)GetDateTimeRange(startDateTimeValue, endDateTimeValue, (object)defaultValue);
		}

		/// <summary>
		/// Gets a date time range string from two values that can be converted to long dates and times.
		/// </summary>
		/// <param name="startDateTimeValue">The starting range datetime that must be able to be converted into a long date and time.</param>
		/// <param name="endDateTimeValue">The ending range datetime that must be able to be converted into a long date and time.</param>
		/// <param name="defaultValue">The default value.</param>
		/// <returns>A date time range string, or a default value if either of the given parameters could not be converted into long dates and times.</returns>
		/// <exception cref="InvalidCastException"><paramref name="defaultValue"/>
		/// cannot be cast to type '<see cref="string">string</see>'.</exception>
		public static object GetDateTimeRange(object startDateTimeValue, object endDateTimeValue, object defaultValue)
		{
			if ((startDateTimeValue == null) || (endDateTimeValue == null) || (startDateTimeValue.ToString().Trim().Length == 0) || (endDateTimeValue.ToString().Trim().Length == 0))
			{
				return defaultValue;
			}
			else
			{
				try
				{
					DateTime startDate = Convert.ToDateTime(startDateTimeValue);
					DateTime endDate = Convert.ToDateTime(endDateTimeValue);
					if (startDate == endDate)
					{
						return string.Format("{0:d} {0:t}", startDate, endDate);
					}
					if (startDate.Date == endDate.Date)
					{
						return string.Format("{0:d} {0:t} - {1:t}", startDate, endDate);
					}

					return string.Format("{0:d} {0:t} - {1:d} {1:t}", startDate, endDate);
				}
				catch
				{
					return defaultValue;
				}
			}
		}

		#endregion

		#region GetPhone

		/// <summary>
		/// Creates a default phone number ((xxx) xxx-xxxx) from an arbitrary value containing an area code, phone number, phone type and phone extension; or empty string if the phone number is invalid.
		/// </summary>
		/// <param name="value">Phone number value that may contain an area code, a phone number, a phone number, and phone extension.</param>
		/// <returns>A default phone number ((xxx) xxx-xxxx) if the phone number contained number is 10 digits in length, or an empty string if the phone number is invalid.</returns>
		public static string GetPhone(object value)
		{
			return (string)GetPhone(value, null, null, null, "");
		}

		/// <summary>
		/// Creates a default phone number ((xxx) xxx-xxxx) from an arbitrary value containing an area code, phone number, phone type and phone extension; or returns a default value if the phone number is invalid.
		/// </summary>
		/// <param name="value">Phone number value that may contain an area code, a phone number, a phone number, and phone extension.</param>
		/// <param name="defaultValue">A default value of type string if the phone number is invalid.</param>
		/// <returns>A default phone number ((xxx) xxx-xxxx) if the phone number contained number is 10 digits in length, or the default value specified.</returns>
		public static string GetPhone(object value, string defaultValue)
		{
			return (string)GetPhone(value, null, null, null, defaultValue);
		}

		/// <summary>
		/// Creates a default phone number ((xxx) xxx-xxxx) from an arbitrary value containing an area code, phone number, phone type and phone extension; or empty string if the phone number is invalid.
		/// </summary>
		/// <param name="value">Phone number value that may contain an area code, a phone number, and phone type.</param>
		/// <param name="extensionValue">Phone number extension.</param>
		/// <param name="typeValue">Either "V" or "voice" for a voice number or "F" or "fax" for a fax number.</param>
		/// <returns>A default phone number ((xxx) xxx-xxxx) if the phone number contained number is 10 digits in length, or an empty string if the phone number is invalid.</returns>
		public static string GetPhone(object value, object extensionValue, object typeValue)
		{
			return (string)GetPhone(value, PhoneExtensionLabel, extensionValue, typeValue, "");
		}

		/// <summary>
		/// Creates a default phone number ((xxx) xxx-xxxx) from an arbitrary value containing an area code, phone number, phone type and phone extension; or empty string if the phone number is invalid.
		/// </summary>
		/// <param name="value">Phone number value that may contain an area code, a phone number, and phone type.</param>
		/// <param name="extensionLabel">Phone number extension label.</param>
		/// <param name="extensionValue">Phone number extension.</param>
		/// <param name="typeValue">Either "V" or "voice" for a voice number or "F" or "fax" for a fax number.</param>
		/// <returns>A default phone number ((xxx) xxx-xxxx) if the phone number contained number is 10 digits in length, or an empty string if the phone number is invalid.</returns>
		public static string GetPhone(object value, object extensionLabel, object extensionValue, object typeValue)
		{
			return (string)GetPhone(value, extensionLabel, extensionValue, typeValue, "");
		}

		/// <summary>
		/// Creates a default phone number ((xxx) xxx-xxxx) from an arbitrary value containing an area code, phone number, phone type and phone extension; or returns a default value if the phone number is invalid.
		/// </summary>
		/// <param name="value">Phone number value that may contain an area code, a phone number, a phone number, and phone extension.</param>
		/// <param name="extensionLabel">Phone number extension label.</param>
		/// <param name="extensionValue">Phone number extension.</param>
		/// <param name="typeValue">Either "V" or "voice" for a voice number or "F" or "fax" for a fax number.</param>
		/// <param name="defaultValue">Default phone number value.</param>
		/// <returns>A default phone number ((xxx) xxx-xxxx) if the phone number contained number is 10 digits in length, or the default value specified.</returns>
		public static object GetPhone(object value, object extensionLabel, object extensionValue, object typeValue, object defaultValue)
		{
			if (value == null || value.ToString().Trim().Length == 0)
			{
				return defaultValue;
			}
			else
			{
				string validString = Regex.Replace(value.ToString(), @"\D", "");
				string onlyDigits = Regex.Replace(validString, @"^(0|1){1,}", "");
				if (onlyDigits.Length >= 10)
				{
					string phone = Regex.Replace(onlyDigits, @"(\d{3})(\d{3})(\d{4}).*", "($1) $2-$3");
					string label = GetString(extensionLabel);
					string extension = GetString(extensionValue);
					string type = GetString(typeValue);
					if (extension != "")
					{
						phone += " " + label + " " + extension;
					}
					if (type != "" && string.Compare(type, "v", true) != 0 && string.Compare(type, "voice", true) != 0)
					{
						phone += " " + type;
					}

					return phone;
				}
				return defaultValue;
			}
		}

		/// <summary>
		/// Indicates whether the specified value can be converted
		/// to a phone number.
		/// </summary>
		/// <param name="value">An object that may be able to be
		/// converted to a phone number.</param>
		/// <returns>True if the object can be converted to a
		/// phone number, or false if it cannot.</returns>
		public static bool IsPhone(object value)
		{
			return GetPhoneDigits(value, null) != null;
		}

		/// <summary>
		/// Creates a phone number containing only digits from an arbitrary value containing an area code, phone number, phone type and phone extension; or an empty string if the phone number is invalid.
		/// </summary>
		/// <param name="value">Phone number value that may contain an area code, a phone number, a phone number, and phone extension.</param>
		/// <returns>A phone number containing only digits, or an empty string if the phone number is invalid.</returns>
		public static string GetPhoneDigits(object value)
		{
			return GetPhoneDigits(value, "");
		}

		/// <summary>
		/// Creates a phone number containing only digits from an arbitrary value containing an area code, phone number, phone type and phone extension; or returns a default value if the phone number is invalid.
		/// </summary>
		/// <param name="value">Phone number value that may contain an area code, a phone number, a phone number, and phone extension.</param>
		/// <param name="defaultValue">A default value of type string if the phone number is invalid.</param>
		/// <returns>A phone number containing only digits, or the default value specified.</returns>
		public static string GetPhoneDigits(object value, string defaultValue)
		{
			return (string)GetPhoneDigits(value, (object)defaultValue);
		}

		/// <summary>
		/// Creates a phone number containing only digits from an arbitrary value containing an area code, phone number, phone type and phone extension; or returns a default value if the phone number is invalid.
		/// </summary>
		/// <param name="value">Phone number value that may contain an area code, a phone number, a phone number, and phone extension.</param>
		/// <param name="defaultValue">Default phone number value.</param>
		/// <returns>A phone number containing only digits, or the default value specified.</returns>
		public static object GetPhoneDigits(object value, object defaultValue)
		{
			if (value == null || value.ToString().Trim().Length == 0)
			{
				return defaultValue;
			}
			else
			{
				string validString = Regex.Replace(value.ToString(), @"\D", "");
				string onlyDigits = Regex.Replace(validString, @"^(0|1){1,}", "");
				if (onlyDigits.Length >= 10)
				{
					return onlyDigits.Substring(0, 10);
				}
				return defaultValue;
			}
		}

		#endregion

		#region GetSsn

		/// <summary>
		/// Creates a default SSN (xxx-xx-xxxx) from an arbitrary value containing numbers and formatting information; or empty string if the SSN is invalid.
		/// </summary>
		/// <param name="value">SSN value that may contain numbers, dashes and other formatting information.</param>
		/// <returns>A default SSN (xxx-xx-xxxx) if the SSN contained number is 9 digits in length, or an empty string if the SSN is invalid.</returns>
		public static string GetSsn(object value)
		{
			return GetSsn(value, "");
		}

		/// <summary>
		/// Creates a default SSN (xxx-xx-xxxx) from an arbitrary value containing numbers and formatting information; or a default value if the SSN is invalid.
		/// </summary>
		/// <param name="value">SSN value that may contain numbers, dashes and other formatting information.</param>
		/// <param name="defaultValue">A default value of type string if the SSN is invalid.</param>
		/// <returns>A default SSN (xxx-xx-xxxx) if the SSN contained number is 9 digits in length, or the default value specified.</returns>
		public static string GetSsn(object value, string defaultValue)
		{
			return (string)GetSsn(value, (object)defaultValue);
		}

		/// <summary>
		/// Creates a default SSN (xxx-xx-xxxx) from an arbitrary value containing numbers and formatting information; or a default value if the SSN is invalid.
		/// </summary>
		/// <param name="value">SSN value that may contain numbers, dashes and other formatting information.</param>
		/// <param name="defaultValue">A default SSN value.</param>
		/// <returns>A default SSN (xxx-xx-xxxx) if the SSN contained number is 9 digits in length, or the default value specified.</returns>
		public static object GetSsn(object value, object defaultValue)
		{
			if (value == null || value.ToString().Trim().Length == 0)
			{
				return defaultValue;
			}
			else
			{
				string onlyDigits = Regex.Replace(value.ToString(), @"\D", "");
				if (onlyDigits.Length >= 9)
				{
					return Regex.Replace(onlyDigits, @"(\d{3})(\d{2})(\d{4}).*", "$1-$2-$3");
				}
				return defaultValue;
			}
		}

		/// <summary>
		/// Indicates whether the specified value can be converted
		/// to an SSN.
		/// </summary>
		/// <param name="value">An object that may be able to be
		/// converted to an SSN.</param>
		/// <returns>True if the object can be converted to an
		/// SSN, or false if it cannot.</returns>
		public static bool IsSsn(object value)
		{
			return GetSsnDigits(value, null) != null;
		}

		/// <summary>
		/// Creates an SSN containing only digits from an arbitrary value containing numbers and formatting information; or an empty string if the SSN is invalid.
		/// </summary>
		/// <param name="value">SSN value that may contain numbers, dashes and other formatting information.</param>
		/// <returns>An SSN containing only digits, or an empty string if the SSN is invalid.</returns>
		public static string GetSsnDigits(object value)
		{
			return GetSsnDigits(value, "");
		}

		/// <summary>
		/// Creates an SSN containing only digits from an arbitrary value containing numbers and formatting information; or a default value if the SSN is invalid.
		/// </summary>
		/// <param name="value">SSN value that may contain numbers, dashes and other formatting information.</param>
		/// <param name="defaultValue">A default value of type string if the SSN is invalid.</param>
		/// <returns>An SSN containing only digits, or the default value specified.</returns>
		public static string GetSsnDigits(object value, string defaultValue)
		{
			return (string)GetSsnDigits(value, (object)defaultValue);
		}

		/// <summary>
		/// Creates an SSN containing only digits from an arbitrary value containing numbers and formatting information; or a default value if the SSN is invalid.
		/// </summary>
		/// <param name="value">SSN value that may contain numbers, dashes and other formatting information.</param>
		/// <param name="defaultValue">A default SSN value.</param>
		/// <returns>An SSN containing only digits, or the default value specified.</returns>
		public static object GetSsnDigits(object value, object defaultValue)
		{
			if (value == null || value.ToString().Trim().Length == 0)
			{
				return defaultValue;
			}
			else
			{
				string onlyDigits = Regex.Replace(value.ToString(), @"\D", "");
				if (onlyDigits.Length >= 9)
				{
					return onlyDigits.Substring(0, 9);
				}
				return defaultValue;
			}
		}

		#endregion

		#region GetZip

		/// <summary>
		/// Creates a default ZIP Code from an arbitrary value containing numbers and formatting information; or empty string if the value contains no numbers.
		/// </summary>
		/// <param name="value">ZIP Code value that may contain numbers, dashes and other formatting information.</param>
		/// <returns>A default ZIP Code if the value contained number is at least 5 digits in length, or an empty string if the value is invalid.</returns>
		public static string GetZip(object value)
		{
			return GetZip(value, "");
		}

		/// <summary>
		/// Creates a default ZIP Code from an arbitrary value containing numbers and formatting information; or a default value if the value contains no numbers.
		/// </summary>
		/// <param name="value">ZIP Code value that may contain numbers, dashes and other formatting information.</param>
		/// <param name="defaultValue">A default value of type string if the value contains no numbers.</param>
		/// <returns>A default ZIP Code if the value contained number is at least 5 digits in length, or the default value specified.</returns>
		public static string GetZip(object value, string defaultValue)
		{
			return (string)GetZip(value, (object)defaultValue);
		}

		/// <summary>
		/// Creates a default ZIP Code from an arbitrary value containing numbers and formatting information; or a default value if the value contains no numbers.
		/// </summary>
		/// <param name="value">ZIP Code value that may contain numbers, dashes and other formatting information.</param>
		/// <param name="defaultValue">A default ZIP Code value.</param>
		/// <returns>A default ZIP Code if the value contained number is at least 5 digits in length, or the default value specified.</returns>
		public static object GetZip(object value, object defaultValue)
		{
			if (value == null || value.ToString().Trim().Length == 0)
			{
				return defaultValue;
			}
			else
			{
				string onlyDigits = Regex.Replace(value.ToString(), @"\D", "");
				if (onlyDigits.Length >= 9)
				{
					return Regex.Replace(onlyDigits, @"(\d{5})(\d{4}).*", "$1-$2");
				}
				else if (onlyDigits.Length >= 5)
				{
					return Regex.Replace(onlyDigits, @"(\d{5}).*", "$1");
				}
				return defaultValue;
			}
		}

		/// <summary>
		/// Indicates whether the specified value can be converted
		/// to a ZIP Code.
		/// </summary>
		/// <param name="value">An object that may be able to be
		/// converted to a ZIP Code.</param>
		/// <returns>True if the object can be converted to a ZIP
		/// Code, or false if it cannot.</returns>
		public static bool IsZip(object value)
		{
			return GetZipDigits(value, null) != null;
		}

		/// <summary>
		/// Creates a ZIP Code containing only digits from an arbitrary value containing numbers and formatting information; or an empty string if the value contains no numbers.
		/// </summary>
		/// <param name="value">ZIP Code value that may contain numbers, dashes and other formatting information.</param>
		/// <returns>A ZIP Code containing only digits, or an empty string if the value is not understood.</returns>
		public static string GetZipDigits(object value)
		{
			return GetZipDigits(value, "");
		}

		/// <summary>
		/// Creates a ZIP Code containing only digits from an arbitrary value containing numbers and formatting information; or a default value if the value contains no numbers.
		/// </summary>
		/// <param name="value">ZIP Code value that may contain numbers, dashes and other formatting information.</param>
		/// <param name="defaultValue">A default value of type string if the value contains no numbers.</param>
		/// <returns>A ZIP Code containing only digits, or the default value specified.</returns>
		public static string GetZipDigits(object value, string defaultValue)
		{
			return (string)GetZipDigits(value, (object)defaultValue);
		}

		/// <summary>
		/// Creates a ZIP Code containing only digits from an arbitrary value containing numbers and formatting information; or a default value if the value contains no numbers.
		/// </summary>
		/// <param name="value">ZIP Code value that may contain numbers, dashes and other formatting information.</param>
		/// <param name="defaultValue">A default ZIP Code value.</param>
		/// <returns>A ZIP Code containing only digits, or the default value specified.</returns>
		public static object GetZipDigits(object value, object defaultValue)
		{
			if (value == null || value.ToString().Trim().Length == 0)
			{
				return defaultValue;
			}
			else
			{
				string onlyDigits = Regex.Replace(value.ToString(), @"\D", "");
				if (onlyDigits.Length >= 9)
				{
					return onlyDigits.Substring(0, 9);
				}
				else if (onlyDigits.Length >= 5)
				{
					return onlyDigits.Substring(0, 5);
				}
				return defaultValue;
			}
		}
		#endregion

		#region GetAddress

		/// <summary>
		/// Gets an address string from a number of parameters.
		/// </summary>
		/// <param name="address1">The first line of the address.</param>
		/// <param name="city">The city of the address.</param>
		/// <param name="state">The state of the address.</param>
		/// <param name="zip">The zip code of the address.</param>
		/// <returns>An address string or an empty string if a conversion failed.</returns>
		public static string GetAddress(object address1, object city, object state, object zip)
		{
			return GetAddress(address1, "", "", " <br />", city, state, zip);
		}

		/// <summary>
		/// Gets an address string from a number of parameters.
		/// </summary>
		/// <param name="address1">The first line of the address.</param>
		/// <param name="address2">The second line of the address.</param>
		/// <param name="city">The city of the address.</param>
		/// <param name="state">The state of the address.</param>
		/// <param name="zip">The zip code of the address.</param>
		/// <returns>An address string or an empty string if a conversion failed.</returns>
		public static string GetAddress(object address1, object address2, object city, object state, object zip)
		{
			return GetAddress(address1, " <br /> ", address2, " <br />", city, state, zip);
		}

		/// <summary>
		/// Gets an address string from a number of parameters.
		/// </summary>
		/// <param name="address1">The first line of the address.</param>
		/// <param name="delimiter1">The delimiter between the first and second lines of the address.</param>
		/// <param name="address2">The second line of the address.</param>
		/// <param name="delimiter2">The delimiter between the second line of the address and the city.</param>
		/// <param name="city">The city of the address.</param>
		/// <param name="state">The state of the address.</param>
		/// <param name="zip">The zip code of the address.</param>
		/// <returns>An address string or an empty string if a conversion failed.</returns>
		public static string GetAddress(object address1, object delimiter1, object address2, object delimiter2, object city, object state, object zip)
		{
			string address1Value = GetString(address1);
			string delimiter1Value = GetString(delimiter1);
			string address2Value = GetString(address2);
			string delimiter2Value = GetString(delimiter2);
			string cityValue = GetString(city);
			string stateValue = GetString(state);
			string zipValue = GetZip(zip);
			string address = "";
			address += address1Value;
			if (address1Value != "" && address2Value != "")
			{
				address += delimiter1Value + " ";
			}
			address += address2Value;
			if (address1Value != "" || address2Value != "")
			{
				if (cityValue != "" || stateValue != "" || zipValue != "")
				{
					address += delimiter2Value + " ";
				}
			}
			address += cityValue;
			if (cityValue != "")
			{
				if (stateValue != "" || zipValue != "")
				{
					address += ", ";
				}
			}
			address += stateValue;
			if (stateValue != "" && zipValue != "")
			{
				address += " ";
			}
			address += zipValue;
			return address;
		}

		#endregion

		#region GetValue

		/// <summary>
		/// Converts an arbitrary object to its exact string value
		/// in the specified drop down list, or null if the given
		/// object is not in the drop down list.
		/// </summary>
		/// <param name="dropDownList">A drop down list object.</param>
		/// <param name="value">An arbitrary object that should be exactly
		/// matched to one of the values in the drop down list.</param>
		/// <returns>A string value of the object as it exists in the drop
		/// down list, or null if the object was not in the drop down list.</returns>
		public static string GetValue(DropDownList dropDownList, object value)
		{
			if (value == null) return null;
			string strValue = value.ToString().Trim();
			if (dropDownList.Items.FindByValue(strValue) != null)
			{
				return strValue;
			}
			return null;
		}

		#endregion

		#region MakeDropDownListReadOnly

		/// <summary>
		/// Removes all of the items in the specified drop down list control
		/// and only puts back the selected item.
		/// </summary>
		/// <param name="dropDownList">A drop down list object.</param>
		public static void MakeDropDownListReadOnly(DropDownList dropDownList)
		{
			ListItem selectedItem = dropDownList.SelectedItem;
			dropDownList.Items.Clear();
			if (selectedItem != null)
			{
				dropDownList.Items.Add(selectedItem);
			}

			// also make sure readonly class is associated with it
			if ((" " + dropDownList.CssClass + " ").IndexOf(" readonly ") == -1)
			{
				dropDownList.CssClass = dropDownList.CssClass == String.Empty ? "readonly" : dropDownList.CssClass + " readonly";
			}
		}

		#endregion

		#region SaveToFile

		/// <summary>
		/// Saves the specified control to a file.
		/// </summary>
		/// <param name="control">A control that can be saved.</param>
		/// <param name="page">The page to stream to.</param>
		/// <remarks>All resources and references need to be fully qualified
		/// in order to work properly outside of the ASP.NET process</remarks>
		public static void SaveToFile(ISaveable control, Page page)
		{
			// ready the output
			HtmlTextWriter writer = new HtmlTextWriter(new StreamWriter(page.Response.OutputStream));

			// <html>
			writer.Write("<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">");
			writer.WriteBeginTag("html");
			writer.WriteAttribute("xmlns", "http://www.w3.org/1999/xhtml");
			writer.WriteAttribute("xml:lang", "en");
			writer.WriteAttribute("lang", "en");
			writer.Write('>');
			{
				// <head>
				writer.WriteFullBeginTag("head");
				{
					// <title>
					writer.WriteFullBeginTag("title");
					writer.Write(control.GetPageTitle());
					writer.WriteEndTag("title");

					// <base>
					writer.WriteBeginTag("base");
					writer.WriteAttribute("href", page.Request.Url.Scheme + "://" + page.Request.Url.Authority + page.Request.Path.Replace("Page.aspx", String.Empty));
					writer.Write(" />");

					// custom styles
					string styles = control.GetStyles();
					if (styles != null && styles != String.Empty)
					{
						// <style>
						writer.WriteBeginTag("style");
						writer.WriteAttribute("type", "text/css");
						writer.Write('>');

						writer.Write("<!--" + writer.NewLine);
						writer.Write(styles);
						writer.Write("-->" + writer.NewLine);

						//</style>
						writer.WriteEndTag("style");
					}

					// <meta>
					writer.WriteBeginTag("meta");
					writer.WriteAttribute("http-equiv", "content-type");
					writer.WriteAttribute("content", "text/html; charset=iso-8859-1");
					writer.Write(" />");

					// tell page its ok to prompt to download
					page.Response.AddHeader("Content-Disposition", "attachment; filename=" + GetFileNameForTitle(control.GetPageTitle().Trim()) + ".html");
					page.Response.AddHeader("Content-Type", "application/x-download");

					// write custom head tags
					control.WriteCustomHeadTags(writer);
				}
				// </head>
				writer.WriteEndTag("head");

				// <body>
				writer.WriteFullBeginTag("body");
				{
					
					// ask control to write its own content
					control.WriteBodyHTML(writer);
				}
				// </body>
				writer.WriteEndTag("body");
			}
			// </html>
			writer.WriteEndTag("html");

			writer.Flush();
			page.Response.End();
		}

		/// <summary>
		/// Takes a raw file name and strips invalid characters out of it.
		/// </summary>
		/// <param name="title">Possible invalid file name string.</param>
		/// <returns>File name string.</returns>
		private static string GetFileNameForTitle(string title)
		{
			string fileName = title.Trim();
			fileName = fileName.Replace(":", string.Empty).Replace("?", string.Empty).Replace("\\", string.Empty).Replace("&lt;", string.Empty).Replace("<", string.Empty).Replace("&gt;", string.Empty).Replace(">", string.Empty).Replace("&amp;", "&").Replace("&quot;", string.Empty).Replace("*", string.Empty).Replace(".", string.Empty).Replace("/", string.Empty).Replace(";", string.Empty);
			fileName = Regex.Replace(fileName, @"\s{2,}", " ", RegexOptions.Multiline | RegexOptions.IgnoreCase).Trim();
			return fileName;
		}

		/// <summary>
		/// Converts the given string to its media type as found in the style
		/// element of a document, or Media.All if the specified media is not
		/// valid.
		/// </summary>
		/// <param name="mediaAsString">The media name.</param>
		/// <returns>The matching media type.</returns>
		public static MediaType GetMediaType(string mediaAsString)
		{
			switch (mediaAsString.ToLower())
			{
				case "all":
					return MediaType.All;
				case "screen":
					return MediaType.Screen;
				case "print":
					return MediaType.Print;
				case "file":
					return MediaType.File;
				case "dialog":
					return MediaType.Dialog;
				case "handheld":
					return MediaType.Handheld;
				default:
					return MediaType.All;
			}
		}

		#endregion
	}
}
