using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;

namespace Tests
{
    /// <summary>The start run inside the test process, in its own load context so that the game's static state
    /// is its own (as in a new process); for the tests that must make their own call into the game's world,
    /// such as the billing stand-in's paid answer or what the road would bring by chance. (Not collectible:
    /// XmlSerializer cannot make its code for a collectible context's types.)</summary>
    class InProcessGame : AssemblyLoadContext
    {
        protected override Assembly Load(AssemblyName name)
        {
            string path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
            return File.Exists(path) && !name.Name.StartsWith("xunit") ? LoadFromAssemblyPath(path) : null;
        }

        public Type Type(string assembly, string type)
        {
            return LoadFromAssemblyName(new AssemblyName(assembly)).GetType(type, true);
        }

        /// <summary>Calls a static method of the game's world, e.g. ("Stubs", "BillingStore", "AnswerNextPurchaseForTests", "Paid").</summary>
        public object Call(string assembly, string type, string method, params object[] args)
        {
            MethodInfo m = Type(assembly, type).GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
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

        /// <summary>Runs the typed commands on the device whose data folder is given; returns what was printed.
        /// Two kinds of line are the test's and not typed: "call Type:member.member arg..." (see Evaluate), and
        /// "#mark", handed to onMark with what was printed so far, whose answer lines are typed next.</summary>
        public string Run(string data, string commands, Func<string, string, IEnumerable<string>> onMark = null)
        {
            StringWriter output = new StringWriter();
            Call("Host", "Host.Program", "Run", data, new Typist(this, commands, output, onMark), output);
            return output.ToString();
        }

        class Typist : TextReader
        {
            readonly InProcessGame game;
            readonly List<string> lines;
            readonly StringWriter output;
            readonly Func<string, string, IEnumerable<string>> onMark;

            public Typist(InProcessGame game, string commands, StringWriter output, Func<string, string, IEnumerable<string>> onMark)
            {
                this.game = game;
                lines = commands.Replace("\r", "").Split('\n').ToList();
                this.output = output;
                this.onMark = onMark;
            }

            public override string ReadLine()
            {
                while (lines.Count > 0)
                {
                    string line = lines[0];
                    lines.RemoveAt(0);
                    if (line.StartsWith("call "))
                    {
                        game.Evaluate(line.Substring(5).Split(' '));
                    }
                    else if (line.StartsWith("#"))
                    {
                        lines.InsertRange(0, onMark(line, output.ToString()));
                    }
                    else
                    {
                        return line;
                    }
                }
                return null;
            }
        }

        /// <summary>"Type:a.b arg..": a chain of members (fields, properties, methods without arguments) from a
        /// static one of a game type, the last one a method taking the arguments.</summary>
        void Evaluate(string[] call)
        {
            string[] path = new[] { call[0].Split(':')[0] }.Concat(call[0].Split(':')[1].Split('.')).ToArray();
            Type type = new[] { "Assembly-CSharp", "Stubs" }.SelectMany(a => LoadFromAssemblyName(new AssemblyName(a)).GetTypes())
                .First(t => t.FullName == path[0]);
            object target = null;
            const BindingFlags any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
            for (int i = 1; i < path.Length; i++)
            {
                if (i == path.Length - 1)
                {
                    MethodInfo method = type.GetMethods(any).First(m => m.Name == path[i] && m.GetParameters().Length == call.Length - 1);
                    object[] args = method.GetParameters().Select((p, n) => p.ParameterType.IsEnum ? Enum.Parse(p.ParameterType, call[n + 1])
                        : Convert.ChangeType(call[n + 1], p.ParameterType == typeof(object) ? typeof(string) : p.ParameterType)).ToArray();
                    method.Invoke(target, args);
                    return;
                }
                MemberInfo member = type.GetMember(path[i], any).First();
                target = member is FieldInfo ? ((FieldInfo)member).GetValue(target)
                    : member is PropertyInfo ? ((PropertyInfo)member).GetValue(target) : ((MethodInfo)member).Invoke(target, null);
                type = target.GetType();
            }
        }
    }
}
