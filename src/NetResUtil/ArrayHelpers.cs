/*
 * Compares two arrays element by element. The same reference or two nulls count as equal; a null
 * on one side, different lengths or different array types count as unequal.
 */
using System;

namespace NetResUtil
{
	public class ArrayHelpers
	{
		public static bool IsEqualByElems(Array a, Array b)
		{
			if (a == b)		// both of them are nulls or refer to the same object.
			{
				return true;
			}

			if (a == null || b == null || a.Length != b.Length || 
				!(a.GetType().Equals(b.GetType())))
			{
				return false;
			}

			for (int i=0; i!=a.Length; i++)
			{
				object obj1 = a.GetValue(i);
				object obj2 = b.GetValue(i);
				// A reference match, including two null elements, skips Equals.
				if (obj1 != obj2) 
				{
					if (obj1 == null || obj2 == null ||	!obj1.Equals(obj2))
					{
						return false;
					}
				}
			}
			return true;
		}
	}
}
