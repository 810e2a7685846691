/*
 * Drives the product's message box and the module's error dialog inside xUnit tests. WhenShown
 * starts a WinForms timer before the blocking call, and the timer ticks inside the modal dialog's
 * own message loop. Each tick looks for a visible MessageBoxExForm and answers it by a click, a
 * key or Close. Parallel test runs are turned off for the assembly, so only one dialog is open at
 * a time.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ObroVik.Projects.Common;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ObroVik.Deployment.Tests
{
	public class DialogTests
	{
		// Runs answer on the message box once it is shown, from a timer of the dialog's own message loop.
		internal static void WhenShown(Action<MessageBoxExForm> answer)
		{
			// A WinForms timer ticks on the UI thread's message loop, so it runs while ShowDialog
			// blocks; it checks every 200 ms.
			Timer timer = new Timer();
			timer.Interval = 200;
			timer.Tick += delegate
			{
				MessageBoxExForm form = Application.OpenForms.OfType<MessageBoxExForm>().FirstOrDefault(f => f.Visible);
				if (form != null)
				{
					// The timer is disposed before answering, so the same form is never answered
					// twice.
					timer.Dispose();
					answer(form);
				}
			};
			timer.Start();
		}

		// Hands the key to the window as WinForms does with a dialog key that no control takes.
		private static void Press(Form form, Keys key)
		{
			// ProcessDialogKey is protected, so it is called through reflection. Enter reaches the
			// AcceptButton and Escape the CancelButton.
			typeof(Form).GetMethod("ProcessDialogKey", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { key });
		}

		internal static Button[] Buttons(Form form)
		{
			// Expects exactly one Panel that holds all the buttons; Single throws otherwise.
			return form.Controls.OfType<Panel>().Single().Controls.OfType<Button>().ToArray();
		}

		internal static string Texts(Form form)
		{
			// Joins the texts of the icon box and the label with "|". The icon box has an empty
			// text.
			return string.Join("|", form.Controls.OfType<Control>().Where(c => !(c is Panel)).Select(c => c.Text));
		}

		[Fact]
		public void YesNoCancelShowsItsButtonsAndReturnsTheClickedOne()
		{
			string shown = null;
			// In the order Yes, No, Cancel, index 1 is No, so the box must return No.
			WhenShown(f => { shown = string.Join(",", Buttons(f).Select(b => b.Text)); Buttons(f)[1].PerformClick(); });
			string result = Utilities.MessageBox(null, "Save?", "Test", MessageBoxExButtons.YesNoCancel, MessageBoxExIcon.Question);
			Assert.Equal("Yes,No,Cancel", shown);
			Assert.Equal(MessageBoxExResult.No, result);
		}

		[Fact]
		public void RetryCancelAnswersEscWithCancel()
		{
			string shown = null;
			WhenShown(f => { shown = string.Join(",", Buttons(f).Select(b => b.Text)); Press(f, Keys.Escape); });
			string result = Utilities.MessageBox(null, "Retry?", "Test", MessageBoxExButtons.RetryCancel, MessageBoxExIcon.Warning);
			Assert.Equal("Retry,Cancel", shown);
			Assert.Equal(MessageBoxExResult.Cancel, result);
		}

		[Fact]
		public void EnterTakesTheDefaultButton()
		{
			WhenShown(f => Press(f, Keys.Enter));
			// The last argument makes No the default, so Enter answers No rather than Yes.
			string result = Utilities.MessageBox(null, "Go on?", "Test", MessageBoxExButtons.YesNo, MessageBoxExIcon.None, MessageBoxExButtons.No);
			Assert.Equal(MessageBoxExResult.No, result);
		}

		[Fact]
		public void AWindowRectangleKeepsItsEdges()
		{
			System.Drawing.Rectangle bounds = new System.Drawing.Rectangle(10, 20, 300, 200);
			// 10, 20, 300, 200 gives the edges 10, 20, 310, 220 and must come back as the same
			// rectangle.
			Assert.Equal(bounds, new WinAPI.RECT(bounds).ToRectangle());
		}

		[Fact]
		public void AHandlersExceptionIsShownInTheErrorDialogAndTheCallReturns()
		{
			OBDELIXClickTwiceModule module = new OBDELIXClickTwiceModule();
			module.ModuleName = "Sample";
			// The handler changes MSIArguments before it throws. The assertion on values shows
			// that the change is not written back after the handler fails.
			module.OnBeforeInstall += (s, e) => { e.MSIArguments = "changed"; throw new InvalidOperationException("disk is full"); };
			string caption = null, text = null;
			// Closing the form answers the error dialog without clicking any button.
			WhenShown(f => { caption = f.Text; text = Texts(f); f.Close(); });
			object[] values = { "/qb", 3u, false };
			module.DoBeforeInstall(values);
			Assert.Equal(new object[] { "/qb", 3u, false }, values);
			Assert.Equal("ObroVik.Deployment", caption);
			Assert.Contains("Sample", text);
			Assert.Contains(typeof(OBDELIXClickTwiceModule).FullName, text);
			Assert.Contains("An error occurred in the code of the deployment action.", text);
			Assert.Contains("disk is full", text);
		}
	}
}
