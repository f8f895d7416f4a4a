using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Host;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Drives the start as a person would: a data folder, the boot, typed commands; the game's
    /// log is kept for the checks.
    /// </summary>
    public static class Play
    {
        static StringWriter log;

        /// <summary>
        /// Boots the game on a data folder (a new empty one unless given) and returns its path.
        /// </summary>
        public static string Start(string data = null)
        {
            data ??= Directory.CreateTempSubdirectory("citizens").FullName;
            Environment.SetEnvironmentVariable("CITIZENS_DATA", data);
            log = new StringWriter();
            Console.SetOut(log);
            Console.SetError(log);
            UnityEngine.EngineLoop.Reset();
            FreshStatics();
            Runner.Boot();
            return data;
        }

        /// <summary>
        /// The game's static fields start as in a new process (after the old world is gone):
        /// cleared, then set by their type's initializer again (singletons, key bindings, caches).
        /// </summary>
        static void FreshStatics()
        {
            foreach (Type t in typeof(SoltaVex.Citizens.KeyBindings).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsLiteral && !f.IsInitOnly)
                    {
                        f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
                    }
                }
                t.TypeInitializer?.Invoke(null, null);
            }
        }

        /// <summary>
        /// Runs typed commands and returns what they printed.
        /// </summary>
        public static string Run(params string[] lines)
        {
            return string.Concat(lines.Select(Runner.Exec));
        }

        public static string Log => log.ToString();
    }
}
