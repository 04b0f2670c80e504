/*
 * Submits an edit session through a chosen operation service, or the plugin-wide one when none is
 * given, always under the plugin's credentials.
 */
using Resto.Front.Api;
using Resto.Front.Api.Editors;

namespace Plugin.Ixtano.App.Extensions
{
    public static class EditSessionExtensions
    {
        public static ISubmittedEntities SubmitChanges(this IEditSession editSession, IOperationService operationService = null)
        {
            return (operationService ?? PluginContext.Operations).SubmitChanges(PluginContext.Credentials, editSession);
        }
    }
}
