/*
 * makes args[0] the one local cache folder and installs the load handler. For each further name it
 * prints the file the resolver picks, then tries Assembly.Load and prints the resolver's message
 * when that fails.
 */
using System;
using System.Reflection;
using NetResUtil;

namespace ResolveDemo
{
	// usage: ResolveDemo.exe folder name [name ...]
	public class Program
	{
		public static void Main(string[] args)
		{
			AssemblyResolver.InitGlobalCache(null);
			AssemblyResolver.InitLocalCache(new string[] { args[0] });
			AssemblyResolver.InstallHandler();

			for (int i = 1; i < args.Length; i++)
			{
				Console.WriteLine("{0}: {1}", args[i], AssemblyResolver.ResolveFile(args[i]));
				try
				{
					Console.WriteLine("  loaded {0}", Assembly.Load(args[i]).FullName);
				}
				catch (Exception e)
				{
					Console.WriteLine("  {0}", AssemblyNotResolvedException.Search(e).Message);
				}
			}
		}
	}
}
