// Replacement of the media engine (outside code that can't be had here): paths, serializer, providers, images, log.
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;

namespace mveEngine
{
    public static class ApplicationPaths
    {
        public static string AppDataPath
        {
            get { return Folder(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "mveEngine")); }
        }

        public static string AppCachePath
        {
            get { return Folder(Path.Combine(AppDataPath, "Cache")); }
        }

        /// <summary>
        /// The provider records that the auto-search reads: each an Item written with Serializer, named by title.
        /// </summary>
        public static string AppProvidersPath
        {
            get { return Folder(Path.Combine(AppDataPath, "Providers")); }
        }

        private static string Folder(string path)
        {
            Directory.CreateDirectory(path);
            return path;
        }
    }

    public static class Serializer
    {
        public static void Serialization(string file, object value)
        {
            using (var stream = File.Create(file))
            {
                new BinaryFormatter().Serialize(stream, value);
            }
        }

        public static object Deserialization(string file)
        {
            using (var stream = File.OpenRead(file))
            {
                return new BinaryFormatter().Deserialize(stream);
            }
        }
    }

    public static class ProvidersUtil
    {
        private static readonly string[] Identity = { "Id", "Path", "MetadataLocation", "Type", "HasChanged" };

        public static void UpdateItem(Item localItem, Item fetchedItem)
        {
            foreach (var property in typeof(Item).GetProperties().Where(p => !Identity.Contains(p.Name)))
            {
                var value = property.GetValue(fetchedItem);
                if (value != null && !(value is ICollection && ((ICollection)value).Count == 0))
                {
                    property.SetValue(localItem, value);
                }
            }
            localItem.HasChanged = true;
        }

        public static void LocalFetch(Item item)
        {
            if (File.Exists(item.MetadataLocation))
            {
                UpdateItem(item, (Item)Serializer.Deserialization(item.MetadataLocation));
                item.HasChanged = false;
            }
        }
    }

    public static class ImageUtil
    {
        public static void DeleteLocalCacheImage(string image)
        {
            File.Delete(Path.Combine(ApplicationPaths.AppCachePath, Path.GetFileName(image)));
        }
    }

    public class Logger
    {
        public static Logger LoggerInstance { get; } = new Logger();

        public void ReportVerbose(string message)
        {
            Write(message);
        }

        public void ReportException(string message, Exception exception)
        {
            Write(message + ": " + exception);
        }

        private void Write(string line)
        {
            File.AppendAllText(Path.Combine(ApplicationPaths.AppDataPath, "mveEngine.log"), DateTime.Now + " " + line + Environment.NewLine);
        }
    }
}
