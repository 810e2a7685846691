/*
 * Lists the registry roots by their predefined Windows handle values and chooses a 32-bit or
 * 64-bit registry view.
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

	enum OBDELIXTargetRegistryHive {
		trh32Bits = 0,
		trh64Bits = 1
	}
	#endregion
}
