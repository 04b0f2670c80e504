/*
 * Plain data holder with one boolean, one Guid and one string property.
 */
using System;

namespace Plugin.Test.App.Models
{
    public class TestCacheObject
    {
        public bool BoolValue { get; set; }
        
        public Guid GuidValue { get; set; }
        
        public string StringValue { get; set; }
    }
}
