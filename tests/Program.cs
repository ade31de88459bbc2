using System;
using System.Reflection;

// Windows Forms under Mono is not safe to drive from several threads at once.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Quabeto.Tests
{
	/// <summary>
	/// Dialog.CreateDialog looks for the forms' DLL beside the program's entry assembly. xunit runs
	/// the tests in an AppDomain of its own with none, so the first test makes this assembly the
	/// entry assembly there, as a Fortran program's is.
	/// </summary>
	public static class Program
	{
		public static void Main() { }

		public static void Start()
		{
			if (Assembly.GetEntryAssembly() == null)
				AppDomain.CurrentDomain.ExecuteAssembly(typeof(Program).Assembly.Location);
		}
	}
}
