// Plays iikoFront, the host: a console plugin log and the host terminal and restaurant from the command line.
using System;
using Resto.Front.Api;

namespace Host
{
    /// <summary>
    /// Implements all four host interfaces itself, so the log, the operation service, the terminal
    /// and the restaurant are one object.
    /// </summary>
    public sealed class Program : ILog, IOperationService, ITerminal, IRestaurant
    {
        private readonly string[] args;

        private Program(string[] args)
        {
            this.args = args;
        }

        public Guid Id { get; } = Guid.NewGuid();

        /// <summary>
        /// Names and department code come from the first three arguments on each access; with fewer
        /// arguments the getter, not the constructor, throws IndexOutOfRangeException.
        /// </summary>
        string ITerminal.Name => args[0];

        string IRestaurant.Name => args[1];

        public string DepartmentCode => args[2];

        public static void Main(string[] args)
        {
            var host = new Program(args);
            // Both PluginContext properties are set before EntryPoint is created, which is
            // disposed once Console.ReadLine returns on Enter or end of input.
            PluginContext.Log = host;
            PluginContext.Operations = host;

            using (new Plugin.EntryPoint())
            {
                Console.ReadLine();
            }
        }

        public ITerminal GetHostTerminal()
        {
            return this;
        }

        public IRestaurant GetHostRestaurant()
        {
            return this;
        }

        public void Info(string message)
        {
            Console.WriteLine("INFO " + message);
        }

        public void Warn(string message)
        {
            Console.WriteLine("WARN " + message);
        }

        public void Error(string message)
        {
            Console.WriteLine("ERROR " + message);
        }

        public void Error(string message, Exception exception)
        {
            // Prints only the exception's type name, not its message or stack trace.
            Console.WriteLine("ERROR " + message + " (" + exception.GetType().Name + ")");
        }
    }
}
