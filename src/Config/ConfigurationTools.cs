/*
 * Converts a ConfigurationV2 to and from XML with XmlSerializer, either as a plain file or byte
 * array or as a GZip-compressed byte array. Both saving methods first stamp the running assembly's
 * file version onto the configuration, so the caller's instance is changed as a side effect. The
 * loaders do nothing with the version. Each one reads only the format its matching writer
 * produced: compressed bytes go to LoadConfigurationFromCompressedByteArray, and plain XML bytes
 * or files go to LoadConfiguration.
 */
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Xml.Serialization;
using System.Diagnostics;

namespace ARC.Config
{
    [System.Serializable]
    public class ConfigurationTools
    {
        public static void SaveConfiguration(ConfigurationV2 configuration, string filename)
        {
            var fileVersion = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            configuration.EZBuilderVersionMajor = fileVersion.FileMajorPart;
            configuration.EZBuilderVersionMinor = fileVersion.FileMinorPart;
            configuration.EZBuilderVersionBuild = fileVersion.FileBuildPart;

            // StreamWriter(string) creates the file, or overwrites one that already exists.
            using (StreamWriter writer = new StreamWriter(filename))
            {
                // The serializer is built from the runtime type of the object, while every loader
                // below builds it from typeof(ConfigurationV2).
                XmlSerializer serializer = new XmlSerializer(configuration.GetType());
                serializer.Serialize(writer, configuration);
            }
        }

        public static byte[] GetConfigurationAsCompressedByteArray(ConfigurationV2 configuration)
        {
            var fileVersion = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            configuration.EZBuilderVersionMajor = fileVersion.FileMajorPart;
            configuration.EZBuilderVersionMinor = fileVersion.FileMinorPart;
            configuration.EZBuilderVersionBuild = fileVersion.FileBuildPart;

            using (MemoryStream memoryStream = new MemoryStream())
            {
                // Disposing the GZipStream also closes memoryStream, because it is not told to
                // leave it open.
                using (GZipStream gzipStream = new GZipStream(memoryStream, CompressionMode.Compress))
                using (StreamWriter writer = new StreamWriter(gzipStream))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(ConfigurationV2));
                    // The XML bytes go straight into the compressor.
                    serializer.Serialize(gzipStream, configuration);
                }

                // This runs only after the GZip stream is disposed, so the compressed data and its
                // footer have been flushed. MemoryStream.ToArray still works after the stream is
                // closed.
                return memoryStream.ToArray();
            }
        }

        public static ConfigurationV2 LoadConfigurationFromCompressedByteArray(byte[] contents)
        {
            // The streams are unwound in reverse order: the reader is disposed first, then the
            // decompressor, then the memory stream.
            using (MemoryStream memoryStream = new MemoryStream(contents))
            using (GZipStream gzipStream = new GZipStream(memoryStream, CompressionMode.Decompress))
            using (StreamReader reader = new StreamReader(gzipStream))
            {
                XmlSerializer deserializer = new XmlSerializer(typeof(ConfigurationV2));
                return (ConfigurationV2)deserializer.Deserialize(reader);
            }
        }

        /// <summary>
        /// This expects uncompressed XML bytes. GZip output from
        /// GetConfigurationAsCompressedByteArray is not valid XML here, so deserialization fails.
        /// </summary>
        public static ConfigurationV2 LoadConfiguration(byte[] contents)
        {
            using (MemoryStream memoryStream = new MemoryStream(contents))
            using (StreamReader reader = new StreamReader(memoryStream))
            {
                XmlSerializer deserializer = new XmlSerializer(typeof(ConfigurationV2));
                return (ConfigurationV2)deserializer.Deserialize(reader);
            }
        }

        /// <summary>
        /// This reads the plain XML file that SaveConfiguration writes.
        /// </summary>
        public static ConfigurationV2 LoadConfiguration(string filename)
        {
            using (StreamReader reader = new StreamReader(filename))
            {
                XmlSerializer deserializer = new XmlSerializer(typeof(ConfigurationV2));
                return (ConfigurationV2)deserializer.Deserialize(reader);
            }
        }
    }
}
