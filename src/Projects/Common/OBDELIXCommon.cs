/*
 * Lists the registry roots by their predefined Windows handle values, the Office host
 * applications as bits, the version slots of the redistributable interop sets and the FTP
 * login and passive modes.
 */
namespace ObroVik.Projects.Common {
	#region enums
	[System.Runtime.InteropServices.ComVisible(false)]
	enum OBDELIXRegistryRootKeys {
		/// <summary>
		/// unchecked keeps the bit pattern, so 0x80000000 is stored as -2147483648.
		/// </summary>
		rrkClassesRoot = unchecked((int)(0x80000000)),
		rrkCurrentUser = unchecked((int)(0x80000001)),
		rrkLocalMachine = unchecked((int)(0x80000002)),
		rrkUsers = unchecked((int)(0x80000003)),
		rrkCurrentConfig = unchecked((int)(0x80000005)),
		rrkDynData = unchecked((int)(0x80000006)),
		rrkPerformanceData = unchecked((int)(0x80000004)),
	}

	/// <summary>
	/// One bit per host in the order that Utilities.IndexOfApp maps onto obdelixOfficeAppNames;
	/// OHA_COMAddin is a bit of its own past the eleven applications.
	/// </summary>
	[System.Flags]
	enum OfficeHostApp {
		OHA_Excel = 0x1,
		OHA_Word = 0x2,
		OHA_Outlook = 0x4,
		OHA_PowerPoint = 0x8,
		OHA_COMAddin = 0x800,
	}

	class RedistLib {
		/// <summary>
		/// The version slots 0 to 4 of the OBDELIXConstants *_PIANames arrays, then the
		/// version-neutral set.
		/// </summary>
		internal enum LibVersion {
			lvOfficeXP = 0,
			lvOffice2003 = 1,
			lvOffice2007 = 2,
			lvOffice2010 = 3,
			lvOffice2013 = 4,
			lvOfficeVersionNetral = 5,
		}
	}
	#endregion
}
namespace ObroVik.Common {
	enum FTP_LOGIN_TYPE {
		ftpAnonimous = 0,
	}

	enum FTP_PASSIVE_MODE {
		ftpPassiveOn = 1,
	}
}
