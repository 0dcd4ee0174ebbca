/*
 * Keeps a key with an ordered list of string values. Instances can be flattened to one text,
 * parsed from a semicolon-delimited string, or have a single value read back as JSON.
 * BuildPlaceHolder takes the first segment as Key and the rest as Values. FullText appends each
 * value to Key after a separator from HiddenString(132). Contains looks through a list for an
 * entry whose joined text equals the given string.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace Obdanix.Reporting
{
    public class PlaceHolder
    {
        /// <summary>
        /// Holds the first segment when built by BuildPlaceHolder, and always starts the text
        /// FullText returns.
        /// </summary>
        public string Key;
        public List<string> Values;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public PlaceHolder(string aKey, List<string> aValues = null)
        {
            Key = aKey;
            // The list passed in is copied, so later changes to the caller's list do not reach
            // this instance. A null list gives an empty one.
            Values = aValues == null ? new List<string>() : new List<string>(aValues);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string FullText()
        {
            // With Key "k" and Values ["x","y"], the result is "k", separator, "x", separator,
            // "y". With no values it is Key alone.
            var resultText = Key;
            var valueEnumerator = Values.GetEnumerator();
            try
            {
                while (valueEnumerator.MoveNext())
                {
                    var value = valueEnumerator.Current;
                    resultText += Consumers.RepositoryMockConsumer.HiddenString(132) + value;
                }
            }
            finally
            {
                valueEnumerator.Dispose();
            }
            return resultText;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Contains(List<PlaceHolder> aPlaceHolderList, string aKey)
        {
            {
                var phEnumerator = aPlaceHolderList.GetEnumerator();
                try
                {
                    while (phEnumerator.MoveNext())
                    {
                        var ph = phEnumerator.Current;
                        {
                            // The match is against the joined text, not Key alone. An entry that
                            // has values matches only the whole joined string.
                            if (ph.FullText() == aKey)
                            {
                                return true;
                            }
                        }
                    }
                }
                finally
                {
                    phEnumerator.Dispose();
                }
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static PlaceHolder BuildPlaceHolder(string aPlaceHolderFullString)
        {
            // Every occurrence of HiddenString(40) is removed before splitting. Empty segments are
            // kept, so "k;;b" gives Key "k" and Values ["", "b"].
            var splitted = aPlaceHolderFullString.Replace(Consumers.RepositoryMockConsumer.HiddenString(40), "").Split(new char[]
            {
                ';'
            });
            if (splitted.Length == 0)
            {
                return null;
            }

            var ph = new PlaceHolder("", null);
            for (var i = 0; i < splitted.Length; i++)
            {
                if (i == 0)
                {
                    ph.Key = splitted[0];
                }
                else
                {
                    ph.Values.Add(splitted[i]);
                }
            }
            return ph;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public T Deserialize<T>(int aValueIndex)
        {
            // An index below zero or at or past Count skips parsing and returns default(T).
            if (aValueIndex > -1 && aValueIndex < Values.Count)
            {
                var jsonStr = Values[aValueIndex];
                try
                {
                    var replacement = Consumers.RepositoryMockConsumer.HiddenString(140);
                    // The four patterns run in this order, each on the previous output, and all of
                    // them use the same replacement string.
                    jsonStr = Regex.Replace(jsonStr, Consumers.RepositoryMockConsumer.HiddenString(136), replacement);
                    jsonStr = Regex.Replace(jsonStr, Consumers.RepositoryMockConsumer.HiddenString(144), replacement);
                    jsonStr = Regex.Replace(jsonStr, Consumers.RepositoryMockConsumer.HiddenString(148), replacement);
                    jsonStr = Regex.Replace(jsonStr, Consumers.RepositoryMockConsumer.HiddenString(152), replacement);
                    var value = JsonConvert.DeserializeObject<T>(jsonStr);
                    return value;
                }
                catch (Exception)
                {
                    // Any regex or JSON failure ends here. The caller gets null for reference
                    // types or zero for numbers and cannot tell this from a stored value that
                    // really was the default.
                    var result = default(T);
                    return result;
                }
            }
            return default(T);
        }
    }
}
