using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using ObroVik.Projects.Common;

namespace ObroVik.Deployment
{
	/// <summary>
	/// Represents a delegate that occurs when the downloader loads the ClickTwice module.
	/// </summary>
	[
	System.Runtime.InteropServices.ComVisible(false),
	]
	public delegate void OBDELIXClickTwiceInitialize_EventHandler(object sender, OBDELIXClickTwiceInitializeEventArgs e);
	/// <summary>
	/// Represents a delegate that occurs before the downloader uninstalls the previous version of the software if it is installed.
	/// </summary>
	[
	System.Runtime.InteropServices.ComVisible(false),
	]
	public delegate void OBDELIXClickTwiceBeforeUninstall_EventHandler(object sender, OBDELIXClickTwiceBeforeUninstallEventArgs e);
	/// <summary>
	/// Represents a delegate that occurs before the downloader installs the software.
	/// </summary>
	[
	System.Runtime.InteropServices.ComVisible(false),
	]
	public delegate void OBDELIXClickTwiceBeforeInstall_EventHandler(object sender, OBDELIXClickTwiceBeforeInstallEventArgs e);
	/// <summary>
	/// Represents a delegate that occurs after the downloader installed the software.
	/// </summary>
	[
	System.Runtime.InteropServices.ComVisible(false),
	]
	public delegate void OBDELIXClickTwiceAfterInstall_EventHandler(object sender, OBDELIXClickTwiceAfterInstallEventArgs e);
	/// <summary>
	/// Represents a delegate that occurs when MSI calls an external user-interface (UI) handler.
	/// </summary>
	[
	System.Runtime.InteropServices.ComVisible(false),
	System.Serializable,
	Localizable(true),
	]
	public delegate void OBDELIXClickTwiceInstallUIAction_EventHandler(object sender, OBDELIXClickTwiceInstallUIActionEventArgs e);

	/// <summary>
	/// Represents the available user interface (UI) levels for Windows Installer. 
	/// </summary>
	public enum OBDELIXMsiInstallUILevel
	{
		Unchanged = 0,
		None = 2,
		Basic = 3,
		Reduced = 4,
		Full = 5,
		EndDialog = 0x80,
		ProgressOnly = 0x40,
		HideCancel = 0x20,
		SourceResOnly = 0x100,
		Default = 1
	}
	/// <summary>
	/// Represents the conditions that cause a function to return control to the external user-interface handler. 
	/// </summary>
	[Flags]
	public enum OBDELIXMsiInstallMessage
	{
		FatalExit = 0x00000000,
		Error = 0x01000000,
		Warning = 0x02000000,
		[Obsolete("This is a legacy value and is not used by the Installer. ", false)]
		User = 0x03000000,
		Info = 0x04000000,
		FilesInUse = 0x05000000,
		ResolveSource = 0x06000000,
		OutOfDiskSpace = 0x07000000,
		ActionStart = 0x08000000,
		ActionData = 0x09000000,
		Progress = 0x0A000000,
		CommonData = 0x0B000000,
		Initialize = 0x0C000000,
		Terminate = 0x0D000000,
		ShowDialog = 0x0E000000,
		ButtonPrefix = 0x80,
		IconPrefix = 0x40
	}
	/// <summary>
	/// Represents the defined MessageBox styles. 
	/// </summary>
	[Flags]
	public enum OBDELIXMsiMessageBoxStyles
	{
		OK = 0x00000000,
		OkCancel = 0x00000001,
		AbortRetryIgnore = 0x00000002,
		YesNoCancel = 0x00000003,
		YesNo = 0x00000004,
		RetryCancel = 0x00000005,
		CancelRetryContinue = 0x00000006,
		ErrorIcon = 0x00000010,
		WarningIcon = 0x00000030,
		WarningIconMessage = 0x00000030,
		InfoIcon = 0x00000040,
		InfoIconQuestion = 0x00000020,
		DefaultButton2 = 0x00000100,
		DefaultButton3 = 0x00000200,
		DefaultButton4 = 0x00000300,
		ModelessMessage = 0x00004000,
		SetForeground = 0x00010000,
		DefaultDesktopOnly = 0x00020000,
		Topmost = 0x00040000,
		Right = 0x00080000,
		RightToLeftReading = 0x00100000
	}
	/// <summary>
	/// Represents the appropriate icon.
	/// </summary>
	public enum OBDELIXMsiMessageBoxIconTypes
	{
		Ignore = -1,
		None = 0x0,
		Error = 0x1,
		Warning = 0x2,
		Information = 0x3
	}
	/// <summary>
	/// Represents the default scenario button.
	/// </summary>
	public enum OBDELIXMsiDefaultButtons
	{
		Unchanged = -1,
		None = 0,
		OK = 1,
		Cancel = 2,
		Abort = 3,
		Retry = 4,
		Ignore = 5,
		Yes = 6,
		No = 7,
		Try = 10,
		Continue = 11
	}
	/// <summary>
	/// Represents the available results.
	/// </summary>
	[Flags]
	public enum OBDELIXMsiActionResults
	{
		Ignore = 0,
		OK = 1,
		Cancel = 2,
		Abort = 3,
		Retry = 4,
		Yes = 6,
		No = 7
	}
}

