/*
 * Writes and reads objects as XML through XmlSerializer, built for the value's runtime type when
 * writing and for the given type when reading. The file overload creates or truncates its target
 * and holds it unshared while writing. Deserialize opens the file read-only and lets other readers
 * in; malformed XML makes it throw.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace Intuit.Applications.TI.Core.Util
{
    public static class SerializeHelper
    {
        public static void Serialize(string fileName, object value)
        {
            using (FileStream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                SerializeHelper.Serialize(stream, value);
            }
        }

        /// <summary>
        /// Leaves the stream open: callers seek and read it afterwards.
        /// </summary>
        public static void Serialize(Stream stream, object value)
        {
            new XmlSerializer(value.GetType()).Serialize(stream, value);
        }

        public static object Deserialize(string fileName, Type type)
        {
            using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                return new XmlSerializer(type).Deserialize(stream);
            }
        }
    }
}
