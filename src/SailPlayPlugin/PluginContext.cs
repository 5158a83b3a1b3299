/*
 * Holds the plugin's logger, which drops every event until Initialize derives it from Serilog's
 * global logger, tagged with SourceContext SailPlayPlugin.
 */
using Serilog;
using Serilog.Core;

namespace SailPlayPlugin
{
    public static class PluginContext
    {
        public static ILogger Log { get; private set; } = Logger.None;

        public static void Initialize()
        {
            Log = Serilog.Log.ForContext(Constants.SourceContextPropertyName, nameof(SailPlayPlugin));
        }
    }
}
