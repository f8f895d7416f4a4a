using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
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
        /// The game's static fields as a new process has them, read when the tests load.
        /// </summary>
        static Dictionary<FieldInfo, object> fresh;

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void ReadFreshStatics()
        {
            fresh = typeof(SoltaVex.Citizens.KeyBindings).Assembly.GetTypes()
                .Where(t => !t.ContainsGenericParameters)
                .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(f => !f.IsLiteral && !f.IsInitOnly)
                .ToDictionary(f => f, f => f.GetValue(null));
        }

        /// <summary>
        /// The game's static fields start as in a new process (after the old world is gone):
        /// singletons, key bindings and caches get their first values back; lists are new copies.
        /// </summary>
        static void FreshStatics()
        {
            foreach (KeyValuePair<FieldInfo, object> field in fresh)
            {
                object value = field.Value;
                if (value is IList list && value.GetType().GetConstructor(Type.EmptyTypes) != null)
                {
                    var copy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list)
                    {
                        copy.Add(item);
                    }
                    value = copy;
                }
                field.Key.SetValue(null, value);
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

        /// <summary>
        /// From the main menu, a new deck in the card library with the given cards in its starting
        /// hand.
        /// </summary>
        public static void NewDeck(params string[] titles)
        {
            const string L = "Canvas/Library/panel/";
            Run("click Canvas/MainMenu/mainMenuButtons/Button_Library", "click " + L + "Decks/Button_NewDeck");
            foreach (string title in titles)
            {
                Run("click " + L + "Cards/" + Regex.Match(Run("show " + L + "Cards"), "Cards/(Card_\\d+)/title : \"" + title + "\"").Groups[1].Value);
            }
            Run("click " + L + "DeckEdit/Button_Back", "click " + L + "Button_Back");
        }
    }
}
