/*
 * checks that WpfLocEntry arrays round-trip through a file and that a file of another kind is
 * refused. It checks IsEqualByElems on matching, differing and null arrays, lookup of a type by
 * name among loaded assemblies, and the text FormatExceptionInfo builds for an exception chain.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using FenleNia;
using NetResUtil;
using Xunit;

namespace Tests
{
	public class HelperTests
	{
		[Fact]
		public void WpfLocEntriesRoundTrip()
		{
			WpfLocEntry[] entries = new WpfLocEntry[2];
			// every field differs between the two entries and the booleans are opposite, so a
			// dropped or swapped field fails.
			for (int i = 0; i < 2; i++)
			{
				WpfLocEntry e = new WpfLocEntry();
				e.Uid = "uid" + i;
				e.ClassName = "Button" + i;
				e.PropertyName = "Content" + i;
				e.Content = "OK" + i;
				e.Comments = "note" + i;
				e.Category = 7 + i;
				e.Readable = i == 0;
				e.Modifiable = i == 1;
				entries[i] = e;
			}
			string file = Path.Combine(Assemblies.NewFolder(), "entries.bin");
			WpfLocEntry.Save(file, entries);
			WpfLocEntry[] loaded = WpfLocEntry.Load(file);

			Assert.Equal(2, loaded.Length);
			for (int i = 0; i < 2; i++)
			{
				// all eight fields are compared at once as object arrays, element by element.
				Assert.Equal(new object[] { entries[i].Uid, entries[i].ClassName, entries[i].PropertyName, entries[i].Content,
					entries[i].Comments, entries[i].Category, entries[i].Readable, entries[i].Modifiable },
					new object[] { loaded[i].Uid, loaded[i].ClassName, loaded[i].PropertyName, loaded[i].Content,
					loaded[i].Comments, loaded[i].Category, loaded[i].Readable, loaded[i].Modifiable });
			}

			new AssemblyCacheTable().Save(file);
			// unlike AssemblyCacheTable.Load, which gives null for the wrong kind of file, this
			// Load throws.
			Assert.Throws<SerializationException>(() => WpfLocEntry.Load(file));
			// the file is closed again, so it can be saved over.
			WpfLocEntry.Save(file, entries);
		}

		[Fact]
		public void ArraysAreEqualByElements()
		{
			Assert.True(ArrayHelpers.IsEqualByElems(new int[] { 1, 2 }, new int[] { 1, 2 }));
			Assert.True(ArrayHelpers.IsEqualByElems(new string[] { "a", null }, new string[] { "a", null }));
			Assert.True(ArrayHelpers.IsEqualByElems(null, null));
			// the values match but the element types differ (int[] against object[]), and that
			// alone makes them unequal.
			Assert.False(ArrayHelpers.IsEqualByElems(new int[] { 1, 2 }, new object[] { 1, 2 }));
			Assert.False(ArrayHelpers.IsEqualByElems(new int[] { 1, 2 }, new int[] { 1 }));
			Assert.False(ArrayHelpers.IsEqualByElems(new int[] { 1, 2 }, new int[] { 1, 3 }));
			Assert.False(ArrayHelpers.IsEqualByElems(new string[] { null }, new string[] { "a" }));
			// two nulls count as equal, but an empty array does not equal null.
			Assert.False(ArrayHelpers.IsEqualByElems(new int[0], null));
		}

		[Fact]
		public void SearchTypeInDomainFindsLoadedTypes()
		{
			Assert.Same(typeof(Bevel), TypeHelpers.SearchTypeInDomain("FenleNia.Bevel"));
			Assert.Null(TypeHelpers.SearchTypeInDomain("No.Such.Type"));
			// a null name gives null rather than an exception.
			Assert.Null(TypeHelpers.SearchTypeInDomain(null));
		}

		/// <summary>
		/// both exceptions are thrown inside Fail, so each one's stack trace names Fail.
		/// </summary>
		static void Fail()
		{
			try
			{
				throw new ArgumentException("inner text");
			}
			catch (Exception e)
			{
				throw new InvalidOperationException("outer text", e);
			}
		}

		[Fact]
		public void FormatExceptionInfoListsEachException()
		{
			Exception e = Assert.Throws<InvalidOperationException>(() => Fail());
			string info = Misc.FormatExceptionInfo(e);
			// each exception becomes "Exception:", "Message:" and "Stack trace:" lines joined by
			// "\n", and each inner exception follows after a blank line with an "Inner Exception:"
			// heading.
			Assert.StartsWith("Exception: System.InvalidOperationException\nMessage: outer text\nStack trace:\n", info);
			Assert.Contains("\n\nInner Exception: System.ArgumentException\nMessage: inner text\nStack trace:\n", info);
			// Split yields one more piece than there are matches, so this expects "Fail" exactly
			// twice: once in each trace.
			Assert.Equal(2, info.Split(new string[] { "Fail" }, StringSplitOptions.None).Length - 1);
		}
	}
}
