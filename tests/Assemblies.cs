/*
 * gives tests throwaway temporary folders and compiles C# source text into a named DLL carrying
 * the asked assembly version.
 */
using System.CodeDom.Compiler;
using System.IO;
using Microsoft.CSharp;
using Xunit;

namespace Tests
{
	// compiles small assemblies into temporary folders for the cache tests.
	public static class Assemblies
	{
		public static string NewFolder()
		{
			// GetRandomFileName gives a new name on each call, so every test works in its own
			// folder.
			string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(dir);
			return dir;
		}

		public static string Compile(string dir, string name, string version, string code, params string[] references)
		{
			CompilerParameters options = new CompilerParameters(references, Path.Combine(dir, name + ".dll"));
			// the version attribute is put in front of the source, so an empty code string still
			// yields a valid assembly holding only that version.
			CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromSource(options,
				"[assembly: System.Reflection.AssemblyVersion(\"" + version + "\")] " + code);
			Assert.Empty(results.Errors);
			return options.OutputAssembly;
		}
	}
}
