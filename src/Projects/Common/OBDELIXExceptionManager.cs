/*
 * Shows an error in the product's own message box, modal to the window of the application context
 * that met it, and returns the value of the button clicked.
 */
using System;
using System.Windows.Forms;

namespace ObroVik.Projects.Common {
	internal class OBDELIXExceptionManager {
		internal enum UserErrorDefaultButton {
			Default,
		}

		public static string ShowDialog(IApplicationContext context, Exception error, MessageBoxButtons buttons, MessageBoxIcon icon, UserErrorDefaultButton defaultButton) {
			// With module Sample the text reads "Module: Sample (type)", then a blank line, then
			// the message. Only the first inner exception's message is added, never deeper ones.
			string text = "Module: " + context.ModuleName + " (" + context.TypeName + ")" + Environment.NewLine + Environment.NewLine + error.Message;
			if (error.InnerException != null)
				text += Environment.NewLine + error.InnerException.Message;
			// The owner is the context's parent window and the caption is the product name. The
			// call returns the Value of the button that answered.
			return Utilities.MessageBox(context.ParentWindowHandle, text, context.ProductName, ToMessageBoxExButtons(buttons), ToMessageBoxExIcon(icon), MessageBoxExButtons.Noneset);
		}

		/// <summary>
		/// OK and any value not listed become a single Ok button.
		/// </summary>
		private static MessageBoxExButtons ToMessageBoxExButtons(MessageBoxButtons buttons) {
			switch (buttons) {
				case MessageBoxButtons.OKCancel: return MessageBoxExButtons.OkCancel;
				case MessageBoxButtons.AbortRetryIgnore: return MessageBoxExButtons.AbortRetryIgnore;
				case MessageBoxButtons.YesNoCancel: return MessageBoxExButtons.YesNoCancel;
				case MessageBoxButtons.YesNo: return MessageBoxExButtons.YesNo;
				case MessageBoxButtons.RetryCancel: return MessageBoxExButtons.RetryCancel;
				default: return MessageBoxExButtons.Ok;
			}
		}

		/// <summary>
		/// In WinForms, Error and Stop share Hand's value, Warning shares Exclamation's and
		/// Information shares Asterisk's, so they land in these cases too. Only None falls through
		/// to None.
		/// </summary>
		private static MessageBoxExIcon ToMessageBoxExIcon(MessageBoxIcon icon) {
			switch (icon) {
				case MessageBoxIcon.Hand: return MessageBoxExIcon.Hand;
				case MessageBoxIcon.Question: return MessageBoxExIcon.Question;
				case MessageBoxIcon.Exclamation: return MessageBoxExIcon.Exclamation;
				case MessageBoxIcon.Asterisk: return MessageBoxExIcon.Asterisk;
				default: return MessageBoxExIcon.None;
			}
		}
	}
}
