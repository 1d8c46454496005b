using System;
using System.IO;
using System.Reflection;
namespace QuoteTest.Scripts.Utilities
{
    public static class FilesUtil
    {
        /// <summary>
        /// A file in the documents folder takes precedence over an embedded resource with the same
        /// name. Returns an empty string when neither exists.
        /// </summary>
        public static string ReadAllText(string filePath)
        {
            string json = "";

            // With one argument, Path.Combine returns it unchanged; the separator comes from the
            // "/" concatenation, e.g. "a.json" becomes "<Documents>/a.json".
            string pathToFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "/" + filePath);

            if (File.Exists(pathToFile))
            {
                json = File.ReadAllText(pathToFile);
            }
            else
            {
                const string InAppDataFilesName = "QuoteTest";
                // Resource names are "QuoteTest." plus filePath, e.g. "quotes.json" is looked up
                // as "QuoteTest.quotes.json".
                Stream stream = typeof(App).GetTypeInfo().Assembly.GetManifestResourceStream($"{InAppDataFilesName}.{filePath}");
                if (stream != null)
                {
                    using (var reader = new StreamReader(stream))
                    {
                        json = reader.ReadToEnd();
                    }
                }
            }

            return json;
        }

        /// <summary>
        /// Writes a file on the local storage.
        /// </summary>
        /// <param name="filename"> The name of the file</param>
        /// <param name="data"> The data to write to the file</param>
        /// <returns> The path of the written file.</returns>
        public static string WriteBytesLocally(string filename, byte[] data)
        {
            string pathToFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "/" + filename);

            // Overwrites any existing file with the same name.
            File.WriteAllBytes(pathToFile, data);

            return pathToFile;
        }

        /// <summary>
        /// Writes a file on the specified path, internal or external local storage.
        /// </summary>
        /// <param name="path"> The path to the file</param>
        /// <param name="data"> The data to write to the file</param>
        public static void WriteBytesExternal(string path, byte[] data)
        {
            File.WriteAllBytes(path, data);
        }
    }
}
