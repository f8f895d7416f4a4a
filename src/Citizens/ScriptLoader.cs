/*
 * Compiles C# source at runtime with RoslynCSharp and creates its main type against this
 * component's GameObject. Both entry points share one ScriptDomain, created on first use with the
 * configured assembly references and reused afterward.
 */
using System;
using System.IO;
using RoslynCSharp;
using UnityEngine;
using UnityEngine.UI;

namespace SoltaVex.Citizens
{
    public class ScriptLoader : MonoBehaviour
    {
        private ScriptDomain domain;

        /// <summary>
        /// Set in Awake; if several loaders exist, the last one to wake is kept.
        /// </summary>
        public static ScriptLoader Instance;

        /// <summary>
        /// Fallback source file, read only when StartScript receives a null or empty script.
        /// </summary>
        [SerializeField] string filePath;
        public AssemblyReferenceAsset[] assemblyReferences;

        void Awake()
        {
            Instance = this;
        }

        void Start()
        {

        }

        /// <summary>
        /// Example: StartScript("") with an existing filePath compiles that file's contents
        /// instead.
        /// </summary>
        public void StartScript(string script)
        {
            if (string.IsNullOrEmpty(script) && File.Exists(filePath))
            {
                using (StreamReader reader = new StreamReader(new FileStream(filePath, FileMode.Open, FileAccess.Read)))
                {
                    script = reader.ReadToEnd();
                }
            }

            if (domain == null)
            {
                // References are added only when the domain is created, so later calls compile
                // against the same set.
                domain = ScriptDomain.CreateDomain("MyTestDomain", true, true, null);

                foreach (var item in assemblyReferences)
                {
                    domain.RoslynCompilerService.ReferenceAssemblies.Add(item);
                }
            }

            IScriptType scriptType = domain.CompileAndLoadMainSource(script);

            scriptType.CreateInstance(gameObject);
        }

        /// <summary>
        /// The filePath parameter hides the serialized field. A missing file leaves the source
        /// empty, and the empty source is still compiled.
        /// </summary>
        public void StartScriptFromFile(string filePath)
        {
            string script = String.Empty;

            if (File.Exists(filePath))
            {
                using (StreamReader reader = new StreamReader(new FileStream(filePath, FileMode.Open, FileAccess.Read)))
                {
                    script = reader.ReadToEnd();
                }
            }

            if (domain == null)
            {
                domain = ScriptDomain.CreateDomain("MyTestDomain", true, true, null);

                foreach (var item in assemblyReferences)
                {
                    domain.RoslynCompilerService.ReferenceAssemblies.Add(item);
                }
            }

            IScriptType scriptType = domain.CompileAndLoadMainSource(script);

            scriptType.CreateInstance(this.gameObject);
        }
    }
}