namespace ObroVik.Deployment
{
	/// <summary>
	/// Represents the OBDELIX ClickTwice Module component.
	/// </summary>
	/// <remarks>You can use this component to get control and provide additional data about a ClickTwice deployment action.</remarks>
	[
	System.Serializable,
	ComVisible(false),
	Localizable(true),
	]
	public class OBDELIXClickTwiceModule : System.ComponentModel.Component, IApplicationContext, IWin32Window
	{
		#region Init
		/// <summary>
		/// Initializes new instance of the OBDELIXClickTwiceModule class. 
		/// </summary>
		public OBDELIXClickTwiceModule() : base()
		{
		}
		/// <summary>
		/// Initializes new instance of the OBDELIXClickTwiceModule class with the specified handle of the owner window.
		/// </summary>
		/// <param name="parentWindowHandle">The handle of the window to be the owner.</param>
		public OBDELIXClickTwiceModule(IntPtr parentWindowHandle) : base()
		{
			this.parentWindow = parentWindowHandle;
		}
		#endregion

		#region Public events
		/// <summary>
		/// Occurs when the downloader loads the ClickTwice module.
		/// </summary>
		[Description("Occurs when the downloader loads the ClickTwice module.")]
		public event OBDELIXClickTwiceInitialize_EventHandler OnInitialize;
		/// <summary>
		/// Occurs before the downloader uninstalls the previous version of the software if it is installed.
		/// </summary>
		[Description("Occurs before the downloader uninstalls the previous version of the software if it is installed.")]
		public event OBDELIXClickTwiceBeforeUninstall_EventHandler OnBeforeUninstall;
		/// <summary>
		/// Occurs before the downloader installs the software.
		/// </summary>
		[Description("Occurs before the downloader installs the software.")]
		public event OBDELIXClickTwiceBeforeInstall_EventHandler OnBeforeInstall;
		/// <summary>
		/// Occurs after the downloader installed the software.
		/// </summary>
		[Description("Occurs after the downloader installed the software.")]
		public event OBDELIXClickTwiceAfterInstall_EventHandler OnAfterInstall;
		/// <summary>
		/// Occurs when MSI calls an external user-interface (UI) handler.
		/// </summary>
		[Description("Occurs when MSI calls an external user-interface (UI) handler.")]
		public event OBDELIXClickTwiceInstallUIAction_EventHandler OnInstallUIAction;
		#endregion

