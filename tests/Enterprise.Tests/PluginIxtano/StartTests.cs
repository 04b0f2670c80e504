/*
 * Checks the Ixtano plug-in's start and stop on a terminal from IxtanoStand.Start, through its
 * menu buttons and log lines, and that a saved Click config loads back.
 */
using System.Linq;
using Clients.Click.Models;
using Plugin.Ixtano;
using Plugin.Ixtano.App.Helpers.Config;
using Xunit;

namespace Enterprise.Tests.PluginIxtano
{
    public class StartTests
    {
        [Fact]
        public void Plugin_starts_with_its_buttons_and_stops_cleanly()
        {
            var terminal = IxtanoStand.Start();

            var plugin = new IxtanoPlugin();
            // The buttons are expected in exactly this order.
            Assert.Equal(new[] { "Конфигуратор PayMe", "Конфигуратор Click", "Конфигуратор Ixtano Epos" }, terminal.PluginMenuButtons);
            // the licence server refuses both payment systems; the plug-in goes on without them
            Assert.Equal(2, terminal.LogLines.Count(line => line.Message.Contains("was not registered")));

            plugin.Dispose();
            Assert.Empty(terminal.PluginMenuButtons);
            Assert.Contains(terminal.LogLines, line => line.Message == "Plugin stopped.");
            // Exactly two Error-level lines are expected over the whole start and stop.
            Assert.Equal(2, terminal.LogLines.Count(line => line.Level == "Error"));
        }

        [Fact]
        public void Saved_settings_are_read_back()
        {
            IxtanoStand.Start();
            // Overwrites the Click config that Start saved; only Server and ServiceId are compared
            // after loading.
            ClickConfigHelper.Save(new ClickConfig { Server = "http://127.0.0.1:5080/click", ServiceId = 7 });

            var loaded = ClickConfigHelper.Load();

            Assert.Equal(7, loaded.ServiceId);
            Assert.Equal("http://127.0.0.1:5080/click", loaded.Server);
        }
    }
}
