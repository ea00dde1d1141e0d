/*
 * Keeps the global script variables in two static, case-insensitive dictionaries, one for scalars
 * and one for arrays, and rewrites script text by putting their values in place. Each value is
 * stored as text inside a VariableTypeCls: numbers bare, everything else wrapped in double quotes,
 * so substituted text already carries string-literal quotes. The setters and array methods check
 * the name with IsVariableReservedWord, refuse to treat a scalar as an array or the reverse, store
 * entries through AddOrUpdate and raise OnVariableChanged. SubsituteWithValues runs a fixed
 * sequence of regex passes that read, and for ++ and --, update these dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Text.RegularExpressions;

namespace ARC.Scripting
{

    public class VariableManager
    {
        /// <summary>
        /// Keys include the leading $, and the comparer makes "$Speed" and "$speed" the same
        /// variable. The setters refuse to add a name to one dictionary while it is present in the
        /// other.
        /// </summary>
        public static ConcurrentDictionary<string, VariableTypeCls> Variables = new ConcurrentDictionary<string, VariableTypeCls>(StringComparer.InvariantCultureIgnoreCase);
        /// <summary>
        /// Resize and append store a new array, whereas FillVariableArray and indexed SetVariable
        /// change the stored array in place.
        /// </summary>
        public static ConcurrentDictionary<string, VariableTypeCls[]> VariablesArray = new ConcurrentDictionary<string, VariableTypeCls[]>(StringComparer.InvariantCultureIgnoreCase);

        /// <summary>
        /// One variable value, kept as text together with a type tag.
        /// </summary>
        public class VariableTypeCls
        {
            public enum TypeEnum
            {
                NA,
                String,
                Number
            }

            /// <summary>
            /// Remains NA only until the constructor's SetValue call runs.
            /// </summary>
            TypeEnum _type = TypeEnum.NA;
            string _value = string.Empty;

            public VariableTypeCls(object o)
            {
                SetValue(o);
            }

            /// <summary>
            /// Input that Common.IsNumeric accepts keeps its ToString text; any other input is
            /// stored quoted. Example: SetValue(5) stores 5 as Number, while SetValue("hi") stores
            /// "hi" with its quote marks as String. Quote marks inside the text are not escaped.
            /// </summary>
            public void SetValue(object o)
            {
                if (Common.IsNumeric(o))
                {
                    _type = TypeEnum.Number;
                    _value = o.ToString();
                }
                else
                {
                    string s = o.ToString();
                    _type = TypeEnum.String;
                    _value = quote(s);
                }
            }

            /// <summary>
            /// For strings this includes the quote marks; callers use
            /// EZScript.Helper.StripStartEndQuotes where they need the bare text.
            /// </summary>
            public string Value
            {
                get
                {
                    return _value.ToString();
                }
            }

            public TypeEnum Type
            {
                get
                {
                    return _type;
                }
            }

            public override string ToString()
            {
                return _value;
            }
        }

        /// <summary>
        /// Rewrites an expression into literal values through ordered passes. An input that is
        /// exactly on, off, true or false becomes 1 or 0 first. Passes that change variables run
        /// before plain reads, so "$i++" stores the new value before it is substituted, and "$a[2]"
        /// is resolved before "$a" alone would be read.
        /// </summary>
        public static string SubsituteWithValues(object str)
        {
            string inStr = str.ToString();

            if (inStr.Equals("on", StringComparison.OrdinalIgnoreCase))
            {
                inStr = "1";
            }
            else if (inStr.Equals("true", StringComparison.OrdinalIgnoreCase))
            {
                inStr = "1";
            }
            else if (inStr.Equals("off", StringComparison.OrdinalIgnoreCase))
            {
                inStr = "0";
            }
            else if (inStr.Equals("false", StringComparison.OrdinalIgnoreCase))
            {
                inStr = "0";
            }

            // The Multiline patterns anchor on end of line, so every line ends in a newline here.
            // One trailing newline is removed at the end, so an input that already ended in a
            // newline comes back without it.
            if (inStr.EndsWith(Environment.NewLine) == false)
            {
                inStr += Environment.NewLine;
            }

            // Two hex digits after 0x become their decimal byte value, and any digits after the
            // first two are left as they are. Example: 0x1A becomes 26, and 0x1A2 becomes 262.
            // This pass ignores quotes, so it also converts inside string literals.
            inStr = Regex.Replace(inStr, @"0x(?<arg>[0-9a-fA-F][0-9a-fA-F])"
              , match =>
              {
                  return Byte.Parse(match.Groups["arg"].Value, System.Globalization.NumberStyles.HexNumber).ToString();
              });

            // Reserved names are replaced by clock values or pi before any variable read, so they
            // never reach GetVariable. $date, $dayName, $monthName and $time come back quoted,
            // while the numeric parts come back bare; the unformatted ToString calls use the
            // current culture.
            inStr = Regex.Replace(inStr, @"\$(?<func>date|month|year|day|dayName|hour|minute|second|monthName|time|pi)\b"
              , match =>
              {
                  if(match.Groups["func"].Value.Equals("date", StringComparison.OrdinalIgnoreCase) == true)
                  {
                      return quote(DateTime.Now.ToString());
                  }
                  else if (match.Groups["func"].Value.Equals("month", StringComparison.OrdinalIgnoreCase) == true)
                  {
                      return DateTime.Now.Month.ToString();
                  }
                  else if (match.Groups["func"].Value.Equals("year", StringComparison.OrdinalIgnoreCase) == true)
                  {
                      return DateTime.Now.Year.ToString();
                  }
                  else if (match.Groups["func"].Value.Equals("day", StringComparison.OrdinalIgnoreCase) == true)
                  {
                      return DateTime.Now.Day.ToString();
                  }
                  else if (match.Groups["func"].Value.Equals("dayName", StringComparison.OrdinalIgnoreCase) == true)
                  {
                      return quote(DateTime.Now.ToString("dddd"));
                  }
                  else if (match.Groups["func"].Value.Equals("hour", StringComparison.OrdinalIgnoreCase) == true)
                  {
                      return DateTime.Now.Hour.ToString();
                  }
                  else if (match.Groups["func"].Value.Equals("minute", StringComparison.OrdinalIgnoreCase) == true)
                  {
                      return DateTime.Now.Minute.ToString();
                  }
                  else if (match.Groups["func"].Value.Equals("second", StringComparison.OrdinalIgnoreCase) == true)
                  {
                      return DateTime.Now.Second.ToString();
                  }
                  else if (match.Groups["func"].Value.Equals("monthName", StringComparison.OrdinalIgnoreCase) == true)
                  {
                      return quote(DateTime.Now.ToString("MMMM"));
                  }
                  else if (match.Groups["func"].Value.Equals("time", StringComparison.OrdinalIgnoreCase) == true)
                  {
                      return quote(DateTime.Now.ToString("HH:mm:ss"));
                  }
                  else if (match.Groups["func"].Value.Equals("pi", StringComparison.OrdinalIgnoreCase) == true)
                  {
                      return Math.PI.ToString();
                  }
                  else
                  {
                      return TALBERELManager.Log("Function Syntax Error: {0}", inStr);
                  }
              }, RegexOptions.Multiline);

            // The lookahead requires an even number of double quotes between the match and the end
            // of its line, which holds only outside a string literal. Example: with $x at 4, a
            // bare $x-- stores 3 and becomes 3, but the same text inside quotes is left alone.
            inStr = Regex.Replace(inStr, @"(?<arg>\$\w*)\-\-(?=(?:[^""]*""[^""]*"")*[^""]*$)"
              , match =>
              {
                  // The variable must already be a scalar, since GetVariable throws otherwise. The
                  // replacement is the stored value text that SetVariable returns.
                  return SetVariable(match.Groups["arg"].Value, EZScript.Helper.GetDecimal(GetVariable(match.Groups["arg"].Value)) - 1);
              }, RegexOptions.Multiline);

            inStr = Regex.Replace(inStr, @"(?<arg>\$\w*)\+\+(?=(?:[^""]*""[^""]*"")*[^""]*$)"
              , match =>
              {
                  return SetVariable(match.Groups["arg"].Value, EZScript.Helper.GetDecimal(GetVariable(match.Groups["arg"].Value)) + 1);
              }, RegexOptions.Multiline);

            // The bracket text is evaluated as an integer expression and used as the index.
            // Example: with $arr holding 10, 20 and 30, "$arr[1+1]" becomes 30. On a scalar string
            // the index picks one character and returns it quoted.
            inStr = Regex.Replace(inStr, @"(?<arg1>\$\w+)\[(?<arg2>(\w+|\S*|.+))\](?=([^""\\]*(\\.|""([^""\\]*\\.)*[^""\\]*""))*[^""]*$)"
              , match =>
              {
                  return GetVariable(match.Groups["arg1"].Value, new ExpressionEvaluation.ExpressionEval(null).EvaluateInt(match.Groups["arg2"].Value));
              }, RegexOptions.Multiline);

            // Each remaining $name outside quotes is replaced by its value. A name that is
            // undefined or names an array makes GetVariable throw, and that ends the whole
            // substitution.
            inStr = Regex.Replace(inStr, @"(?<arg>\$\w+)(?=([^""\\]*(\\.|""([^""\\]*\\.)*[^""\\]*""))*[^""]*$)"
              , match =>
              {
                  return GetVariable(match.Groups["arg"].Value);
              }, RegexOptions.Multiline);

            // The words true and false outside string literals become 1 and 0, including text that
            // earlier passes produced.
            inStr = Regex.Replace(inStr, @"true(?=(?:[^""]*""[^""]*"")*[^""]*$)"
              , match =>
              {
                  return "1";
              }, RegexOptions.Multiline);

            inStr = Regex.Replace(inStr, @"false(?=(?:[^""]*""[^""]*"")*[^""]*$)"
              , match =>
              {
                  return "0";
              }, RegexOptions.Multiline);


            if (inStr.EndsWith(Environment.NewLine))
            {
                inStr = inStr.Remove(inStr.Length - Environment.NewLine.Length);
            }

            return inStr;
        }

        public delegate void OnVariableChangeHandler(string variableName, object value, int index);

        /// <summary>
        /// Receives index -1 when a whole scalar was set; otherwise it receives the array element
        /// index, or for an indexed scalar set, the character position.
        /// </summary>
        public static event OnVariableChangeHandler OnVariableChanged;

        /// <summary>
        /// Wraps the text in double quotes without escaping any quote marks already inside it.
        /// </summary>
        private static string quote(string s)
        {
            return "\"" + s + "\"";
        }

        /// <summary>
        /// Performs the same lookup as GetVariable but returns the stored object instead of its
        /// text.
        /// </summary>
        private static VariableTypeCls getVariableRaw(string variableName)
        {
            variableName = variableName.Trim();

            if (variableName.StartsWith("$") == false)
            {
                variableName = "$" + variableName;
            }

            if (Variables.ContainsKey(variableName) == true)
            {
                return Variables[variableName];
            }
            else
            if (VariablesArray.ContainsKey(variableName))
            {
                throw new Exception("Variable is an array: " + variableName);
            }
            else
            {
                throw new Exception("Variable not defined: " + variableName);
            }
        }


        /// <summary>
        /// The name is trimmed and given a $ when it lacks one, so "count" and "$Count" read the
        /// same entry. Strings come back with their quote marks, and arrays must be read through
        /// the indexed overload.
        /// </summary>
        public static string GetVariable(string variableName)
        {
            variableName = variableName.Trim();

            if (variableName.StartsWith("$") == false)
            {
                variableName = "$" + variableName;
            }

            if (Variables.ContainsKey(variableName) == true)
            {
                return Variables[variableName].Value;
            }
            else
            if (VariablesArray.ContainsKey(variableName))
            {
                throw new Exception("Variable is an array: " + variableName);
            }
            else
            {
                throw new Exception("Variable not defined: " + variableName);
            }
        }


        /// <summary>
        /// On a scalar the index picks one character of the text without its quote marks and
        /// returns it quoted. An index out of range throws.
        /// </summary>
        public static string GetVariable(string variableName, int index)
        {
            variableName = variableName.Trim();

            if (variableName.StartsWith("$") == false)
            {
                variableName = "$" + variableName;
            }

            if (Variables.ContainsKey(variableName) == true)
            {
                return quote(EZScript.Helper.GetCharAt(Variables[variableName].Value, index));
            }
            else if (VariablesArray.ContainsKey(variableName))
            {
                // Returns the element's stored text, quoted for strings; an index outside the
                // array throws IndexOutOfRangeException.
                return VariablesArray[variableName][index].Value;
            }
            else
            {
                throw new Exception("Variable not defined: " + variableName);
            }
        }


        /// <summary>
        /// Stores true as 1 and false as 0 through the object overload, and returns the input
        /// unchanged.
        /// </summary>
        public static bool SetVariable(string variableName, bool value)
        {
            if (value == true)
            {
                SetVariable(variableName, 1);
            }
            else
            {
                SetVariable(variableName, 0);
            }

            return value;
        }


        /// <summary>
        /// Works as a validator rather than a query: it returns nothing and throws when the name
        /// lacks a leading $ or names one of the values that SubsituteWithValues computes. The
        /// comparison ignores case, so "$PI" is refused as well.
        /// </summary>
        public static void IsVariableReservedWord(string variableName)
        {
            if (variableName.StartsWith("$") == false)
            {
                throw new Exception(string.Format("Variable '{0}' must start with a '$'", variableName));
            }

            switch (variableName.ToLower())
            {
                case "$date":
                case "$month":
                case "$year":
                case "$day":
                case "$dayname":
                case "$hour":
                case "$minute":
                case "$second":
                case "$monthname":
                case "$time":
                case "$pi":
                    throw new Exception(string.Format("{0} is a read-only reserved variable and cannot be cleared.", variableName));
            }
        }


        /// <summary>
        /// Unlike GetVariable, this does not add a $: a name without one, or a reserved name,
        /// throws instead of returning false.
        /// </summary>
        public static bool DoesVariableExist(string variableName)
        {
            variableName = variableName.Trim();

            IsVariableReservedWord(variableName);

            if (Variables.ContainsKey(variableName))
            {
                return true;
            }

            if (VariablesArray.ContainsKey(variableName))
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// Neither trims nor adds a $, so the name must match the stored key apart from case. A
        /// scalar name returns false.
        /// </summary>
        public static bool IsVariableArray(string variableName)
        {
            if (Variables.ContainsKey(variableName) == true)
            {
                return false;
            }
            else
            {
                return VariablesArray.ContainsKey(variableName);
            }
        }

        /// <summary>
        /// This does not add a $, and IsVariableReservedWord throws when it is missing. An empty
        /// name is ignored and returns empty. The returned text is the stored form, quoted for
        /// strings. Example: SetVariable("$n", 7) returns 7 and raises OnVariableChanged with index
        /// -1.
        /// </summary>
        public static string SetVariable(string variableName, object value)
        { 
            variableName = variableName.Trim();

            if (variableName == string.Empty)
            {
                return string.Empty;
            }

            IsVariableReservedWord(variableName);

            if (VariablesArray.ContainsKey(variableName))
            {
                throw new Exception("Variable is an array: " + variableName);
            }

            VariableTypeCls v = new VariableTypeCls(value);

            // A new VariableTypeCls replaces any earlier object rather than updating it in place.
            Variables.AddOrUpdate(variableName, v, (s, i) => i = v);

            if(OnVariableChanged != null)
            {
                OnVariableChanged(variableName, value, -1);
            }

            return v.Value;
        }


        /// <summary>
        /// New elements get the empty string, which is stored quoted.
        /// </summary>
        public static void CreateVariableArray(string variableName, int size)
        {
            CreateVariableArray(variableName, string.Empty, size);
        }


        /// <summary>
        /// For an existing array this resizes it: leading elements keep their values, new slots get
        /// defaultValue and surplus slots are cut. Example: a 5-element array resized to 3 keeps
        /// elements 0 to 2, and resized to 7 it gains default elements at 5 and 6. The event then
        /// fires for every index below size with defaultValue, kept elements included.
        /// </summary>
        public static void CreateVariableArray(string variableName, object defaultValue, int size)
        {
            variableName = variableName.Trim();

            if (variableName == string.Empty)
            {
                return;
            }

            IsVariableReservedWord(variableName);

            if (Variables.ContainsKey(variableName))
            {
                throw new Exception("Existing variable is not an array: " + variableName);
            }

            if (VariablesArray.ContainsKey(variableName))
            {
                List<VariableTypeCls> tmp = new List<VariableTypeCls>();
                tmp.AddRange(VariablesArray[variableName]);

                if (size > tmp.Count)
                {
                    for (int i = tmp.Count; i < size; i++)
                    {
                        tmp.Add(new VariableTypeCls(defaultValue));
                    }
                }
                else
                {
                    tmp.RemoveRange(size, tmp.Count - size);
                }


                VariablesArray.AddOrUpdate(variableName, tmp.ToArray(), (s, i) => i = tmp.ToArray());
            }
            else
            {
                // For a new name, every element starts from its own VariableTypeCls that holds
                // defaultValue.
                List<VariableTypeCls> tmp = new List<VariableTypeCls>();

                for (int i = 0; i < size; i++)
                {
                    tmp.Add(new VariableTypeCls(defaultValue));
                }

                VariablesArray.AddOrUpdate(variableName, tmp.ToArray(), (s, i) => i = tmp.ToArray());
            }

            if(OnVariableChanged != null)
            {
                for (int i = 0; i < size; i++)
                {
                    OnVariableChanged(variableName, defaultValue, i);
                }
            }
        }


        /// <summary>
        /// Replaces any existing array under this name with one element per input value, in order;
        /// the event then fires once per index with that value.
        /// </summary>
        public static void CreateVariableArray<T>(string variableName, T[] values)
        {
            variableName = variableName.Trim();

            if (variableName == string.Empty)
            {
                return;
            }

            IsVariableReservedWord(variableName);

            if (Variables.ContainsKey(variableName))
            {
                throw new Exception("Existing variable is not an array: " + variableName);
            }

            List<VariableTypeCls> tmp = new List<VariableTypeCls>();

            foreach (T item in values)
            {
                tmp.Add(new VariableTypeCls(item));
            }

            VariablesArray.AddOrUpdate(variableName, tmp.ToArray(), (s, i) => i = tmp.ToArray());

            if(OnVariableChanged != null)
            {
                for (int i = 0; i < values.Length; i++)
                {
                    OnVariableChanged(variableName, values[i], i);
                }
            }
        }


        /// <summary>
        /// Overwrites every element of an existing array with its own new VariableTypeCls that
        /// holds defaultValue, keeping the array's length.
        /// </summary>
        public static void FillVariableArray(string variableName, object defaultValue)
        {
            variableName = variableName.Trim();

            if (variableName == string.Empty)
            {
                return;
            }

            IsVariableReservedWord(variableName);

            if (Variables.ContainsKey(variableName))
            {
                throw new Exception("Variable is not an array: " + variableName);
            }

            if(VariablesArray.ContainsKey(variableName) == false)
            {
                throw new Exception("Variable array does not exist: " + variableName);
            }

            // The stored array is changed in place, so code that holds it sees the new values even
            // before AddOrUpdate stores the same reference again.
            VariableTypeCls[] tmp = VariablesArray[variableName];

            for (int i = 0; i < tmp.Length; i++)
            {
                tmp[i] = new VariableTypeCls(defaultValue);
            }

            VariablesArray.AddOrUpdate(variableName, tmp, (s, i) => i = tmp);


            if(OnVariableChanged != null)
            {
                for (int i = 0; i < tmp.Length; i++)
                {
                    OnVariableChanged(variableName, defaultValue, i);
                }
            }
        }


        /// <summary>
        /// A scalar or an unknown name throws instead of returning 0, and an empty name throws from
        /// the $ check.
        /// </summary>
        public static int GetArraySize(string variableName)
        {
            variableName = variableName.Trim();

            IsVariableReservedWord(variableName);

            if (Variables.ContainsKey(variableName))
            {
                throw new Exception("Existing variable is not an array: " + variableName);
            }

            if (VariablesArray.ContainsKey(variableName) == false)
            {
                throw new Exception("Array has not been defined: " + variableName);
            }

            return VariablesArray[variableName].Length;
        }


        /// <summary>
        /// Copies the array, adds one element and stores the result as a new array. The event
        /// reports the new last index: appending to a 3-element array raises it with index 3.
        /// </summary>
        public static void AppendToVariableArray(string variableName, object value)
        {
            variableName = variableName.Trim();

            if (variableName == string.Empty)
            {
                return;
            }

            IsVariableReservedWord(variableName);

            if (Variables.ContainsKey(variableName))
            {
                throw new Exception("Existing variable is not an array: " + variableName);
            }

            if(VariablesArray.ContainsKey(variableName) == false)
            {
                throw new Exception("Array has not been defined: " + variableName);
            }

            List<VariableTypeCls> tmp = new List<VariableTypeCls>();
            tmp.AddRange(VariablesArray[variableName]);

            tmp.Add(new VariableTypeCls(value));

            VariablesArray.AddOrUpdate(variableName, tmp.ToArray(), (s, i) => i = tmp.ToArray());

            if(OnVariableChanged != null)
            {
                OnVariableChanged(variableName, value, tmp.Count-1);
            }
        }


        /// <summary>
        /// For a scalar the index works on the text without its quote marks. The character at the
        /// index is replaced by value's text and the result is then checked again for quoting.
        /// </summary>
        public static void SetVariable(string variableName, object value, int index)
        {
            variableName = variableName.Trim();

            if (variableName == string.Empty)
            {
                return;
            }

            IsVariableReservedWord(variableName);

            if (Variables.ContainsKey(variableName))
            {
                //
                // Assume a string
                //
                VariableTypeCls v = Variables[variableName];

                // Example: with $s holding "cat", setting index 0 to "b" stores "bat". The text of
                // value may be longer than one character, so the length can change, and an index
                // outside the text makes Remove throw.
                v.SetValue(EZScript.Helper.StripStartEndQuotes(v.Value).Remove(index, 1).Insert(index, value.ToString()));

                Variables.AddOrUpdate(variableName, v, (s, i) => i = v);
            }
            else
            if(VariablesArray.ContainsKey(variableName))
            {
                VariableTypeCls[] tmp = VariablesArray[variableName];
                // The element object stays the same and only its value changes; an index outside
                // the array throws.
                tmp[index].SetValue(value);
                VariablesArray.AddOrUpdate(variableName, tmp, (s, i) => i = tmp);
            }
            else
            {
                throw new Exception("Array does not exist: " + variableName);
            }

            if(OnVariableChanged != null)
            {
                OnVariableChanged(variableName, value, index);
            }
        }



        /// <summary>
        /// Writes one name=value line per scalar, then one name[index]=value line per array
        /// element, with strings shown quoted. ConcurrentDictionary does not define its enumeration
        /// order.
        /// </summary>
        public static string DumpVariablesToString()
        {
            StringBuilderV2 sb = new StringBuilderV2(false);

            foreach (var item in Variables)
            {
                sb.AppendFormatLine("{0}={1}", item.Key, item.Value);
            }

            foreach (var itemArr in VariablesArray)
            {
                int index = 0;
                foreach (var itemArr1 in itemArr.Value)
                {
                    sb.AppendFormatLine("{0}[{1}]={2}", itemArr.Key, index, itemArr.Value[index]);
                    index++;
                };
            }

            return sb.ToString();
        }


        /// <summary>
        /// A name found in neither dictionary is ignored, while reserved names and names without a
        /// $ throw.
        /// </summary>
        public static void ClearVariable(string variableName)
        {
            variableName = variableName.Trim();

            if (variableName == string.Empty)
            {
                return;
            }

                    IsVariableReservedWord(variableName);

            if (Variables.ContainsKey(variableName))
            {
                VariableTypeCls val;
                Variables.TryRemove(variableName, out val);
            }
            else
            if (VariablesArray.ContainsKey(variableName))
            {
                VariableTypeCls[] val = null;
                VariablesArray.TryRemove(variableName, out val);
            }
        }


        /// <summary>
        /// Besides emptying both dictionaries, this calls GoStop on the movement manager and the
        /// main form's handler for stopped sound playback.
        /// </summary>
        public static void ClearVariables() // works on variables (scalar and arrays)
        {
            Variables.Clear();
            VariablesArray.Clear();
            TALBERELManager.MovementManager.GoStop();

            global::ARC.Forms.FormMainMenu.SoundV4_OnStopPlaying();

        }

        /// <summary>
        /// Throws on the first rule the name breaks and returns normally otherwise. Example:
        /// "$my_var1" passes, "$1abc" fails the first-character check, and "$a-b" fails on the '-'.
        /// After the first character only ASCII letters, digits and the underscore are allowed.
        /// </summary>
        public static void IsVariableValid(string variable)
        {
            variable = variable.Trim();

            IsVariableReservedWord(variable);

            if (variable.StartsWith("$") == false)
            {
                throw new Exception("Variable must start with a $");
            }

            if (variable == string.Empty)
            {
                throw new Exception("Variable must not be empty");
            }

            if (variable.Contains(" ") == true)
            {
                throw new Exception("Variable must not contain spaces");
            }

            variable = variable.Remove(0, 1);

            if (variable.StartsWithAlphaCharacter() == false)
            {
                throw new Exception("Variable must start with an Alphabet character (between A-Z or a-z)");
            }

            foreach (char c in variable)
            {
                if (c >= '0' && c <= '9') continue;
                if (c >= 'A' && c <= 'Z') continue;
                if (c >= 'a' && c <= 'z') continue;
                if (c == '_') continue;

                throw new Exception(string.Format("Variable contains illegal characters ({0})", c));
            }
        }

        /// <summary>
        /// Turns free text into a name made only of ASCII letters, digits and underscores. Dashes
        /// and spaces become underscores, and text that neither starts with $ nor passes
        /// StartsWithAlphaCharacter gets a Var prefix. Example: "2nd-speed x" becomes
        /// "Var2nd_speed_x". A leading $ skips the prefix and is then dropped by the filter, so "$a
        /// b" becomes "a_b".
        /// </summary>
        public static string SanitizeTextForVariableName(string variable)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            variable = variable.Trim();

            if (variable == string.Empty)
            {
                return string.Empty;
            }

            variable = variable.Replace("-", "_");
            variable = variable.Replace(" ", "_");


            if (variable.StartsWith("$") == false && variable.StartsWithAlphaCharacter() == false)
            {
                variable = "Var" + variable;
            }

            foreach (char c in variable)
            {
                if (c >= '0' && c <= '9')
                {
                    sb.Append(c);
                }
                else if (c >= 'A' && c <= 'Z')
                {
                    sb.Append(c);
                }
                else if (c >= 'a' && c <= 'z')
                {
                    sb.Append(c);
                }
                else if (c == '_')
                {
                    sb.Append(c);
                }
            }

            return sb.ToString();
        }

    }


}
