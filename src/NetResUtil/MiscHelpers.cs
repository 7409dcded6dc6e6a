/*
 * Holds two static helpers. One finds a type by full name in the assemblies already loaded into
 * the current application domain. The other flattens an exception chain into text.
 */
using System;
using System.Reflection;

namespace NetResUtil
{
	public class TypeHelpers
	{
		public static Type SearchTypeInDomain(string typeName)
		{
			if (typeName == null)
			{
				return null;
			}

			try
			{
				Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
				foreach (Assembly assembly in assemblies)
				{
					// Returns the first match in GetAssemblies order; any exception during the
					// scan yields null.
					Type type = assembly.GetType(typeName);
					if (type != null)
					{
						return type;
					}
				}
			}
			catch (Exception e)
			{
				// eat the exception.
			}
	
			return null;
		}
	}

	public class Misc
	{
		// for displaying information of the exception and it's inner-exceptions.
		public static string FormatExceptionInfo(Exception e)
		{
			string msg = "Exception: " + e.GetType().ToString() + "\n";
			bool inner = false;
			while (e != null)
			{
				if (inner)
				{
					// for inner-exceptions.
					msg += "\n\nInner Exception: " + e.GetType().ToString() + "\n";
				}
				msg += "Message: " + e.Message + "\n";
				msg += "Stack trace:\n" + e.StackTrace;
				// Following InnerException adds an "Inner Exception" header, message and stack
				// trace for each nested exception.
				e = e.InnerException;
				inner = true;
			}
			return msg;
		}
	}
}
