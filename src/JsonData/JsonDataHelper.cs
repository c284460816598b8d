/*
 * Reads a text resource embedded in the executing assembly and returns its contents, or an empty
 * string when the resource is not found or reading it throws.
 */
using System;
using System.IO;
using System.Reflection;

namespace RackLog.JsonData
{
    public class JsonDataHelper
    {
        public static string GetJsonData(string filePath)
        {
            string json = string.Empty;

            try
            {
                Assembly assembly = Assembly.GetExecutingAssembly();
                // The resource name is the namespace prefix plus filePath, so "a.json" becomes
                // "RackLog.JsonData.a.json".
                string resourceName = $"RackLog.JsonData.{filePath}";

                using (Stream stream = assembly.GetManifestResourceStream(resourceName))
                {
                    if (stream != null)
                    {
                        using (StreamReader reader = new StreamReader(stream))
                        {
                            json = reader.ReadToEnd();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            return json;
        }
    }
}
