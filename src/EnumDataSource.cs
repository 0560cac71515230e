/*
 * Builds a list of label/value pairs from every value of enum T, each labelled with its integer
 * value plus an optional suffix.
 */
using System;
using System.Collections.Generic;

namespace BRATAZO.Dalie64PlugIn
{
    public class EnumDataSource<T> : List<KeyValuePair<string, int>>
    {
        public EnumDataSource(string suffix)
        {
            List<KeyValuePair<string, int>> entries = new List<KeyValuePair<string, int>>();
            foreach (T enumValue in Enum.GetValues(typeof(T)))
            {
                // T must have an int underlying type for this unboxing to work; for example, value
                // 5 with suffix "%" becomes ("5 %", 5).
                entries.Add(new KeyValuePair<string, int>(
                    ((int)(object)enumValue).ToString() + (!string.IsNullOrEmpty(suffix) ? " " + suffix : ""), (int)(object)enumValue));
            }
            this.AddRange(entries);
        }
    }
}
