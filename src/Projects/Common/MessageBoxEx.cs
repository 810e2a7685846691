/*
 * Names dialog outcomes as strings, including a timeout, and gives buttons as bits that combine
 * into sets, plus a plain sequential icon list. MessageBoxEx is one message box of the product:
 * its caption, icons, text and standard buttons, shown in a MessageBoxExForm.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;

namespace ObroVik.Projects.Common {
	internal struct MessageBoxExResult {
		public const string Ok = "OK";
		public const string Cancel = "Cancel";
		public const string Yes = "Yes";
		public const string No = "No";
		public const string Abort = "Abort";
		public const string Retry = "Retry";
		public const string Ignore = "Ignore";
		public const string Timeout = "Timeout";
	}
	/// <summary>
	/// Sets are OR-ed bits, e.g. AbortRetryIgnore is 8|16|32 = 56 and YesNoCancel is 2|4|1 = 7. Ok
	/// is 0, so OkCancel equals Cancel (1).
	/// </summary>
	internal enum MessageBoxExButtons {
		Ok = (int)MessageBoxButtons.OK,
		Cancel = (int)MessageBoxButtons.OKCancel,
		Yes = 2,
		No = 4,
		Abort = 8,
		Retry = 16,
		Ignore = 32,
		AbortRetryIgnore = Abort | Retry | Ignore,
		OkCancel = Ok | Cancel,
		RetryCancel = Retry | Cancel,
		YesNo = Yes | No,
		YesNoCancel = Yes | No | Cancel,
		/// <summary>
		/// No default button asked for: each button set then makes its first button the default.
		/// </summary>
		Noneset = Ok,
	}
	internal enum MessageBoxExIcon {
		None = 0,
		Asterisk = 1,
		Error = 2,
		Exclamation = 3,
		Hand = 4,
		Information = 5,
		Question = 6,
		Stop = 7,
		Warning = 8,
	}

	internal class MessageBoxEx : IDisposable {
		private MessageBoxExForm form = new MessageBoxExForm();

		public string Caption {
			get { return form.Text; }
			set { form.Text = value; }
		}
		public Font Font {
			get { return form.Font; }
			set { form.Font = value; }
		}
		public Icon AppIcon {
			get { return form.Icon; }
			set { form.Icon = value; }
		}
		public bool ShowAppIcon {
			get { return form.ShowIcon; }
			set { form.ShowIcon = value; }
		}
		public FormStartPosition StartPosition {
			get { return form.StartPosition; }
			set { form.StartPosition = value; }
		}
		public MessageBoxExIcon Icon {
			set { form.MessageIcon = value; }
		}
		public string Text {
			get { return form.Message; }
			set { form.Message = value; }
		}
		public MessageBoxExForm NativeForm {
			get { return form; }
		}

		/// <summary>
		/// Adds a standard button, captioned and valued with its MessageBoxExResult string.
		/// </summary>
		public MessageBoxExButton AddButton(MessageBoxExButtons button, bool isDefault) {
			MessageBoxExButton item = new MessageBoxExButton();
			switch (button) {
				case MessageBoxExButtons.Cancel: item.Value = MessageBoxExResult.Cancel; break;
				case MessageBoxExButtons.Yes: item.Value = MessageBoxExResult.Yes; break;
				case MessageBoxExButtons.No: item.Value = MessageBoxExResult.No; break;
				case MessageBoxExButtons.Abort: item.Value = MessageBoxExResult.Abort; break;
				case MessageBoxExButtons.Retry: item.Value = MessageBoxExResult.Retry; break;
				case MessageBoxExButtons.Ignore: item.Value = MessageBoxExResult.Ignore; break;
				default: item.Value = MessageBoxExResult.Ok; break;
			}
			item.Text = item.Value;
			item.IsDefaultButton = isDefault;
			form.AddButton(item);
			return item;
		}

		public string Show(IWin32Window owner) {
			return form.ShowMessage(owner);
		}

		public void Dispose() {
			form.Dispose();
		}
	}
}
