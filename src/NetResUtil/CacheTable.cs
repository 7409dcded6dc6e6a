using System;
using System.Reflection;
using System.Collections;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace NetResUtil
{
	// this struct is used as a value in cache table.
	[Serializable]
	struct AssemblyFileInfo
	{
		public string FullName;
		public DateTime CreationTime;
	}

	// restricts deserialization to a known set of types.
	internal sealed class RestrictedTypeBinder : SerializationBinder
	{
		private Type[] allowedTypes_;

		public RestrictedTypeBinder(params Type[] allowedTypes)
		{
			allowedTypes_ = allowedTypes;
		}

		public override Type BindToType(string assemblyName, string typeName)
		{
			foreach (Type type in allowedTypes_)
			{
				if (type.FullName == typeName)
				{
					return type;
				}
			}
			throw new SerializationException("Unexpected type: " + typeName);
		}
	}
	
	// this class caches assembly files in specified directories, and
	// provides API for looking for an assembly file by assembly name.
	[Serializable]
	public class AssemblyCacheTable
	{
		/// <summary>
		/// The three tables stay in step: every file in a fullTable_ list is a key in
		/// checkedFiles_, and every name in a shortTable_ list is a key in fullTable_.
		/// RemoveFileFromCache relies on both rules.
		/// </summary>
		private Hashtable fullTable_;			// (fullName, assemblyFileList)
		private Hashtable shortTable_;		// (shortName, fullNameList)
		private Hashtable checkedFiles_;		// (fileName, assemblyFileInfo)

		// constructor
		public AssemblyCacheTable()
		{
			Clear();
		}

		// look for assembly file.
		public string LookFor(string name)
		{
			// look into short table by short name.
			string shortName = ParseShortName(name);
			// ParseShortName lower-cases the simple name, so the lookup ignores case. A name with
			// no comma is used whole.
			ArrayList fullNames = shortTable_[shortName] as ArrayList;
			if (fullNames == null)
			{
				return null;
			}

			// A name with no version part picks the highest cached version. A malformed version
			// text makes ParseVersion throw here.
			Version version = ParseVersion(name);
			if (version == null)
			{
				return FindLatestFile(FindLatestVersion(fullNames));
			}
			else
			{
				return FindLatestFile(FindNearestVersion(fullNames, version));
			}
		}

		// clear cache.
		public void Clear()
		{
			fullTable_ = new Hashtable();
			shortTable_ = new Hashtable();
			checkedFiles_ = new Hashtable();
		}

		public static AssemblyCacheTable Load(string fileName)
		{
			AssemblyCacheTable cacheTable = null;
			try
			{
				BinaryFormatter deserializer = new BinaryFormatter();
				// Only these types may be read back. A stored field of any other type makes Load
				// return null.
				deserializer.Binder = new RestrictedTypeBinder(typeof(AssemblyCacheTable), typeof(Hashtable), typeof(ArrayList),
					typeof(AssemblyFileInfo), typeof(string), typeof(DateTime), typeof(object[]));
				// Any failure, including a type rejected by the binder, yields null. Callers treat
				// null as "no cache file".
				using (FileStream fs = new FileStream(fileName, FileMode.Open))
				{
					cacheTable = deserializer.Deserialize(fs) as AssemblyCacheTable;
				}
			}
			catch (Exception e)
			{
				// eat the exception
			}

			return cacheTable;
		}

		public void Save(string fileName)
		{
			try
			{
				BinaryFormatter serializer = new BinaryFormatter();
				using (FileStream fs = new FileStream(fileName, FileMode.Create))
				{
					serializer.Serialize(fs, this);
				}
			}
			catch (Exception e)
			{
				// eat the exception.
			}
		}

		// update cache table.
		public void Update(string[] dirList)
		{
			// Pruning runs first, so deleted files are dropped even when their folder is no longer
			// listed.
			RemoveNonexistentFiles();

			foreach (string dirName in dirList)
			{
				string dirPath = dirName;
				if (!dirPath.EndsWith("\\"))
				{
					dirPath += "\\";
				}

				try
				{
					// A missing or unreadable folder is skipped and the remaining folders are
					// still scanned.
					string[] fileNames = Directory.GetFiles(dirPath, "*.dll");
					UpdateFiles(fileNames);

					fileNames = Directory.GetFiles(dirPath, "*.exe");
					UpdateFiles(fileNames);
				}
				catch (Exception e)
				{
					// eat the exception.
				}
			}
		}

		private void UpdateFiles(string[] files)
		{
			foreach (string filePath in files)
			{
				// check if the file is modefied or newly created.
				if (checkedFiles_.Contains(filePath))
				{
					AssemblyFileInfo afi = (AssemblyFileInfo)checkedFiles_[filePath];
					// Only the creation time is compared. A file rewritten in place with the same
					// creation time is not read again.
					if (afi.CreationTime.Equals(File.GetCreationTimeUtc(filePath)))
					{
						continue;		// nothing to do, skip the file.
					}
					else
					{
						// delete the entries of the file from cache table.
						RemoveFileFromCache(filePath);
					}
				}

				// add entries in the file into cache table.
				AssemblyFileInfo assemblyFileInfo;
				// Non-assembly files are recorded too, with a null FullName, so they are not
				// probed again on each update.
				assemblyFileInfo.CreationTime = File.GetCreationTimeUtc(filePath);
				assemblyFileInfo.FullName = null;

				AssemblyName assemblyName = null;
				try
				{
					assemblyName = AssemblyName.GetAssemblyName(filePath);
				}
				catch (Exception e)
				{
					// eat the exception.
				}
				if (assemblyName != null)
				{
					assemblyFileInfo.FullName = assemblyName.FullName;
				}

				// register the file into the table of checked files.
				checkedFiles_.Add(filePath, assemblyFileInfo);

				if (assemblyName != null)
				{
					// register the file name into full name table.
					ArrayList assemblyFileList = null;
					// One full name may map to several files, for example the same assembly in two
					// folders.
					if (fullTable_.Contains(assemblyName.FullName))
					{
						assemblyFileList = fullTable_[assemblyName.FullName] as ArrayList;
					}
					else
					{
						assemblyFileList = new ArrayList();
						fullTable_.Add(assemblyName.FullName, assemblyFileList);
					}
					assemblyFileList.Add(filePath);
					
					// register the full name into short table.
					string shortName = ParseShortName(assemblyName.FullName);
					ArrayList fullNameList = null;
					if (shortTable_.Contains(shortName))
					{
						fullNameList = shortTable_[shortName] as ArrayList;
					}
					else
					{
						fullNameList = new ArrayList();
						shortTable_.Add(shortName, fullNameList);
					}
					// Each full name is kept once, however many files carry it.
					if (!fullNameList.Contains(assemblyName.FullName))
					{
						fullNameList.Add(assemblyName.FullName);
					}
				}
			}
		}

		private void RemoveNonexistentFiles()
		{
			// Enumerate a copy, because RemoveFileFromCache removes keys from checkedFiles_ and
			// changing a Hashtable during enumeration throws.
			Hashtable cloned = checkedFiles_.Clone() as Hashtable;

			foreach (DictionaryEntry de in cloned)
			{
				string filePath = de.Key as string;

				if (!File.Exists(filePath))
				{
					// remove entries in the file from cache table.
					RemoveFileFromCache(filePath);
				}
			}
		}

		// remove the cache entries of the specified file in the file-system.
		private void RemoveFileFromCache(string fileName)
		{
			AssemblyFileInfo afi = (AssemblyFileInfo)checkedFiles_[fileName];
			checkedFiles_.Remove(fileName);
			// A non-assembly file has no entries in the other tables.
			if (afi.FullName == null)
			{
				return;
			}

			ArrayList list = fullTable_[afi.FullName] as ArrayList;
			list.Remove(fileName);
			// Drop empty lists upward so LookFor never sees a name with no files.
			if (list.Count == 0)
			{
				// remove the full name from full name table if it doesn't refer to any assembly files.
				string shortName = ParseShortName(afi.FullName);
				ArrayList nameList = shortTable_[shortName] as ArrayList;
				nameList.Remove(afi.FullName);
				if (nameList.Count == 0)
				{
					// remove the short name from short name table if it doesn't refer to any full names.
					shortTable_.Remove(shortName);
				}
				fullTable_.Remove(afi.FullName);
			}
		}

		public static string ParseShortName(string FullName)
		{
			char[] seps = {','};
			string[] strs = FullName.Split(seps);
			return strs[0].Trim().ToLower();
		}

		public static Version ParseVersion(string FullName)
		{
			char[] seps = {','};
			string[] strs = FullName.Split(seps);
			if (strs.Length < 2)
			{
				return null;
			}
			string p = strs[1].Trim().ToLower();
			if (!p.StartsWith("version"))
			{
				return null;
			}
			seps[0] = '=';
			strs = p.Split(seps);
			if (strs.Length != 2)
			{
				return null;
			}
			return new Version(strs[1].Trim());
		}

		public static string FindNearestVersion(ArrayList fullNames, Version v)
		{
			// Names without a version are ignored. The result is null if none of them parses.
			long distance = long.MaxValue;
			string founded = null;
			foreach (string fullName in fullNames)
			{
				Version v2 = ParseVersion(fullName);
				if (v2 == null)
				{
					continue;
				}

				long dist = GetVersionDistance(v2, v);
				// Strict less-than keeps the first name among equal distances.
				if (dist < distance)
				{
					distance = dist;
					founded = fullName;
				}
			}
			return founded;
		}

		public static string FindLatestVersion(ArrayList fullNames)
		{
			if (fullNames.Count == 0)
			{
				return null;
			}

			// If no entry has a version, the first entry is returned.
			string founded = fullNames[0] as string;
			Version latest = null;

			foreach (string fullName in fullNames)
			{
				Version v = ParseVersion(fullName);
				if (v == null)
				{
					continue;
				}

				if (latest == null || latest < v)
				{
					latest = v;
					founded = fullName;
				}
			}

			return founded;
		}

		public static long GetVersionDistance(Version v1, Version v2)
		{
			int matchedNumber = 3;
			int digitDistance = Math.Abs(v1.Major - v2.Major);
			if (digitDistance == 0)
			{
				matchedNumber--;
				digitDistance = Math.Abs(v1.Minor - v2.Minor);
				if (digitDistance == 0)
				{
					matchedNumber--;
					digitDistance = Math.Abs(v1.Build - v2.Build);
					if (digitDistance == 0)
					{
						matchedNumber--;
						digitDistance = Math.Abs(v1.Revision - v2.Revision);
					}
				}
			}
			long distance = matchedNumber;
			distance = distance << 32;
			return distance + digitDistance;
		}

		private string FindLatestFile(string fullName)
		{
			ArrayList fileList = fullTable_[fullName] as ArrayList;
			if (fileList == null)
			{
				return null;
			}

			AssemblyFileInfo afi;
			// This value is never compared before latestFile is set, so the first file is always
			// taken.
			afi.CreationTime = DateTime.Now;

			string latestFile = null;
			foreach (string fileName in fileList)
			{
				AssemblyFileInfo afi2 = (AssemblyFileInfo)checkedFiles_[fileName];
				// Among files with the same full name, the newest creation time wins.
				if (latestFile == null || DateTime.Compare(afi.CreationTime, afi2.CreationTime) < 0)
				{
					afi = afi2;
					latestFile = fileName;
				}
			}
			return latestFile;
		}
	}
}
