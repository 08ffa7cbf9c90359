using System;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;

namespace Tests
{
    /// <summary>The start run inside the test process, in its own load context so that the game's static state
    /// is its own (as in a new process); for the tests that must make their own call into the game's
    /// world, such as the billing stand-in's paid answer.</summary>
    class InProcessGame : AssemblyLoadContext
    {
        public InProcessGame() : base(true)
        {
        }

        protected override Assembly Load(AssemblyName name)
        {
            string path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
            return File.Exists(path) && !name.Name.StartsWith("xunit") ? LoadFromAssemblyPath(path) : null;
        }

        /// <summary>Calls a static method of the game's world, e.g. ("Stubs", "BillingStore", "AnswerNextPurchaseForTests").</summary>
        public object Call(string assembly, string type, string method, params object[] args)
        {
            Type t = LoadFromAssemblyName(new AssemblyName(assembly)).GetType(type, true);
            MethodInfo m = t.GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
            ParameterInfo[] parameters = m.GetParameters();
            for (int i = 0; i < args.Length; i++)
            {
                if (parameters[i].ParameterType.IsEnum && args[i] is string)
                {
                    args[i] = Enum.Parse(parameters[i].ParameterType, (string)args[i]);
                }
            }
            return m.Invoke(null, args);
        }

        /// <summary>Runs the typed commands on the device whose data folder is given; returns what was printed.</summary>
        public string Run(string data, string commands)
        {
            StringWriter output = new StringWriter();
            Call("Host", "Host.Program", "Run", data, new StringReader(commands), output);
            return output.ToString();
        }
    }
}
