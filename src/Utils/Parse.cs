/*
 * Converts loosely typed values (objects, strings, dates, collections) into typed values, strings
 * and dictionaries, mostly by catching parse failures and returning a fallback such as 0, false,
 * null or an empty string. Some methods build on others: parseBool uses parseInt for int values,
 * parseMonthFormat uses UppercaseFirst, and parseDateTime retries with the parcheLenguaje
 * replacement table after a first failure. That table is the only shared state. Numeric parsing
 * follows the current culture, while date text is read with Spanish or invariant culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace CaldaVel.Utils
{
    public static class Parse
    {
        /// <summary>
        /// Strings count as true unless empty or exactly "0", so "no" is true. Ints are true only
        /// when positive. Any other type, such as a boxed bool or long, yields false.
        /// </summary>
        public static bool parseBool(object value) {
            bool result = false;
            try
            {
                if (value != null)
                {
                    if (value is string && !value.ToString().Equals(string.Empty) && !value.ToString().Equals("0"))
                    {
                        result = true;
                    }
                    else if (value is int && parseInt(value) > 0) {
                        result = true;
                    }
                }             
            }
            catch (Exception)
            {                
                result = false;
            }
            return result;
        }
        /// <summary>
        /// Null input throws on ToString and is caught. Null, non-numeric text, decimals like "3.5"
        /// and values beyond int range all return 0, which cannot be told apart from a real 0.
        /// </summary>
        public static int parseInt(object value)
        {
            int result = 0;
            try
            {
                result = int.Parse(value.ToString());
            }
            catch (Exception )
            {
                result = 0;                
            }            
            return result;
        }

        public static int? parseNullableInt(object value)
        {
            // The initial 0 is always overwritten, either by the parsed value or by null on any
            // failure, including null input.
            int? result = 0;
            try
            {
                result = int.Parse(value.ToString());
            }
            catch (Exception)
            {
                result = null;
            }

            return result;
        }

        /// <summary>
        /// Parsing follows the current culture, so "1,5" is 1.5 under es-ES but 15 under en-US,
        /// where the comma is a group separator.
        /// </summary>
        public static double parseDouble(object value)
        {
            double result = 0;
            try
            {
                result = double.Parse(value.ToString());
            }
            catch (Exception )
            {
                result = 0;                
            }
            return result;
        }

        /// <summary>
        /// Values outside 0–255, such as "300" or "-1", overflow and fall back to 0.
        /// </summary>
        public static byte parseByte(object value)
        {
            byte result = 0;
            try
            {
                result = byte.Parse(value.ToString());
            }
            catch (Exception )
            {
                result = 0;                
            }
            return result;
        }

        /// <summary>
        /// Values outside -32768..32767, such as "40000", fall back to 0.
        /// </summary>
        public static short parseShort(object value)
        {
            short result = 0;
            try
            {
                result = short.Parse(value.ToString());
            }
            catch (Exception )
            {
                result = 0;                
            }
            return result;
        }


        /// <summary>
        /// Returns the full month name in the given culture, e.g. month 3 gives "marzo" for es-ES.
        /// An unknown culture name throws CultureNotFoundException, which is not caught here.
        /// </summary>
        public static string dateToMonthString(DateTime value, string culture = "es-ES")
        {
            return value.ToString("MMMM",new CultureInfo(culture));
        }

        /// <summary>
        /// Invariant culture keeps separators and names fixed whatever the machine's regional
        /// settings.
        /// </summary>
        public static string dateToString(DateTime value, string format)
        {
            return value.ToString(format, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Pairs are applied to lower-cased text during parseDateTime's retry. Keys are replaced as
        /// plain substrings wherever they appear in the text.
        /// </summary>
        private static Dictionary<string, string> parcheLenguaje = new Dictionary<string, string>
        {
            { "ene", "Jan" },{ "mar", "March" },{ "abr", "Apr" },{ "ago", "Aug" },{ "dic", "Dec" }
        };


        /// <summary>
        /// Null input, or failure of both attempts, gives null.
        /// </summary>
        public static DateTime? parseDateTime(object value)
        {
            DateTime? result = null;
            if (value != null)
            {
                CultureInfo culture = CultureInfo.GetCultureInfo("es");
                try
                {
                    // This is an exact type check, so a boxed double is read as an OLE Automation
                    // date serial, while float or decimal values take the string path.
                    if (value.GetType() == typeof(double))
                    {
                        result = DateTime.FromOADate((double)value);
                    }
                    else
                    {
                        // Dates in text are parsed with the neutral "es" culture, so day-first
                        // order and Spanish month names apply.
                        result = DateTime.Parse(value.ToString(), culture, DateTimeStyles.None);
                    }
                }
                catch (Exception )
                {
                    try
                    {
                        foreach (KeyValuePair<string, string> kvp in parcheLenguaje)
                        {
                            // Each pass lower-cases the text again and reassigns value, so later
                            // keys see the results of earlier replacements.
                            value = value.ToString().ToLower().Replace(kvp.Key, kvp.Value);
                        }
                        result = DateTime.Parse(value.ToString(), culture, DateTimeStyles.None);
                    }
                    catch (Exception)
                    {
                        result = null;
                    }
                }
            }
            return result;
        }


        public static Dictionary<string,string> parseDictionary(object value)
        {
            Dictionary<string, string> result = null;
            if (value != null)
            {
                // An existing Dictionary<string,string> is returned as the same instance.
                if (value.GetType() == typeof(Dictionary<string, string>))
                {
                    result = (Dictionary<string,string>)value;
                }
                else {
                    try
                    {
                        // Each public property becomes an entry holding its ToString value, or ""
                        // when null. A property without a public getter, an indexer, or a getter
                        // that throws makes the whole result null.
                        result = value.GetType().GetProperties().ToDictionary(x => x.Name, x => x.GetGetMethod().Invoke(value, null) == null ? "" : x.GetGetMethod().Invoke(value, null).ToString());
                    }
                    catch (Exception)
                    {
                        result = null;
                    }
                }
            }
            return result;
        }

        public static string MakeValidFileName(string name)
        {
            string invalidChars = Regex.Escape(new string(Path.GetInvalidFileNameChars()));
            // The first alternative matches a trailing run of dots, with any invalid characters
            // before them. The second matches any run of invalid characters. Each match becomes
            // one "_", and the result is then percent-escaped, e.g. "a:b c." becomes "a_b c_" and
            // then "a_b%20c_".
            string invalidRegStr = string.Format(@"([{0}]*\.+$)|([{0}]+)", invalidChars);
            return Uri.EscapeDataString(Regex.Replace(name, invalidRegStr, @"_"));
        }

        /// <summary>
        /// Null or empty entries are skipped, and the separator goes only between kept items, e.g.
        /// {"a", "", null, "b"} with "-" gives "a-b". A null array gives "".
        /// </summary>
        public static string parseArrayToStr(string[] array, string separator = " ")
        {
            string result = string.Empty;
            if (array != null)
            {
                foreach (string str in array)
                {
                    if (!string.IsNullOrEmpty(str))
                    {
                        if (string.IsNullOrEmpty(result))
                        {
                            result += str;
                        }
                        else
                        {
                            result += separator + str;
                        }                        
                    }                    
                }
            }
            return result;
        }

        public static string parseCollectionToStr(System.Collections.IEnumerable collect, string separator = " ")
        {
            string result = string.Empty;
            if (collect != null)
            {
                // The foreach casts each element to string, so a collection holding non-string
                // items throws InvalidCastException, which is not caught.
                foreach (string str in collect)
                {
                    if (!string.IsNullOrEmpty(str))
                    {
                        if (string.IsNullOrEmpty(result))
                        {
                            result += str;
                        }
                        else
                        {
                            result += separator + str;
                        }
                    }
                }
            }
            return result;
        }

        public static string parseUTF8(string cadena) {
            // Encodes with Encoding.Default and decodes the bytes as UTF-8. When Default is
            // Windows-1252, mis-decoded text such as "Ã¡" becomes "á".
            byte[] bytes = System.Text.Encoding.Default.GetBytes(cadena);
            return System.Text.Encoding.UTF8.GetString(bytes);
        }
        /// <summary>
        /// Tries the current culture first, then each neutral culture in turn, returning the first
        /// month number found, or 0 if none matches. For example, "MARZO" with "MMMM" becomes
        /// "Marzo", fails under an English current culture, and matches a culture that uses that
        /// name, giving 3.
        /// </summary>
        public static int parseMonthFormat(string value, string format)
        {
            int result = 0;
            CultureInfo[] cultures = CultureInfo.GetCultures(CultureTypes.NeutralCultures);
            try
            {
                result = DateTime.ParseExact(UppercaseFirst(value), format, CultureInfo.CurrentCulture).Month;
            }
            catch 
            {
                foreach (CultureInfo culture in cultures)
                {
                    try
                    {
                        result = DateTime.ParseExact(UppercaseFirst(value), format, culture).Month;
                    }
                    catch
                    {
                        result = 0;
                    }
                    if (result>0) {
                        return result;
                    }
                }
            }            
            return result;
        }

        public static string UppercaseFirst(string s)
        {
            // Check for empty string.
            if (string.IsNullOrEmpty(s))
            {
                return string.Empty;
            }
            // The whole string is lower-cased before the first letter is raised, so "mARZO"
            // becomes "Marzo".
            s = s.ToLower();
            // Return char and concat substring.
            return char.ToUpper(s[0]) + s.Substring(1);
        }

        /// <summary>
        /// Strips percent signs and divides by 100, so "21%" gives 0.21. Under es-ES, "10,5%" gives
        /// 0.105. Null or non-numeric text gives 0.
        /// </summary>
        public static double parseIVA(string iva)
        {
            double result = 0;
            try
            {
                result = double.Parse(iva.Replace("%", string.Empty));
                result = result / 100;
            }
            catch (Exception)
            {
                result = 0;
            }
            return result;
        }

		/// <summary>
		/// T needs a parameterless constructor, or Activator throws. Each public property of data
		/// is copied to a same-named property of T. A target without a setter, or a value of a
		/// non-assignable type, makes SetValue throw, and that is not caught.
		/// </summary>
		public static T Transfer<T>(object data) {
			T result = Activator.CreateInstance<T>();
			if (data != null) {
				foreach (PropertyInfo pInfo in data.GetType().GetProperties()) {
					if (result.GetType().GetProperty(pInfo.Name) != null) {
						result.GetType().GetProperty(pInfo.Name).SetValue(result, pInfo.GetValue(data, null), null);
					}
				}
			}
			return result;
		}

		public static string parseStringDateMySql(DateTime date)
		{
			// Builds "yyyy-MM-dd HH:mm:ss" by hand, padding month, day and time parts to two
			// digits. The year is not padded.
			return string.Format("{0}-{1}-{2} {3}:{4}:{5}", date.Year, date.Month.ToString().PadLeft(2, '0'), date.Day.ToString().PadLeft(2, '0'), date.Hour.ToString().PadLeft(2, '0'), date.Minute.ToString().PadLeft(2, '0'), date.Second.ToString().PadLeft(2, '0'));
		}

	}
}
