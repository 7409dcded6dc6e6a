/*
 * Holds one localizable property record, and saves or loads an array of these records as a
 * binary-serialized file.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace NetResUtil
{
    [Serializable]
    public class WpfLocEntry
    {
        public string Uid;
        public string ClassName;
        public string PropertyName;
        public string Content;
        public string Comments;
        public int Category;
        public bool Readable;
        public bool Modifiable;

        public static void Save(string fileName, WpfLocEntry[] entries)
        {
			BinaryFormatter formatter = new BinaryFormatter();
			// FileMode.Create overwrites any existing file.
			using (Stream s = File.Open(fileName, FileMode.Create))
			{
				formatter.Serialize(s, entries);
			}
		}

		public static WpfLocEntry[] Load(string fileName)
        {
			BinaryFormatter formatter = new BinaryFormatter();
			// The binder resolves only the entry type, its array type and string, and throws
			// SerializationException for any other type name; a root that is not an entry array
			// returns null.
			formatter.Binder = new RestrictedTypeBinder(typeof(WpfLocEntry), typeof(WpfLocEntry[]), typeof(string));
			using (Stream s = File.Open(fileName, FileMode.Open))
			{
				return formatter.Deserialize(s) as WpfLocEntry[];
			}
        }
    }
}
