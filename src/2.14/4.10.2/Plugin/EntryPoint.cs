/*
 * Sets up logging and starts the SailPlay plugin when the host creates this entry point, then
 * tears it down in reverse on Dispose. The constructor configures the global Serilog logger,
 * initializes the SailPlay context and ViewSession, and runs the plugin. It passes the plugin a
 * shared stack that collects disposable subscriptions. Dispose stops the plugin, disposes every
 * collected subscription, shuts down ViewSession and flushes Serilog. Each teardown step catches
 * its own exceptions, so a failure in one step does not skip the later ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

using Awesome.Iiko.ViewSession;

using Plugin.Extensions;

using Resto.Front.Api;
using Resto.Front.Api.Attributes;

using Serilog;
using Serilog.Events;

using Serilog.Sinks.Http;
using Serilog.Debugging;
using Sentry.Serilog;
using Sentry;

namespace Plugin
{
    [PluginLicenseModuleId(Consts.PluginLicenseModuleId)]
    public sealed class EntryPoint : IFrontPlugin
    {
        /// <summary>
        /// Filled by SailPlayPlugin.Plugin.Run; as a stack it makes Dispose release subscriptions
        /// in the reverse order of registration.
        /// </summary>
        private readonly Stack<IDisposable> subscriptions;

        public EntryPoint()
        {
            subscriptions = new Stack<IDisposable>();

            // Any startup exception is written to the host log instead of escaping, so
            // construction always completes and Dispose still releases whatever was pushed before
            // the failure.
            try
            {
                InitializeComponents();

                ViewSession.Initialize();

                SailPlayPlugin.Plugin.Run(subscriptions, Consts.ProjectName, Consts.ReleaseType, Consts.ReleaseVersion);
            }
            catch (Exception e)
            {
                PluginContext.Log.Error(e.Message, e);
            }
        }

        /// <summary>
        /// The logger is configured before the SailPlay context, so the global Serilog logger
        /// already exists when that initialization runs.
        /// </summary>
        private void InitializeComponents()
        {
            InitializeLogger();

            SailPlayPlugin.PluginContext.Initialize();
        }

        private static void InitializeLogger()
        {
            // Replaces the process-wide Serilog logger. Every event carries the four release
            // properties and goes to the HTTP endpoint, to Sentry, and to the host log through
            // IikoSink.
            Serilog.Log.Logger = new LoggerConfiguration()
                .Enrich.WithProperty("ProjectName", Consts.ProjectName)
                .Enrich.WithProperty("SourceName", Consts.SourceName)
                .Enrich.WithProperty("ReleaseVersion", Consts.ReleaseVersion)
                .Enrich.WithProperty("ReleaseType", Consts.ReleaseType)
                .WriteTo.Http(Consts.ElkUrl)
                .WriteTo.Sentry(item =>
                {
                    item.Dsn = Consts.SentryDsn;
                    item.SendDefaultPii = true;
                    item.StackTraceMode = StackTraceMode.Enhanced;
                    item.MaxBreadcrumbs = 100;
                    item.Environment = Consts.ReleaseType;
                    item.Release = Consts.ReleaseVersion;
                    // Information and higher events become Sentry breadcrumbs, up to 100 kept;
                    // only Warning and higher are sent as Sentry events.
                    item.MinimumBreadcrumbLevel = LogEventLevel.Information;
                    item.MinimumEventLevel = LogEventLevel.Warning;
                    item.DefaultTags.Add("ProjectName", Consts.ProjectName);
                    item.DefaultTags.Add("SourceName", Consts.SourceName);
                    item.DefaultTags.Add("ReleaseVersion", Consts.ReleaseVersion);
                    item.DefaultTags.Add("ReleaseType", Consts.ReleaseType);

                    AddIikoTags(item);
                })
                .WriteTo.IikoSink()
                .CreateLogger();
        }

        /// <summary>
        /// Queries the host for the current terminal and restaurant, so every Sentry event can be
        /// grouped by terminal id and name, restaurant name and department code.
        /// </summary>
        private static void AddIikoTags(SentrySerilogOptions item)
        {
            var terminal = PluginContext.Operations.GetHostTerminal();
            item.DefaultTags.Add("TerminalId", terminal.Id.ToString());
            item.DefaultTags.Add("TerminalName", terminal.Name);

            var restaurant = PluginContext.Operations.GetHostRestaurant();
            item.DefaultTags.Add("RestaurantName", restaurant.Name);
            item.DefaultTags.Add("DepartmentCode", restaurant.DepartmentCode);
        }

        public void Dispose()
        {
            // InvalidComObjectException is swallowed without logging here and in the loop below;
            // any other exception is logged and teardown continues.
            try
            {
                SailPlayPlugin.Plugin.Stop();
            }
            // ReSharper disable once EmptyGeneralCatchClause
            catch (InvalidComObjectException)
            {
            }
            catch (Exception e)
            {
                PluginContext.Log.Error(e.Message, e);
            }

            // Pops until the stack is empty, so one subscription that throws does not stop the
            // others from being disposed.
            while (subscriptions.Any())
            {
                try
                {
                    subscriptions.Pop().Dispose();
                }
                // ReSharper disable once EmptyGeneralCatchClause
                catch (InvalidComObjectException)
                {
                }
                catch (Exception e)
                {
                    PluginContext.Log.Error(e.Message, e);
                }
            }

            try
            {
                ViewSession.Shutdown();
            }
            catch (Exception e)
            {
                PluginContext.Log.Error(e.Message, e);
            }

            // Flushes events still buffered in the sinks; the final message goes straight to the
            // host log because Serilog is closed by then.
            Serilog.Log.CloseAndFlush();

            PluginContext.Log.Info("Plugin stopped.");
        }
    }
}
