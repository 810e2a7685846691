/*
 * Names dialog outcomes as strings, including a timeout, and gives buttons as bits that combine
 * into sets, plus a plain sequential icon list.
 */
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
		AbortRetryIgnore = 56,
		OkCancel = Ok | Cancel,
		RetryCancel = Retry | Cancel,
		YesNo = Yes | No,
		YesNoCancel = Yes | No | Cancel,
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
}
