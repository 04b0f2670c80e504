/*
 * Writes one sample table and one sample restaurant section from the front's data to indented JSON
 * files, each under its own folder in the plugin data storage directory. Both methods build their
 * own serializer settings and hand off to the shared SaveObject helper, which logs the object and
 * writes it as "<label>.json". They differ in loop handling: tables serialize reference loops,
 * while sections drop any property that would loop back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Resto.Front.Api;
using Serilog;

#pragma warning disable 612
namespace Plugin.Test.TestCases.Examples
{
    public static partial class EntityExamples
    {
        #region TableChecker

        public static void TablesChecker(Stack<IDisposable> subscriptions)
        {
            // A null stack is rejected before any directory is created.
            if (subscriptions == null)
            {
                throw new ArgumentNullException(nameof(subscriptions));
            }

            var path = Path.Combine(PluginContext.Integration.GetDataStorageDirectoryPath(), "Tables");
            // CreateDirectory does nothing when the folder already exists, so repeated runs reuse
            // it.
            Directory.CreateDirectory(path);
            Log.Information("Data storage directory path: {Path}", path);

            var setting = new JsonSerializerSettings
            {
                Formatting = Newtonsoft.Json.Formatting.Indented,
                NullValueHandling = NullValueHandling.Include,
                ReferenceLoopHandling = ReferenceLoopHandling.Serialize,
                PreserveReferencesHandling = PreserveReferencesHandling.None
            };

            #region GetTables (ITable)
            Log.Information("Список столов");
            // Only the first table is saved; First throws InvalidOperationException when there are
            // none, before SaveObject's own error handling is reached.
            var table = PluginContext.Operations.GetTables().First();
            // The label is both the log text and the file name, so each run overwrites the same
            // file.
            SaveObject(table, path, "Список столов", setting);
            #endregion

        }

        #endregion

        #region RestaurantSectionsChecker

        public static void RestaurantSectionsChecker(Stack<IDisposable> subscriptions)
        {
            if (subscriptions == null)
            {
                throw new ArgumentNullException(nameof(subscriptions));
            }

            // Sections get a separate folder, so their file cannot collide with the table
            // snapshot.
            var path = Path.Combine(PluginContext.Integration.GetDataStorageDirectoryPath(), "RestaurantSections");
            Directory.CreateDirectory(path);
            Log.Information("Data storage directory path: {Path}", path);

            // Ignore drops properties that point back into an object already being written,
            // instead of writing the loop out as the table settings do.
            var setting = new JsonSerializerSettings
            {
                Formatting = Newtonsoft.Json.Formatting.Indented,
                NullValueHandling = NullValueHandling.Include,
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                PreserveReferencesHandling = PreserveReferencesHandling.None
            };

            #region GetRestaurantSections (IRestaurantSection)
            // As with tables, only the first section is written, and an empty list throws here.
            var section = PluginContext.Operations.GetRestaurantSections().First();
            SaveObject(section, path, "Список Залов", setting);
            #endregion

        }

        #endregion    
    }
}
