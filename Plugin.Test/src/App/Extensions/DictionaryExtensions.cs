/*
 * Builds a new string dictionary without entries whose key or value is null, empty or whitespace;
 * the source dictionary is not changed.
 */
using System.Collections.Generic;
using System.Linq;

namespace Plugin.Test.App.Extensions
{
    public static class DictionaryExtensions
    {
        public static IDictionary<string, string> GetWithoutNull(this IDictionary<string, string> value)
        {
            return value.Where(item => !string.IsNullOrWhiteSpace(item.Key))
                   .Where(item => !string.IsNullOrWhiteSpace(item.Value))
                   .ToDictionary(item => item.Key, i => i.Value); 
        }
    }    
}
