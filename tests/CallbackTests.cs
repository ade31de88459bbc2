using Quabeto.Fortran;
using Quabeto.VisualClearWin;
using System.Windows.Forms;
using Xunit;

namespace Quabeto.Tests
{
	public class CallbackTests
	{
		[Fact]
		public void OnClickRunsTheRoutineAndNamesTheSender()
		{
			Program.Start(); Dialog dlg = Dialog.CreateDialog("TestForms.CallbackForm");
			string sender = null, reason = null;
			RTLibrary1.Register(101, () => { sender = dlg.GetStringData("#Sender"); reason = dlg.GetStringData("#Event"); return 0; });
			dlg.OnClick("Go_Button", 101);
			dlg.Show();
			((Button)dlg.GetControl("Go_Button")).PerformClick();
			dlg.CloseDialog();
			Assert.Equal("Go_Button", sender);
			Assert.Equal("Click", reason);
		}
	}
}
