using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using Xunit;

// The sessions share the machine's clock and temp folder; one at a time keeps runs plain.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// One run of the program, in-process: Start, Game and Stubs are loaded afresh in their own load
    /// context, so every session begins with fresh statics, as a new start of the program would.
    /// Commands go through the start's Runner, exactly as typed on its standard input.
    /// </summary>
    public sealed class Session
    {
        private static readonly string[] s_Fresh = { "Start", "Game", "Stubs" };

        private sealed class FreshContext : AssemblyLoadContext
        {
            protected override Assembly Load(AssemblyName name)
            {
                if (s_Fresh.Contains(name.Name))
                {
                    return LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll"));
                }
                return null;
            }
        }

        private readonly FreshContext m_Context = new FreshContext();
        private readonly StringWriter m_Output = new StringWriter();
        private readonly object m_Runner;
        private readonly MethodInfo m_Execute;

        public string DataFolder { get; }

        /// <summary>
        /// Starts the program on the given data folder, or on a new empty one.
        /// </summary>
        public Session(string dataFolder = null)
        {
            DataFolder = dataFolder ?? NewFolder();
            Type runner = Type("Start.Runner");
            m_Runner = Activator.CreateInstance(runner, DataFolder, (TextWriter)m_Output);
            m_Execute = runner.GetMethod("Execute");
        }

        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>Everything the program has printed so far.</summary>
        public string Log => m_Output.ToString();

        /// <summary>
        /// Runs the commands and returns what they printed.
        /// </summary>
        public string Do(params string[] commands)
        {
            int from = m_Output.GetStringBuilder().Length;
            foreach (string command in commands)
            {
                m_Execute.Invoke(m_Runner, new object[] { command });
            }
            return m_Output.ToString().Substring(from);
        }

        /// <summary>The `state` line as words: grade, progress, health, coins, gems, chances, ball.</summary>
        public int State(string name)
        {
            string[] words = Do("state").Split(new[] { ' ', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
            int at = Array.LastIndexOf(words, name);
            return int.Parse(words[at + 1]);
        }

        public Type Type(string fullName)
        {
            foreach (Assembly assembly in m_Context.Assemblies.Concat(new[] { Load("Start"), Load("Game"), Load("Stubs") }))
            {
                Type type = assembly.GetType(fullName);
                if (type != null)
                {
                    return type;
                }
            }
            throw new ArgumentException("no type " + fullName);
        }

        private Assembly Load(string name)
        {
            return m_Context.LoadFromAssemblyName(new AssemblyName(name));
        }

        /// <summary>A static property or field of a type of the program.</summary>
        public object Static(string typeName, string member)
        {
            return Get(Type(typeName), null, member);
        }

        /// <summary>Calls a static method of a type of the program.</summary>
        public object Call(string typeName, string method, params object[] args)
        {
            return InvokeOn(Type(typeName), null, method, args);
        }

        public static object Get(object target, string member)
        {
            return Get(target.GetType(), target, member);
        }

        public static object Invoke(object target, string method, params object[] args)
        {
            return InvokeOn(target.GetType(), target, method, args);
        }

        private const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance | BindingFlags.FlattenHierarchy;

        private static object Get(Type type, object target, string member)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                PropertyInfo property = t.GetProperty(member, All);
                if (property != null)
                {
                    return property.GetValue(target);
                }
                FieldInfo field = t.GetField(member, All);
                if (field != null)
                {
                    return field.GetValue(target);
                }
            }
            throw new ArgumentException("no member " + member + " on " + type.Name);
        }

        private static object InvokeOn(Type type, object target, string method, object[] args)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                MethodInfo info = t.GetMethods(All).FirstOrDefault(m => m.Name == method && m.GetParameters().Length == args.Length);
                if (info != null)
                {
                    try
                    {
                        return info.Invoke(target, args);
                    }
                    catch (TargetInvocationException e)
                    {
                        throw e.InnerException;
                    }
                }
            }
            throw new ArgumentException("no method " + method + " on " + type.Name);
        }
    }
}
