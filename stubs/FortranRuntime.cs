// Stand-in for the Fortran runtime (Quabeto.Fortran.RTLibrary1). A real Fortran program hands its
// routines to the runtime by number; here the caller (an example, a test) registers them instead.
using System;
using System.Collections.Generic;

namespace Quabeto.Fortran
{
	public static class RTLibrary1
	{
		static readonly Dictionary<int, Func<int>> routines = new Dictionary<int, Func<int>>();

		/// <summary>Keeps routine under the number that the library is given for it.</summary>
		public static void Register(int n, Func<int> routine)
		{
			routines[n] = routine;
		}

		/// <summary>Runs the routine whose number is *n and returns its result.</summary>
		public static unsafe int CALL_CALLBACK(int* n)
		{
			Func<int> routine;
			if (!routines.TryGetValue(*n, out routine))
				throw new InvalidOperationException("No Fortran routine is registered under " + *n + ".");
			return routine();
		}
	}
}
