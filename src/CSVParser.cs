/*
 * Turns CSV text into a dictionary of new T objects, one for each data row, keyed by the values of
 * members marked as table keys. Line endings are normalised and the first line is skipped as a
 * header. Each remaining line is cut into cells by GetSplitedStringList, which alternates between
 * GetSplitedFrontString and GetSplitedBackString so quoted text keeps its commas. The cells are
 * then written by position into T through reflection. ParseCSV fills public instance fields and
 * ParseCSV_2 fills public properties. The first cell that fails to convert is logged, and the rows
 * gathered up to then are returned.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace CommonFramework
{
    /// <summary>
    /// CSVParser
    /// <para>[F/CSVParser.cs]</para>
    /// </summary>
    public class CSVParser : ClassSingleton<CSVParser>
    {
        private const string UNIX_DELIMITER = "\n";
        private const string WINDOWS_DELIMITER = "\r\n";
        private const string MAC_DELIMITER = "\r";

        #region ParseCSV()
        /// <summary>
        /// Column headers are never read. The n-th kept cell of a row goes to the n-th entry of the
        /// array GetFields returns, so the CSV column order has to match that array's order.
        /// </summary>
        public Dictionary<string, T> ParseCSV<T>(string csvText) where T : new()
        {
            Debug.Log("(F> ParseCSV() : " + csvText);
            Dictionary<string, T> dic = new Dictionary<string, T>();

            // Execute
            string text = csvText;
            // "\r\n" is replaced before a lone "\r". In the other order, each Windows line ending
            // would become "\n\n" and leave a blank line between rows.
            if (text.Contains(WINDOWS_DELIMITER))
            {
                text = text.Replace(WINDOWS_DELIMITER, UNIX_DELIMITER);
            }
            if (text.Contains(MAC_DELIMITER))
            {
                text = text.Replace(MAC_DELIMITER, UNIX_DELIMITER);
            }
            // Trim removes leading and trailing whitespace, including a final line break, so
            // splitting on '\n' does not produce a trailing empty line.
            string[] lines = text.Trim().Split(UNIX_DELIMITER.ToCharArray());

            // For[1줄] : 2줄부터 Data
            for (int lineIndex = 1; lineIndex < lines.Length; lineIndex++)
            {
                // The splitter drops empty cells, so every column must hold some text. The "NONE"
                // marker below is how a string column is written as empty.
                List<string> values = GetSplitedStringList(lines[lineIndex]);

                // Each row gets a fresh T. Any member not written below keeps the value the
                // parameterless constructor gave it.
                T t = new T();
                var type = typeof(T);
                var fieldInfos = type.GetFields(BindingFlags.Public | BindingFlags.Instance);

                StringBuilder keySb = new StringBuilder();

                for (int valueIndex = 0; valueIndex < values.Count; valueIndex++)
                {
                    // Cells are trimmed before conversion, so surrounding spaces never reach
                    // Enum.Parse or the number parsers.
                    values[valueIndex] = values[valueIndex].Trim();

                    var fieldType = fieldInfos[valueIndex].FieldType;

                    // csv column 무시한다면
                    CSVColumnIgnoreField commonCSVColumnIgnoreField = (CSVColumnIgnoreField)Attribute.GetCustomAttribute(fieldInfos[valueIndex], typeof(CSVColumnIgnoreField));
                    // An ignored field still uses up its cell. The value is discarded, the field
                    // keeps its default, and it takes no part in the key.
                    if (commonCSVColumnIgnoreField != null)
                    {
                        continue;
                    }

                    try
                    {
                        // Array Type
                        if (fieldType.IsArray)
                        {
                            Type elementType = fieldType.GetElementType();
                            // An array is written in one cell as brackets around comma-separated
                            // items. Rows are split on commas, so a cell with several items must
                            // be in double quotes: a quoted [1,2] stays one cell and becomes an
                            // int array holding 1 and 2.
                            List<string> arrayData = GetArrayData(values[valueIndex]);

                            Array array = null;
                            // "[]" leaves nothing after bracket removal, so GetArrayData returns
                            // null and the field is set to null rather than to an empty array.
                            if (arrayData != null)
                            {
                                array = Array.CreateInstance(elementType, arrayData.Count);
                                for (int arrayIndex = 0; arrayIndex < array.Length; arrayIndex++)
                                {
                                    if (elementType.IsEnum)
                                    {
                                        // Enum.Parse accepts a member name, matched with case, or
                                        // a numeric string.
                                        array.SetValue(Enum.Parse(elementType, arrayData[arrayIndex]), arrayIndex);
                                    }
                                    else if (elementType == typeof(int))
                                    {
                                        array.SetValue(int.Parse(arrayData[arrayIndex]), arrayIndex);
                                    }
                                    else if (elementType == typeof(float))
                                    {
                                        // Float text is read with the invariant culture, so a dot
                                        // is the decimal mark on every device.
                                        array.SetValue(float.Parse(arrayData[arrayIndex], CultureInfo.InvariantCulture), arrayIndex);
                                    }
                                    else if (elementType == typeof(bool))
                                    {
                                        // bool.Parse accepts true or false in any letter case. Any
                                        // other text throws, and the catch below reports it.
                                        array.SetValue(bool.Parse(arrayData[arrayIndex]), arrayIndex);
                                    }
                                    else
                                    {
                                        // Any other element type receives the raw string.
                                        // Array.SetValue throws when the element type cannot hold
                                        // a string, and the catch reports that.
                                        array.SetValue(arrayData[arrayIndex], arrayIndex);
                                    }
                                }
                            }

                            fieldInfos[valueIndex].SetValue(t, array);
                        }
                        // Enum Type
                        else if (fieldType.IsEnum)
                        {
                            object enumData = Enum.Parse(fieldType, values[valueIndex]);
                            fieldInfos[valueIndex].SetValue(t, enumData);
                        }
                        // int, float, bool
                        else if (fieldType == typeof(int) || fieldType == typeof(float) || fieldType == typeof(bool))
                        {
                            // Float text takes a dot as its decimal mark, whatever the culture.
                            // Bool accepts True or False in any case.
                            fieldInfos[valueIndex].SetValue(t, Convert.ChangeType(values[valueIndex], fieldType, CultureInfo.InvariantCulture));
                        }
                        // string
                        else if (fieldType == typeof(string))
                        {
                            // Only the exact text "NONE" becomes an empty string. "none" or "None"
                            // is kept as ordinary text.
                            if (values[valueIndex].Equals("NONE"))
                            {
                                values[valueIndex] = string.Empty;
                            }

                            // Rows are split on real line breaks, so a break inside a string is
                            // written as a backslash followed by n and turned back into a newline
                            // here.
                            fieldInfos[valueIndex].SetValue(t, values[valueIndex].Replace("\\n", "\n"));
                        }
                        else
                        {
                            // Any other field type receives the string itself. FieldInfo.SetValue
                            // throws when the field cannot hold a string, and the catch reports
                            // it.
                            fieldInfos[valueIndex].SetValue(t, values[valueIndex]);
                        }

                        // Key Setting
                        CSVTableKeyField commonCSVTableKeyField = (CSVTableKeyField)Attribute.GetCustomAttribute(fieldInfos[valueIndex], typeof(CSVTableKeyField));
                        // Key parts are taken from the converted value, in column order, with no
                        // separator. A key field holding 10 followed by one holding "A" gives the
                        // key "10A", and a float written as 1.50 contributes "1.5".
                        if (commonCSVTableKeyField != null)
                        {
                            keySb.Append(fieldInfos[valueIndex].GetValue(t).ToString());
                        }
                    }
                    catch (Exception)
                    {
                        // The message shows the row index, the field's name and type, and the
                        // trimmed cell text that failed.
                        Debugger.Error(string.Format("[CSVParser Exception] Row[{0}] Column[{1}/{2}], But CSVData[{3}]", lineIndex, fieldInfos[valueIndex].Name, fieldType.Name, values[valueIndex]));
                        // The failing row is not added and later rows are not read. The caller
                        // gets only the rows completed before it.
                        return dic;
                    }
                }

                // A T with no key members gets the empty key on every row, so only its first row
                // is stored.
                string key = keySb.ToString();
                // When keys repeat, the first row wins. Later rows with the same key are logged
                // and skipped, and parsing goes on.
                if (dic.ContainsKey(key))
                {
                    Debugger.Error(string.Format("[CSVParser Exception] Row[{0}] Key[{1}] Already Exists", lineIndex, key));
                    continue;
                }

                dic.Add(key, t);
            }

            return dic;
        }
        #endregion

        #region ParseCSV_2()
        /// <summary>
        /// Follows the same steps as ParseCSV, but maps cells onto the array from GetProperties by
        /// position and writes through PropertyInfo. A property whose type is not an array, enum,
        /// int, float, bool or string is not assigned and keeps its default. Unlike ParseCSV, the
        /// input text is not logged.
        /// </summary>
        public Dictionary<string, T> ParseCSV_2<T>(string csvText) where T : new()
        {
            Dictionary<string, T> dic = new Dictionary<string, T>();

            // Execute
            string text = csvText;
            if (text.Contains(WINDOWS_DELIMITER))
            {
                text = text.Replace(WINDOWS_DELIMITER, UNIX_DELIMITER);
            }
            if (text.Contains(MAC_DELIMITER))
            {
                text = text.Replace(MAC_DELIMITER, UNIX_DELIMITER);
            }
            string[] lines = text.Trim().Split(UNIX_DELIMITER.ToCharArray());

            // For[1줄] : 2줄부터 Data
            for (int lineIndex = 1; lineIndex < lines.Length; lineIndex++)
            {
                List<string> values = GetSplitedStringList(lines[lineIndex]);

                T t = new T();
                var type = typeof(T);
                var propertyInfos = type.GetProperties();

                StringBuilder keySb = new StringBuilder();

                for (int valueIndex = 0; valueIndex < values.Count; valueIndex++)
                {
                    values[valueIndex] = values[valueIndex].Trim();

                    var propertyType = propertyInfos[valueIndex].PropertyType;

                    // csv column 무시한다면
                    CSVColumnIgnoreProperty commonCSVColumnIgnoreProperty = (CSVColumnIgnoreProperty)Attribute.GetCustomAttribute(propertyInfos[valueIndex], typeof(CSVColumnIgnoreProperty));
                    // An ignored property still uses up its cell, keeps its default, and is left
                    // out of the key.
                    if (commonCSVColumnIgnoreProperty != null)
                    {
                        continue;
                    }

                    try
                    {
                        // Array Type
                        if (propertyType.IsArray)
                        {
                            Type elementType = propertyType.GetElementType();
                            List<string> arrayData = GetArrayData(values[valueIndex]);

                            Array array = null;
                            if (arrayData != null)
                            {
                                array = Array.CreateInstance(elementType, arrayData.Count);
                                for (int arrayIndex = 0; arrayIndex < array.Length; arrayIndex++)
                                {
                                    if (elementType.IsEnum)
                                    {
                                        array.SetValue(Enum.Parse(elementType, arrayData[arrayIndex]), arrayIndex);
                                    }
                                    else if (elementType == typeof(int))
                                    {
                                        array.SetValue(int.Parse(arrayData[arrayIndex]), arrayIndex);
                                    }
                                    else if (elementType == typeof(float))
                                    {
                                        array.SetValue(float.Parse(arrayData[arrayIndex], CultureInfo.InvariantCulture), arrayIndex);
                                    }
                                    else if (elementType == typeof(bool))
                                    {
                                        array.SetValue(bool.Parse(arrayData[arrayIndex]), arrayIndex);
                                    }
                                    else
                                    {
                                        array.SetValue(arrayData[arrayIndex], arrayIndex);
                                    }
                                }
                            }

                            // The null index argument is for non-indexed properties.
                            propertyInfos[valueIndex].SetValue(t, array, null);
                        }
                        // Enum Type
                        else if (propertyType.IsEnum)
                        {
                            object enumData = Enum.Parse(propertyType, values[valueIndex]);
                            propertyInfos[valueIndex].SetValue(t, enumData, null);
                        }
                        // int, float, bool
                        else if (propertyType == typeof(int) || propertyType == typeof(float) || propertyType == typeof(bool))
                        {
                            // SetData parses the cell into the property's own type with the
                            // invariant culture.
                            SetData(propertyInfos[valueIndex], t, values[valueIndex]);
                        }
                        // string
                        else if (propertyType == typeof(string))
                        {
                            // As in ParseCSV, only the exact text "NONE" becomes an empty string.
                            if (values[valueIndex].Equals("NONE"))
                            {
                                values[valueIndex] = string.Empty;
                            }

                            propertyInfos[valueIndex].SetValue(t, values[valueIndex].Replace("\\n", "\n"), null);
                        }

                        // Key Setting
                        CSVTableKeyProperty commonCSVTableKeyProperty = (CSVTableKeyProperty)Attribute.GetCustomAttribute(propertyInfos[valueIndex], typeof(CSVTableKeyProperty));
                        if (commonCSVTableKeyProperty != null)
                        {
                            // Key parts are appended in column order with no separator, from the
                            // value read back after conversion.
                            keySb.Append(propertyInfos[valueIndex].GetValue(t, null).ToString());
                        }
                    }
                    catch (Exception)
                    {
                        Debugger.Error(string.Format("[CSVParser Exception] Row[{0}] Column[{1}/{2}], But CSVData[{3}]", lineIndex, propertyInfos[valueIndex].Name, propertyType.Name, values[valueIndex]));
                        // On the first failure, only rows completed before the failing one are
                        // returned.
                        return dic;
                    }
                }

                string key = keySb.ToString();
                // When keys repeat, the first row is kept and later ones are logged and skipped.
                if (dic.ContainsKey(key))
                {
                    Debugger.Error(string.Format("[CSVParser Exception] Row[{0}] Key[{1}] Already Exists", lineIndex, key));
                    continue;
                }

                dic.Add(key, t);
            }

            return dic;
        }

        /// <summary>
        /// Convert.ChangeType turns the text into the property type using the invariant culture, so
        /// "2.5" becomes the float 2.5 on any device. A failed parse throws, and the caller's catch
        /// reports it.
        /// </summary>
        private void SetData<T>(PropertyInfo propertyInfo, T t, string value) where T : new()
        {
            propertyInfo.SetValue(t, Convert.ChangeType(value, propertyInfo.PropertyType, CultureInfo.InvariantCulture), null);
        }
        #endregion

        #region GetArrayData()
        /// <summary>
        /// Removes every '[' and ']' anywhere in the text, not only the outer pair, then splits on
        /// commas and trims each piece: "[ 1, 2 ,3]" gives "1", "2", "3". Returns null when nothing
        /// but brackets was given.
        /// </summary>
        private List<string> GetArrayData(string str)
        {
            str = str.Replace("[", string.Empty);
            str = str.Replace("]", string.Empty);

            if (string.IsNullOrEmpty(str))
            {
                return null;
            }

            // Split keeps empty pieces, so "[1,,2]" has an empty middle item, which the number
            // parsers reject.
            List<string> arrayStrings = new List<string>(str.Split(',')); // , 구분

            arrayStrings = arrayStrings.ConvertAll(obj => obj.Trim());

            return arrayStrings;
        }
        #endregion

        #region GetSplitedStringList()
        private List<string> GetSplitedStringList(string line)
        {
            List<string> splitedStringList = new List<string>();

            List<string> strings = GetSplitedFrontString(line);
            for (int index = 0; index < strings.Count; index++)
            {
                strings[index] = strings[index].Replace("\"", string.Empty);
                strings[index] = strings[index].Replace("\r", string.Empty);

                // Remarks
                if (strings[index].Equals(string.Empty))
                {
                    continue;
                }

                splitedStringList.Add(strings[index]);
            }

            return splitedStringList;
        }

        /// <summary>
        /// Handles text outside quotes. Everything up to and including the next opening quote is
        /// split on commas, and the rest goes to GetSplitedBackString. The two methods call each
        /// other once per quoted section.
        /// </summary>
        private List<string> GetSplitedFrontString(string line)
        {
            List<string> splitedStringList = new List<string>();

            // " " 존재 O, 문자열 O
            if (line.Contains("\""))
            {
                // The +1 puts the opening quote on the last front piece, where
                // GetSplitedStringList later strips it.
                int endQuotIndex = line.IndexOf('"') + 1;
                string frontString = line.Substring(0, endQuotIndex);

                splitedStringList.AddRange(frontString.Split(',')); // , 구분
                splitedStringList.AddRange(GetSplitedBackString(line.Substring(endQuotIndex)));
            }
            else
            {
                splitedStringList.AddRange(line.Split(','));
            }

            return splitedStringList;
        }

        /// <summary>
        /// Takes the text after an opening quote. Everything up to and including the closing quote
        /// is kept as one piece, commas included. The remainder goes back to GetSplitedFrontString.
        /// </summary>
        private List<string> GetSplitedBackString(string line)
        {
            List<string> splitedStringList = new List<string>();

            // " " 존재 O, 문자열 O
            if (line.Contains("\""))
            {
                int endQuotIndex = line.IndexOf('"') + 1;

                splitedStringList.Add(line.Substring(0, endQuotIndex));
                splitedStringList.AddRange(GetSplitedFrontString(line.Substring(endQuotIndex)));
            }

            return splitedStringList;
        }
        #endregion
    }
}