		#region Props
		/// <summary>
		/// Retrieves or sets the Name of the ClickTwice module.
		/// </summary>
		[Browsable(true)]
		[Localizable(true)]
		[Description("The name of the ClickTwice module.")]
		public string ModuleName
		{
			get {return this.moduleName;}
			set {this.moduleName = value;}
		}
		/// <summary>
		/// Returns the handle of the downloader window.
		/// </summary>
		[Browsable(false)]
		[Description("Returns the handle of the downloader window.")]
		public System.IntPtr Handle 
		{
			get {return this.parentWindow;}
		}

		#endregion

		#region IApplicationContext members
		string IApplicationContext.ProductName
		{
			get
			{
				string retVal = string.Empty;
				object[] attrs = this.GetType().Assembly.GetCustomAttributes(true);
				if(attrs.Length > 0)
				{
					foreach(System.Attribute attr in attrs)
					{
						if(attr is System.Reflection.AssemblyProductAttribute)
						{
							string val = (attr as System.Reflection.AssemblyProductAttribute).Product;
							if(string.IsNullOrEmpty(val))
								break;
							retVal = val;
							break;
						}
					}
				}
				return retVal;
			}
		}
		string IApplicationContext.ModuleName
		{
			get {return this.moduleName;}
		}
		string IApplicationContext.TypeName
		{
			get {return this.GetType().FullName;}
		}
		System.Windows.Forms.IWin32Window IApplicationContext.ParentWindowHandle
		{
			get {return this;}
		}
		#endregion

		#region COM-visible methods
		public void DoInitialize(string installerDirectory, string productName, string productCode, string installationUrl, string version, int languageID, string privileges, object[] values)
		{
			if(OnInitialize != null)
			{
				
				bool cancel = (bool)values[0];

				try
				{
					OBDELIXClickTwiceInitializeEventArgs e = new OBDELIXClickTwiceInitializeEventArgs(installerDirectory,
						productName, productCode, installationUrl, version, languageID, privileges, cancel);
					this.OnInitialize(this, e);
					values[0] = e.Cancel;
				}
				catch(System.Exception ex)
				{
					OBDELIXExceptionManager.ShowDialog(this, OBDELIXExternalException.Wrap(ex), MessageBoxButtons.OK, MessageBoxIcon.Hand, OBDELIXExceptionManager.UserErrorDefaultButton.Default);
				}
			}
		}
		public void DoBeforeUninstall(string productCode, string installLocation, object[] values)
		{
			if(OnBeforeUninstall != null)
			{
				string arguments = (string)values[0];
				uint uiLevel = (uint)values[1];
				bool cancel = (bool)values[2];
				try
				{
					OBDELIXClickTwiceBeforeUninstallEventArgs e = new OBDELIXClickTwiceBeforeUninstallEventArgs(productCode, installLocation, 
						arguments, uiLevel, cancel);
					this.OnBeforeUninstall(this, e);
					values[0] = e.MSIArguments;
					values[1] = e.MSIUILevel;
					values[2] = e.Cancel;
				}
				catch(System.Exception ex)
				{
					OBDELIXExceptionManager.ShowDialog(this, OBDELIXExternalException.Wrap(ex), MessageBoxButtons.OK, MessageBoxIcon.Hand, OBDELIXExceptionManager.UserErrorDefaultButton.Default);
				}
			}
		}

		public void DoBeforeInstall(object[] values)
		{
			if(OnBeforeInstall != null)
			{
				string arguments = (string)values[0];
				uint uiLevel = (uint)values[1];
				bool cancel = (bool)values[2];
				try
				{
					OBDELIXClickTwiceBeforeInstallEventArgs e = new OBDELIXClickTwiceBeforeInstallEventArgs(arguments, uiLevel, cancel);
					this.OnBeforeInstall(this, e);
					values[0] = e.MSIArguments;
					values[1] = e.MSIUILevel;
					values[2] = e.Cancel;
				}
				catch(System.Exception ex)
				{
					OBDELIXExceptionManager.ShowDialog(this, OBDELIXExternalException.Wrap(ex), MessageBoxButtons.OK, MessageBoxIcon.Hand, OBDELIXExceptionManager.UserErrorDefaultButton.Default);
				}
			}
		}

