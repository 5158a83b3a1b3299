/*
 * Checks the plugin against a fake iikoFront: the test class is itself the host log, operation
 * service, terminal and restaurant, so every host log call lands in lines for comparison. xUnit
 * builds a new instance per test, and the constructor points the static PluginContext at it before
 * any EntryPoint exists.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Extensions;
using Resto.Front.Api;
using Serilog;
using Xunit;

namespace Plugin.Tests
{
    public class EntryPointTests : ILog, IOperationService, ITerminal, IRestaurant
    {
        private readonly List<string> lines = new List<string>();

        private bool failing;

        public EntryPointTests()
        {
            PluginContext.Log = this;
            PluginContext.Operations = this;
        }

        public Guid Id => Guid.Empty;

        public string Name => "Front 1";

        public string DepartmentCode => "DEP-7";

        [Fact(Timeout = 10000)]
        public async Task StartAndStopReachHostLog()
        {
            // EntryPoint runs on a pool thread so the 10-second Timeout, which xUnit applies to
            // async tests, can end a hang.
            await Task.Run(() => new EntryPoint().Dispose());

            Assert.Equal(new[] { "INFO iiko-sailplay 2.14.0.9480 (dev) started", "INFO SailPlay plugin stops", "INFO Plugin stopped." }, lines);
        }

        [Fact]
        public void FailedStartIsLoggedAndStopEnds()
        {
            // Makes GetHostTerminal throw; the first expected line is that exception's message
            // plus its type name, as the two-argument ILog.Error writes it, and Dispose still ends
            // with Plugin stopped.
            failing = true;

            new EntryPoint().Dispose();

            Assert.Equal("ERROR no terminal InvalidOperationException", lines[0]);
            Assert.Equal("INFO Plugin stopped.", lines[lines.Count - 1]);
        }

        [Fact]
        public void IikoSinkMapsLevels()
        {
            var logger = new LoggerConfiguration().WriteTo.IikoSink().CreateLogger();

            logger.Error(new InvalidOperationException(), "a {N}", 1);
            logger.Error("b {N}", 2);
            logger.Information("c {N}", 3);
            logger.Fatal("d {N}", 4);

            // Expected mapping: Error with an exception uses the two-argument Error, Error alone
            // the one-argument Error, Information goes to Info and Fatal to Warn; numbers render
            // without quotes.
            Assert.Equal(new[] { "ERROR a 1 InvalidOperationException", "ERROR b 2", "INFO c 3", "WARN d 4" }, lines);
        }

        public ITerminal GetHostTerminal()
        {
            return failing ? throw new InvalidOperationException("no terminal") : this;
        }

        public IRestaurant GetHostRestaurant()
        {
            return this;
        }

        void ILog.Info(string message)
        {
            lines.Add("INFO " + message);
        }

        void ILog.Warn(string message)
        {
            lines.Add("WARN " + message);
        }

        void ILog.Error(string message)
        {
            lines.Add("ERROR " + message);
        }

        void ILog.Error(string message, Exception exception)
        {
            lines.Add("ERROR " + message + " " + exception.GetType().Name);
        }
    }
}
