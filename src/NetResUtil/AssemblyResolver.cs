using System;
using System.IO;
using System.Collections;
using System.Reflection;
using System.Security.Policy;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace NetResUtil
{
	// exception thrown when failed to resolve referenced assemblies.
	public class AssemblyNotResolvedException : Exception
	{
		private string assemblyName_;

		public AssemblyNotResolvedException(string assemblyName) :
			base(string.Format("Could not resolve referenced assembly \"{0}\".", assemblyName))
		{
			assemblyName_ = assemblyName;
		}

		public string AssemblyName
		{
			get
			{
				return assemblyName_;
			}
		}

		/// <summary>
		/// Walks the InnerException chain and returns the first match, or null.
		/// </summary>
		public static AssemblyNotResolvedException Search(Exception e)
		{
			if (e == null)
			{
				return null;
			}

			if (e is AssemblyNotResolvedException)
			{
				return e as AssemblyNotResolvedException;
			}
			else
			{
				return Search(e.InnerException);
			}
		}
	}

	// the class provides resolving mechanism for assemblies
	public class AssemblyResolver
	{
		// initialize global cache. make cache table in memory.
		public static bool InitGlobalCache(string[] searchList)
		{
			// Returns true only when an existing cache file was loaded. False means the cache was
			// built from scratch.
			bool fileLoaded = true;
			globalCache_ = AssemblyCacheTable.Load(GetGlobalCacheFileName());

			// if the cache file is missing, cannot load it from disk file.
			if (globalCache_ == null)
			{
				// create and update the cache.
				globalCache_ = new AssemblyCacheTable();
				fileLoaded = false;
			}

			// prepare a list of the directories to update cache.
			ArrayList list = null;
			if (searchList != null)
			{
				list = new ArrayList(searchList);
			}
			else
			{
				list = new ArrayList();
			}

			// append the default directory of the runtime.
			string dir = RuntimeEnvironment.GetRuntimeDirectory();
			// The runtime folder is always scanned, so framework assemblies can be found even with
			// an empty list.
			if (!list.Contains(dir))
			{
				list.Add(dir);
			}

			// update the cache table from specified directories.
			globalCache_.Update(list.ToArray(typeof(string)) as string[]);

			// write the cache table to disk file.
			globalCache_.Save(GetGlobalCacheFileName());
			return fileLoaded;
		}

		public static bool IsGlobalCacheInited()
		{
			return globalCache_ != null;
		}

		// initialize local cache(in-memory).
		public static void InitLocalCache(string[] searchList)
		{
			// create and update the cache.
			localCache_ = new AssemblyCacheTable();
			// searchList must not be null, because Update iterates it directly.
			localCache_.Update(searchList);
			localCache_.Save(GetLocalCacheFileName());
		}

		// load local cache from disk file.
		public static bool LoadLocalCache()
		{
			localCache_ = AssemblyCacheTable.Load(GetLocalCacheFileName());

			// if the cache file is missing, cannot load it from disk file.
			if (localCache_ == null)
			{
				localCache_ = new AssemblyCacheTable();
				return false;
			}

			return true;
		}

		// install AppDomain.AssemblyResolve handler to resolve assmblies at run-time.
		public static void InstallHandler()
		{
			// The guard keeps repeated calls from adding the handler more than once.
			if (handler_ == null)
			{
				handler_ = new ResolveEventHandler(Handler);
				AppDomain.CurrentDomain.AssemblyResolve += handler_;
			}
		}

		// remove AppDomain.AssemblyResolve handler.
		public static void RemoveHandler()
		{
			if (handler_ != null)
			{
				AppDomain.CurrentDomain.AssemblyResolve -= handler_;
				handler_ = null;
			}
		}

		// resolve the path of the file corresponding the referenced assembly.
		public static string ResolveFile(string assemblyName)
		{
			// look for the file at first.
			string file = localCache_.LookFor(assemblyName);
			// The local cache takes precedence. Both caches must be set up before this runs.
			if (file == null)
			{
				file = globalCache_.LookFor(assemblyName);
			}
			return file;
		}

		// handler
		private static Assembly Handler(Object sender, ResolveEventArgs args)
		{
			string file = ResolveFile(args.Name);
			// The file may have gone since the last update, so its existence is checked again.
			if (file == null || !File.Exists(file))
			{
				// throw out an exception so that the component core
				// can display appropriate messages.
				throw new AssemblyNotResolvedException(args.Name);
            }
			return Assembly.LoadFile(file);
		}

		public static string GetGlobalCacheFileName()
		{
			// CommonAppDataPath is shared by all users, so both cache files are shared too.
			return Path.Combine(Application.CommonAppDataPath, GlobalCacheFileName);
		}

		public static string GetLocalCacheFileName()
		{
			return Path.Combine(Application.CommonAppDataPath, LocalCacheFileName);
		}

		// data

		private static ResolveEventHandler handler_ = null;
		private static AssemblyCacheTable globalCache_ = null;
		private static AssemblyCacheTable localCache_ = null;
		private static string GlobalCacheFileName = "gobal.rrc";
		private static string LocalCacheFileName = "local.rrc";
	}
}
