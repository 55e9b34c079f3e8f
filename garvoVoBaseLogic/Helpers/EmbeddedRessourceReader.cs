/*
 * Reads a text resource embedded in an assembly into an array of its lines, and throws when the
 * assembly holds no resource of that name.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace garvoVo.BaseLogic.Helpers
{
    public static class EmbeddedRessourceReader
    {
        /// <summary>
        /// Reads the lines of a resource embedded in the assembly under the given name.
        /// </summary>
        public static string[] ReadAllLinesFromEmbeddedRessource(string resourceName, Assembly assembly)
        {
            Stream stream = assembly.GetManifestResourceStream(resourceName);
            // GetManifestResourceStream gives null for an unknown name, so the exception names
            // both the resource and the assembly.
            if (stream == null)
            {
                throw new FileNotFoundException("No embedded resource " + resourceName + " in " + assembly.GetName().Name);
            }
            List<string> lines = new List<string>();
            // Disposing the reader also closes the stream.
            using (StreamReader reader = new StreamReader(stream))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    lines.Add(line);
                }
            }
            return lines.ToArray();
        }
    }
}