		public void DoAfterInstall(string installLocation)
		{
			if(OnAfterInstall != null)
			{
				try
				{
					OBDELIXClickTwiceAfterInstallEventArgs e = new OBDELIXClickTwiceAfterInstallEventArgs(installLocation);
					this.OnAfterInstall(this, e);
				}
				catch(System.Exception ex)
				{
					OBDELIXExceptionManager.ShowDialog(this, OBDELIXExternalException.Wrap(ex), MessageBoxButtons.OK, MessageBoxIcon.Hand, OBDELIXExceptionManager.UserErrorDefaultButton.Default);
				}
			}
		}
		public void DoInstallUIAction(long productHandle, long message, long hRecord, byte style, byte iconType, byte defaultButton, object[] values)
		{
			if(OnInstallUIAction != null)
			{
				int result = (int)values[0];
				try
				{
					OBDELIXClickTwiceInstallUIActionEventArgs e = new OBDELIXClickTwiceInstallUIActionEventArgs(new IntPtr(productHandle), message,
							new IntPtr(hRecord), style, iconType, defaultButton, result);
					this.OnInstallUIAction(this, e);
					values[0] = e.Result;
				}
				catch(System.Exception ex)
				{
					OBDELIXExceptionManager.ShowDialog(this, OBDELIXExternalException.Wrap(ex), MessageBoxButtons.OK, MessageBoxIcon.Hand, OBDELIXExceptionManager.UserErrorDefaultButton.Default);
				}
			}
		}
		#endregion

		#region Private area
		private string moduleName = string.Empty;
		private System.IntPtr parentWindow = System.IntPtr.Zero;
		#endregion
	}

	/// <summary>
	/// Represents the arguments of the OnInitialize event
	/// </summary>
	[
	System.Runtime.InteropServices.ComVisible(false),
	]
	public class OBDELIXClickTwiceInitializeEventArgs : System.EventArgs
	{
		private string installerDirectory;
		private string productName;
		private string productCode;
		private string installationUrl;
		private string version;
		private int languageID;
		private string privileges;
		private bool cancel;
		internal OBDELIXClickTwiceInitializeEventArgs(string installerDirectory, string productName, string productCode, string installationUrl, 
										string version, int languageID, string privileges, bool cancel) : base()
		{
			this.installerDirectory = installerDirectory;
			this.productName = productName;
			this.productCode = productCode;
			this.installationUrl = installationUrl;
			this.version = version;
			this.languageID = languageID;
			this.privileges = privileges;
			this.cancel = cancel;
		}

		public string SourceLocation
		{
			get {return installerDirectory;}
		}
		public string ProductName
		{
			get {return productName;}
		}
		public string ProductCode
		{
			get {return productCode;}
		}
		public string InstallationUrl
		{
			get {return installationUrl;}
		}
		public string Version
		{
			get {return version;}
		}
		public int LanguageID
		{
			get {return languageID;}
		}
		public string Privileges
		{
			get {return privileges;}
		}
		public bool Cancel
		{
			get {return cancel;}
			set {cancel = value;}
		}
	}
	/// <summary>
	/// Represents the arguments of the OnBeforeUninstall event
	/// </summary>
	[
	System.Runtime.InteropServices.ComVisible(false),
	]
	public class OBDELIXClickTwiceBeforeUninstallEventArgs : System.EventArgs
	{
		private string productCode;
		private string installLocation;
		private string arguments;
		private OBDELIXMsiInstallUILevel uiLevel;
		private bool cancel;
		internal OBDELIXClickTwiceBeforeUninstallEventArgs(string productCode, string installLocation,
						string arguments, uint uiLevel, bool cancel) : base()
		{
			this.productCode = productCode;
			this.installLocation = installLocation;
			this.arguments = arguments;
			this.uiLevel = (OBDELIXMsiInstallUILevel)uiLevel;
			this.cancel = cancel;
		}

