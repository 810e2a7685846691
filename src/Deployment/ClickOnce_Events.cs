/*
 * Declares a handler signature for each install and uninstall stage, plus the numeric codes a
 * setup step uses with the installer. Message kinds, button sets, default buttons and icons sit in
 * separate bit ranges, so one message code can be built by OR-ing one value of each.
 */
using System;

namespace ObroVik.Deployment {
	#region delegates

	/// <summary>
	/// ComVisible(false) keeps these handlers out of COM type libraries. Each handler receives the
	/// raising object and an argument type specific to its stage.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public delegate void OBDELIXClickTwiceAfterInstall_EventHandler(object sender, OBDELIXClickTwiceAfterInstallEventArgs e);

	[System.Runtime.InteropServices.ComVisible(false)]
	public delegate void OBDELIXClickTwiceBeforeInstall_EventHandler(object sender, OBDELIXClickTwiceBeforeInstallEventArgs e);

	[System.Runtime.InteropServices.ComVisible(false)]
	public delegate void OBDELIXClickTwiceBeforeUninstall_EventHandler(object sender, OBDELIXClickTwiceBeforeUninstallEventArgs e);

	[System.Runtime.InteropServices.ComVisible(false)]
	public delegate void OBDELIXClickTwiceInitialize_EventHandler(object sender, OBDELIXClickTwiceInitializeEventArgs e);

	[System.Runtime.InteropServices.ComVisible(false)]
	public delegate void OBDELIXClickTwiceInstallUIAction_EventHandler(object sender, OBDELIXClickTwiceInstallUIActionEventArgs e);

	#endregion

	#region enums
	
	/// <summary>
	/// Levels 0 to 5 are exclusive, and the flags 0x20 to 0x100 are ORed on top, e.g. Basic |
	/// ProgressOnly = 3 | 0x40 = 0x43. There is no [Flags], so ToString prints such a mix as 67.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public enum OBDELIXMsiInstallUILevel : uint {
		NoChange = 0,
		Default = 1,
		None = 2,
		Basic = 3,
		Reduced = 4,
		Full = 5,
		EndDialog = 0x80,
		ProgressOnly = 0x40,
		HideCancel = 0x20,
		SourceResOnly = 0x100
	}

	/// <summary>
	/// Each kind fills the top byte. Because FatalExit is 0, test for it by masking: (code &amp;
	/// 0xFF000000) == 0.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public enum OBDELIXMsiInstallMessage : long {
		FatalExit = 0x00000000L,					// premature termination, possibly fatal OOM
		Error = 0x01000000L,						// formatted error message, user may cancel
		Warning = 0x02000000L,					// formatted warning message, user may cancel
		User = 0x03000000L,						// user request message
		Info = 0x04000000L,						// informative message for log
		FilesInUse = 0x05000000L,					// list of files in use that need to be replaced
		ResolveSource = 0x06000000L,				// request to determine a valid source location
		OutOfDiskSpace = 0x07000000L,				// insufficient disk space message
		ActionStart = 0x08000000L,				// start of action: action name & description
		ActionData = 0x09000000L,					// formatted data associated with individual action item
		Progress = 0x0A000000L,					// progress gauge info: units so far, total
		CommonData = 0x0B000000L,					// product info for dialog: language Id, dialog caption
		Initialize = 0x0C000000L,					// sent prior to UI initialization, no string data
		Terminate = 0x0D000000L,					// sent after UI termination, no string data
		ShowDialog = 0x0E000000L,					// sent prior to display or authored dialog or wizard
		RMFilesInUse = 0x19000000L,               // Sent when using RM to indicate the files that are in use
		InstallStart = 0x1A000000L,               // Sent when installer starts
		InstallEnd = 0x1B000000L                  // Sent when installer ends
	}

	[System.Runtime.InteropServices.ComVisible(false)]
	public enum OBDELIXMsiMessageBoxStyles {
		OK = 0,
		OKCancel = 0x00000001,
		AbortRetryIgnore = 0x00000002,
		YesNoCancel = 0x00000003,
		YesNo = 0x00000004,
		RetryCancel = 0x00000005,
	}

	/// <summary>
	/// Combined example: Error | YesNo | DefButton2 | IconQuestion = 0x01000000 + 0x4 + 0x100 +
	/// 0x20 = 0x01000124.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public enum OBDELIXMsiDefaultButtons {
		DefButton1 = 0x00000000,
		DefButton2 = 0x00000100,
		DefButton3 = 0x00000200,
	}

	/// <summary>
	/// Several names share one value, e.g. IconWarning and IconExclamation are both 0x30, so a
	/// value can't be turned back into a single name.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public enum OBDELIXMsiMessageBoxIconTypes {
		IconExclamation = 0x00000030,
		IconWarning = 0x00000030,
		IconInformation = 0x00000040,
		IconAsterisk = 0x00000040,
		IconQuestion = 0x00000020,
		IconStop = 0x00000010,
		IconError = 0x00000010,
		IconHand = 0x00000010,
	}

	/// <summary>
	/// Only OK through No are positive, so a &gt; 0 test separates them from Error and Default.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public enum OBDELIXMsiActionResults {
		Error = -1,
		Default = 0,
		OK = 1,
		Cancel = 2,
		Abort = 3,
		Retry = 4,
		Ignore = 5,
		Yes = 6,
		No = 7,
	}

	#endregion
}
