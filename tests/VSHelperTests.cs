/*
 * Tests NamespaceInfo on the test assembly itself, which carries a small VSHelperSample namespace.
 * That namespace holds an enum, a delegate, an interface, a class with a field, property, event
 * and method, and a struct in a nested namespace. Entries flattens what the interface reports into
 * one line per entry, so the asserts can match whole strings and check the sort order. A second
 * test expects a path to a file that is not there to be refused.
 */
using System.Collections.Generic;
using Quabeto.Fortran.VSHelper;
using Xunit;

namespace VSHelperSample
{
	public enum Shade { Red, Green }
	public delegate void Changed(int n);
	public interface IShape { int Sides { get; } }
	public class Square : IShape
	{
		public int Size;
		public int Sides { get { return 4; } }
		public event Changed Resized;
		public void Grow() { if (Resized != null) Resized(Size); }
	}
	namespace Inner { public struct Point { public int X; } }
}

namespace Quabeto.Tests
{
	public class VSHelperTests
	{
		/// <summary>
		/// Builds each line from the namespace, class name and type code, followed by that entry's
		/// members as "name|code" joined by commas. An entry with no members therefore ends in a
		/// trailing space, which the exact-match asserts depend on.
		/// </summary>
		static List<string> Entries(INamespaceInfo info)
		{
			var list = new List<string>();
			for (int i = 0; i < info.GetCount(); i++)
			{
				var members = new List<string>();
				for (int j = 0; j < info.GetMethodCount(i); j++) members.Add(info.GetMethodInfo(i, j));
				list.Add(info.GetNamespace(i) + " " + info.GetClassNameInfo(i) + " " + info.GetType(i) + " " + string.Join(",", members));
			}
			return list;
		}

		[Fact]
		public void ListsNamespacesTypesAndMembersSorted()
		{
			INamespaceInfo info = new NamespaceInfo();
			Assert.True(info.InterrogateAssembly(typeof(VSHelperSample.Square).Assembly.Location));
			var entries = Entries(info);

			Assert.Contains("!!BASE!! VSHelperSample 7 ", entries);
			Assert.Contains("VSHelperSample Inner 7 ", entries);
			Assert.Contains("VSHelperSample Shade 5 Green|13,Red|13", entries);
			Assert.Contains("VSHelperSample IShape 9 Sides|11", entries);
			Assert.Contains(entries, e => e.StartsWith("VSHelperSample.Inner Point 6 ") && e.Contains("X|12"));
			Assert.Contains(entries, e => e.StartsWith("VSHelperSample Changed 8 "));
			string square = entries.Find(e => e.StartsWith("VSHelperSample Square 1 "));
			Assert.Contains("Grow|0", square);
			Assert.Contains("Resized|10", square);
			Assert.Contains("Size|12", square);
			Assert.Contains("ToString|0", square);

			// Entries come sorted by namespace, then by name.
			int shade = entries.FindIndex(e => e.StartsWith("VSHelperSample Shade "));
			Assert.True(entries.FindIndex(e => e.StartsWith("VSHelperSample IShape ")) < shade);
			Assert.True(shade < entries.FindIndex(e => e.StartsWith("VSHelperSample Square ")));
			Assert.True(entries.IndexOf("!!BASE!! VSHelperSample 7 ") < shade);
		}

		[Fact]
		public void AMissingAssemblyIsRefused()
		{
			Assert.False(new NamespaceInfo().InterrogateAssembly("/nonexistent/none.dll"));
		}
	}
}