		public string ProductCode
		{
			get {return productCode;}
		}
		public string InstallLocation
		{
			get {return installLocation;}
		}
		public string MSIArguments
		{
			get {return arguments;}
			set {arguments = value;}
		}
		public OBDELIXMsiInstallUILevel MSIUILevel
		{
			get {return uiLevel;}
			set {uiLevel = value;}
		}
		public bool Cancel
		{
			get {return cancel;}
			set {cancel = value;}
		}
	}
	/// <summary>
	/// Represents the arguments of the OnBeforeInstall event
	/// </summary>
	[
	System.Runtime.InteropServices.ComVisible(false),
	]
	public class OBDELIXClickTwiceBeforeInstallEventArgs : System.EventArgs
	{
		private string arguments;
		private OBDELIXMsiInstallUILevel uiLevel;
		private bool cancel;
		internal OBDELIXClickTwiceBeforeInstallEventArgs(string arguments, uint uiLevel, bool cancel) : base()
		{
			this.arguments = arguments;
			this.uiLevel = (OBDELIXMsiInstallUILevel)uiLevel;
			this.cancel = cancel;
		}

		public string MSIArguments
		{
			get {return arguments;}
			set {arguments = value;}
		}
		public OBDELIXMsiInstallUILevel MSIUILevel
		{
			get {return uiLevel;}
			set {uiLevel = value;}
		}
		public bool Cancel
		{
			get {return cancel;}
			set {cancel = value;}
		}
	}
	/// <summary>
	/// Represents the arguments of the OnAfterInstall event
	/// </summary>
	[
	System.Runtime.InteropServices.ComVisible(false),
	]
	public class OBDELIXClickTwiceAfterInstallEventArgs : System.EventArgs
	{
		private string installLocation;
		internal OBDELIXClickTwiceAfterInstallEventArgs(string installLocation) : base()
		{
			this.installLocation = installLocation;
		}

		public string InstallLocation
		{
			get {return installLocation;}
		}
	}
	/// <summary>
	/// Represents the arguments of the OnInstallUIAction event
	/// </summary>
	[
	System.Runtime.InteropServices.ComVisible(false),
	]
	public class OBDELIXClickTwiceInstallUIActionEventArgs : System.EventArgs
	{
		private IntPtr productHandle;
		private long message;
		private IntPtr hRecord;
		private byte style;
		private byte iconType;
		private byte defaultButton;
		private int result;
		internal OBDELIXClickTwiceInstallUIActionEventArgs(IntPtr productHandle, long message, IntPtr hRecord,
						byte style, byte iconType, byte defaultButton, int result) : base()
		{
			this.productHandle = productHandle;
			this.message = message;
			this.hRecord = hRecord;
			this.style = style;
			this.iconType = iconType;
			this.defaultButton = defaultButton;
			this.result = result;
		}

		public IntPtr ApplicationContext
		{
			get {return productHandle;}
		}
		public OBDELIXMsiInstallMessage Message
		{
			get { return (OBDELIXMsiInstallMessage)message; }
		}
		public IntPtr RecordHandle
		{
			get {return hRecord;}
		}
		public OBDELIXMsiMessageBoxStyles MessageBoxStyle
		{
			get {return (OBDELIXMsiMessageBoxStyles)style;}
		}
		public OBDELIXMsiMessageBoxIconTypes MessageBoxIconType
		{
			get {return (OBDELIXMsiMessageBoxIconTypes)iconType;}
		}
		public OBDELIXMsiDefaultButtons DefaultButton
		{
			get {return (OBDELIXMsiDefaultButtons)defaultButton;}
		}
		public OBDELIXMsiActionResults Result
		{
			get {return (OBDELIXMsiActionResults)result;}
			set {result = (int)value;}
		}
	}
}
