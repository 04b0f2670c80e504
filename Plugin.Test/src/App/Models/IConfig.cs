/*
 * Contract for the local plugin settings, implemented by Config, which LocalConfigLoader stores as
 * XML.
 */
using System;
using System.Xml.Serialization;

namespace Plugin.Test.App.Models
{
    public interface IConfig
    {
        bool EnableAdvancedLogging { get; set; }
        
        Guid MachineId { get; set; }

        string ServerToken { get; set; }
    }
}
