using System;
using Quabeto.Fortran.VSHelper;

// Does what a Fortran editor does with the helper: interrogates an assembly and lists its entries.
class Program
{
	static int Main(string[] args)
	{
		if (args.Length != 1)
		{
			Console.Error.WriteLine("usage: VSHelperExample <assembly path>");
			return 2;
		}
		INamespaceInfo info = new NamespaceInfo();
		if (!info.InterrogateAssembly(args[0]))
		{
			Console.Error.WriteLine("could not load " + args[0]);
			return 1;
		}
		for (int i = 0; i < info.GetCount(); i++)
		{
			Console.Write(info.GetNamespace(i) + "  " + info.GetClassNameInfo(i) + "  kind " + info.GetType(i));
			for (int j = 0; j < info.GetMethodCount(i); j++)
				Console.Write((j == 0 ? "  " : ", ") + info.GetMethodInfo(i, j));
			Console.WriteLine();
		}
		return 0;
	}
}
