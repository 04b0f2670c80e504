using System;

namespace Plugin.Test.App.Models
{
    /// <summary>
    /// Local settings stored as XML; the public parameterless constructor is required by
    /// XmlSerializer.
    /// </summary>
    public class Config : IConfig
    {
        public Config()
        {

        }
        
        public bool EnableAdvancedLogging { get; set; }

        public Guid MachineId { get; set; }

        /// <summary>
        /// Token that callers of the orders HTTP server must pass; while it is empty, every request is refused.
        /// </summary>
        public string ServerToken { get; set; }
    }
}
