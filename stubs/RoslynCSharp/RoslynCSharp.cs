// Stand-in for RoslynCSharp (run-time C# compiling for Unity): compiles mod source with Microsoft.CodeAnalysis.CSharp and adds its MonoBehaviour.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using RoslynCSharp.Compiler;
using UnityEngine;

namespace RoslynCSharp
{
    /// <summary>Names an assembly that compiled scripts may use: a loaded assembly's simple name (e.g. "Citizens") or a file path.</summary>
    public class AssemblyReferenceAsset : ScriptableObject
    {
        public string AssemblyName = "";
    }

    /// <summary>A type declared by compiled source.</summary>
    public interface IScriptType
    {
        /// <summary>Adds the type as a component of the object.</summary>
        void CreateInstance(GameObject parent);
    }

    /// <summary>A place where source is compiled and loaded.</summary>
    public class ScriptDomain
    {
        private readonly string name;
        private int count;

        private ScriptDomain(string name)
        {
            this.name = name;
        }

        public RoslynCSharpCompiler RoslynCompilerService { get; } = new RoslynCSharpCompiler();

        /// <summary>
        /// The stub ignores initCompiler, makeActiveDomain and appDomain: every domain gets its
        /// compiler at construction, and none is made the active domain. In RoslynCSharp these
        /// arguments decide whether the compiler is started and whether the new domain becomes the
        /// active one.
        /// </summary>
        public static ScriptDomain CreateDomain(string name, bool initCompiler, bool makeActiveDomain, AppDomain appDomain)
        {
            return new ScriptDomain(name);
        }

        /// <summary>Compiles and loads the source; returns its first MonoBehaviour type, or null (errors logged).</summary>
        public IScriptType CompileAndLoadMainSource(string source)
        {
            Assembly assembly = RoslynCompilerService.CompileAndLoad(source, name + "_" + ++count);
            if (assembly == null)
            {
                return null;
            }
            Type main = assembly.GetTypes().FirstOrDefault(t => !t.IsNested && !t.IsAbstract && typeof(MonoBehaviour).IsAssignableFrom(t));
            if (main == null)
            {
                Debug.LogError("Script: the source declares no MonoBehaviour");
                return null;
            }
            return new ScriptType(main);
        }

        private class ScriptType : IScriptType
        {
            private readonly Type type;

            public ScriptType(Type type)
            {
                this.type = type;
            }

            public void CreateInstance(GameObject parent)
            {
                parent.AddComponent(type);
            }
        }
    }
}

namespace RoslynCSharp.Compiler
{
    /// <summary>The compiler of a domain: the runtime's assemblies, the engine (Stubs) and the referenced assemblies.</summary>
    public class RoslynCSharpCompiler
    {
        private static List<MetadataReference> platform;

        public List<AssemblyReferenceAsset> ReferenceAssemblies { get; } = new List<AssemblyReferenceAsset>();

        internal Assembly CompileAndLoad(string source, string assemblyName)
        {
            platform ??= ((string)AppContext.GetData("TRUSTED_PLATFORM_ASSEMBLIES") ?? "")
                .Split(Path.PathSeparator, StringSplitOptions.RemoveEmptyEntries)
                .Select(p => (MetadataReference)MetadataReference.CreateFromFile(p)).ToList();
            var paths = new HashSet<string>(platform.Select(r => r.Display), StringComparer.Ordinal);
            var references = new List<MetadataReference>(platform);
            foreach (string path in ReferenceAssemblies.Where(a => a != null).Select(a => Locate(a.AssemblyName)).Append(typeof(MonoBehaviour).Assembly.Location))
            {
                if (!string.IsNullOrEmpty(path) && paths.Add(path))
                {
                    references.Add(MetadataReference.CreateFromFile(path));
                }
            }
            var compilation = CSharpCompilation.Create(assemblyName,
                new[] { CSharpSyntaxTree.ParseText(source ?? "", new CSharpParseOptions(LanguageVersion.Latest)) },
                references, new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary));
            using var stream = new MemoryStream();
            var result = compilation.Emit(stream);
            if (!result.Success)
            {
                foreach (Diagnostic d in result.Diagnostics.Where(d => d.Severity == DiagnosticSeverity.Error))
                {
                    Debug.LogError("Script compile error: " + d);
                }
                return null;
            }
            return Assembly.Load(stream.ToArray());
        }

        private static string Locate(string assemblyName)
        {
            Assembly loaded = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == assemblyName);
            if (loaded != null && loaded.Location != "")
            {
                return loaded.Location;
            }
            if (File.Exists(assemblyName))
            {
                return Path.GetFullPath(assemblyName);
            }
            Debug.LogError("Script: assembly " + assemblyName + " not found");
            return null;
        }
    }
}
