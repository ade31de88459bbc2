using System;
using System.Text;
using System.Windows.Forms;
using Quabeto.Fortran;
using Quabeto.VisualClearWin;

// Does a Fortran program's part: it hands its routine to the runtime under a number, links its
// static variables to the form's controls, hooks the routine to the Add button, menu item and
// toolbar button, and shows the form. The routine changes the variables; after each callback the
// dialog shows their new values.
static class Program
{
	const int Add = 1;  // the routine's number

	// The program's static variables, seen by the dialog through pointers.
	static int count = 0, step1 = 1, step10 = 0;
	static byte[] message = Encoding.ASCII.GetBytes("Press Add".PadRight(40));
	static Dialog dlg;

	static int AddStep()
	{
		count += step10 != 0 ? 10 : 1;
		Encoding.ASCII.GetBytes(("Count is " + count).PadRight(40)).CopyTo(message, 0);
		dlg.SetText("Main_Panel", "Added by " + dlg.GetStringData("#Sender"));
		return 0;
	}

	[STAThread]
	static unsafe int Main()
	{
		RTLibrary1.Register(Add, AddStep);
		dlg = Dialog.CreateDialog("ExampleForms.MainForm");
		// The memory stays fixed while the dialog shows, as a Fortran program's static variables.
		fixed (int* pCount = &count, pStep1 = &step1, pStep10 = &step10)
		fixed (byte* pMessage = message, pName = Encoding.ASCII.GetBytes("Message_Box\0"))
		{
			dlg.LinkInteger("Count_Bar", pCount);
			dlg.LinkInteger("Step1_Radio", pStep1);
			dlg.LinkInteger("Step10_Radio", pStep10);
			Dialog.LinkText(ref dlg, pName, pMessage, message.Length);
			dlg.OnClick("Add_Button", Add);
			dlg.OnClick("AddItem", Add);
			dlg.OnClick("AddTool", Add);
			dlg.ShowDialog();
		}
		Console.WriteLine("count = " + count + ", message = " + Encoding.ASCII.GetString(message).TrimEnd());
		return 0;
	}
}
