/*
 * tests how AssemblyCacheTable picks a file by name and version. They also check that its lookups
 * survive a save and load, and that it drops files that are gone. The resolver tests check how the
 * global and local caches are created and loaded. They check that the local cache is asked before
 * the global one, and how the load handler reports a missing assembly while it is installed and
 * after it is removed.
 */
using System;
using System.IO;
using System.Reflection;
using NetResUtil;
using Xunit;

// the resolver keeps static state and its handler sees every load.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	public class AssemblyCacheTableTests
	{
		[Fact]
		public void LooksForTheNearestOrLatestVersion()
		{
			string one = Assemblies.NewFolder(), two = Assemblies.NewFolder(), three = Assemblies.NewFolder();
			Assemblies.Compile(one, "Lib", "1.0.0.0", "");
			string v2 = Assemblies.Compile(two, "Lib", "2.0.0.0", "");
			Assemblies.Compile(three, "Lib", "1.5.0.0", "");
			File.WriteAllText(Path.Combine(three, "notes.dll"), "not an assembly");

			AssemblyCacheTable table = new AssemblyCacheTable();
			// a folder that does not exist is accepted, and notes.dll is not indexed because it is
			// not an assembly, as the null lookup of "notes" below shows.
			table.Update(new string[] { Path.Combine(one, "missing"), one, two, three });
			// a bare name is matched whatever its case and gives the highest version: 2.0 in
			// folder two.
			Assert.StartsWith(two, table.LookFor("LIB"));
			// no 1.4 exists, so the table picks 1.5, the version nearest to 1.4, over 1.0 and 2.0.
			Assert.StartsWith(three, table.LookFor("Lib, Version=1.4.0.0, Culture=neutral"));
			Assert.StartsWith(one, table.LookFor("Lib, Version=1.0.0.0"));
			Assert.Null(table.LookFor("Other"));
			Assert.Null(table.LookFor("notes"));

			string file = Path.Combine(Assemblies.NewFolder(), "cache.rrc");
			table.Save(file);
			// a loaded table must answer the same as the table it was saved from.
			AssemblyCacheTable loaded = AssemblyCacheTable.Load(file);
			Assert.StartsWith(two, loaded.LookFor("Lib"));
			Assert.StartsWith(three, loaded.LookFor("Lib, Version=1.4.0.0"));

			// a deleted file is dropped on the next update, even of other folders.
			File.Delete(v2);
			// with 2.0 gone, the bare name falls back to the highest version left: 1.5 in folder
			// three.
			loaded.Update(new string[] { one });
			Assert.StartsWith(three, loaded.LookFor("Lib"));
		}

		[Fact]
		public void LoadGivesNullForAMissingFileOrAnotherKind()
		{
			string dir = Assemblies.NewFolder();
			Assert.Null(AssemblyCacheTable.Load(Path.Combine(dir, "none.rrc")));
			string file = Path.Combine(dir, "entries.bin");
			WpfLocEntry.Save(file, new WpfLocEntry[] { new WpfLocEntry() });
			// a file written by WpfLocEntry is read as another kind and gives null, not an
			// exception.
			Assert.Null(AssemblyCacheTable.Load(file));
			// the file is closed again, so a new table is saved over it.
			new AssemblyCacheTable().Save(file);
			Assert.NotNull(AssemblyCacheTable.Load(file));
		}
	}

	public class AssemblyResolverTests
	{
		[Fact]
		public void GlobalCacheReportsWhetherItsFileExisted()
		{
			File.Delete(AssemblyResolver.GetGlobalCacheFileName());
			// the first call finds no file and returns false; the second returns true, so the
			// first call left the file behind.
			Assert.False(AssemblyResolver.InitGlobalCache(null));
			Assert.True(AssemblyResolver.InitGlobalCache(null));
			Assert.True(AssemblyResolver.IsGlobalCacheInited());
		}

		[Fact]
		public void LocalCacheIsSavedLoadedAndAskedFirst()
		{
			string local = Assemblies.NewFolder(), global = Assemblies.NewFolder();
			Assemblies.Compile(local, "Shared", "1.0.0.0", "");
			Assemblies.Compile(global, "Shared", "2.0.0.0", "");
			AssemblyResolver.InitGlobalCache(new string[] { global });
			AssemblyResolver.InitLocalCache(new string[] { local });
			// global holds Shared 2.0 and local holds 1.0, and the local copy wins despite its
			// lower version.
			Assert.StartsWith(local, AssemblyResolver.ResolveFile("Shared"));

			// InitLocalCache saved the local cache file, so loading it succeeds.
			Assert.True(AssemblyResolver.LoadLocalCache());
			Assert.StartsWith(local, AssemblyResolver.ResolveFile("Shared"));
			File.Delete(AssemblyResolver.GetLocalCacheFileName());
			Assert.False(AssemblyResolver.LoadLocalCache());
			// with no local cache loaded, resolution falls through to the global cache and its 2.0
			// copy.
			Assert.StartsWith(global, AssemblyResolver.ResolveFile("Shared"));
		}

		[Fact]
		public void HandlerResolvesReferencesFromTheCache()
		{
			// only libDir is in the local cache, so Greeter can be found only through the handler
			// once User.Run needs it.
			string libDir = Assemblies.NewFolder(), appDir = Assemblies.NewFolder();
			string lib = Assemblies.Compile(libDir, "Greeter", "1.0.0.0",
				"public class Greeter { public static string Hello() { return \"hello\"; } }");
			string app = Assemblies.Compile(appDir, "GreeterUser", "1.0.0.0",
				"public class User { public static string Run() { return Greeter.Hello(); } }", lib);
			AssemblyResolver.InitGlobalCache(null);
			AssemblyResolver.InitLocalCache(new string[] { libDir });

			MethodInfo load = typeof(Assembly).GetMethod("Load", new Type[] { typeof(string) });
			AssemblyResolver.InstallHandler();
			try
			{
				MethodInfo run = Assembly.LoadFile(app).GetType("User").GetMethod("Run");
				Assert.Equal("hello", run.Invoke(null, null));
				// a load through reflection wraps the exception.
				Exception e = Assert.ThrowsAny<Exception>(() => load.Invoke(null, new object[] { "No.Such.Assembly" }));
				Assert.Equal("No.Such.Assembly", AssemblyNotResolvedException.Search(e).AssemblyName);
			}
			finally
			{
				// removing the handler in finally keeps it from seeing loads in later tests.
				AssemblyResolver.RemoveHandler();
			}
			Exception after = Assert.ThrowsAny<Exception>(() => load.Invoke(null, new object[] { "No.Such.Assembly" }));
			// without the handler, the failed load carries no AssemblyNotResolvedException, so
			// Search finds nothing.
			Assert.Null(AssemblyNotResolvedException.Search(after));
		}
	}
}
