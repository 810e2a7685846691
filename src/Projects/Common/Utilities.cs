/*
 * Collects helpers used by tooling and deployment code: COM registration of an assembly's types
 * under a chosen registry view, interop assembly gathering, Visual Studio and Office discovery
 * through the registry, update checks driven by adxloader.dll.manifest and a version_info.xml
 * file, process launching, message boxes and FTP calls. The COM path runs RegisterAssembly or
 * UnregisterAssembly, which filter the exported types and call RegisterType or UnregisterType for
 * each. Those set the shared rootKey field that RegisterManagedType, UnregisterManagedType and
 * CallUserDefinedRegistrationMethod then write under, and dispose it afterwards. Assembly
 * inspection runs in a second AppDomain through a proxy of this class, and failures come back as
 * Exception values that the static entry points rethrow.
 */
using System;
using System.Net;
using System.IO;
using System.Text;
using System.Drawing;
using System.Xml;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using System.Security.Policy;
using System.Security.Cryptography;
using System.Collections;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Security.Principal;

using ObroVik.Projects;
using System.Diagnostics;
using System.Globalization;
using System.Net.Cache;

namespace ObroVik.Projects.Common
{
	#region internal class Utilities
	/// <summary>
	/// Deriving from MarshalByRefObject lets ExamineAssembly and CollectAssemblyPublicTypes create
	/// an instance inside a separate AppDomain and call GetAssemblyInfo or GetAssemblyPublicClasses
	/// through a proxy, so the inspected assembly is loaded only in that domain; the static helpers
	/// need no instance at all.
	/// </summary>
	internal class Utilities : MarshalByRefObject, IDisposable
	{
		/// <summary>
		/// Parsed from strManagedCategoryGuid; C# allows the constant to be declared after this
		/// field because constants are resolved at compile time, not in field-initialiser order.
		/// </summary>
		private readonly Guid	s_ManagedCategoryGuid = new Guid(strManagedCategoryGuid);
		
		//--- For registration: ---

		private const string	strComponentCategorySubKey    = "Component Categories";
		/// <summary>
		/// Prefixed to the full type name that RegisterManagedType writes as the default value of
		/// both the ProgID key and the CLSID key, so both keys always carry the same text.
		/// </summary>
		private const string	strDocStringPrefix            = "";
		/// <summary>
		/// Stored by EnsureManagedCategoryExists under the value name "0" of the managed category
		/// key inside Component Categories.
		/// </summary>
		private const string	strManagedCategoryDescription = ".NET Category";
		/// <summary>
		/// Used twice with the same text: as the subkey name under Component Categories and as the
		/// subkey under each registered CLSID's Implemented Categories, so the per-class entry and
		/// the category definition line up.
		/// </summary>
		private const string	strManagedCategoryGuid        = "{62C8FE65-4EBB-45e7-B440-6E39B2CDBF29}";
		/// <summary>
		/// Written as the ThreadingModel value of every InprocServer32 key that RegisterManagedType
		/// creates; the version subkey does not repeat it.
		/// </summary>
		private const string	strManagedTypeThreadingModel  = "Both";
		/// <summary>
		/// Becomes the default value of InprocServer32 for each managed type, so COM loads the
		/// runtime shim, which then reads the Class, Assembly, RuntimeVersion and CodeBase values
		/// stored beside it.
		/// </summary>
		private const string	strMsCorEEFileName            = "mscoree.dll";
		private const string	strRecordRootName             = "Record";

		#region Private members
		/// <summary>
		/// Token access-right bits; CreateProcessAsUser(string) requests ASSIGN_PRIMARY, DUPLICATE,
		/// QUERY and ADJUST_DEFAULT together, which is 0x1 | 0x2 | 0x8 | 0x80 = 0x8B.
		/// </summary>
		private const int STANDARD_RIGHTS_REQUIRED		= 0x000F0000;
		private const uint TOKEN_ASSIGN_PRIMARY			= (0x0001);
		private const uint TOKEN_DUPLICATE				= (0x0002);
		private const uint TOKEN_IMPERSONATE			= (0x0004);
		private const uint TOKEN_QUERY					= (0x0008);
		private const uint TOKEN_QUERY_SOURCE			= (0x0010);
		private const uint TOKEN_ADJUST_PRIVILEGES		= (0x0020);
		private const uint TOKEN_ADJUST_GROUPS			= (0x0040);
		private const uint TOKEN_ADJUST_DEFAULT			= (0x0080);
		private const uint TOKEN_ADJUST_SESSIONID		= (0x0100);
		/// <summary>
		/// The eight token bits listed here add up to 0xFF, so together with the 0xF0000 standard
		/// rights this is 0x000F00FF; the next constant adds 0x100 for 0x000F01FF.
		/// </summary>
		private const uint TOKEN_ALL_ACCESS_P			= (STANDARD_RIGHTS_REQUIRED |
														TOKEN_ASSIGN_PRIMARY      |
														TOKEN_DUPLICATE           |
														TOKEN_IMPERSONATE         |
														TOKEN_QUERY               |
														TOKEN_QUERY_SOURCE        |
														TOKEN_ADJUST_PRIVILEGES   |
														TOKEN_ADJUST_GROUPS       |
														TOKEN_ADJUST_DEFAULT);
		private const uint TOKEN_ALL_ACCESS			= (TOKEN_ALL_ACCESS_P |
														TOKEN_ADJUST_SESSIONID);
		/// <summary>
		/// Tag name of the manifest element read by IsNetworkDeployed, GetProductCode and
		/// GetInstallationUrl; each of them uses only the first element with this name.
		/// </summary>
		private static readonly string installerAttributeName = "msi";
		/// <summary>
		/// Marks that Dispose has run; Dispose sets it only the first time it is called.
		/// </summary>
		private bool disposed;
		/// <summary>
		/// Registry root shared between RegisterType or UnregisterType and the private helpers they
		/// call. It is assigned at the start of each of those calls and disposed in their finally
		/// blocks, so RegisterManagedType, UnregisterManagedType, EnsureManagedCategoryExists and
		/// CallUserDefinedRegistrationMethod may only run inside them.
		/// </summary>
		private OBDELIXRegistryKey rootKey;
		#endregion

		#region Win32 API (MsiGetProductInfo return codes)
		/// <summary>
		/// Return codes of the MSI functions declared below. NoError and Success share the value 0,
		/// so either name compares equal to a successful call; the enum is based on uint so the
		/// HRESULT-style E_Fail value fits.
		/// </summary>
		internal enum MsiError : uint
		{
			NoError = 0,
			Success = 0,
			FileNotFound = 2,
			AccessDenied = 5,
			InvalidHandle = 6,
			NotEnoughMemory = 8,
			InvalidData = 13,
			OutOfMemory = 14,
			InvalidParameter = 87,
			OpenFailed = 110,
			DiskFull = 112,
			CallNotImplemented = 120,
			BadPathName = 161,
			NoData = 232,
			MoreData = 234,
			NoMoreItems = 259,
			Directory = 267,
			FileInvalid = 1006,
			AppHelpBlock = 1259,
			InstallServiceFailure = 1601,
			InstallUserExit = 1602,
			InstallFailure = 1603,
			InstallSuspend = 1604,
			UnknownProduct = 1605,
			UnknownFeature = 1606,
			UnknownComponent = 1607,
			UnknownProperty = 1608,
			InvalidHandleState = 1609,
			BadConfiguration = 1610,
			IndexAbsent = 1611,
			InstallSourceAbsent = 1612,
			InstallPackageVersion = 1613,
			ProductUninstalled = 1614,
			BadQuerySyntax = 1615,
			InvalidField = 1616,
			InstallAlreadyRunning = 1618,
			InstallPackageOpenFailed = 1619,
			InstallPackageInvalid = 1620,
			InstallUIFailure = 1621,
			InstallLogFailure = 1622,
			InstallLanguageUnsupported = 1623,
			InstallTransformFailure = 1624,
			InstallPackageRejected = 1625,
			FunctionNotCalled = 1626,
			FunctionFailed = 1627,
			InvalidTable = 1628,
			DatatypeMismatch = 1629,
			UnsupportedType = 1630,
			CreateFailed = 1631,
			InstallTempUnwritable = 1632,
			InstallPlatformUnsupported = 1633,
			InstallNotUsed = 1634,
			PatchPackageOpenFailed = 1635,
			PatchPackageInvalid = 1636,
			PatchPackageUnsupported = 1637,
			ProductVersion = 1638,
			InvalidCommandLine = 1639,
			InstallRemoteDisallowed = 1640,
			SuccessRebootInitiated = 1641,
			PatchTargetNotFound = 1642,
			InstallTransformRejected = 1643,
			InstallRemoteProhibited = 1644,
			InvalidDataType = 1804,
			BadUserName = 2202,
			SucessRebootRequired = 3010,
			E_Fail = 0x80004005,
		}

		/// <summary>
		/// Only the All value is declared; IsUpdatable passes it to MsiEnumProductsEx so the lookup
		/// is not limited to a single installation context.
		/// </summary>
		internal enum MsiInstallContext : uint
		{
			All = 7,
		}
		#endregion

		#region StrongNameSignatureGeneration
		/// <summary>
		/// Strong-name entry points exported by mscoree.dll; ExtractPublicKeyToken uses
		/// StrongNameTokenFromPublicKey and StrongNameFreeBuffer from this group.
		/// </summary>
		[DllImport("mscoree.dll", CharSet=CharSet.Auto)]
		private static extern bool StrongNameSignatureGeneration(
			[MarshalAs(UnmanagedType.LPWStr)]string  assemblyPath,
			[MarshalAs(UnmanagedType.LPWStr)]string     keyContainer,
			ref		IntPtr	pbKeyBlob,
					int		cbKeyBlob,
			ref		IntPtr	ppbSignatureBlob,
			ref		int		pcbSignatureBlob
			);

		/// <summary>
		/// The runtime allocates the token buffer itself and returns it through ppbStrongNameToken
		/// with its length in pcbStrongNameToken, so ExtractPublicKeyToken releases it with
		/// StrongNameFreeBuffer rather than Marshal.FreeHGlobal.
		/// </summary>
		[DllImport("mscoree.dll", CharSet=CharSet.Auto)]
		private static extern bool StrongNameTokenFromPublicKey(
					IntPtr	pbPublicKeyBlob,
					int		cbPublicKeyBlob,
			ref		IntPtr	ppbStrongNameToken,
			ref		int		pcbStrongNameToken
			);

		[DllImport("mscoree.dll", CharSet=CharSet.Auto)]
		private static extern bool StrongNameFreeBuffer(
			IntPtr	pbMemory
			);
		#endregion

		#region Win32 API 
		/// <summary>
		/// Used by GetInstalledExcelVersions to read the executable kind of excel.exe; a false
		/// return leaves the caller's 32-bit default in place.
		/// </summary>
		[DllImport("Kernel32.dll", CharSet=CharSet.Auto)]
		private static extern bool GetBinaryType(
			[MarshalAs(UnmanagedType.LPWStr)]string  applicationName,
			ref uint binaryType
			);
		#endregion

		#region GetFileVersionInfo
		/// <summary>
		/// ANSI entry point, so the file name is marshalled as LPStr; GetFileVersion calls this
		/// first to size the buffer that GetFileVersionInfo then fills.
		/// </summary>
		[DllImport("version.dll", CharSet=CharSet.Ansi)]
		private static extern uint GetFileVersionInfoSize(
			[MarshalAs(UnmanagedType.LPStr)]string  lptstrFilename,
			out uint lpdwHandle
			);

		[DllImport("version.dll", CharSet=CharSet.Ansi)]
		private static extern bool GetFileVersionInfo(
			[MarshalAs(UnmanagedType.LPStr)]string  lptstrFilename,
			uint dwHandle,
			uint dwLen,
			IntPtr lpData
			);

		/// <summary>
		/// lplpBuffer receives a pointer into the block passed as pBlock, so anything read through
		/// it is valid only while GetFileVersion still holds that block.
		/// </summary>
		[DllImport("version.dll", CharSet=CharSet.Auto)]
		private static extern bool VerQueryValue(
			IntPtr pBlock,
			[MarshalAs(UnmanagedType.LPWStr)]string lpSubBlock,
			out IntPtr lplpBuffer,
			out uint puLen
			);
		#endregion

		#region MsiAPI
		/// <summary>
		/// valueSize is in and out: IsProductInstalled passes the buffer capacity in characters and
		/// the call writes back the length of the value.
		/// </summary>
		[DllImport("msi.dll", CharSet=CharSet.Auto)]
		private static extern MsiError MsiGetProductInfo(
			string product,
			string property,
			System.Text.StringBuilder value,
			ref uint valueSize);

		/// <summary>
		/// Called by IsUpdatable with null output buffers, index 0 and a zero SID length, so only
		/// the return code is used to tell whether MSI knows the product code.
		/// </summary>
		[DllImport("msi.dll", CharSet = CharSet.Auto)]
		private static extern MsiError MsiEnumProductsEx(
			string szProductCode,
			string szUserSid, // e.g. "S-1-1-0" means "Everyone"
			uint dwContext, // e.g. MSIINSTALLCONTEXT_MACHINE = 4
			uint dwIndex,
			IntPtr szInstalledProductCode,
			IntPtr pdwInstalledContext,
			string szSid,
			ref uint pcchSid);
		#endregion

		#region IBindStatusCallback [UIManager.cs]
		/// <summary>
		/// COM callback interface accepted by URLDownloadToCacheFile; each member keeps its HRESULT
		/// through PreserveSig. The callers in this class pass null for it, so no implementation
		/// exists here.
		/// </summary>
		[ComImport, Guid("79EAC9C1-BAF9-11CE-8C82-00AA004BA90B"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
		private interface IBindStatusCallback
		{
			[PreserveSig]
			int OnStartBinding([In] uint dwReserved, [In] IntPtr pib);
			[PreserveSig]
			int GetPriority(out int pnPriority);
			[PreserveSig]
			int OnLowResource([In] uint reserved);
			[PreserveSig]
			int OnProgress([In] uint ulProgress, [In] uint ulProgressMax, [In] uint ulStatusCode, [In, MarshalAs(UnmanagedType.LPWStr)] String szStatusText);
			[PreserveSig]
			int OnStopBinding([In] int hresult, [In, MarshalAs(UnmanagedType.LPWStr)] String szError);
			[PreserveSig]
			int GetBindInfo(out uint grfBINDF, out IntPtr pbindinfo);
			[PreserveSig]
			int OnDataAvailable([In] uint grfBSCF, [In] uint dwSize, [In] IntPtr pformatetc, [In] IntPtr pstgmed);
			[PreserveSig]
			int OnObjectAvailable([In] ref Guid riid, [In] IntPtr punk);
		}
		#endregion

		#region URLDownloadToCacheFile [UIManager.cs]
		/// <summary>
		/// Downloads szURL into the internet cache and writes the local cache file path into
		/// szFileName, whose capacity is given in cchFileName. It returns 0 on success and an
		/// HRESULT otherwise, which CheckForUpdates and LaunchUpdates turn into a Win32Exception.
		/// </summary>
		[DllImport("Urlmon.dll", CharSet = CharSet.Auto, SetLastError = true)]
		private static extern int URLDownloadToCacheFile([MarshalAs(UnmanagedType.IUnknown)] object lpUnkcaller,
			[MarshalAs(UnmanagedType.LPWStr)] string szURL, StringBuilder szFileName, uint cchFileName, uint dwReserved,
			[In, MarshalAs(UnmanagedType.Interface)] IBindStatusCallback pBSC);
		#endregion

		#region Win32 API (CreateProcessAsUser)
		/// HANDLE GetCurrentProcess(VOID);
		[DllImport("kernel32.dll")]
		static extern IntPtr GetCurrentProcess();

		/// BOOL OpenProcessToken(
		///	IN  HANDLE	ProcessHandle,
		/// IN  DWORD	DesiredAccess,
		/// OUT PHANDLE TokenHandle )
		[DllImport("Advapi32.dll", SetLastError = true)]
		static extern bool OpenProcessToken(	IntPtr	processHandle,
												uint	desiredAccess,
										out IntPtr	tokenHandle);

		/// BOOL DuplicateTokenEx(
		///	IN  HANDLE							hExistingToken,
		/// IN  DWORD							dwDesiredAccess,
		/// IN  LPSECURITY_ATTRIBUTES			lpTokenAttributes,
		/// IN  SECURITY_IMPERSONATION_LEVEL	ImpersonationLevel,
		/// IN  TOKEN_TYPE						TokenType,
		/// OUT PHANDLE							phNewToken );
		[DllImport("Advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
		static extern bool DuplicateTokenEx(IntPtr		hExistingToken,
											uint		dwDesiredAccess,
											IntPtr		lpTokenAttributes,
											uint		impersonationLevel,
											uint		tokenType,
									ref IntPtr			phNewToken);

		/// BOOL CreateProcessAsUser(
		///	IN		HANDLE					hToken,
		///	IN		LPCTSTR					lpApplicationName,
		///	IN OUT	LPTSTR					lpCommandLine,
		///	IN		LPSECURITY_ATTRIBUTES	lpProcessAttributes,
		///	IN		LPSECURITY_ATTRIBUTES	lpThreadAttributes,
		///	IN		BOOL					bInheritHandles,
		///	IN		DWORD					dwCreationFlags,
		///	IN		LPVOID					lpEnvironment,
		///	IN		LPCTSTR					lpCurrentDirectory,
		///	IN		LPSTARTUPINFO			lpStartupInfo,
		///	OUT		LPPROCESS_INFORMATION	lpProcessInformation)
		[DllImport("Advapi32.dll", CharSet = CharSet.Auto)]
		static extern bool CreateProcessAsUser(		IntPtr	hToken,
			[MarshalAs(UnmanagedType.LPTStr)]string	lpApplicationName,
			[MarshalAs(UnmanagedType.LPTStr)]string	lpCommandLine,
											IntPtr	lpProcessAttributes,
											IntPtr	lpThreadAttributes,
											bool	bInheritHandles,
											uint	dwCreationFlags,
											IntPtr	lpEnvironment,
			[MarshalAs(UnmanagedType.LPTStr)]string	lpCurrentDirectory,
											IntPtr	lpStartupInfo,
											IntPtr	lpProcessInformation);

		/// <summary>
		/// Overload that takes the structures by reference; CreateProcessAsUser(string) uses it so
		/// the returned process and thread handles can be read from PROCESS_INFORMATION and closed
		/// afterwards.
		/// </summary>
		[DllImport("Advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
		static extern bool CreateProcessAsUser(			IntPtr	hToken,
			[MarshalAs(UnmanagedType.LPTStr)]string		lpApplicationName,
			[MarshalAs(UnmanagedType.LPTStr)]string		lpCommandLine,
													IntPtr	lpProcessAttributes,
													IntPtr	lpThreadAttributes,
													bool	bInheritHandles,
													uint	dwCreationFlags,
													IntPtr	lpEnvironment,
			[MarshalAs(UnmanagedType.LPTStr)]string		lpCurrentDirectory,
										ref STARTUPINFO	lpStartupInfo,
										ref PROCESS_INFORMATION	lpProcessInformation);

		/// BOOL ConvertStringSidToSid(
		///	__in LPCTSTR StringSid,
		///	__out PSID* Sid  ); 
		[DllImport("Advapi32.dll", CharSet = CharSet.Auto)]
		static extern bool ConvertStringSidToSid(
			[MarshalAs(UnmanagedType.LPTStr)]string	StringSid,
											ref IntPtr Sid);

		/// DWORD GetLastError(VOID);
		[DllImport("kernel32.dll")]
		static extern int GetLastError();

		/// BOOL CloseHandle(
		///	IN  HANDLE	hObject
		[DllImport("kernel32.dll", CharSet = CharSet.Auto)]
		static extern bool CloseHandle(IntPtr hObject);

		/// HLOCAL LocalFree(HLOCAL hMem);
		[DllImport("kernel32.dll")]
		static extern IntPtr LocalFree(IntPtr hMem);

		#endregion

		//---------------------------------------------------------------------

		public static CultureInfo OBDELIXCultureInfo = CultureInfo.InvariantCulture;

		/// <summary>
		/// Layout of one entry of \VarFileInfo\Translation: a language ID followed by a code page,
		/// two bytes each, which matches the two Int16 reads at offsets 0 and 2 in GetFileVersion.
		/// </summary>
		private struct LANGANDCODEPAGE
		{
			public ushort	wLanguage;
			public ushort	wCodePage;
		}

		/// <summary>
		/// Filled by GetFileVersion; Revision is only written for four-part version strings, so an
		/// instance reused across calls keeps its old Revision after a three-part string.
		/// </summary>
		public struct FileVersionInfo
		{
			public int Major;
			public int Minor;
			public int Build;
			public int Revision;
		}

		/// <summary>
		/// One registered type-library version as built by FindInterops: Major and Minor come from
		/// the hexadecimal subkey name, TlbFullPath from the 0\win32 or 0\win64 default value, and
		/// PiaFullName from PrimaryInteropAssemblyName.
		/// </summary>
		public struct PIAInfo
		{
			public string TlbFullPath;
			public int    Major;
			public int    Minor;
			public string PiaFullName;
		}

		/// <summary>
		/// Result of ParseTargetLocation; the update code branches on WebSite only and treats every
		/// other kind as a file-system location.
		/// </summary>
		[ComVisible(false)] public enum PublishType : int
		{
			Unknown   = 0,
			Local     = 1,
			WebSite   = 2,
			Ftp       = 3,
			Server    = 4
		}

		/// <summary>
		/// Names of assemblies ScanDependencies has already recursed into, mapped to their
		/// locations; it lives on the instance, so it accumulates across calls on the same
		/// Utilities object.
		/// </summary>
		private SortedList checkList = new SortedList();

		//---------------------- S T A R T U P I N F O ------------------------
		//  typedef struct _STARTUPINFO
		//  {
		//		DWORD  cb;						OFFSET   0 (0x0)  LENGTH 4 (0x4)
		//		LPTSTR lpReserved;				OFFSET   4 (0x4)  LENGTH 4 (0x4)
		//		LPTSTR lpDesktop;				OFFSET   8 (0x8)  LENGTH 4 (0x4)
		//		LPTSTR lpTitle;					OFFSET  12 (0xc)  LENGTH 4 (0x4)
		//		DWORD  dwX;						OFFSET  16 (0x10) LENGTH 4 (0x4)
		//		DWORD  dwY;						OFFSET  20 (0x14) LENGTH 4 (0x4)
		//		DWORD  dwXSize;					OFFSET  24 (0x18) LENGTH 4 (0x4)
		//		DWORD  dwYSize;					OFFSET  28 (0x1c) LENGTH 4 (0x4)
		//		DWORD  dwXCountChars;			OFFSET  32 (0x20) LENGTH 4 (0x4)
		//		DWORD  dwYCountChars;			OFFSET  36 (0x24) LENGTH 4 (0x4)
		//		DWORD  dwFillAttribute;			OFFSET  40 (0x28) LENGTH 4 (0x4)
		//		DWORD  dwFlags;					OFFSET  44 (0x2c) LENGTH 4 (0x4)
		//		WORD   wShowWindow;				OFFSET  48 (0x30) LENGTH 2 (0x2)
		//		WORD   cbReserved2;				OFFSET  50 (0x32) LENGTH 2 (0x2)
		//		LPBYTE lpReserved2;				OFFSET  52 (0x34) LENGTH 4 (0x4)
		//		HANDLE hStdInput;				OFFSET  56 (0x38) LENGTH 4 (0x4)
		//		HANDLE hStdOutput;				OFFSET  60 (0x3c) LENGTH 4 (0x4)
		//		HANDLE hStdError;				OFFSET  64 (0x40) LENGTH 4 (0x4)
		//  } STARTUPINFO, * LPSTARTUPINFO;
		//LENGTH 68 (0x44) bytes
		//---------------------------------------------------------------------
		/// typedef struct _STARTUPINFO {
		///		DWORD  cb; 
		///		LPTSTR lpReserved; 
		///		LPTSTR lpDesktop; 
		///		LPTSTR lpTitle; 
		///		DWORD  dwX; 
		///		DWORD  dwY; 
		///		DWORD  dwXSize; 
		///		DWORD  dwYSize; 
		///		DWORD  dwXCountChars; 
		///		DWORD  dwYCountChars; 
		///		DWORD  dwFillAttribute; 
		///		DWORD  dwFlags; 
		///		WORD   wShowWindow; 
		///		WORD   cbReserved2; 
		///		LPBYTE lpReserved2; 
		///		HANDLE hStdInput; 
		///		HANDLE hStdOutput; 
		///		HANDLE hStdError; 
		///	} STARTUPINFO, *LPSTARTUPINFO;
		private struct STARTUPINFO
		{ 
			/// <summary>
			/// Set to Marshal.SizeOf(STARTUPINFO) before use; the 68-byte layout in the comment
			/// above holds for 32-bit processes, and the string and IntPtr fields grow in a 64-bit
			/// process, so the size is computed rather than fixed.
			/// </summary>
			public uint cb; 
			public string lpReserved; 
			public string lpDesktop; 
			public string lpTitle; 
			public uint dwX; 
			public uint dwY; 
			public uint dwXSize; 
			public uint dwYSize; 
			public uint dwXCountChars; 
			public uint dwYCountChars; 
			public uint dwFillAttribute; 
			public uint dwFlags; 
			///<para>WORD   wShowWindow;</para>
			///<para>OFFSET  48 (0x30) LENGTH 2 (0x2)</para>
			public short wShowWindow; 
			///<para>WORD   cbReserved2;</para>
			///<para>OFFSET  50 (0x32) LENGTH 2 (0x2)</para>
			public short cbReserved2; 
			public IntPtr lpReserved2; 
			public IntPtr hStdInput; 
			public IntPtr hStdOutput; 
			public IntPtr hStdError; 
		}

		//-------------------- P R O C E S S _ I N F O R M A T I O N ----------
		//	typedef struct _PROCESS_INFORMATION {
		//		HANDLE hProcess;			OFFSET   0 (0x0)  LENGTH 4 (0x4)
		//		HANDLE hThread;				OFFSET   4 (0x4)  LENGTH 4 (0x4)
		//		DWORD  dwProcessId;			OFFSET   8 (0x8)  LENGTH 4 (0x4)
		//		DWORD  dwThreadId;			OFFSET  12 (0xc)  LENGTH 4 (0x4)
		//	} PROCESS_INFORMATION;
		//	typedef PROCESS_INFORMATION *LPPROCESS_INFORMATION;
		//LENGTH 16 (0x10) bytes
		private struct PROCESS_INFORMATION
		{
			/// <summary>
			/// These handles belong to the caller after a successful start;
			/// CreateProcessAsUser(string) closes both in its finally block while the started
			/// process keeps running.
			/// </summary>
			public IntPtr hProcess;
			public IntPtr hThread;
			public uint dwProcessId;
			public uint dwThreadId;
		}

		//---------------------------------------------------------------------

		public Utilities()
		{
			
		}
		/// <summary>
		/// Only records disposal and suppresses finalization; rootKey is disposed by RegisterType
		/// and UnregisterType themselves, not here.
		/// </summary>
		public void Dispose()
		{
			if (!this.disposed) 
			{
				this.disposed = true;
			}
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Returns a new Utilities on every access, so instance state such as checkList or rootKey
		/// is never shared between two reads of this property.
		/// </summary>
		public static Utilities Instance
		{
			get
			{
				return new Utilities();
			}
		}

		/// <summary>
		/// Registers each registrable class of the assembly. Returns false only when
		/// GetRegistrableTypesInAssembly finds nothing; true does not mean that any type was
		/// written, because every candidate may still be skipped by the filter below.
		/// </summary>
		public bool RegisterAssembly(Assembly assembly, bool createVersionKey, bool allUsers, OBDELIXTargetRegistryHive targetHive, bool callRegMethod)
		{
			Type[]	types = GetRegistrableTypesInAssembly(assembly);
			if (types.Length == 0)
				return false;

			for (int i = 0; i < types.Length; i++)
			{
				System.Type t = types[i];
				// Value types pass TypeRequiresRegistration but are skipped here, and so are types
				// TypeRepresentsComType treats as COM types, so only managed classes get CLSID
				// entries.
				if (!t.IsValueType && !TypeRepresentsComType(t))
					RegisterType(t, createVersionKey, allUsers, targetHive, callRegMethod);
			}

			return true;
		}

		/// <summary>
		/// Mirror of RegisterAssembly with the same filter; removeProgID decides whether the ProgID
		/// key is deleted as well as the CLSID key for each type.
		/// </summary>
		public bool UnregisterAssembly(Assembly assembly, bool allUsers, OBDELIXTargetRegistryHive targetHive, bool callRegMethod, bool removeProgID)
		{
			Type[] types = GetRegistrableTypesInAssembly(assembly);
			if (types.Length == 0)
				return false;

			for (int i = 0; i < types.Length; i++)
			{
				Type t = types[i];
				if (!t.IsValueType && !TypeRepresentsComType(t))
					UnregisterType(t, allUsers, targetHive, callRegMethod, removeProgID);
			}

			return true;
		}

		/// <summary>
		/// Walks up the base-type chain to the first type marked ComImport; returns null when no
		/// ancestor is imported.
		/// </summary>
		public Type GetBaseComImportType(Type type)
		{
			while (type != null && type.IsImport == false)
				type = type.BaseType;

			return type;
		}

		/// <summary>
		/// A COM object type counts as a COM type when it is itself imported, or when its generated
		/// GUID equals that of its nearest imported ancestor. Such types are left alone by both
		/// RegisterAssembly and UnregisterAssembly.
		/// </summary>
		public bool TypeRepresentsComType(Type type)
		{
			if (type.IsCOMObject) 
			{
				if (type.IsImport)
					return true;

				Type baseComImportType = GetBaseComImportType(type);
				
				// Equal GUIDs mean the type would write the same CLSID key as the imported class
				// it extends, since RegisterManagedType names the key after this GUID.
				if (Marshal.GenerateGuidForType(type) == Marshal.GenerateGuidForType(baseComImportType))
					return true;
			}

			return false;
		}

		/// <summary>
		/// Accepts non-abstract classes that have a public parameterless instance constructor, and
		/// value types, provided COM can see them; an interface fails the first test.
		/// </summary>
		public bool TypeRequiresRegistration(Type type)
		{
			// Only consider public top-level classes.
			if (!type.IsClass && !type.IsValueType)
				return false;

			// No need to register abstract classes.
			if (type.IsAbstract)
				return false;

			// Only register types with a public default ctor.
			if (!type.IsValueType && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public, null, new Type[0], null) == null)
				return false;


			// Final filter: ComVisible on the type and on its assembly decides whether a type that
			// passed the structural tests is registered.
			return Marshal.IsTypeVisibleFromCom(type);
		}
		
		/// <summary>
		/// Only exported types are considered, so internal types and nested non-public types never
		/// reach TypeRequiresRegistration. The result is an empty array, not null, when none
		/// qualify.
		/// </summary>
		public Type[] GetRegistrableTypesInAssembly(Assembly assembly)
		{
			ArrayList types = new ArrayList();

			// GetExportedTypes can throw when a referenced assembly cannot be loaded; the
			// exception leaves this method and RegisterAssembly unchanged.
			Type[] exportedTypes = assembly.GetExportedTypes();
			foreach (Type t in exportedTypes)
			{
				if (TypeRequiresRegistration(t))
					types.Add(t);
			}

			Type[]	typeArray = new Type[types.Count];
			types.CopyTo(typeArray);

			return typeArray;
		}

		/// <summary>
		/// Picks the registry root, writes the COM entries, then optionally runs the type's
		/// ComRegisterFunction, so that method sees the entries already written. allUsers chooses
		/// the 32- or 64-bit classes root; otherwise Software\Classes under the matching
		/// current-user view is opened for writing.
		/// </summary>
		public void RegisterType(Type t, bool createVersionKey, bool allUsers, OBDELIXTargetRegistryHive targetHive, bool callRegMethod)
		{
			//- Look up the assembly information to register for this type of object.
			Assembly	assem = t.Assembly;
			string		strAsmName = assem.FullName;
			string		strAsmVersion = assem.GetName().Version.ToString();
			string		strRuntimeVersion = assem.ImageRuntimeVersion;
			// CodeBase is a file URI; RegisterManagedType writes it only when it is not null.
			string		strAsmCodeBase = assem.CodeBase;

			try
			{
				if (allUsers)
				{
					switch(targetHive)
					{
						case OBDELIXTargetRegistryHive.trh32Bits:
							this.rootKey = OBDELIXRegistry.ClassesRoot32;
							break;
						case OBDELIXTargetRegistryHive.trh64Bits:
							this.rootKey = OBDELIXRegistry.ClassesRoot64;
							break;
					}
				}
				else
				{
					switch(targetHive)
					{
						case OBDELIXTargetRegistryHive.trh32Bits:
							// Opened writable; a null result when Software\Classes cannot be
							// opened is caught by the null check below.
							this.rootKey = OBDELIXRegistry.CurrentUser32.OpenSubKey("Software\\Classes", true);
							break;
						case OBDELIXTargetRegistryHive.trh64Bits:
							this.rootKey = OBDELIXRegistry.CurrentUser64.OpenSubKey("Software\\Classes", true);
							break;
					}
				}
				// rootKey stays null if the open failed, and also keeps a previous value if
				// targetHive matches neither case. The last Win32 error picks between a
				// Win32Exception and a generic ApplicationException.
				if (this.rootKey == null)
				{
					int errorCode = Marshal.GetLastWin32Error();
					if (errorCode != 0)
						throw new System.ComponentModel.Win32Exception("RegisterType failed with ErrorCode = " + Marshal.GetLastWin32Error() + ".");
					else
						throw new System.ApplicationException("RegisterType failed: Unknown exception.");
				}
						
				// Register this type as being COM Callable.
				RegisterManagedType(t, strAsmName, strAsmVersion, strAsmCodeBase, strRuntimeVersion, targetHive, createVersionKey);

				// If requested, register the types with the user defined registration method.
				if (callRegMethod)
					CallUserDefinedRegistrationMethod(t, true, targetHive);
			}
			finally
			{
				// Runs on success and on failure, so each call releases the key it obtained;
				// rootKey still refers to the disposed object until the next call assigns it.
				if (this.rootKey != null)
					rootKey.Dispose();
			}
		}

		/// <summary>
		/// Same root selection as RegisterType, but the user ComUnregisterFunction runs before the
		/// CLSID and ProgID keys are removed, so that method can still read the entries.
		/// </summary>
		public void UnregisterType(Type t, bool allUsers, OBDELIXTargetRegistryHive targetHive, bool callUnregMethod, bool removeProgID)
		{
			//- Look up the assembly information to unregister for this type of object.
			Assembly assem = t.Assembly;
			string strAsmVersion = assem.GetName().Version.ToString();

			try
			{
				if (allUsers)
				{
					switch(targetHive)
					{
						case OBDELIXTargetRegistryHive.trh32Bits:
							this.rootKey = OBDELIXRegistry.ClassesRoot32;
							break;
						case OBDELIXTargetRegistryHive.trh64Bits:
							this.rootKey = OBDELIXRegistry.ClassesRoot64;
							break;
					}
				}
				else
				{
					switch(targetHive)
					{
						case OBDELIXTargetRegistryHive.trh32Bits:
							this.rootKey = OBDELIXRegistry.CurrentUser32.OpenSubKey("Software\\Classes", true);
							break;
						case OBDELIXTargetRegistryHive.trh64Bits:
							this.rootKey = OBDELIXRegistry.CurrentUser64.OpenSubKey("Software\\Classes", true);
							break;
					}
				}
				if (this.rootKey == null)
				{
					int errorCode = Marshal.GetLastWin32Error();
					if (errorCode != 0)
						throw new System.ComponentModel.Win32Exception("RegisterType failed with ErrorCode = " + Marshal.GetLastWin32Error() + ".");
					else
						throw new System.ApplicationException("RegisterType failed: Unknown exception.");
				}
						
				// If requested, unregister the type with the user defined registration method.
				if (callUnregMethod)
					CallUserDefinedRegistrationMethod(t, false, targetHive);

				// Unregister the type.
				UnregisterManagedType(t, strAsmVersion, targetHive, removeProgID);
			}
			finally
			{
				if (this.rootKey != null)
					rootKey.Dispose();
			}
		}

		//---------------------------------------------------------------------

		private void CallUserDefinedRegistrationMethod(Type type, bool bRegister, OBDELIXTargetRegistryHive targetHive)
		{
			// Becomes true after the first matching method is invoked; it ends the walk up the
			// hierarchy and turns a second match within the same type into an error.
			bool bFoundUserDefinedMethod = false;

			// Type used to identify a method that has been flagged as being a user defined
			// reg function.  
			Type attributeType = null;
			// The attribute searched for depends on direction: ComRegisterFunctionAttribute when
			// registering and ComUnregisterFunctionAttribute when unregistering.
			if (bRegister)
				attributeType = typeof(ComRegisterFunctionAttribute);
			else
				attributeType = typeof(ComUnregisterFunctionAttribute);

			// Look at each class in the hierarchy to find a parent willing to handle registration.
			for (Type currType = type; !bFoundUserDefinedMethod && currType != null; currType = currType.BaseType)
			{
				//- Look at each method in the current type to find one with the ComRegisterFunctionAttribute.
				foreach (MethodInfo currMethod in currType.GetMethods(BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public | BindingFlags.Instance))
				{
					// A method qualifies when it carries the attribute chosen above; the binding
					// flags include public and non-public, static and instance methods.
					if (currMethod.GetCustomAttributes(attributeType, true).Length > 0)
					{
						// Methods with the attribute must be static because the method is invoked
						// with a null target below; an instance method throws before anything
						// runs.
						if (!currMethod.IsStatic)
						{
							if (bRegister)
								throw new InvalidOperationException("Invalid operation (non static ComRegisterFunction).");
							else
								throw new InvalidOperationException("Invalid operation (non static ComUnregisterFunction).");
						}
			
						//If method is non-static or it's signature is wrong then throw 
						ParameterInfo[] pi = currMethod.GetParameters();
						// The only accepted shapes are void M(string) and void M(Type); any other
						// return type, parameter count or parameter type throws before invocation.
						if (currMethod.ReturnType != typeof(void) || 
							(pi == null || pi.Length != 1 || (pi[0].ParameterType != typeof(string) && pi[0].ParameterType != typeof(Type))))
						{
							if (bRegister)
								throw new InvalidOperationException("Invalid operation (invalid ComRegisterFunction signature).");
							else
								throw new InvalidOperationException("Invalid operation (invalid ComUnregisterFunction signature).");
						}
	
						// Only reachable for a second attributed method in the same type, because
						// the outer loop stops once a method has run; the first method has already
						// been invoked when this throws.
						if (bFoundUserDefinedMethod)
						{
							if (bRegister)
								throw new InvalidOperationException("Invalid operation (multiple ComRegisterFunctions).");
							else
								throw new InvalidOperationException("Invalid operation (multiple ComUnregisterFunctions).");
						}

						//If the method accepts a string as the first parameter then pass the key to 
						//HKCR\CLSID\{...}
						object[] args = new object[1];
						// A string parameter receives the path of the CLSID key under rootKey: a
						// root named R and a type GUID G give "R\CLSID\{G}" with G in upper case.
						// A Type parameter receives the type being registered.
						if (pi[0].ParameterType == typeof(string))
						{
							Guid classGuid = Marshal.GenerateGuidForType(type);
							args[0] = rootKey.Name + "\\CLSID\\{" + classGuid.ToString().ToUpper(CultureInfo.InvariantCulture) + "}";
						}
						else  //Else, we simply pass the type to the method
							args[0] = type;
			
						//Invoke user-defined static method: ComRegisterFunction, or ComUnregisterFunction.
						currMethod.Invoke(null, args);
						bFoundUserDefinedMethod = true;
					}
				}
			}
		}

		/// <summary>
		/// Ensures that rootKey\Component Categories\{category GUID} exists with its description,
		/// so the Implemented Categories entry written under each CLSID refers to a defined
		/// category.
		/// </summary>
		private void EnsureManagedCategoryExists()
		{
			// CLSID_ManagedCategory - {62C8FE65-4EBB-45e7-B440-6E39B2CDBF29}
			// HKEY_CLASSES_ROOT
			//      Component Categories
			//          {62C8FE65-4EBB-45e7-B440-6E39B2CDBF29}
			//              (Default) = ".NET Category"
			using(OBDELIXRegistryKey componentCategorySubKey = rootKey.CreateSubKey(strComponentCategorySubKey))
			{
				// A null from CreateSubKey skips the rest silently; no error is raised for a
				// category key that cannot be created.
				if(componentCategorySubKey != null)
				{
					using(OBDELIXRegistryKey managedCategorySubKey = componentCategorySubKey.CreateSubKey(strManagedCategoryGuid))
					{
						if(managedCategorySubKey != null)
							managedCategorySubKey.SetValue("0", strManagedCategoryDescription);
					}
				}
			}
		}

		/// <summary>
		/// Writes the ProgID keys, when the type has a ProgID, and the CLSID\{GUID} tree under
		/// rootKey. A null from any CreateSubKey silently skips that branch and everything nested
		/// inside it.
		/// </summary>
		private void RegisterManagedType(Type type, string strAsmName, 
			string strAsmVersion, string strAsmCodeBase, string strRuntimeHostVersion, OBDELIXTargetRegistryHive targetHive, bool createVersionKey)
		{
			// Generate the keys to add to the registry.
			//  Below is a sample of the managed root key/sub key combo that will be generated for the C# type SampleServer.Sample:
			//
			//  HKEY_CLASSES_ROOT\SampleServer.Sample
			//      CLSID = {F04F07A8-C9E9-439e-8CAB-794C2022B84F} 
			//  HKEY_CLASSES_ROOT\CLSID\{F04F07A8-C9E9-439e-8CAB-794C2022B84F} 
			//      ProgId = "SampleServer.Sample" 
			//  HKEY_CLASSES_ROOT\CLSID\{F04F07A8-C9E9-439e-8CAB-794C2022B84F}\InprocServer32 
			//      ThreadingModel = "Both" 
			//      Class = "SampleServer.Sample" 
			//      Assembly = "SampleServer" 
			//      RuntimeVersion = "v1.0.xxx" 
			//      CodeBase = "file:///C:/file.dll"
			//  HKEY_CLASSES_ROOT\CLSID\{F04F07A8-C9E9-439e-8CAB-794C2022B84F}\InprocServer32\1.0.0.0
			//      Class = "SampleServer.Sample" 
			//      Assembly = "SampleServer" 
			//      RuntimeVersion = "v1.0.xxx" 
			//      CodeBase = "file:///C:/file.dll"
			
			// Inprocserver is *always* mscoree.dll.
			string strInprocServer = strMsCorEEFileName;

			// Below are the registry entries created by this method.  The string enclosed in []
			// is an identifier used in the comment and code used to create each key.
			//
			// This is the default value for the root key that uniquely identifies the type
			// given its name.  This key/value pair is mostly important for VB users accessing 
			// the type via the CreateObject method.  Note that the type name in this case is the
			// full type name which includes the namespace.

			// [rootKey]	- HKCR\[FullTypeName] = [FullTypeName]
			//
			string strDefaultRootFullTypeName = strDocStringPrefix + type.FullName;
			
			// This subkey/value pair is used to map the managed type name to a class id (guid).
			//
			// [rootSubKeyCLSID]	- HKCR\[FullTypeName]\CLSID = [{GUID}]
			Guid guidTypeName = Marshal.GenerateGuidForType(type);
			// Braced, upper-case GUID string; CallUserDefinedRegistrationMethod and
			// UnregisterManagedType rebuild the same form, so the three places must stay
			// consistent.
			string strEntireCLSID = "{" + guidTypeName.ToString().ToUpper(CultureInfo.InvariantCulture) + "}";
			
            // Try to use the ProgId they have given us *before* falling back on "<Namespace>.<Class>".
            // If they give us a PRogId, use it for CLSID\{GUID}\ProgId and in HKCR\{progId} below.
            string progId = Marshal.GenerateProgIdForType(type);

			// GenerateProgIdForType yields the ProgIdAttribute value or the full type name; an
			// empty result skips both the ProgID key here and the CLSID\ProgId key further down.
			if (progId != string.Empty)
			{
				using(OBDELIXRegistryKey rootSubKey = rootKey.CreateSubKey(progId))
				{
					if(rootSubKey != null)
					{
						// The empty value name sets the key's default value, here the full type
						// name with its prefix.
						rootSubKey.SetValue(string.Empty, strDefaultRootFullTypeName);

						// ProgID\CLSID maps the ProgID back to the braced GUID, so a lookup by
						// ProgID finds the CLSID key written next.
						using(OBDELIXRegistryKey subKeyCLSID = rootSubKey.CreateSubKey("CLSID"))
						{
							if(subKeyCLSID != null)
								subKeyCLSID.SetValue(string.Empty, strEntireCLSID);
						}
					}
				}
			}

			// This key/value pair maps the class id (guid) to the full managed type name.
			//
			// [subKey2]	- HKCR\\CLSID\[{GUID}] = [FullTypeName]
			//
			using(OBDELIXRegistryKey subKey2 = rootKey.CreateSubKey("CLSID"))
			{
				if(subKey2 != null)
				{
					using(OBDELIXRegistryKey subKeyCLSID = subKey2.CreateSubKey(strEntireCLSID))
					{
						if(subKeyCLSID != null)
						{
							// The CLSID key's default value repeats the full type name, the same
							// text as the ProgID key's default.
							subKeyCLSID.SetValue(string.Empty, strDefaultRootFullTypeName);

							using(OBDELIXRegistryKey subKeyCLSIDIprocServer32 = subKeyCLSID.CreateSubKey("InprocServer32"))
							{
								if(subKeyCLSIDIprocServer32 != null)
								{
									// The default value points at the runtime shim, not at the
									// managed assembly; the Class, Assembly, RuntimeVersion and
									// CodeBase values tell the shim which type to create.
									subKeyCLSIDIprocServer32.SetValue(string.Empty, strInprocServer);
									subKeyCLSIDIprocServer32.SetValue("ThreadingModel", strManagedTypeThreadingModel);
									subKeyCLSIDIprocServer32.SetValue("Class", type.FullName);
									subKeyCLSIDIprocServer32.SetValue("Assembly", strAsmName);
									subKeyCLSIDIprocServer32.SetValue("RuntimeVersion", strRuntimeHostVersion);

									// Without CodeBase the runtime must locate the assembly by
									// name, for example in the GAC.
									if(strAsmCodeBase != null)
										subKeyCLSIDIprocServer32.SetValue("CodeBase", strAsmCodeBase);

									if (createVersionKey)
									{
										using(OBDELIXRegistryKey subKeyCLSIDIprocServer32Ver = subKeyCLSIDIprocServer32.CreateSubKey(strAsmVersion))
										{
											if(subKeyCLSIDIprocServer32Ver != null)
											{
												subKeyCLSIDIprocServer32Ver.SetValue("Class", type.FullName);
												subKeyCLSIDIprocServer32Ver.SetValue("Assembly", strAsmName);
												subKeyCLSIDIprocServer32Ver.SetValue("RuntimeVersion", strRuntimeHostVersion);

												if(strAsmCodeBase != null)
													subKeyCLSIDIprocServer32Ver.SetValue("CodeBase", strAsmCodeBase);
											}
										}
									}

									// CLSID\ProgId is written only when a ProgID exists, matching
									// the ProgID key written at the top.
									if (progId != string.Empty)
									{
										// [subKeyCLSIDProgId]	- HKCR\CLSID\[GUID]\ProgId = [???]
										using(OBDELIXRegistryKey subKeyCLSIDProgId = subKeyCLSID.CreateSubKey("ProgId"))
										{
											if(subKeyCLSIDProgId != null)
												subKeyCLSIDProgId.SetValue(string.Empty, progId);
										}
									}
						
									// Nested inside the InprocServer32 branch, so Implemented
									// Categories is only created when InprocServer32 itself was
									// created.
									using(OBDELIXRegistryKey subKeyCLSIDImplCateg = subKeyCLSID.CreateSubKey("Implemented Categories"))
									{
										if(subKeyCLSIDImplCateg != null)
										{
											// Creating the per-CLSID category subkey leads to the
											// shared category definition being ensured under
											// Component Categories.
											using(OBDELIXRegistryKey subKeyCLSIDImplCategManagedCateg = subKeyCLSIDImplCateg.CreateSubKey(strManagedCategoryGuid))
											{
												// If HKCR\\CLSID\\{GUID}\\Implemented Categories\\{CLSID_MANAGED_CATEGORY}
												// sub key exists then the type being registered is considered to be managed.
												if(subKeyCLSIDImplCategManagedCateg != null)
													EnsureManagedCategoryExists();
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Deletes CLSID\{GUID} when present and, when removeProgID is set, the ProgID key; a
		/// missing key is not an error for either.
		/// </summary>
		private void UnregisterManagedType(Type type, string strAsmVersion, OBDELIXTargetRegistryHive targetHive, bool removeProgID)
		{
			Guid classGuid = Marshal.GenerateGuidForType(type);
			// Must match the key name RegisterManagedType writes: the GUID in upper case inside
			// braces.
			string strEntireCLSID = "{" + classGuid.ToString().ToUpper() + "}";

			// Delete the registry entries created for the type
			using (OBDELIXRegistryKey subKey2 = rootKey.OpenSubKey("CLSID", true))
			{
				if (subKey2 != null)
				{
					// The key is opened read-only first and deleted only when it was found, so a
					// type that was never registered passes quietly.
					bool clsidSubKeyExists = false;
					using(OBDELIXRegistryKey subKeyCLSID = subKey2.OpenSubKey(strEntireCLSID, false))
					{
						if(subKeyCLSID != null)
							clsidSubKeyExists = true;
					}
					
					if (clsidSubKeyExists)
						subKey2.DeleteSubKey(strEntireCLSID, true);
				}
			}

			// The ProgID is recomputed from the type, so a ProgID key written under a different
			// ProgIdAttribute value is not found here.
			string progId = Marshal.GenerateProgIdForType(type);
			if (progId != string.Empty)
			{
				if (removeProgID)
				{
					bool progIdSubKeyExists = false;
					using (OBDELIXRegistryKey subKeyProgID = rootKey.OpenSubKey(progId, false))
					{
						if (subKeyProgID != null)
							progIdSubKeyExists = true;
					}

					if (progIdSubKeyExists)
						rootKey.DeleteSubKey(progId, true);
				}
			}
		}

		//---------------------------------------------------------------------

		public static bool CompareOBDELIXStrings(string str1, string str2)
		{
			// Case-insensitive, invariant-culture equality; two nulls compare equal and null never
			// equals a non-null string, as String.Compare orders null first.
			if (String.Compare(str1, str2, true, Utilities.OBDELIXCultureInfo) == 0)
				return true;

			return false;
		}

		/// <summary>
		/// Case-sensitive counterpart of CompareOBDELIXStrings using the same invariant culture.
		/// </summary>
		public static bool CompareSensitiveOBDELIXStrings(string str1, string str2)
		{
			if (String.Compare(str1, str2, false, Utilities.OBDELIXCultureInfo) == 0)
				return true;

			return false;
		}

		/// <summary>
		/// ignoreCase selects between the two behaviours above.
		/// </summary>
		public static bool CompareOBDELIXStrings(string str1, string str2, bool ignoreCase)
		{
			if (String.Compare(str1, str2, ignoreCase, Utilities.OBDELIXCultureInfo) == 0)
				return true;

			return false;
		}

		/// <summary>
		/// Case-insensitive invariant search returning the index or -1; searching "devenv.exe" for
		/// "DEVENV" gives 0.
		/// </summary>
		public static int IndexOfOBDELIXString(string source, string str)
		{
			return Utilities.OBDELIXCultureInfo.CompareInfo.IndexOf(source, str, CompareOptions.IgnoreCase);
		}

		/// <summary>
		/// Same search as the overload below with the start index placed before the search string;
		/// both search from startIndex to the end.
		/// </summary>
		public static int IndexOfOBDELIXString(string source, int startIndex, string str)
		{
			return Utilities.OBDELIXCultureInfo.CompareInfo.IndexOf(source, str, startIndex, CompareOptions.IgnoreCase);
		}

		public static int IndexOfOBDELIXString(string source, string str, int startPos)
		{
			return Utilities.OBDELIXCultureInfo.CompareInfo.IndexOf(source, str, startPos, CompareOptions.IgnoreCase);
		}

		/// <summary>
		/// Invariant case mapping, so results do not depend on the user's locale, for example the
		/// Turkish dotted and dotless i.
		/// </summary>
		public static string ToUpperOBDELIXString(string source)
		{
			return source.ToUpper(Utilities.OBDELIXCultureInfo);
		}

		public static char ToUpperOBDELIXChar(char ch)
		{
			return Char.ToUpper(ch, Utilities.OBDELIXCultureInfo);
		}

		public static string ToLowerOBDELIXString(string source)
		{
			return source.ToLower(Utilities.OBDELIXCultureInfo);
		}

		public static char ToLowerOBDELIXChar(char ch)
		{
			return Char.ToLower(ch, Utilities.OBDELIXCultureInfo);
		}

		/// <summary>
		/// True for version 5.1 and later, including every major version of 6 or more; 5.0 gives
		/// false while 5.2 and 6.1 give true.
		/// </summary>
		public static bool IsXPAndAbove()
		{
			if (Environment.OSVersion.Version.Major >= 6 ||
				(Environment.OSVersion.Version.Major == 5 && Environment.OSVersion.Version.Minor >= 1))
				return true;
			return false;
		}
		
		/// <summary>
		/// Returns true only on 5.1 or later when GetSystemWow64Directory reports a directory,
		/// which happens on 64-bit Windows. x86Process starts true and then receives the
		/// IsWow64Process output, so it stays true on 32-bit Windows and becomes false for a native
		/// 64-bit process.
		/// </summary>
		public static bool CheckSystemWow64Support(ref bool x86Process)
		{
			bool result = false;
			x86Process = true;
			if (Environment.OSVersion.Version.Major >= 6 ||
				(Environment.OSVersion.Version.Major == 5 && Environment.OSVersion.Version.Minor >= 1))
			{
				StringBuilder lpBuffer = new StringBuilder(256);
				// A non-zero return is the length of the directory path written into lpBuffer;
				// zero means the call failed or the system has no WOW64 layer.
				result = (WinAPI.GetSystemWow64Directory(lpBuffer, (uint)(lpBuffer.Capacity))) != 0;
				if (result)
				{
					WinAPI.IsWow64Process(WinAPI.GetCurrentProcess(), ref x86Process);
				}
			}
			return result;
		}
		
		/// <summary>
		/// Points an existing InprocServer32 at a loader DLL found beside the registered assembly
		/// instead of the runtime shim. Returns false, changing nothing, when the InprocServer32
		/// key is missing or neither loader file name exists.
		/// </summary>
		public static bool SetInprocServer(OBDELIXRegistryKey key, Type t, string defaultValue, string objectTypeValue, bool x86Process)
		{
			bool result = false;
			using (OBDELIXRegistryKey node = key.OpenSubKey("InprocServer32", true))
			{
				if (node != null)
				{
					// We check if we have the required files in the current directory
					object oldValue = string.Empty;
					string location = string.Empty;
					// The previously registered CodeBase wins; the assembly's own CodeBase is used
					// only when that value is empty.
					node.GetValue("CodeBase", ref oldValue);
					location = (string) oldValue;
					if (location == string.Empty)
						location = t.Assembly.CodeBase;
					location = location.Replace("file:///", string.Empty);
					location = Path.GetDirectoryName(location);
					//adxloader
					string ldrPath;
					// The 64-bit view looks for adxloader64.dll and the 32-bit view for
					// adxloader.dll; if that file is missing, a name with the assembly's simple
					// name inserted is tried, e.g. adxloader.MyAddin.dll.
					if (key.TargetRegistryHive == OBDELIXTargetRegistryHive.trh64Bits)
						ldrPath = Path.Combine(location, "adxloader64.dll");
					else
						ldrPath = Path.Combine(location, "adxloader.dll");
					result = File.Exists(ldrPath);
					if (!result)
					{
						if (key.TargetRegistryHive == OBDELIXTargetRegistryHive.trh64Bits)
							ldrPath = Path.Combine(location, "adxloader64." + t.Assembly.GetName().Name + ".dll");
						else
							ldrPath = Path.Combine(location, "adxloader." + t.Assembly.GetName().Name + ".dll");
						result = File.Exists(ldrPath);
					}
					
					if (result)
					{
						// The loader replaces the shim as the InprocServer32 default only after
						// one of the two candidate files was found.
						node.SetValue("", ldrPath);
						// SHA-1 public key token (64-bits)
						string pktv = string.Empty;
						// The eight-byte public key token is formatted as upper-case hex pairs,
						// e.g. bytes 0x0A and 0xFF give "0AFF"; an unsigned assembly yields no
						// token and the Assembly value becomes the bare simple name.
						byte[] pkValue = t.Assembly.GetName().GetPublicKeyToken();
						if (pkValue != null)
						{
							for (int i = 0; i < pkValue.GetLength(0); i++)
								pktv += string.Format("{0:X2}", pkValue[i]);
						}
						if (pktv != string.Empty)
                            node.SetValue("Assembly", t.Assembly.GetName().Name + ", PublicKeyToken=" + pktv);
						else
							node.SetValue("Assembly", t.Assembly.GetName().Name);
						// Removes the version subkey RegisterManagedType may have written, named
						// with the four-part version.
						node.DeleteSubKey(t.Assembly.GetName().Version.ToString(4), false);
						// The class key's default value and the optional ObjectType value are
						// written only after a loader is found; a null or empty objectTypeValue
						// writes no ObjectType.
						key.SetValue("", defaultValue);
						if (objectTypeValue != null && objectTypeValue != string.Empty)
							key.SetValue("ObjectType", objectTypeValue);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Case-insensitive substring match on the main module name against four host names;
		/// MainModule can throw for a process whose modules cannot be read, and that exception is
		/// not caught here.
		/// </summary>
		public static bool IsDTEProcess()
		{
			Process currentProcess = Process.GetCurrentProcess();
			ProcessModule currentModule = currentProcess.MainModule;
			if (currentModule != null &&
				(IndexOfOBDELIXString(currentModule.ModuleName, "DEVENV") > -1 ||
				IndexOfOBDELIXString(currentModule.ModuleName, "MSBUILD") > -1 ||
				IndexOfOBDELIXString(currentModule.ModuleName, "VCSEXPRESS") > -1 ||
				IndexOfOBDELIXString(currentModule.ModuleName, "VBEXPRESS") > -1))
				return true;
			else
				return false;
		}

		/// <summary>
		/// Reads the byte-array resource name from the resource set resource in assembly and writes
		/// it to fileName, replacing any existing file; a resource that is not a byte array fails
		/// at the cast.
		/// </summary>
		public static void ExtractResource(Assembly assembly, string resource, string name, string fileName)
		{
			FileStream fs = null;
			ResourceManager resManager = new ResourceManager(resource, assembly);
			try
			{
				byte[] bData = (byte[])resManager.GetObject(name);
				fs = new FileStream(fileName, FileMode.Create);
				fs.Write(bData, 0, bData.Length);
			}
			finally
			{
				if (fs != null)
					fs.Close();
			}
		}

		/// <summary>
		/// Writes one line per string in the system default ANSI encoding, overwriting the file;
		/// the writer is closed before the stream so its buffered text is flushed first.
		/// </summary>
		public static void WriteStrings(string fileName, string [] strings)
		{
			FileStream fs = null;
			StreamWriter sw = null;
			try
			{
				fs = new FileStream(fileName, FileMode.Create,FileAccess.Write);
				sw = new StreamWriter(fs, Encoding.Default);
				for (int i = 0; i < strings.Length; i++)
					sw.WriteLine(strings[i]);
			}
			finally
			{
				if (sw != null)
					sw.Close();
				if (fs != null)
					fs.Close();
			}
		}

		/// <summary>
		/// Same as the overload below with Encoding.Default.
		/// </summary>
		public static void SaveItem(string fileName, string text)
		{
			FileStream fs = null;
			StreamWriter sw = null;
			try
			{
				fs = new FileStream(fileName, FileMode.Create,FileAccess.Write);
				sw = new StreamWriter(fs, Encoding.Default);
				sw.Write(text);
			}
			finally
			{
				if (sw != null)
					sw.Close();
				if (fs != null)
					fs.Close();
			}
		}

		/// <summary>
		/// Writes text as it is, without adding a newline; FileMode.Create truncates any existing
		/// file.
		/// </summary>
		public static void SaveItem(string fileName, string text, Encoding encoding)
		{
			FileStream fs = null;
			StreamWriter sw = null;
			try
			{
				fs = new FileStream(fileName, FileMode.Create,FileAccess.Write);
				sw = new StreamWriter(fs, encoding);
				sw.Write(text);
			}
			finally
			{
				if (sw != null)
					sw.Close();
				if (fs != null)
					fs.Close();
			}
		}

		/// <summary>
		/// Writes the whole array, replacing any existing file.
		/// </summary>
		public static void SaveDataItem(string fileName, byte[] data)
		{
			FileStream fs = null;
			try
			{
				fs = new FileStream(fileName, FileMode.Create,FileAccess.Write);
				fs.Write(data, 0, data.Length);
			}
			finally
			{
				if (fs != null)
					fs.Close();
			}
		}

		/// <summary>
		/// Generates a 1024-bit RSA key in the signature slot and saves the exported CSP blob as
		/// the .snk file. If that fails for any reason, the strong-name tool at snPath is run with
		/// -k instead; when that tool is absent the original exception is rethrown.
		/// </summary>
		public static void CreateSNKFile(string snPath, string snkFullPath)
		{
			try
			{
				CspParameters csp = new CspParameters();
                csp.KeyNumber = (int) KeyNumber.Signature;

				RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(1024, csp);

				// PublicOnly is false for a freshly generated key, so the exported blob includes
				// the private key, which a key file used for signing needs.
				byte[] data = rsa.ExportCspBlob(!rsa.PublicOnly);

                using (FileStream fs = new FileStream(snkFullPath, FileMode.Create, FileAccess.Write))
                {
                    fs.Write(data, 0, data.Length);
                }
			}
			catch
			{
				if (File.Exists(snPath))
				{
					Process process = null;
					try
					{
						process = new Process();
						process.StartInfo.FileName = snPath;
						// The output path is quoted so a folder name with spaces stays one
						// argument.
						process.StartInfo.Arguments = "-k " + "\"" + snkFullPath + "\"";
						process.StartInfo.UseShellExecute = true;
						process.StartInfo.RedirectStandardOutput = false;
						process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
						process.Start();
						process.WaitForExit();
						// A non-zero exit code from the tool becomes the Win32Exception's native
						// error code.
						if (process.ExitCode != 0)
							throw new System.ComponentModel.Win32Exception(process.ExitCode);
					}
					finally
					{
						if (process != null)
						{
							process.Close();
							process.Dispose();
						}
					}
				}
				else
					throw;
			}
		}

		private static string BuildFullPIAPath(string fullName)
		{
			string result = string.Empty;
			fullName = fullName.Replace(" ", string.Empty);
			string[] pia = fullName.Split(new char[] {','});
			// The GAC root is assembly\GAC under the Windows folder, reached from the system
			// folder by going one level up.
			result = Path.GetFullPath(
				Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), @"..\assembly\GAC"));
			result = Path.Combine(result, pia[0]);

			// The folder name is the version value, two underscores, then the token value, each
			// taken after the '=' of its part.
			result = Path.Combine(result,
				pia[1].Split(new char[] {'='})[1] + "__" + pia[3].Split(new char[] {'='})[1]);
			result = Path.Combine(result, pia[0] + ".dll");
			return result;
		}

		/// <summary>
		/// Returns the simple name, the part before the first comma, with all spaces removed.
		/// </summary>
		private static string GetDisplayName(string fullName)
		{
			fullName = fullName.Replace(" ", string.Empty);
			
			string[] pia = fullName.Split(new char[] {','});
			return pia[0];
		}

		
		/// <summary>
		/// Reads the versions of a type library registered under HKEY_CLASSES_ROOT\TypeLib, ordered by
		/// version so that the newest is last; pathName gets the newest one's type library path.
		/// </summary>
		private static SortedList FindInterops(string typeLibID, out string pathName)
		{
			SortedList result = new SortedList();
			pathName = string.Empty;
			using (OBDELIXRegistry node = OBDELIXRegistry.ClassesRoot.OpenKey("TypeLib\\" + typeLibID, false))
			{
				if (node.CurrentKey != null)
				{
					foreach (string version in node.CurrentKey.GetSubKeyNames())
					{
						string[] ver = version.Split('.');
						if (ver.Length != 2)
							continue;
						PIAInfo pia = new PIAInfo();
						// Subkey names are hexadecimal, so "a.1" gives Major 10 and Minor 1; names
						// without exactly one dot are skipped, and a name that is not valid hex
						// makes Convert throw.
						pia.Major = Convert.ToInt32(ver[0], 16);
						pia.Minor = Convert.ToInt32(ver[1], 16);
						pia.TlbFullPath = string.Empty;
						using (OBDELIXRegistry versionKey = OBDELIXRegistry.OpenSubKey(node, version, false))
						{
							pia.PiaFullName = (string)versionKey.CurrentKey.GetValue("PrimaryInteropAssemblyName", string.Empty);
							// win32 is tried before win64, and the first existing key supplies
							// TlbFullPath; when neither exists the path stays empty.
							foreach (string platform in new string[] { "0\\win32", "0\\win64" })
							{
								using (OBDELIXRegistry tlbKey = OBDELIXRegistry.OpenSubKey(versionKey, platform, false))
								{
									if (tlbKey.CurrentKey != null)
									{
										pia.TlbFullPath = (string)tlbKey.CurrentKey.GetValue(string.Empty, string.Empty);
										break;
									}
								}
							}
						}
						// Major goes into the high 32 bits and Minor into the low 32, so the
						// SortedList orders by version: 8.1 gets key 0x800000001, above 8.0 and
						// below 9.0. A duplicate key replaces the earlier entry.
						result[((long)pia.Major << 32) | (uint)pia.Minor] = pia;
					}
				}
			}
			// The last entry holds the highest version, so pathName becomes that version's type
			// library path.
			if (result.Count > 0)
				pathName = ((PIAInfo)result.GetByIndex(result.Count - 1)).TlbFullPath;
			return result;
		}

		/// <summary>
		/// Fills newProjectLocation\Interops. With versionNeutral it copies named files from
		/// Redistributables\Interop Assemblies beside the bin folder; otherwise, for each
		/// type-library ID, it copies the registered PIA from the GAC or generates an interop with
		/// importerPath. interopIDs, interopNamespaces and interopList are read with the same
		/// index.
		/// </summary>
		public static ArrayList CreateInterops(string newProjectLocation, string obdelixBinDir, 
			string importerPath, bool versionNeutral, string[] interopIDs, 
			string[] interopNamespaces, string[] interopList, string snkFile, bool sign)
		{
			ArrayList resultList= new ArrayList();

			string interopsPath = Path.Combine(newProjectLocation, @"Interops");
			if (!Directory.Exists(interopsPath))
				Directory.CreateDirectory(interopsPath);

			// first, we copy version neutral Interop assemblies
			if (versionNeutral)
			{
				string neutralPath;
				// The bin folder's parent holds Redistributables, so a bin folder at C:\P\Bin
				// leads to C:\P\Redistributables\Interop Assemblies.
				string redistFolder = Path.GetFullPath(Path.Combine(obdelixBinDir, @"..\Redistributables\Interop Assemblies"));
				for (int i = 0; i < interopList.Length; i++)
				{
					neutralPath = Path.Combine(redistFolder, interopList[i]);
					if (File.Exists(neutralPath))
					{
						// Existing copies are overwritten; names missing from the redistributables
						// folder are skipped without an error.
						File.Copy(neutralPath, Path.Combine(interopsPath, interopList[i]), true);
						resultList.Add(Path.Combine(interopsPath, interopList[i]));
					}
				}
			}
			else
			{
				string pathName;
				PIAInfo pia;
				for (int i = 0; i < interopIDs.Length; i++)
				{
                    pathName = string.Empty;
					// pathName is required by the out parameter; the loop uses pia.TlbFullPath of
					// the highest version instead.
					SortedList pias = FindInterops(interopIDs[i], out pathName);
					if (pias.Count > 0)
					{
						// The last value is the highest registered version, the same entry
						// FindInterops used for pathName.
						pia = (PIAInfo) pias.GetValueList()[pias.Count - 1];
						if (!IsNullOrEmpty(pia.PiaFullName))
						{
							string diaName = GetDisplayName(pia.PiaFullName);
							string fullPath = BuildFullPIAPath(pia.PiaFullName);
							string destFileName = Path.Combine(interopsPath, Path.GetFileName(fullPath));
							// A registered PIA name whose GAC file is missing stops the whole
							// method with an exception, after any earlier files were already
							// copied.
							if (!File.Exists(fullPath))
								throw new System.ApplicationException("The '" + pia.PiaFullName + "' PIA is registered in the system registry but it doesn't exist in the GAC folder.");
							File.Copy(fullPath, destFileName, true);
							resultList.Add(destFileName);
						}
						else
						{
							// When signing is requested but the key file is missing, this interop
							// is skipped instead of being generated unsigned.
							if (sign && !File.Exists(snkFile))
								continue;
							string destFileName = Path.Combine(interopsPath, interopList[i]);
							// An existing output file is left as it is and is not added to the
							// result list.
							if (!File.Exists(destFileName))
							{
								Process process = null;
								try
								{
									process = new Process();
									process.StartInfo.FileName = importerPath;
									// Importer arguments: the quoted type library path, an
									// optional /keyfile, /out with the destination, and /namespace
									// from interopNamespaces at the same index.
									if (sign)
										process.StartInfo.Arguments = "/nologo /silent \"" + pia.TlbFullPath + 
										"\" /keyfile:\"" + snkFile + "\" /out:\"" + destFileName + "\" /namespace:" + interopNamespaces[i];
									else
										process.StartInfo.Arguments = "/nologo /silent \"" + pia.TlbFullPath + 
										"\" /out:\"" + destFileName + "\" /namespace:" + interopNamespaces[i];
									process.StartInfo.UseShellExecute = true;
									process.StartInfo.RedirectStandardOutput = false;
									process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
									process.Start();
									// 300000 milliseconds is five minutes; when the wait times out
									// the method throws.
									if (!process.WaitForExit(300000))
										throw new System.TimeoutException("The type library importer did not finish in five minutes.");
									// A non-zero exit code from the importer becomes a
									// Win32Exception carrying that code.
									if (process.ExitCode != 0)
										throw new System.ComponentModel.Win32Exception(process.ExitCode);
									resultList.Add(destFileName);
								}
								finally
								{
									if (process != null)
									{
										process.Close();
										process.Dispose();
									}
								}
							}
						}
					}
				}
			}
			return resultList;
		}

		/// <summary>
		/// Copies interop assemblies into newProjectLocation\Interops. The version-neutral index
		/// copies from the VersionNeutral folder; any other officeIndex first tries to load each
		/// interopNames entry by name and copies it from where it loaded, falling back to the
		/// Office-version folder under Redistributables.
		/// </summary>
		public static ArrayList CopyInterops(string newProjectLocation, string obdelixBinDir, 
			int officeIndex, string[] interopNames, string[] interopList)
		{
			ArrayList resultList = new ArrayList();
			string interopsPath = Path.Combine(newProjectLocation, @"Interops");
			if (!Directory.Exists(interopsPath))
				Directory.CreateDirectory(interopsPath);

			if (officeIndex == (int)RedistLib.LibVersion.lvOfficeVersionNetral)
			{
				string neutralPath;
				string redistFolder = Path.GetFullPath(Path.Combine(obdelixBinDir, @"..\Redistributables\Interop Assemblies\VersionNeutral"));
				for (int i = 0; i < interopList.Length; i++)
				{
					neutralPath = Path.Combine(redistFolder, interopList[i]);
					if (File.Exists(neutralPath))
					{
						File.Copy(neutralPath, Path.Combine(interopsPath, interopList[i]), true);
						resultList.Add(Path.Combine(interopsPath, interopList[i]));
					}
				}
			}
			else
			{
				string redistFolder = Path.GetFullPath(Path.Combine(obdelixBinDir, @"..\Redistributables\Interop Assemblies"));
				// An officeIndex that matches no case keeps the base Interop Assemblies folder as
				// the fallback source.
				switch (officeIndex)
				{
					case (int)RedistLib.LibVersion.lvOfficeXP:
						redistFolder = Path.Combine(redistFolder, "Office XP");
						break;
					case (int)RedistLib.LibVersion.lvOffice2003:
						redistFolder = Path.Combine(redistFolder, "Office 2003");
						break;
					case (int)RedistLib.LibVersion.lvOffice2007:
						redistFolder = Path.Combine(redistFolder, "Office 2007");
						break;
					case (int)RedistLib.LibVersion.lvOffice2010:
						redistFolder = Path.Combine(redistFolder, "Office 2010");
						break;
					case (int)RedistLib.LibVersion.lvOffice2013:
						redistFolder = Path.Combine(redistFolder, "Office 2013");
						break;
				}
				string dllPath;
				Assembly output;
				for (int j = 0; j < interopNames.Length; j++)
				{
					// Empty names skip the entry entirely, so interopList at that index is not
					// copied.
					if (!IsNullOrEmpty(interopNames[j]))
					{
						output = null;
						try
						{
							// Reflection-only load by display name; any failure is swallowed so
							// the redistributables copy is tried instead.
							output = Assembly.ReflectionOnlyLoad(interopNames[j]);
						}
						catch{}
						if (output != null)
						{
							// The copy is saved under interopList[j], so interopNames and
							// interopList must be index-aligned.
							File.Copy(output.Location, Path.Combine(interopsPath, interopList[j]), true);
							resultList.Add(Path.Combine(interopsPath, interopList[j]));
							continue;
						}
						dllPath = Path.Combine(redistFolder, interopList[j]);
						if (File.Exists(dllPath))
						{
							File.Copy(dllPath, Path.Combine(interopsPath, interopList[j]), true);
							resultList.Add(Path.Combine(interopsPath, interopList[j]));
						}
					}
				}
			}
			return resultList;
		}

		/// <summary>
		/// Reads a key file, asks mscoree for the token of its public key and returns it as
		/// lower-case hex, e.g. bytes 0x0A and 0xB4 give "0ab4". A missing file returns an empty
		/// string.
		/// </summary>
		public static string ExtractPublicKeyToken(string fileName)
		{
			string result = string.Empty;
			if (File.Exists(fileName))
			{
				FileStream fstream = new FileStream(fileName, FileMode.Open, FileAccess.Read);
				if (fstream != null)
				{
					IntPtr pkbuffer = IntPtr.Zero;
					IntPtr pkToken = IntPtr.Zero;
					int pktokenLen = 0;
					try
					{
						// StrongNameKeyPair reads the key pair from the open stream; PublicKey
						// extracts the public part that the token is computed from.
						StrongNameKeyPair fkp = new StrongNameKeyPair(fstream);
						pkbuffer = Marshal.AllocHGlobal(fkp.PublicKey.Length);
						Marshal.Copy(fkp.PublicKey, 0, pkbuffer, fkp.PublicKey.Length);
						// A false return leaves no token buffer to free, and the last Win32 error
						// goes into the message.
						if (!Utilities.StrongNameTokenFromPublicKey(pkbuffer, fkp.PublicKey.Length, ref pkToken, ref pktokenLen))
							throw new System.ApplicationException("Public key token extracting error (ErrorCode: " + Marshal.GetLastWin32Error().ToString() + ").");
						byte[] token = new byte[pktokenLen];                                                    
						Marshal.Copy(pkToken, token, 0, pktokenLen);                                                    
						for(int i = 0; i < token.Length; i++)                                                    
						{
							// Values up to 0xf print as a single digit, so a leading 0 keeps two
							// digits per byte.
							if (token[i] > 0xf)
								result += token[i].ToString("x");
							else
								result = result + @"0" + token[i].ToString("x");
						}
					}
					finally
					{
						// The public key buffer came from AllocHGlobal and the token from mscoree,
						// so each goes back to its own allocator; the stream is closed last.
						if (pkbuffer != IntPtr.Zero)
							Marshal.FreeHGlobal(pkbuffer);
						if (pkToken != IntPtr.Zero)
							Utilities.StrongNameFreeBuffer(pkToken);
						if (fstream != null)
							fstream.Close();
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Sets the four flags from DWORD values equal to 1 under the product's InstalledProducts
		/// key; all stay false when the key cannot be opened. createKey creates the key when
		/// missing, so the flags read false on a fresh key.
		/// </summary>
		public static void GetProductTargetHost(bool createKey, ref bool vs2005, ref bool vs2008, ref bool vs2010, ref bool vs11)
		{
			vs2005 = false;
			vs2008 = false;
			vs2010 = false;
			vs11 = false;
			if (createKey)
			{
				using (OBDELIXRegistry reg = OBDELIXRegistry.LocalMachine.CreateKey("SOFTWARE\\ObroVik\\InstalledProducts\\ObroVik 7 for Microsoft Office and .NET\\"))
				{
					if (reg.CurrentKey != null)
					{
						// The cast expects DWORD values; the default 0 applies when a value is
						// absent, and any value other than 1 reads as false.
						vs2005 = ((int)reg.CurrentKey.GetValue("VS2005", 0) == 1);
						vs2008 = ((int)reg.CurrentKey.GetValue("VS2008", 0) == 1);
						vs2010 = ((int)reg.CurrentKey.GetValue("VS2010", 0) == 1);
						vs11 = ((int)reg.CurrentKey.GetValue("VS11", 0) == 1);
					}
				}
			}
			else
			{
				using (OBDELIXRegistry reg = OBDELIXRegistry.LocalMachine.OpenKey("SOFTWARE\\ObroVik\\InstalledProducts\\ObroVik 7 for Microsoft Office and .NET\\", false))
				{
					if (reg.CurrentKey != null)
					{
						vs2005 = ((int)reg.CurrentKey.GetValue("VS2005", 0) == 1);
						vs2008 = ((int)reg.CurrentKey.GetValue("VS2008", 0) == 1);
						vs2010 = ((int)reg.CurrentKey.GetValue("VS2010", 0) == 1);
						vs11 = ((int)reg.CurrentKey.GetValue("VS11", 0) == 1);
					}
				}
			}
		}

		/// <summary>
		/// Adds an items template directory entry under rootKey\Projects\projectType in the machine
		/// hive. TemplatesDir is two levels above the assembly folder plus Templates\Items, so
		/// C:\P\Bin\X\Lib.dll gives C:\P\Templates\Items.
		/// </summary>
		internal static void RegisterItemsTemplates(Type t, string rootKey, string projectType)
		{
			using (OBDELIXRegistry reg = OBDELIXRegistry.LocalMachine.OpenKey(rootKey + "\\Projects\\" + projectType, true))
			{
				if (reg.CurrentKey != null)
				{
					// CreateSubKey creates any missing intermediate keys down to the final "/1"
					// subkey.
					using (OBDELIXRegistry reg2 = OBDELIXRegistry.CreateSubKey(reg, @"AddItemTemplates\TemplateDirs\{f030ce9b-52ab-4546-a980-356d27ce522f}\/1"))
					{
						if (reg2.CurrentKey != null)
						{
							reg2.CurrentKey.SetValue(string.Empty, "ObroVik Items");
							reg2.CurrentKey.SetValue("SortPriority", 700);
							// Uri.LocalPath turns the CodeBase file URI into an ordinary path
							// before the folder arithmetic below.
							Uri uri = new Uri(t.Assembly.CodeBase);
                            string templatesDir = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(uri.LocalPath), @"..\..\Templates\Items"));
                            reg2.CurrentKey.SetValue("TemplatesDir", templatesDir);
						}
					}
				}
			}
		}

		/// <summary>
		/// Deletes the subtree RegisterItemsTemplates wrote; any failure, such as the subtree
		/// already being absent, is ignored.
		/// </summary>
		internal static void UnregisterItemsTemplates(string rootKey, string projectType)
		{
			using (OBDELIXRegistry reg = OBDELIXRegistry.LocalMachine.OpenKey(rootKey + "\\Projects\\" + projectType, true))
			{
				if (reg.CurrentKey != null)
				{
					using (OBDELIXRegistry reg2 = OBDELIXRegistry.OpenSubKey(reg, @"AddItemTemplates\TemplateDirs", true))
					{
						if (reg2.CurrentKey != null)
						{
							try
							{
								reg2.CurrentKey.DeleteSubKeyTree(@"{f030ce9b-52ab-4546-a980-356d27ce522f}");
							}
							catch
							{}
						}
					}
				}
			}
		}

		/// <summary>
		/// Probes five Visual Studio registry keys and joins the versions that have a non-empty
		/// InstallDir with semicolons in ascending order, e.g. "8.0;10.0". Each probe has its own
		/// try, so one failing key does not hide the others.
		/// </summary>
		internal static string GetInstalledVSVersions()
		{
			string result = string.Empty;
			try
			{
				using (OBDELIXRegistry reg = OBDELIXRegistry.LocalMachine.OpenKey(@"Software\Microsoft\VisualStudio\7.1", false))
				{
					if (reg.CurrentKey != null)
					{
						// check if it is installed
						string installDir = (string)reg.CurrentKey.GetValue("InstallDir", "");
						if (installDir != string.Empty)
						{
							// The separator is added only before the second and later entries, so
							// the string never starts with ';'.
							if (result != string.Empty) result += ";";
							result += "7.1";
						}
					}
				}
			}
			catch{}

			try
			{
				using (OBDELIXRegistry reg = OBDELIXRegistry.LocalMachine.OpenKey(@"Software\Microsoft\VisualStudio\8.0", false))
				{
					if (reg.CurrentKey != null)
					{
						// check if it is installed
						string installDir = (string)reg.CurrentKey.GetValue("InstallDir", "");
						if (installDir != string.Empty)
						{
							if (result != string.Empty) result += ";";
							result += "8.0";
						}
					}
				}
			}
			catch{}

			try
			{
				using (OBDELIXRegistry reg = OBDELIXRegistry.LocalMachine.OpenKey(@"Software\Microsoft\VisualStudio\9.0", false))
				{
					if (reg.CurrentKey != null)
					{
						// check if it is installed
						string installDir = (string)reg.CurrentKey.GetValue("InstallDir", "");
						if (installDir != string.Empty)
						{
							if (result != string.Empty) result += ";";
							result += "9.0";
						}
					}
				}
			}
			catch{}

			try
			{
				using (OBDELIXRegistry reg = OBDELIXRegistry.LocalMachine.OpenKey(@"Software\Microsoft\VisualStudio\10.0", false))
				{
					if (reg.CurrentKey != null)
					{
						// check if it is installed
						string installDir = (string)reg.CurrentKey.GetValue("InstallDir", "");
						if (installDir != string.Empty)
						{
							if (result != string.Empty) result += ";";
							result += "10.0";
						}
					}
				}
			}
			catch{}

			try
			{
				using (OBDELIXRegistry reg = OBDELIXRegistry.LocalMachine.OpenKey(@"Software\Microsoft\VisualStudio\11.0", false))
				{
					if (reg.CurrentKey != null)
					{
						// check if it is installed
						string installDir = (string)reg.CurrentKey.GetValue("InstallDir", "");
						if (installDir != string.Empty)
						{
							if (result != string.Empty) result += ";";
							result += "11.0";
						}
					}
				}
			}
			catch{}
			
			return result;
		}

		/// <summary>
		/// Reads ItemTemplatesDir for this version's project key; when empty it derives one from
		/// the VB path. Replacement order matters: "C:\VS\VB\VBProjectItems" becomes
		/// "C:\VS\VB\CSharpProjectItems" and then "C:\VS\VC#\CSharpProjectItems".
		/// </summary>
		internal static string GetVCSharpItemsTemplatesPath(string vsVersion)
		{
			try
			{
				using (OBDELIXRegistry reg = OBDELIXRegistry.LocalMachine.OpenKey(@"Software\Microsoft\VisualStudio\" + vsVersion + @"\Projects\{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}", false))
				{
					if (reg.CurrentKey != null)
					{
						string itemsPath = (string)reg.CurrentKey.GetValue("ItemTemplatesDir", "");
						if (string.IsNullOrEmpty(itemsPath))
						{
							itemsPath = GetVBItemsTemplatesPath(vsVersion);
							if (!string.IsNullOrEmpty(itemsPath))
							{
								itemsPath = itemsPath.Replace("VBProjectItems", "CSharpProjectItems");
								// Replaces every remaining "VB" in the path, not only the folder
								// name.
								itemsPath = itemsPath.Replace("VB", "VC#");
							}
						}
						// An open key returns the value even when both lookups came back empty;
						// only a missing key or an exception falls through to the final empty
						// string.
						return itemsPath;
					}
				}
			}
			catch{}
			return string.Empty;
		}

		/// <summary>
		/// Returns ItemTemplatesDir, or an empty string when it or the key is missing or reading
		/// fails.
		/// </summary>
		internal static string GetVBItemsTemplatesPath(string vsVersion)
		{
			try
			{
				using (OBDELIXRegistry reg = OBDELIXRegistry.LocalMachine.OpenKey(@"Software\Microsoft\VisualStudio\" + vsVersion + @"\Projects\{F184B08F-C81C-45F6-A57F-5ABD9991F28F}", false))
				{
					if (reg.CurrentKey != null)
					{
						return (string)reg.CurrentKey.GetValue("ItemTemplatesDir", "");
					}
				}
			}
			catch{}
			return string.Empty;
		}

		/// <summary>
		/// Same read-only lookup for another project key; returns an empty string on any failure.
		/// </summary>
		internal static string GetVCItemsTemplatesPath(string vsVersion)
		{
			try
			{
				using (OBDELIXRegistry reg = OBDELIXRegistry.LocalMachine.OpenKey(@"Software\Microsoft\VisualStudio\" + vsVersion + @"\Projects\{8BC9CEB8-8B4A-11D0-8D11-00A0C91BC942}", false))
				{
					if (reg.CurrentKey != null)
					{
						string itemsPath = (string)reg.CurrentKey.GetValue("ItemTemplatesDir", "");
						return itemsPath;
					}
				}
			}
			catch{}
			return string.Empty;
		}

		/// <summary>
		/// Same lookup pattern for its own project key; no fallback path is derived.
		/// </summary>
		internal static string GetVJSharpItemsTemplatesPath(string vsVersion)
		{
			try
			{
				using (OBDELIXRegistry reg = OBDELIXRegistry.LocalMachine.OpenKey(@"Software\Microsoft\VisualStudio\" + vsVersion + @"\Projects\{E6FDF86B-F3D1-11D4-8576-0002A516ECE8}", false))
				{
					if (reg.CurrentKey != null)
					{
						string itemsPath = (string)reg.CurrentKey.GetValue("ItemTemplatesDir", "");
						return itemsPath;
					}
				}
			}
			catch{}
			return string.Empty;
		}
		/// <summary>
		/// Same lookup pattern for its own project key, empty on any failure.
		/// </summary>
		internal static string GetChromeItemsTemplatesPath(string vsVersion)
		{
			try
			{
				using (OBDELIXRegistry reg = OBDELIXRegistry.LocalMachine.OpenKey(@"Software\Microsoft\VisualStudio\" + vsVersion + @"\Projects\{656346D9-4656-40DA-A068-22D5425D4639}", false))
				{
					if (reg.CurrentKey != null)
					{
						string itemsPath = (string)reg.CurrentKey.GetValue("ItemTemplatesDir", "");
						return itemsPath;
					}
				}
			}
			catch{}
			return string.Empty;
		}

		/// <summary>
		/// Same fallback as GetVCSharpItemsTemplatesPath but for ProjectTemplatesDir:
		/// "...\VB\VBProjects" becomes "...\VC#\CSharpProjects".
		/// </summary>
		internal static string GetVCSharpProjectsTemplatesPath(string vsVersion)
		{
			try
			{
				using (OBDELIXRegistry reg = OBDELIXRegistry.LocalMachine.OpenKey(@"Software\Microsoft\VisualStudio\" + vsVersion + @"\Projects\{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}", false))
				{
					if (reg.CurrentKey != null)
					{
						string templatesPath = (string)reg.CurrentKey.GetValue("ProjectTemplatesDir", "");
						if (string.IsNullOrEmpty(templatesPath))
						{
							templatesPath = GetVBProjectsTemplatesPath(vsVersion);
							if (!string.IsNullOrEmpty(templatesPath))
							{
								templatesPath = templatesPath.Replace("VBProjects", "CSharpProjects");
								templatesPath = templatesPath.Replace("VB", "VC#");
							}
						}
						return templatesPath;
					}
				}
			}
			catch{}
			return string.Empty;
		}

		/// <summary>
		/// Returns ProjectTemplatesDir, or an empty string when it or the key is missing or reading
		/// fails.
		/// </summary>
		internal static string GetVBProjectsTemplatesPath(string vsVersion)
		{
			try
			{
				using (OBDELIXRegistry reg = OBDELIXRegistry.LocalMachine.OpenKey(@"Software\Microsoft\VisualStudio\" + vsVersion + @"\Projects\{F184B08F-C81C-45F6-A57F-5ABD9991F28F}", false))
				{
					if (reg.CurrentKey != null)
					{
						return (string)reg.CurrentKey.GetValue("ProjectTemplatesDir", "");
					}
				}
			}
			catch{}
			return string.Empty;
		}

		/// <summary>
		/// installDir is cleared first and then set to the registry value; true only when that
		/// value is non-empty.
		/// </summary>
		internal static bool CheckInstalledVSVersion(string version, ref string installDir)
		{
			try
			{
				installDir = string.Empty;
				using (OBDELIXRegistry reg = OBDELIXRegistry.LocalMachine.OpenKey(@"Software\Microsoft\VisualStudio\" + version, false))
				{
					if (reg.CurrentKey != null)
					{
						installDir = (string)reg.CurrentKey.GetValue("InstallDir", "");
						if (installDir != string.Empty)
							return true;
					}
				}
			}
			catch{}
			return false;
		}

		/// <summary>
		/// Same check against the VCSExpress registry branch.
		/// </summary>
		internal static bool CheckInstalledVCSExpressVersion(string version, ref string installDir)
		{
			try
			{
				installDir = string.Empty;
				using (OBDELIXRegistry reg = OBDELIXRegistry.LocalMachine.OpenKey(@"Software\Microsoft\VCSExpress\" + version, false))
				{
					if (reg.CurrentKey != null)
					{
						installDir = (string)reg.CurrentKey.GetValue("InstallDir", "");
						if (installDir != string.Empty)
							return true;
					}
				}
			}
			catch{}
			return false;
		}

		/// <summary>
		/// Same check against the VBExpress registry branch.
		/// </summary>
		internal static bool CheckInstalledVBExpressVersion(string version, ref string installDir)
		{
			try
			{
				installDir = string.Empty;
				using (OBDELIXRegistry reg = OBDELIXRegistry.LocalMachine.OpenKey(@"Software\Microsoft\VBExpress\" + version, false))
				{
					if (reg.CurrentKey != null)
					{
						installDir = (string)reg.CurrentKey.GetValue("InstallDir", "");
						if (installDir != string.Empty)
							return true;
					}
				}
			}
			catch{}
			return false;
		}

		/// <summary>
		/// Builds ProductDir\CSharpProjects from the Express setup key; empty when ProductDir is
		/// missing or reading fails.
		/// </summary>
		internal static string GetVCSharpExpressProjectsTemplatesPath(string vsVersion)
		{
			try
			{
				using (OBDELIXRegistry reg = OBDELIXRegistry.LocalMachine.OpenKey(@"Software\Microsoft\VCSExpress\" + vsVersion + @"\Setup\VC#", false))
				{
					if (reg.CurrentKey != null)
					{
						string result = (string)reg.CurrentKey.GetValue("ProductDir", "");
						if (!string.IsNullOrEmpty(result))
						{
							result = Path.Combine(result, "CSharpProjects");
							return result;
						}
					}
				}
			}
			catch{}
			return string.Empty;
		}

		/// <summary>
		/// Builds ProductDir\VBProjects from the VB Express setup key; empty otherwise.
		/// </summary>
		internal static string GetVBExpressProjectsTemplatesPath(string vsVersion)
		{
			try
			{
				using (OBDELIXRegistry reg = OBDELIXRegistry.LocalMachine.OpenKey(@"Software\Microsoft\VBExpress\" + vsVersion + @"\Setup\VB", false))
				{
					if (reg.CurrentKey != null)
					{
						string result = (string)reg.CurrentKey.GetValue("ProductDir", "");
						if (!string.IsNullOrEmpty(result))
						{
							result = Path.Combine(result, "VBProjects");
							return result;
						}
					}
				}
			}
			catch{}
			return string.Empty;
		}

		/// <summary>
		/// Builds ProductDir\CSharpProjectItems from the same setup key as
		/// GetVCSharpExpressProjectsTemplatesPath.
		/// </summary>
		internal static string GetVCSharpExpressItemsTemplatesPath(string vsVersion)
		{
			try
			{
				using (OBDELIXRegistry reg = OBDELIXRegistry.LocalMachine.OpenKey(@"Software\Microsoft\VCSExpress\" + vsVersion + @"\Setup\VC#", false))
				{
					if (reg.CurrentKey != null)
					{
						string result = (string)reg.CurrentKey.GetValue("ProductDir", "");
						if (!string.IsNullOrEmpty(result))
						{
							result = Path.Combine(result, "CSharpProjectItems");
							return result;
						}
					}
				}
			}
			catch{}
			return string.Empty;
		}

		/// <summary>
		/// Builds ProductDir\VBProjectItems from the same setup key as
		/// GetVBExpressProjectsTemplatesPath.
		/// </summary>
		internal static string GetVBExpressItemsTemplatesPath(string vsVersion)
		{
			try
			{
				using (OBDELIXRegistry reg = OBDELIXRegistry.LocalMachine.OpenKey(@"Software\Microsoft\VBExpress\" + vsVersion + @"\Setup\VB", false))
				{
					if (reg.CurrentKey != null)
					{
						string result = (string)reg.CurrentKey.GetValue("ProductDir", "");
						if (!string.IsNullOrEmpty(result))
						{
							result = Path.Combine(result, "VBProjectItems");
							return result;
						}
					}
				}
			}
			catch{}
			return string.Empty;
		}

		/// <summary>
		/// Best-effort delete: a locked or read-only file stays in place without an error.
		/// </summary>
		internal static void DeleteFile(string fileName)
		{
			if (File.Exists(fileName))
			{
				try
				{
					File.Delete(fileName);
				}
				catch{}
			}
		}

		/// <summary>
		/// Reads the whole file into one array sized from the stream length, with a single Read
		/// call; the stream is closed even when reading throws.
		/// </summary>
		internal static byte[] LoadFile(string filename)
		{
			FileStream fs = null;
			byte[] ibuffer = null;
			try
			{
				fs = new FileStream (filename, FileMode.Open);
				ibuffer = new byte[(int)fs.Length];
				fs.Read(ibuffer, 0, ibuffer.Length);
			}
			finally
			{
				if (fs != null)
					fs.Close();
			}
			return ibuffer;
		}

		/// <summary>
		/// Loads from a byte array rather than from a path, so the assembly has no file location
		/// and the file is not held open afterwards.
		/// </summary>
		internal static Assembly LoadFrom(string assemblyfile)
		{
			byte[] ibuffer = Utilities.LoadFile(assemblyfile);
			return Assembly.Load(ibuffer);
		}

		/// <summary>
		/// The default value of the product's AssemblyFolders key, or an empty string when the key
		/// is missing.
		/// </summary>
		internal static string GetOBDELIXProductBinDirectory()
		{
			using (OBDELIXRegistry reg = OBDELIXRegistry.LocalMachine.OpenKey(@"SOFTWARE\Microsoft\.NETFramework\AssemblyFolders\ObroVik for Microsoft Office and .NET", false))
			{
				if (reg.CurrentKey != null)
				{
					return (string)reg.CurrentKey.GetValue(string.Empty, string.Empty);
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// The Edition value of the InstalledProducts key, or an empty string when the key or value
		/// is absent.
		/// </summary>
		internal static string GetOBDELIXProductEdition()
		{
			using (OBDELIXRegistry reg = OBDELIXRegistry.LocalMachine.OpenKey(@"SOFTWARE\ObroVik\InstalledProducts\ObroVik 7 for Microsoft Office and .NET\", false))
			{
				if (reg.CurrentKey != null)
				{
					return (string)reg.CurrentKey.GetValue("Edition", string.Empty);
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// Loads the project file named by the late-bound FileName property of project and returns
		/// referenced file names. Include "System.Xml" becomes "System.Xml.dll" and "lib\Foo.dll"
		/// becomes "Foo.dll". ComReference nodes are read only when Reference nodes exist;
		/// otherwise AssemblyReference RelativePath values are used. Any error returns what was
		/// gathered so far.
		/// </summary>
		internal static ArrayList GetReferenceList(object project)
		{
			ArrayList references = new ArrayList();

			XmlDocument projectDocument = null;
			try
			{
				projectDocument = new XmlDocument();
				// project is used late-bound, so any object with a string FileName property works.
				projectDocument.Load((string)project.GetType().InvokeMember(
										"FileName", BindingFlags.GetProperty, null, project, null));

				XmlNodeList nodeList = projectDocument.GetElementsByTagName("Reference");
				if (nodeList != null && nodeList.Count > 0)
				{
					XmlAttribute attr = null;
					for (int i = 0; i < nodeList.Count; i++)
					{
						attr = nodeList[i].Attributes["Include"];
						if (attr != null)
						{
							if (attr.Value.ToLower(CultureInfo.InstalledUICulture).EndsWith(".dll"))
								references.Add(Path.GetFileName(attr.Value));
							else
								references.Add(attr.Value + ".dll");
						}
					}
		
					nodeList = projectDocument.GetElementsByTagName("ComReference");
					if (nodeList != null && nodeList.Count > 0)
					{
						for (int i = 0; i < nodeList.Count; i++)
						{
							attr = nodeList[i].Attributes["Include"];
							if (attr != null)
							{
								if (attr.Value.ToLower(CultureInfo.InstalledUICulture).EndsWith(".dll"))
									references.Add(Path.GetFileName(attr.Value));
								else
									references.Add(attr.Value + ".dll");
							}
						}
					}
				}
				else
				{
					//Maybe it is a Silverlight project
					nodeList = projectDocument.GetElementsByTagName("AssemblyReference");
					// Only reached when the file has no Reference elements at all.
					if (nodeList != null && nodeList.Count > 0)
					{
						for (int i = 0; i < nodeList.Count; i++)
						{
							XmlAttribute attr = nodeList[i].Attributes["RelativePath"];
							if (attr != null)
								references.Add(Path.GetFileName(attr.Value));
						}
					}
				}
			}
			catch
			{}
			finally
			{
				projectDocument = null;
			}
			return references;
		}

        #region EmbedFileSystem
        /// <summary>
        /// Reads the whole named manifest resource of this library into a byte array.
        /// </summary>
        public static byte[] GetEmbeddedStream(string resourceName)
        {
            using (Stream s = typeof(Utilities).Assembly.GetManifestResourceStream(resourceName))
            {
                byte[] data = new byte[s.Length];
                s.Read(data, 0, (int)s.Length);
                return data;
            }
        }

        /// <summary>
        /// Decodes the resource bytes as UTF-8.
        /// </summary>
        public static string GetEmbeddedStream_s(string resourceName)
        {
            using (Stream s = typeof(Utilities).Assembly.GetManifestResourceStream(resourceName))
            {
                byte[] data = new byte[s.Length];
                s.Read(data, 0, (int)s.Length);
                return System.Text.Encoding.UTF8.GetString(data);
            }
        }

        /// <summary>
        /// The stream is left open because a Bitmap built from a stream needs that stream for the
        /// bitmap's lifetime.
        /// </summary>
        public static Bitmap GetEmbeddedBitmap(String resourceName)
        {
            Stream s = typeof(Utilities).Assembly.GetManifestResourceStream(resourceName);
            return new Bitmap(s);
        }

        public static bool IsNullOrEmpty(string text)
        {
            return string.IsNullOrEmpty(text);
        }

        // Excel 9 - 2000
        // Excel 10 - 2002/XP
        // Excel 11 - 2003
        // Excel 12 - 2007
        // Excel 14 - 2010
        // Excel 15 - 2013
        public static ArrayList GetInstalledExcelVersions(bool detectArchitecture)
        {
            string file;
            string display;
            uint binaryType;
            ArrayList retVal = new ArrayList();
            // Lists Excel versions from the registered type library's version subkeys whose win32
            // file exists, keeping majors of 9 and above. With detectArchitecture each entry packs
            // bitness into the high 16 bits: a 64-bit Excel 15 gives (64 << 16) | 15 = 4194319 and
            // a 32-bit Excel 14 gives 2097166. Any exception returns the list built so far.
            try
            {
                string excelTypeLib = "{00020813-0000-0000-C000-000000000046}";
                using (OBDELIXRegistry reg = OBDELIXRegistry.ClassesRoot.OpenKey("TypeLib\\" + excelTypeLib, false))
                {
                    if (reg.CurrentKey != null)
                    {
                        string[] versions = reg.CurrentKey.GetSubKeyNames();
                        for (int i = 0; i < versions.Length; i++)
                        {
                            using (OBDELIXRegistry reg2 = OBDELIXRegistry.OpenSubKey(reg, versions[i] + "\\0\\win32", false))
                            {
                                if (reg2.CurrentKey != null)
                                {
                                    file = (string)reg2.CurrentKey.GetValue(string.Empty, string.Empty);
                                    if (file != string.Empty)
                                    {
                                        if (File.Exists(file))
                                        {
                                            using (OBDELIXRegistry reg3 = OBDELIXRegistry.OpenSubKey(reg, versions[i], false))
                                            {
                                                if (reg3.CurrentKey != null)
                                                {
                                                    display = (string)reg3.CurrentKey.GetValue(string.Empty, string.Empty);
                                                    // Reduces a description such as "Microsoft Excel
                                                    // 15.0 Object Library" to "15.0"; an empty result
                                                    // skips the version.
                                                    display = display.Replace("Microsoft Excel", string.Empty);
                                                    display = display.Replace("Object Library", string.Empty);
                                                    display = display.Trim();
                                                    if (display != string.Empty)
                                                    {
                                                        int major = 0;
                                                        // A description without a dot gets ".0" appended, so
                                                        // the split below always yields a major part.
                                                        if (IndexOfOBDELIXString(display, NumberFormatInfo.InvariantInfo.NumberDecimalSeparator) == -1)
                                                            display = display + NumberFormatInfo.InvariantInfo.NumberDecimalSeparator + "0";
                                                        string[] ver = display.Split(NumberFormatInfo.InvariantInfo.NumberDecimalSeparator.ToCharArray());
                                                        try
                                                        {
                                                            // A non-numeric major stays 0 and is dropped by the
                                                            // test for 9 and above.
                                                            major = Convert.ToInt32(ver[0]);
                                                        }
                                                        catch { }
                                                        if (major >= 9)
                                                        {
                                                            if (detectArchitecture)
                                                            {
                                                                // 32 is kept when excel.exe is missing from the type
                                                                // library's folder or GetBinaryType fails.
                                                                int bits = 32; // Assume default.
                                                                string runtimeFile = Path.Combine(Path.GetDirectoryName(file), "excel.exe");
                                                                if (File.Exists(runtimeFile))
                                                                {
                                                                    binaryType = 0;
                                                                    if (GetBinaryType(runtimeFile, ref binaryType))
                                                                    {
                                                                        if (binaryType == WinAPI.SCS_64BIT_BINARY)
                                                                            bits = 64;
                                                                    }
                                                                }
                                                                // The low 16 bits hold the major version and the
                                                                // high bits the bitness, so callers separate them
                                                                // with & 0xFFFF and >> 16.
                                                                retVal.Add((bits << 16) | (major & 0xFFFF));
                                                            }
                                                            else
                                                                retVal.Add(major);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch { }
            return retVal;
        }

        /// <summary>
        /// Returns the folder of each registered win32 type library file that exists; versions
        /// without a win32 entry are skipped, and errors return the list so far.
        /// </summary>
        public static ArrayList GetInstalledHostDirectories(string typeLibID)
        {
            string file;
            ArrayList retVal = new ArrayList();
            try
            {
                using (OBDELIXRegistry reg = OBDELIXRegistry.ClassesRoot.OpenKey("TypeLib\\" + typeLibID, false))
                {
                    if (reg.CurrentKey != null)
                    {
                        string[] versions = reg.CurrentKey.GetSubKeyNames();
                        for (int i = 0; i < versions.Length; i++)
                        {
                            using (OBDELIXRegistry reg2 = OBDELIXRegistry.OpenSubKey(reg, versions[i] + "\\0\\win32", false))
                            {
                                if (reg2.CurrentKey != null)
                                {
                                    file = (string)reg2.CurrentKey.GetValue(string.Empty, string.Empty);
                                    if (file != string.Empty)
                                    {
                                        if (File.Exists(file))
                                        {
                                            retVal.Add(Path.GetDirectoryName(file));
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch { }
            return retVal;
        }

        /// <summary>
        /// Reads FileVersion from the first translation of the version resource; language 0x0407
        /// with code page 0x04E4 gives "\StringFileInfo\040704E4\FileVersion". "15.0.4420.1017"
        /// fills all four fields, while "1, 2, 3" splits on commas and leaves Revision untouched.
        /// Other part counts or parse errors return false.
        /// </summary>
        public static bool GetFileVersion(string filePath, ref FileVersionInfo versionInfo)
        {
            uint dwHandle = 0;
            uint fileVersionSize = GetFileVersionInfoSize(filePath, out dwHandle);
            if (fileVersionSize != 0)
            {
                IntPtr pVersionInfo = IntPtr.Zero;
                try
                {
                    // The buffer is sized by GetFileVersionInfoSize and freed in the finally block
                    // whatever happens.
                    pVersionInfo = Marshal.AllocHGlobal((int)fileVersionSize);
                    if (GetFileVersionInfo(filePath, 0, fileVersionSize, pVersionInfo))
                    {
                        uint dwLen = 0;
                        uint items = 0;
                        IntPtr lpData = IntPtr.Zero;
                        IntPtr lpData2 = IntPtr.Zero;
                        if (VerQueryValue(pVersionInfo, "\\VarFileInfo\\Translation", out lpData2, out items))
                        {
                            // First Translation entry: a language word then a code-page word,
                            // matching LANGANDCODEPAGE.
                            ushort wLangID = (ushort)Marshal.ReadInt16(lpData2);
                            ushort wCharSet = (ushort)Marshal.ReadInt16((IntPtr)((long)lpData2 + 2));

                            if (VerQueryValue(pVersionInfo, string.Format(@"\StringFileInfo\{0,4:X4}{1,4:X4}\FileVersion",
                                wLangID, wCharSet), out lpData, out dwLen))
                            {
                                string[] splittedVersion = Marshal.PtrToStringAuto(lpData).Split(new char[] { ',' });
                                // The comma form is tried first; fewer than three parts falls back
                                // to splitting on dots.
                                if (splittedVersion.Length < 3)
                                    splittedVersion = Marshal.PtrToStringAuto(lpData).Split(new char[] { '.' });
                                if (splittedVersion.Length == 3)
                                {
                                    versionInfo.Major = Convert.ToInt32(splittedVersion[0].Trim());
                                    versionInfo.Minor = Convert.ToInt32(splittedVersion[1].Trim());
                                    versionInfo.Build = Convert.ToInt32(splittedVersion[2].Trim());
                                    return true;
                                }
                                else if (splittedVersion.Length == 4)
                                {
                                    versionInfo.Major = Convert.ToInt32(splittedVersion[0].Trim());
                                    versionInfo.Minor = Convert.ToInt32(splittedVersion[1].Trim());
                                    versionInfo.Build = Convert.ToInt32(splittedVersion[2].Trim());
                                    versionInfo.Revision = Convert.ToInt32(splittedVersion[3].Trim());
                                    return true;
                                }
                            }
                        }
                    }
                }
                catch { }
                finally
                {
                    // Freed in every case; pointers returned by VerQueryValue point into this
                    // block and are not used after it.
                    if (pVersionInfo != IntPtr.Zero)
                        Marshal.FreeHGlobal(pVersionInfo);
                }
            }
            return false;
        }

        /// <summary>
        /// Picks the folder whose exeName has the highest file version among
        /// GetInstalledHostDirectories; returns an empty string when there are no folders or none
        /// beats 0.0.0.0.
        /// </summary>
        public static string GetLatestExePath(string typeLibID, string exeName)
        {
            ArrayList paths = GetInstalledHostDirectories(typeLibID);
            if (paths.Count > 0)
            {
                int latestIndex = -1;
                FileVersionInfo latestInfo = new FileVersionInfo();
                latestInfo.Major = 0;
                latestInfo.Minor = 0;
                latestInfo.Build = 0;
                latestInfo.Revision = 0;
                FileVersionInfo currInfo = new FileVersionInfo();
                for (int i = 0; i < paths.Count; i++)
                {
                    GetFileVersion(Path.Combine(((string)paths[i]), exeName), ref currInfo);
                    // Simple business logic for determining which version to use
                    //		a. the one that has the higher Major version number
                    //		b. if major numbers are same, take the one with higher Minor number
                    //		c. if both Major and Minor numbers are same, take the higher Build
                    //		d. if all three numbers are same, take the higher Revision
                    if (latestInfo.Major < currInfo.Major)  
                        latestIndex = i;
                    else if (latestInfo.Major == currInfo.Major)
                    {
                        if (latestInfo.Minor < currInfo.Minor)
                            latestIndex = i;
                        else if (latestInfo.Minor == currInfo.Minor)
                        {
                            if (latestInfo.Build < currInfo.Build)
                                latestIndex = i;
                            else if (latestInfo.Build == currInfo.Build)
                            {
                                if (latestInfo.Revision < currInfo.Revision)
                                    latestIndex = i;
                            }
                        }
                    }
                    // latestInfo takes a copy of the struct; with 14.0.4760.1000 at index 0 and
                    // 15.0.4420.1017 at index 1, index 1 wins on Major.
                    if (latestIndex == i)
                        latestInfo = currInfo;
		        }
                if (latestIndex != -1)
                    return Path.Combine(((string)paths[latestIndex]), exeName);
            }
            return string.Empty;
        }

        /// <summary>
        /// Maps a single-bit host flag to its 1-based bit position: 1 gives 1, 4 gives 3 and 0x400
        /// gives 11. Combined flags or any other value give 0.
        /// </summary>
        public static int IndexOfApp(int host)
        {
            if (host == 1)
                return 1;
            if (host == 2)
                return 2;
            if (host == 4)
                return 3;
            if (host == 8)
                return 4;
            if (host == 16)
                return 5;
            if (host == 32)
                return 6;
            if (host == 0x40)
                return 7;
            if (host == 0x80)
                return 8;
            if (host == 0x100)
                return 9;
            if (host == 0x200)
                return 10;
            if (host == 0x400)
                return 11;
            return 0;
        }

        /// <summary>
        /// Looks up tlbVersion under the fixed type library key and returns true only when the
        /// win32 file, or else the win64 one, exists.
        /// </summary>
        public static bool IsOfficeInstalled(string tlbVersion)
        {
            string result = string.Empty;
            using (OBDELIXRegistry node = OBDELIXRegistry.ClassesRoot.OpenKey("TypeLib\\{2DF8D04C-5BFA-101B-BDE5-00AA0044DE52}", false))
            {
                if (node.CurrentKey != null)
                {
                    using (OBDELIXRegistry versionKey = OBDELIXRegistry.OpenSubKey(node, tlbVersion, false))
                    {
                        if (versionKey.CurrentKey != null)
                        {
                            using (OBDELIXRegistry win32Key = OBDELIXRegistry.OpenSubKey(versionKey, "0\\win32", false))
                            {
                                if (win32Key.CurrentKey != null)
                                {
                                    result = (string)win32Key.CurrentKey.GetValue(string.Empty, string.Empty);
                                    result = Path.GetFullPath(result);
                                }
                                else
                                {
                                    // win64 is consulted only when no 0\win32 key exists.
                                    using (OBDELIXRegistry win64Key = OBDELIXRegistry.OpenSubKey(versionKey, "0\\win64", false))
                                    {
                                        if (win64Key.CurrentKey != null)
                                        {
                                            result = (string)win64Key.CurrentKey.GetValue(string.Empty, string.Empty);
                                            result = Path.GetFullPath(result);
                                        }
                                    }
                                }
                            }
                            if (File.Exists(result))
                                return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Lists install-root subfolders matching "v?.*" that contain CONFIG\machine.config;
        /// "v4.0.30319" matches, while a name with two characters before the first dot does not.
        /// Errors return what was found so far.
        /// </summary>
        public static ArrayList GetFrameworkVersions()
        {
            ArrayList result = new ArrayList();
            try
            {
                using (OBDELIXRegistry reg = OBDELIXRegistry.LocalMachine.OpenKey("SOFTWARE\\Microsoft\\.NETFramework", false))
                {
                    if (reg.CurrentKey != null)
                    {
                        string installRoot = (string)reg.CurrentKey.GetValue("InstallRoot", string.Empty);
                        if (installRoot != string.Empty)
                        {
                            string[] subDirs = Directory.GetDirectories(installRoot, "v?.*");
                            for (int i = 0; i < subDirs.Length; i++)
                            {
                                if (File.Exists(Path.Combine(subDirs[i], "CONFIG\\machine.config")))
                                    result.Add(Path.GetFileName(subDirs[i]));
                            }
                        }
                    }
                }
            }
            catch
            { }
            return result;
        }

        /// <summary>
        /// The Microsoft.NET folder under the Windows folder, reached from the system folder by
        /// going one level up, with a trailing separator.
        /// </summary>
        public static string GetRootFrameworkFolder()
        {
            string dirName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), @"..\");
            dirName = Path.GetFullPath(Path.Combine(dirName, @"Microsoft.NET\"));
            return dirName;
        }

        /// <summary>
        /// "14.0" gives 14 and "15" gives 15; without a '.', the current culture's decimal
        /// separator is tried, and any parse failure returns 0.
        /// </summary>
        internal static int GetMajorHostVersion(string hostVersion)
        {
            int retVal = 0;
            try
            {
                int pos = hostVersion.IndexOf('.');
                if (pos < 0)
                    pos = hostVersion.IndexOf(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
                retVal = Convert.ToInt32(pos < 0 ? hostVersion : hostVersion.Substring(0, pos));
            }
            catch
            { }
            return retVal;
        }

        /// <summary>
        /// Network-deployed means adxloader.dll.manifest beside the module's assembly has an msi
        /// element with an installationUrl child element.
        /// </summary>
        public static bool IsNetworkDeployed(object module)
        {
            Uri uri = new Uri(module.GetType().Assembly.CodeBase);
            string input = Path.Combine(Path.GetDirectoryName(uri.LocalPath), "adxloader.dll.manifest");
            if (File.Exists(input))
            {
                XmlDocument document = new XmlDocument();
                XmlTextReader reader = null;
                try
                {
                    reader = new XmlTextReader(input);
                    document.Load(reader);
                }
                finally
                {
                    if (reader != null)
                        reader.Close();
                }
                XmlNodeList list = document.GetElementsByTagName(installerAttributeName);
                if (list.Count > 0)
                {
                    XmlNode xnode = list[0];
                    XmlElement xelem = xnode["installationUrl"];
                    if (xelem != null)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when MSI returns the VersionString property for the code; valueSize passes a
        /// 255-character capacity and the buffer holds one more for the terminator.
        /// </summary>
        private static bool IsProductInstalled(string productCode)
        {
            uint valueSize = 0xff;
            StringBuilder buff = new StringBuilder((int)valueSize + 1);

            MsiError status = MsiGetProductInfo(productCode, "VersionString", buff, ref valueSize);
            if (status == MsiError.Success)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reads the product code from the manifest's msi element. elevated keeps its incoming
        /// value unless loaderSettings has a privileges attribute; any value other than "user", in
        /// any letter case, sets it true.
        /// </summary>
        private static string GetProductCode(object module, ref bool elevated)
        {
            Uri uri = new Uri(module.GetType().Assembly.CodeBase);
            string input = Path.Combine(Path.GetDirectoryName(uri.LocalPath), "adxloader.dll.manifest");
            if (File.Exists(input))
            {
                XmlDocument document = new XmlDocument();
                XmlTextReader reader = null;
                try
                {
                    reader = new XmlTextReader(input);
                    document.Load(reader);
                }
                finally
                {
                    if (reader != null)
                        reader.Close();
                }

                XmlNodeList xsettingsList = document.GetElementsByTagName("loaderSettings");
                if (xsettingsList.Count > 0)
                {
                    XmlNode xsettingsNode = xsettingsList[0];
                    XmlAttribute priv = xsettingsNode.Attributes["privileges"];
                    if (priv != null)
                        elevated = !CompareOBDELIXStrings(priv.Value, "user");
                }

                XmlNodeList xinstallerList = document.GetElementsByTagName(installerAttributeName);
                if (xinstallerList.Count > 0)
                {
                    XmlNode xinstallerNode = xinstallerList[0];
                    XmlElement xelem = xinstallerNode["productCode"];
                    if (xelem != null && xelem.HasChildNodes)
                        return xelem.FirstChild.Value;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// A non-empty url is returned unchanged; otherwise the manifest's installationUrl is used.
        /// version and language are set from the manifest whenever present, whatever url is.
        /// </summary>
        private static string GetInstallationUrl(object module, string url, ref string version, ref string language)
        {
            Uri uri = new Uri(module.GetType().Assembly.CodeBase);
            string input = Path.Combine(Path.GetDirectoryName(uri.LocalPath), "adxloader.dll.manifest");
            if (File.Exists(input))
            {
                XmlDocument document = new XmlDocument();
                XmlTextReader reader = null;
                try
                {
                    reader = new XmlTextReader(input);
                    document.Load(reader);
                }
                finally
                {
                    if (reader != null)
                        reader.Close();
                }

                XmlNodeList xinstallerList = document.GetElementsByTagName(installerAttributeName);
                if (xinstallerList.Count > 0)
                {
                    XmlNode xinstallerNode = xinstallerList[0];

                    XmlElement xelem = xinstallerNode["version"];
                    if (xelem != null && xelem.HasChildNodes)
                        version = xelem.FirstChild.Value;

                    xelem = xinstallerNode["language"];
                    if (xelem != null && xelem.HasChildNodes)
                        language = xelem.FirstChild.Value;

                    if (Utilities.IsNullOrEmpty(url))
                    {
                        xelem = xinstallerNode["installationUrl"];
                        if (xelem != null && xelem.HasChildNodes)
                            return xelem.FirstChild.Value;
                    }
                }
            }
            return url;
        }

        /// <summary>
        /// Returns false unless the module is network-deployed with a product code. Administrators
        /// get true when MSI does not report the product for the given SID and context, else
        /// whether its version can be read. Others get true on Windows 6.0 and later, and on older
        /// systems only when the loader runs with user privileges.
        /// </summary>
        public static bool IsUpdatable(object module)
        {
            if (IsNetworkDeployed(module))
            {
                // IsInRole reads the current token, so an administrator running without elevation
                // under UAC takes the non-administrator branch.
                WindowsIdentity identity = WindowsIdentity.GetCurrent();
                WindowsPrincipal principal = new WindowsPrincipal(identity);
                bool elevated = true;
                string productCode = GetProductCode(module, ref elevated);
                if (!string.IsNullOrEmpty(productCode))
                {
                    if (principal.IsInRole(WindowsBuiltInRole.Administrator))
                    {
                        uint pcchSid = 0;
                        // Null output buffers and a zero SID length mean only the return code is
                        // used.
                        MsiError publishedProduct = MsiEnumProductsEx(productCode, "s-1-1-0", (uint)MsiInstallContext.All, 0, IntPtr.Zero, IntPtr.Zero, null, ref pcchSid);
                        if (publishedProduct != MsiError.Success)
                            return true;

                        return IsProductInstalled(productCode);
                    }
                    else
                    {
                        if (Environment.OSVersion.Version.Major >= 6)
                            return true;
                        else
                            return !elevated;
                    }
                }
            }
            return false;
        }

        public static string CheckForUpdates(object module)
        {
            return CheckForUpdates(module, string.Empty);
        }

        /// <summary>
        /// Resolves the publish location, fetches version_info.xml from it into a local file and
        /// returns the update URL or page GetLatestUpdateVersion picks, or an empty string. Web
        /// locations download through URLDownloadToCacheFile; any other location is copied into
        /// InternetCache\Low.
        /// </summary>
        public static string CheckForUpdates(object module, string url)
        {
            // Do we have an Update URL?
            string publishUrl = string.Empty;
            string currentVersion = string.Empty;
            string language = string.Empty;
            publishUrl = GetInstallationUrl(module, url, ref currentVersion, ref language);
            if (!string.IsNullOrEmpty(publishUrl))
            {
                string verInfo = string.Empty;
                // ParseTargetLocation may rewrite a relative path into an absolute one through the
                // ref argument.
                PublishType publishType = ParseTargetLocation(ref publishUrl, null);
                if (publishType == PublishType.WebSite)
                {
                    publishUrl = PathUtil.CombineUrl(publishUrl, "version_info.xml");

                    StringBuilder szFileName = new StringBuilder(256);
                    int returnInt = Utilities.URLDownloadToCacheFile(null, publishUrl, szFileName, (uint)szFileName.Capacity, 0, null);
                    if (returnInt != 0)
                        throw new Win32Exception(returnInt);
                    verInfo = szFileName.ToString();
                }
                else
                {
                    publishUrl = Path.Combine(publishUrl, "version_info.xml");
                    string tempPath = Environment.GetFolderPath(Environment.SpecialFolder.InternetCache);
                    tempPath = Path.Combine(tempPath, "Low");
                    if (!Directory.Exists(tempPath))
                        Directory.CreateDirectory(tempPath);
                    tempPath = Path.Combine(tempPath, "version_info.xml");
                    // Overwrites an earlier version_info.xml in that folder; a missing source file
                    // makes File.Copy throw.
                    File.Copy(publishUrl, tempPath, true);
                    verInfo = tempPath;
                }

                if (File.Exists(verInfo))
                {
                    string result = GetLatestUpdateVersion(verInfo, currentVersion, language);
                    try
                    {
                        // The local copy is deleted after reading; a failure to delete is ignored.
                        File.Delete(verInfo);
                    }
                    catch { }
                    return result;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Compares only three-part versions, part by part: "2.0.0" against "1.9.9" gives 1, equal
        /// versions give 0, "1.2.3" against "1.2.10" gives -1. Any other part count gives -1, and
        /// parts left unparsed after a conversion failure stay 0.
        /// </summary>
        private static int CompareVersions(string versionA, string versionB)
        {
            string[] splittedA = versionA.Split(new char[] { '.' });
            string[] splittedB = versionB.Split(new char[] { '.' });
            if (splittedA.Length == 3 && splittedB.Length == 3)
            {
                int iA = 0;
                int iB = 0;
                int iC = 0;
                int iD = 0;
                int iE = 0;
                int iF = 0;
                try
                {
                    iA = Convert.ToInt32(splittedA[0]);
                    iB = Convert.ToInt32(splittedA[1]);
                    iC = Convert.ToInt32(splittedA[2]);
                    iD = Convert.ToInt32(splittedB[0]);
                    iE = Convert.ToInt32(splittedB[1]);
                    iF = Convert.ToInt32(splittedB[2]);
                }
                catch { }
                if (iA == iD && iB == iE && iC == iF)
                    return 0;
                else if (iA > iD)
                    return 1;
                else if (iA == iD)
                {
                    if (iB > iE)
                        return 1;
                    else if (iB == iE)
                    {
                        if (iC > iF)
                            return 1;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Takes the first product child whose language attribute matches, then the highest version
        /// child newer than currentVersion. A webPage update returns preferences/webPage when set;
        /// otherwise the result is installationUrl/language/version name/ plus setup.exe for
        /// "bootstrapper" or the root's name attribute plus ".exe", e.g. ".../en/2.1.0/MyApp.exe".
        /// </summary>
        private static string GetLatestUpdateVersion(string versionInfoPath, string currentVersion, string language)
        {
            XmlDocument document = new XmlDocument();
            XmlTextReader reader = null;
            try
            {
                reader = new XmlTextReader(versionInfoPath);
                // With no resolver, external DTDs and entities referenced by the file are not
                // fetched.
                reader.XmlResolver = null;
                document.Load(reader);
            }
            finally
            {
                if (reader != null)
                    reader.Close();
            }

            string appName;
            XmlElement xRoot = document.DocumentElement;
            if (xRoot != null)
            {
                XmlAttribute attr = xRoot.Attributes["name"];
                // Reads the root's name attribute, which becomes the executable name for
                // non-bootstrapper updates.
                appName = attr.Value;
                if (xRoot.HasChildNodes)
                {
                    XmlNode xProduct = null;
                    XmlNode xNode;
                    XmlNodeList nodeList = xRoot.ChildNodes;
                    for (int i = 0; i < nodeList.Count; i++)
                    {
                        xNode = nodeList[i];
                        if (CompareOBDELIXStrings(xNode.Name, "product"))
                        {
                            attr = xNode.Attributes["language"];
                            if (attr != null && CompareOBDELIXStrings(attr.Value, language))
                            {
                                xProduct = xNode;
                                break;
                            }
                        }
                    }
                    XmlNode xVersion = null;
                    // The bar rises each time a newer version is found, so the loop ends holding
                    // the highest, whatever the order in the file.
                    string compareVersion = currentVersion;
                    if (xProduct != null)
                    {
                        if (xProduct.HasChildNodes)
                        {
                            XmlNodeList versionNodeList = xProduct.ChildNodes;
                            for (int i = 0; i < versionNodeList.Count; i++)
                            {
                                xNode = versionNodeList[i];
                                if (CompareOBDELIXStrings(xNode.Name, "version"))
                                {
                                    attr = xNode.Attributes["name"];
                                    if (attr != null && Utilities.CompareVersions(attr.Value, compareVersion) > 0)
                                    {
                                        xVersion = xNode;
                                        compareVersion = attr.Value;
                                    }
                                }
                            }
                        }
                        if (xVersion != null)
                        {
                            attr = xVersion.Attributes["updateType"];
                            if (attr != null)
                            {
                                // A webPage update without a non-empty webPage preference falls
                                // through to the installationUrl handling.
                                if (CompareOBDELIXStrings(attr.Value, "webPage"))
                                {
                                    string webPageUrl = string.Empty;
                                    XmlNode xPreferences = xVersion["preferences"];
                                    if (xPreferences != null && xPreferences.HasChildNodes)
                                    {
                                        XmlNode xWebPage = xPreferences["webPage"];
                                        if (xWebPage != null && xWebPage.HasChildNodes)
                                        {
                                            webPageUrl = xWebPage.FirstChild.Value;
                                            if (!Utilities.IsNullOrEmpty(webPageUrl))
                                                return webPageUrl;
                                        }
                                    }
                                }
                                attr = xVersion.Attributes["installationUrl"];
                                if (attr != null)
                                {
                                    string fileUpdateUrl = attr.Value;
                                    PublishType publishType = ParseTargetLocation(ref fileUpdateUrl, null);
                                    if (publishType == PublishType.WebSite)
                                    {
                                        // Web locations combine with PathUtil.CombineUrl; the else
                                        // branch uses Path.Combine for file-system locations.
                                        fileUpdateUrl = PathUtil.CombineUrl(fileUpdateUrl, language);
                                        attr = xVersion.Attributes["name"];
                                        if (attr != null)
                                        {
                                            fileUpdateUrl = PathUtil.CombineUrl(fileUpdateUrl, attr.Value);
                                            attr = xVersion.Attributes["updateType"];
                                            if (attr != null)
                                            {
                                                if (CompareOBDELIXStrings(attr.Value, "bootstrapper"))
                                                    fileUpdateUrl = PathUtil.CombineUrl(fileUpdateUrl, "setup.exe");
                                                else
                                                    fileUpdateUrl = PathUtil.CombineUrl(fileUpdateUrl, appName + ".exe");
                                                return fileUpdateUrl;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        fileUpdateUrl = Path.Combine(fileUpdateUrl, language);
                                        attr = xVersion.Attributes["name"];
                                        if (attr != null)
                                        {
                                            fileUpdateUrl = Path.Combine(fileUpdateUrl, attr.Value);
                                            attr = xVersion.Attributes["updateType"];
                                            if (attr != null)
                                            {
                                                if (CompareOBDELIXStrings(attr.Value, "bootstrapper"))
                                                    fileUpdateUrl = Path.Combine(fileUpdateUrl, "setup.exe");
                                                else
                                                    fileUpdateUrl = Path.Combine(fileUpdateUrl, appName + ".exe");
                                                return fileUpdateUrl;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Starts fullPath directly without the shell and blocks until it exits.
        /// </summary>
        private static void RunUpdateProcess(string fullPath)
        {
            Process process = new Process();
            process.StartInfo.FileName = fullPath;
            process.StartInfo.UseShellExecute = false;
            process.Start();
            process.WaitForExit();
        }

        private static string GetDownloaderFileName(string setupEXEPath)
        {
            return string.Empty;
        }

        /// <summary>
        /// Starts an update from a web URL or a file path. A web setup.exe goes through
        /// URLDownloadToCacheFile; another web .exe is downloaded with DownloadFile to
        /// InternetCache\Low; a local .exe is copied there first; other extensions are opened by
        /// the shell. Inputs that fit none of these throw ApplicationException.
        /// </summary>
        public static void LaunchUpdates(object module, string updateUrl)
        {
            try
            {
                if (PathUtil.IsWebUrl(updateUrl))
                {
                    if (!PathUtil.UrlExists(updateUrl))
                        throw new System.IO.FileNotFoundException("File '" + updateUrl + "' is not found.");

                    // The last path segment is taken as the file name, so an URL ending with a
                    // folder has no extension and falls through to the exception at the end.
                    string[] urlSegments = PathUtil.GetPathSegments(updateUrl);
                    if (urlSegments.Length > 0)
                    {
                        string fileName = urlSegments[urlSegments.Length - 1];
                        if (Path.HasExtension(fileName))
                        {
                            // The comparison is case-sensitive, so a file ending in ".EXE" is
                            // passed to the shell instead.
                            if (Path.GetExtension(fileName) == ".exe")
                            {
                                if (fileName.ToLowerInvariant() == "setup.exe")
                                {
                                    StringBuilder szFileName = new StringBuilder(256);
                                    int returnInt = Utilities.URLDownloadToCacheFile(null, updateUrl,
                                        szFileName, (uint)szFileName.Capacity, 0, null);
                                    if (returnInt != 0)
                                        throw new Win32Exception(returnInt);

                                    string filePath = szFileName.ToString();
                                    System.Diagnostics.ProcessStartInfo startInfo = new ProcessStartInfo(filePath);
                                    startInfo.WorkingDirectory = Path.GetDirectoryName(filePath);
                                    System.Diagnostics.Process.Start(startInfo);
                                }
                                else
                                {
                                    string tPath = Environment.GetFolderPath(Environment.SpecialFolder.InternetCache);
                                    tPath = Path.Combine(tPath, "Low");
                                    if (!Directory.Exists(tPath))
                                        Directory.CreateDirectory(tPath);
                                    string downloadedPath = Path.Combine(tPath, fileName);
                                    DownloadFile(updateUrl, downloadedPath);
                                    System.Diagnostics.ProcessStartInfo startInfo = new ProcessStartInfo(downloadedPath);
                                    startInfo.WorkingDirectory = Path.GetDirectoryName(downloadedPath);
                                    System.Diagnostics.Process.Start(startInfo);
                                }
                            }
                            else
                                System.Diagnostics.Process.Start(updateUrl);
                            return;
                        }
                    }
                }
                else if (PathUtil.IsPath(updateUrl))
                {
                    if (!File.Exists(updateUrl))
                        throw new System.IO.FileNotFoundException("File '" + updateUrl + "' is not found.");

                    if (Path.HasExtension(updateUrl))
                    {
                        if (Path.GetExtension(updateUrl) == ".exe")
                        {
                            string tPath = Environment.GetFolderPath(Environment.SpecialFolder.InternetCache);
                            tPath = Path.Combine(tPath, "Low");
                            if (!Directory.Exists(tPath))
                                Directory.CreateDirectory(tPath);

                            string downloadedPath = Path.Combine(tPath, Path.GetFileName(updateUrl));
                            // Overwrites an earlier copy with the same name before starting it
                            // from the cache folder.
                            File.Copy(updateUrl, downloadedPath, true);
                            System.Diagnostics.ProcessStartInfo startInfo = new ProcessStartInfo(downloadedPath);
                            startInfo.WorkingDirectory = Path.GetDirectoryName(downloadedPath);
                            System.Diagnostics.Process.Start(startInfo);
                        }
                        else
                            System.Diagnostics.Process.Start(updateUrl);
                        return;
                    }
                }
            }
            catch (Win32Exception e)
            {
                // Native error 1223 ends the method quietly; any other Win32 error propagates to
                // the caller.
                if (e.NativeErrorCode == 1223)
                    return;
                else
                    throw;
            }
            // Reached when nothing was started: no path segments, no extension, or an input that
            // is neither a web URL nor a path.
            throw new System.ApplicationException("The update Url is not correctly formed.");
        }

        /// <summary>
        /// Starts fullPath with a primary token duplicated from this process's token and does not
        /// wait for it. Any failed call throws a Win32Exception with the last Win32 error; handles
        /// are closed in the finally block.
        /// </summary>
        public static void CreateProcessAsUser(string fullPath)
        {
            IntPtr hToken = IntPtr.Zero;
            IntPtr newToken = IntPtr.Zero;
            IntPtr pSid = IntPtr.Zero;

            STARTUPINFO si = new STARTUPINFO();
            PROCESS_INFORMATION pi = new PROCESS_INFORMATION();
            try
            {
                pi.hProcess = IntPtr.Zero;
                pi.hThread = IntPtr.Zero;
                // cb must carry the structure size before the call.
                si.cb = (uint)Marshal.SizeOf(typeof(STARTUPINFO));

                // Obtain a handle to the access token of the current process
                if (!Utilities.OpenProcessToken(Utilities.GetCurrentProcess(),
                    TOKEN_ASSIGN_PRIMARY | TOKEN_DUPLICATE | TOKEN_QUERY | TOKEN_ADJUST_DEFAULT, out hToken))
                    throw new Win32Exception(Marshal.GetLastWin32Error());

                // The duplicate, not the original token, is what the new process runs under.
                if (!Utilities.DuplicateTokenEx(hToken, 0, IntPtr.Zero, 2, 1, ref newToken))
                    throw new Win32Exception(Marshal.GetLastWin32Error());

                // fullPath goes in as the command line with no application name, so a path
                // containing spaces must arrive already quoted.
                if (!Utilities.CreateProcessAsUser(newToken, null, fullPath,
                    IntPtr.Zero, IntPtr.Zero, false, 0, IntPtr.Zero, null, ref si, ref pi))
                    throw new Win32Exception(Marshal.GetLastWin32Error());
            }
            finally
            {
                // Handles are closed whether or not the process started; closing them does not end
                // the process.
                if (pi.hProcess != IntPtr.Zero)
                    Utilities.CloseHandle(pi.hProcess);
                if (pi.hThread != IntPtr.Zero)
                    Utilities.CloseHandle(pi.hThread);
                if (pSid != IntPtr.Zero)
                    Utilities.LocalFree(pSid);
                if (newToken != IntPtr.Zero)
                    Utilities.CloseHandle(newToken);
                if (hToken != IntPtr.Zero)
                    Utilities.CloseHandle(hToken);
            }
        }

        /// <summary>
        /// Deletes any existing destFile first, ignoring failures, and downloads with caching
        /// disabled so no cached copy of the URL is returned.
        /// </summary>
        public static void DownloadFile(string url, string destFile)
        {
            if (File.Exists(destFile))
            {
                try
                {
                    File.Delete(destFile);
                }
                catch
                { }
            }
            using (WebClient wc = new WebClient())
            {
                wc.CachePolicy = new RequestCachePolicy(RequestCacheLevel.NoCacheNoStore);
                wc.DownloadFile(url, destFile); 
            }
        }

        /// <summary>
        /// Classifies targetLocation in the order FTP, web, UNC, then local. Only local paths are
        /// rewritten: resolved against fullPath when given, otherwise by PathUtil.Resolve alone.
        /// Anything not FTP, web or UNC counts as Local.
        /// </summary>
        public static PublishType ParseTargetLocation(ref string targetLocation, string fullPath)
        {
            if (PathUtil.IsFtpUrl(targetLocation))
                return PublishType.Ftp;

            if (PathUtil.IsWebUrl(targetLocation))
                return PublishType.WebSite;

            if (PathUtil.IsUncPath(targetLocation))
                return PublishType.Server;

            if (PathUtil.IsPath(targetLocation))
            {
                if (!Utilities.IsNullOrEmpty(fullPath))
                    targetLocation = PathUtil.Resolve(targetLocation, fullPath);
                else
                    targetLocation = PathUtil.Resolve(targetLocation);
            }

            return PublishType.Local;
        }

        /// <summary>
        /// Tries the requested Windows SDK's InstallationFolder, then CurrentInstallFolder; either
        /// counts only if it has a BootStrapper folder with at least one subfolder. Last, the
        /// parent of the GenericBootstrapper 3.5 Path is used without that check.
        /// </summary>
        public static string GetSDKRootDirectory(string sdkVersion)
        {
            string sdkRootPath = string.Empty;
            using (OBDELIXRegistry reg = OBDELIXRegistry.LocalMachine.OpenKey("SOFTWARE\\Microsoft\\Microsoft SDKs\\Windows\\" + sdkVersion, false))
            {
                if (reg.CurrentKey != null)
                {
                    sdkRootPath = (string)reg.CurrentKey.GetValue("InstallationFolder", string.Empty);
                    if (!string.IsNullOrEmpty(sdkRootPath))
                    {
                        if (Directory.Exists(Path.Combine(sdkRootPath, "BootStrapper")))
                        {
                            string[] files = Directory.GetDirectories(Path.Combine(sdkRootPath, "BootStrapper"));
                            if (files.Length == 0)
                                sdkRootPath = string.Empty;
                        }
                        else
                            sdkRootPath = string.Empty;
                    }
                }
            }
            if (string.IsNullOrEmpty(sdkRootPath))
            {
                using (OBDELIXRegistry reg = OBDELIXRegistry.LocalMachine.OpenKey("SOFTWARE\\Microsoft\\Microsoft SDKs\\Windows", false))
                {
                    if (reg.CurrentKey != null)
                    {
                        sdkRootPath = (string)reg.CurrentKey.GetValue("CurrentInstallFolder", string.Empty);
                        if (!string.IsNullOrEmpty(sdkRootPath))
                        {
                            if (Directory.Exists(Path.Combine(sdkRootPath, "BootStrapper")))
                            {
                                string[] files = Directory.GetDirectories(Path.Combine(sdkRootPath, "BootStrapper"));
                                if (files.Length == 0)
                                    sdkRootPath = string.Empty;
                            }
                            else
                                sdkRootPath = string.Empty;
                        }
                    }
                }
            }
            if (string.IsNullOrEmpty(sdkRootPath))
            {
                using (OBDELIXRegistry reg = OBDELIXRegistry.LocalMachine.OpenKey("SOFTWARE\\Microsoft\\GenericBootstrapper\\3.5", false))
                {
                    if (reg.CurrentKey != null)
                    {
                        sdkRootPath = (string)reg.CurrentKey.GetValue("Path", string.Empty);
                        if (!string.IsNullOrEmpty(sdkRootPath))
                        {
                            sdkRootPath = Path.GetFullPath(Path.Combine(sdkRootPath, @"..\"));
                        }
                    }
                }
            }
            return sdkRootPath;
        }

        /// <summary>
        /// Maps each install-root folder such as "v4.0.30319" to its full path, keeping names that
        /// become an integer once "v" and dots are removed ("4030319"). Keys sort as strings, not
        /// as versions.
        /// </summary>
        public static SortedList GetAvailableFrameworks()
        {
            SortedList result = new SortedList();
            using (OBDELIXRegistry reg = OBDELIXRegistry.LocalMachine.OpenKey("SOFTWARE\\Microsoft\\.NETFramework", false))
            {
                if (reg.CurrentKey != null)
                {
                    string installRoot = (string)reg.CurrentKey.GetValue("InstallRoot", string.Empty);
                    if (Directory.Exists(installRoot))
                    {
                        string[] frameworkDirs = Directory.GetDirectories(installRoot, "v*.*", SearchOption.TopDirectoryOnly);
                        string frameworkName;
                        string tempVer;
                        for (int i = 0; i < frameworkDirs.Length; i++)
                        {
                            frameworkName = Path.GetFileName(frameworkDirs[i]);
                            try
                            {
                                tempVer = frameworkName.ToLowerInvariant().Replace("v", "");
                                tempVer = tempVer.Replace(".", "");
                                Convert.ToInt32(tempVer);
                            }
                            catch
                            {
                                continue;
                            }
                            result[frameworkName] = frameworkDirs[i];
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Last key in the list's string order, or an empty string when no folder qualified.
        /// </summary>
        public static string GetLatestFrameworkVersion()
        {
            SortedList frameworks = GetAvailableFrameworks();
            if (frameworks.Count > 0)
            {
                return (string)frameworks.GetKey(frameworks.Keys.Count - 1);
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns logFileLocation from the first loaderSettings child of the root that has one;
        /// any error returns an empty string.
        /// </summary>
        public static string GetLoaderLogPath(string manifestFile)
        {
            string result = string.Empty;
            if (File.Exists(manifestFile))
            {
                try
                {
                    XmlDocument document = new XmlDocument();
                    XmlTextReader reader = null;
                    try
                    {
                        reader = new XmlTextReader(manifestFile);
                        document.Load(reader);
                    }
                    finally
                    {
                        if (reader != null)
                            reader.Close();
                    }

                    XmlNode xTree;
                    XmlElement xElem;
                    XmlElement xRoot = document.DocumentElement;
                    for (int i = 0; i < xRoot.ChildNodes.Count; i++)
                    {
                        xTree = xRoot.ChildNodes[i];
                        if (CompareOBDELIXStrings(xTree.Name, "loaderSettings"))
                        {
                            xElem = xTree["logFileLocation"];
                            if (xElem != null)
                            {
                                result = xElem.FirstChild.Value;
                                break;
                            }
                        }
                    }
                }
                catch
                { }
            }
            return result;
        }

        /// <summary>
        /// Displays a MessageBox within an ObroVik product
        /// </summary>
        /// <param name="parent">IWin32Window</param>
        /// <param name="text">Message</param>  
        /// <param name="caption">Title of a dialog box</param>  
        /// <param name="buttons">MessageBoxExButtons</param>  
        /// <param name="icon">MessageBoxExIcon</param>  
        /// <returns>Value of the button clicked by user</returns> 
        public static string MessageBox(IWin32Window parent, string text, string caption, MessageBoxExButtons buttons,
                    MessageBoxExIcon icon)
        {
            // Centred on screen with no application icon and OK as the default.
            return MessageBox(parent, FormStartPosition.CenterScreen, null, false, text, caption, buttons, icon, MessageBoxExButtons.Ok);
        }

        public static string MessageBox(IWin32Window parent, FormStartPosition startPosition, string text, string caption, MessageBoxExButtons buttons,
                    MessageBoxExIcon icon)
        {
            return MessageBox(parent, startPosition, null, false, text, caption, buttons, icon, MessageBoxExButtons.Ok);
        }

        /// <summary>
        /// Displays a MessageBox within an ObroVik product
        /// </summary>
        /// <param name="parent">IWin32Window</param>
        /// <param name="text">Message</param>  
        /// <param name="caption">Title of a dialog box</param>  
        /// <param name="buttons">MessageBoxExButtons</param>  
        /// <param name="icon">MessageBoxExIcon</param>  
        /// <param name="defaultButton">MessageBoxExButtons</param>  
        /// <returns>Value of the button clicked by user</returns> 
        public static string MessageBox(IWin32Window parent, string text, string caption, MessageBoxExButtons buttons,
                            MessageBoxExIcon icon, MessageBoxExButtons defaultButton)
        {
            return MessageBox(parent, FormStartPosition.CenterScreen, null, false, text, caption, buttons, icon, defaultButton);
        }

        public static string MessageBox(IWin32Window parent, Icon appIcon, bool showAppIcon, string text, string caption, MessageBoxExButtons buttons,
                    MessageBoxExIcon icon)
        {
            return MessageBox(parent, FormStartPosition.CenterScreen, appIcon, showAppIcon, text, caption, buttons, icon, MessageBoxExButtons.Ok);
        }

        /// <summary>
        /// Displays a MessageBox within an ObroVik product
        /// </summary>
        /// <param name="parent">IWin32Window</param>
        /// <param name="startPosition">FormStartPosition</param>
        /// <param name="appIcon">Icon</param>
        /// <param name="showAppIcon">bool</param>
        /// <param name="text">Message</param>  
        /// <param name="caption">Title of a dialog box</param>  
        /// <param name="buttons">MessageBoxExButtons</param>  
        /// <param name="icon">MessageBoxExIcon</param>  
        /// <param name="defaultButton">MessageBoxExButtons</param>  
        /// <returns>Value of the button clicked by user</returns> 
        public static string MessageBox(IWin32Window parent, FormStartPosition startPosition, Icon appIcon, bool showAppIcon, string text, string caption, MessageBoxExButtons buttons,
                            MessageBoxExIcon icon, MessageBoxExButtons defaultButton)
        {
            // Builds a MessageBoxEx under a fixed name and adds buttons for the first matching
            // set: Abort+Retry+Ignore, Retry+Cancel, Yes+No+Cancel, Cancel with OK, Yes+No, else
            // OK plus any other flagged buttons. Noneset makes the first button the default; in
            // the named sets the last button becomes the cancel button.
            string result = string.Empty;
            MessageBoxEx messageBox = null;
            try
            {
                messageBox = MessageBoxExManager.CreateMessageBox("ObroVik for Microsoft Office and .NET");
                messageBox.Caption = caption;
                messageBox.Font = SystemFonts.MessageBoxFont;
                if (appIcon != null)
                    messageBox.AppIcon = appIcon;
                messageBox.ShowAppIcon = showAppIcon;
                messageBox.StartPosition = startPosition;
                if ((buttons & MessageBoxExButtons.Abort) == MessageBoxExButtons.Abort &&
                    (buttons & MessageBoxExButtons.Retry) == MessageBoxExButtons.Retry &&
                    (buttons & MessageBoxExButtons.Ignore) == MessageBoxExButtons.Ignore)
                {
                    if (defaultButton == MessageBoxExButtons.Noneset)
                        messageBox.AddButton(MessageBoxExButtons.Abort, true);
                    else
                        messageBox.AddButton(MessageBoxExButtons.Abort, defaultButton == MessageBoxExButtons.Abort);
                    messageBox.AddButton(MessageBoxExButtons.Retry, defaultButton == MessageBoxExButtons.Retry);
                    messageBox.NativeForm.CustomCancelButton = messageBox.AddButton(MessageBoxExButtons.Ignore, defaultButton == MessageBoxExButtons.Ignore);
                }
                else if ((buttons & MessageBoxExButtons.Retry) == MessageBoxExButtons.Retry &&
                    (buttons & MessageBoxExButtons.Cancel) == MessageBoxExButtons.Cancel)
                {
                    if (defaultButton == MessageBoxExButtons.Noneset)
                        messageBox.AddButton(MessageBoxExButtons.Retry, true);
                    else
                        messageBox.AddButton(MessageBoxExButtons.Retry, defaultButton == MessageBoxExButtons.Retry);
                    messageBox.NativeForm.CustomCancelButton = messageBox.AddButton(MessageBoxExButtons.Cancel, defaultButton == MessageBoxExButtons.Cancel);
                }
                else if ((buttons & MessageBoxExButtons.Yes) == MessageBoxExButtons.Yes &&
                    (buttons & MessageBoxExButtons.No) == MessageBoxExButtons.No &&
                    (buttons & MessageBoxExButtons.Cancel) == MessageBoxExButtons.Cancel)
                {
                    if (defaultButton == MessageBoxExButtons.Noneset)
                        messageBox.AddButton(MessageBoxExButtons.Yes, true);
                    else
                        messageBox.AddButton(MessageBoxExButtons.Yes, defaultButton == MessageBoxExButtons.Yes);
                    messageBox.AddButton(MessageBoxExButtons.No, defaultButton == MessageBoxExButtons.No);
                    messageBox.NativeForm.CustomCancelButton = messageBox.AddButton(MessageBoxExButtons.Cancel, defaultButton == MessageBoxExButtons.Cancel);
                }
                else if ((buttons & MessageBoxExButtons.Cancel) == MessageBoxExButtons.Cancel)
                {
                    // With Cancel flagged and none of the earlier sets matching, an OK button is
                    // added before Cancel.
                    messageBox.AddButton(MessageBoxExButtons.Ok, defaultButton == MessageBoxExButtons.Noneset ? true : false);
                    messageBox.NativeForm.CustomCancelButton = messageBox.AddButton(MessageBoxExButtons.Cancel, defaultButton == MessageBoxExButtons.Cancel);
                }
                else if ((buttons & MessageBoxExButtons.Yes) == MessageBoxExButtons.Yes &&
                    (buttons & MessageBoxExButtons.No) == MessageBoxExButtons.No)
                {
                    if (defaultButton == MessageBoxExButtons.Noneset)
                        messageBox.AddButton(MessageBoxExButtons.Yes, true);
                    else
                        messageBox.AddButton(MessageBoxExButtons.Yes, defaultButton == MessageBoxExButtons.Yes);
                    messageBox.NativeForm.CustomCancelButton = messageBox.AddButton(MessageBoxExButtons.No, defaultButton == MessageBoxExButtons.No);
                }
                else
                {
                    messageBox.AddButton(MessageBoxExButtons.Ok, defaultButton == MessageBoxExButtons.Noneset ? true : false);
                    if ((buttons & MessageBoxExButtons.Cancel) == MessageBoxExButtons.Cancel)
                        messageBox.AddButton(MessageBoxExButtons.Cancel, defaultButton == MessageBoxExButtons.Cancel);
                    if ((buttons & MessageBoxExButtons.Abort) == MessageBoxExButtons.Abort)
                        messageBox.AddButton(MessageBoxExButtons.Abort, defaultButton == MessageBoxExButtons.Abort);
                    if ((buttons & MessageBoxExButtons.Retry) == MessageBoxExButtons.Retry)
                        messageBox.AddButton(MessageBoxExButtons.Retry, defaultButton == MessageBoxExButtons.Retry);
                    if ((buttons & MessageBoxExButtons.Ignore) == MessageBoxExButtons.Ignore)
                        messageBox.AddButton(MessageBoxExButtons.Ignore, defaultButton == MessageBoxExButtons.Ignore);
                    if ((buttons & MessageBoxExButtons.Yes) == MessageBoxExButtons.Yes)
                        messageBox.AddButton(MessageBoxExButtons.Yes, defaultButton == MessageBoxExButtons.Yes);
                    if ((buttons & MessageBoxExButtons.No) == MessageBoxExButtons.No)
                        messageBox.AddButton(MessageBoxExButtons.No, defaultButton == MessageBoxExButtons.No);
                }

                messageBox.Icon = icon;
                messageBox.Text = text;

                // Returns the value of the clicked button as the result string.
                result = messageBox.Show(parent);
            }
            finally
            {
                // The named box is deleted in every case so the next call can create it again
                // under the same name.
                if (messageBox != null)
                    MessageBoxExManager.DeleteMessageBox("ObroVik for Microsoft Office and .NET");
            }
            return result;
        }

        /// <summary>
        /// Chooses a help target: mailto links and URLs open directly; "10.0" uses an ms-xhelp
        /// query; "11.0" runs HlpViewer.exe from the registered AppRoot; "8.0" and "9.0" run
        /// dexplore with a collection built from subNamespace.
        /// </summary>
        public static void StartHelpProcess(string dteVersion, string topicID, string subNamespace)
        {
            Process helpProcess = null;
            try
            {
                helpProcess = new Process();
                if (topicID.StartsWith("mailto:"))
                    helpProcess.StartInfo.FileName = topicID;
                else if (PathUtil.IsUrl(topicID))
                    helpProcess.StartInfo.FileName = topicID;
                else if (dteVersion == "10.0")
                {
                    helpProcess.StartInfo.FileName = @"ms-xhelp:///?method=f1&query=" + topicID + @"&product=VS&productVersion=100&locale=en-US";
                }
                else if (dteVersion == "11.0")
                {
                    using (OBDELIXRegistry reg = OBDELIXRegistry.LocalMachine.OpenKey(@"SOFTWARE\Microsoft\Help\v2.0", false))
                    {
                        if (reg.CurrentKey != null)
                        {
                            string dir = (string)reg.CurrentKey.GetValue("AppRoot", string.Empty);
                            if (!string.IsNullOrEmpty(dir))
                            {
                                dir = Path.Combine(dir, "HlpViewer.exe");
                                if (File.Exists(dir))
                                {
                                    helpProcess.StartInfo.FileName = dir;
                                    helpProcess.StartInfo.Arguments = @"/catalogName VisualStudio11 /helpQuery " + "\"" + @"ms-xhelp:///?method=toc&id=" + topicID + @"&product=vs&productversion=100&locale=en-us" + "\"";
                                }
                            }
                        }
                    }
                }
                else if (dteVersion == "8.0" || dteVersion == "9.0")
                {
                    helpProcess.StartInfo.Arguments = @"/helpcol ms-help://obrovik." + subNamespace + @" /LaunchFKeywordTopic " + topicID;
                    helpProcess.StartInfo.FileName = @"dexplore.exe";
                }
                helpProcess.Start();
            }
            finally
            {
                if (helpProcess != null)
                    helpProcess.Dispose();
            }
        }

        /// <summary>
        /// Inspects assemblyfile inside a temporary AppDomain whose base is the file's folder, so
        /// the loaded assembly goes away with AppDomain.Unload. Results come back through the ref
        /// arguments; an Exception returned by the proxy is rethrown here.
        /// </summary>
        public static void ExamineAssembly(bool scanDependencies, string assemblyfile, int handle,
            ref string processor, ref string version, ref string publicToken, ref string culture,
            ref string dependencies, ref string appName, ref string publisher, ref int apps,
            ref string imageRuntimeVersion)
        {
            Evidence baseEvidence = null;
            AppDomain newDomain = null;
            Utilities utilities = null;
            string appDomainName = "adxregistrator";

            string fullAssemblyPath = Path.GetFullPath(assemblyfile);

            AppDomain domain = null;
            try
            {
                AppDomainSetup domainSetup = new AppDomainSetup();
                // Shadow copying is off, so files are loaded from their own folder.
                domainSetup.ShadowCopyFiles = "false";
                domainSetup.ApplicationBase = Path.GetDirectoryName(assemblyfile);

                domain = AppDomain.CurrentDomain;
                // While the child domain exists, any assembly this domain fails to resolve is
                // answered with this library, which lets the proxy's type be resolved here.
                domain.AssemblyResolve += AssemblyResolveEventHandler;

                newDomain = AppDomain.CreateDomain(appDomainName, baseEvidence, domainSetup);

                if (newDomain != null)
                {
					// Creates the Utilities instance in the child domain from this library's file;
					// as a MarshalByRefObject it comes back as a proxy.
					utilities = newDomain.CreateInstanceFromAndUnwrap(Assembly.GetAssembly(typeof(Utilities)).Location, 
						typeof(Utilities).FullName) as Utilities;
					if (utilities != null)
					{
						Exception ex = utilities.GetAssemblyInfo(scanDependencies, fullAssemblyPath, ref processor, ref version,
							ref publicToken, ref culture, ref dependencies, ref appName, ref publisher, ref apps, ref imageRuntimeVersion);
						if (ex != null)
							throw ex;
					}
					else
						throw new ApplicationException("Unable to create proxy for the Registrator class.");
				}
				else
					throw new ApplicationException("Unable to create an instance of the AppDomain class.");
			}
			finally
			{
				// Unhooked and unloaded on every path, including failures.
				if (domain != null)
					domain.AssemblyResolve -= AssemblyResolveEventHandler;
				if (newDomain != null)
					AppDomain.Unload(newDomain);
			}
        }

		/// <summary>
		/// Returns this library for every request, whatever name was asked for.
		/// </summary>
		private static System.Reflection.Assembly AssemblyResolveEventHandler(object sender, ResolveEventArgs args)
		{
			return Assembly.GetAssembly(typeof(Utilities));
		}

        /// <summary>
        /// Runs inside the child domain. Fills processor, four-part version, runtime version,
        /// lower-case token, culture ("neutral" when empty), product and company. apps gains host
        /// flags for each class whose base type name contains a known module name; AddinModule
        /// subclasses are instantiated to read SupportedApps. Errors return as a new Exception
        /// holding only the message.
        /// </summary>
        public Exception GetAssemblyInfo(bool scanDependencies, string assemblyfile, 
            ref string processor, ref string version, ref string publicToken, ref string culture, ref string dependencies, ref string appName, ref string publisher, ref int apps, 
            ref string imageRuntimeVersion)
        {
            Exception result = null;
			Assembly assem = null;
            try
            {
				assem = Utilities.LoadFrom(assemblyfile);
                if (assem != null)
                {
                    processor = assem.GetName().ProcessorArchitecture.ToString();
                    version = assem.GetName().Version.ToString(4);
                    imageRuntimeVersion = assem.ImageRuntimeVersion;
                    byte[] pbuffer = assem.GetName().GetPublicKeyToken();
                    // publicToken and dependencies are appended to, so callers should pass empty
                    // strings.
                    for(int i = 0; i < pbuffer.Length; i++)                                                    
                    {
                        if (pbuffer[i] > 0xf)
                            publicToken += pbuffer[i].ToString("x");
                        else
                            publicToken = publicToken + @"0" + pbuffer[i].ToString("x");
                    }
					culture = assem.GetName().CultureInfo.Name;
					if (Utilities.IsNullOrEmpty(culture))
						culture = "neutral";
					Object[] all = assem.GetCustomAttributes(typeof(AssemblyProductAttribute), false);
					if (all.Length > 0)
					{
						if (all[0] is AssemblyProductAttribute)
							appName = (all[0] as AssemblyProductAttribute).Product;
					}
					
					all = assem.GetCustomAttributes(typeof(AssemblyCompanyAttribute), false);
					if (all.Length > 0)
					{
						if (all[0] is AssemblyCompanyAttribute)
							publisher = (all[0] as AssemblyCompanyAttribute).Company;
					}
					string baseClass;
					Object aInstance = null;
					Type[] Types = assem.GetTypes();
					foreach (Type ThisType in Types)
					{
						if (ThisType.IsClass && ThisType.BaseType != null)
						{
							baseClass = ThisType.BaseType.Name;
							
							// A case-insensitive substring match on the direct base type name, so
							// a base named "MyOBDELIXAddinModuleBase" also matches.
							if (Utilities.IndexOfOBDELIXString(baseClass, "OBDELIXAddinModule") >= 0)
							{
								aInstance = Activator.CreateInstance(ThisType);
								if (aInstance != null)
								{
									try
									{
										// SupportedApps is read late-bound and OR-ed into apps;
										// Dispose is invoked in the finally even if the read
										// fails.
										apps |= Convert.ToInt32(aInstance.GetType().InvokeMember(
											"SupportedApps", BindingFlags.GetProperty, null, aInstance, null));
									}
									finally
									{
										if (aInstance != null)
											aInstance.GetType().InvokeMember("Dispose", BindingFlags.InvokeMethod, null, aInstance, null);
									}
								}
							}
							else if (Utilities.IndexOfOBDELIXString(baseClass, "ADXRTDServerModule") >= 0)
							{
								apps |= (int)OfficeHostApp.OHA_Excel;
							}
							else if (Utilities.IndexOfOBDELIXString(baseClass, "ADXXLLModule") >= 0)
							{
								apps |= (int)OfficeHostApp.OHA_Excel;
							}
							else if (Utilities.IndexOfOBDELIXString(baseClass, "OBDELIXSmartTagModule") >= 0)
							{
								apps |= (int)OfficeHostApp.OHA_Excel | (int)OfficeHostApp.OHA_PowerPoint |
									(int)OfficeHostApp.OHA_Outlook | (int)OfficeHostApp.OHA_Word;
							}
							else if (Utilities.IndexOfOBDELIXString(baseClass, "ADXIEModule") >= 0 ||
								Utilities.IndexOfOBDELIXString(baseClass, "ADXIEToolbarModule") >= 0 ||
								Utilities.IndexOfOBDELIXString(baseClass, "ADXIEBarModule") >= 0)
							{
								apps |= (int)OfficeHostApp.OHA_COMAddin;
							}
						}
					}
					// Dependency paths are joined with ';' in the SortedList's name order.
					if (scanDependencies)
					{
						string obdelixPath;
						SortedList dpnList = new SortedList();
						AssemblyName[] references = assem.GetReferencedAssemblies();
						string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
						for (int i = 0; i < references.Length; i++)
						{
							// A referenced assembly sitting in this domain's base folder is taken
							// as it is and not scanned further.
							obdelixPath = Path.Combine(baseDirectory, references[i].Name + ".dll");
							if (File.Exists(obdelixPath))
								dpnList[references[i].Name] = obdelixPath;
							else
                                ScanDependencies(references[i], dpnList);
						}
						for (int i = 0; i < dpnList.Count; i++)
						{
							if (dependencies != string.Empty)
								dependencies += ";";
							dependencies += dpnList.GetValueList()[i];
						}
					}
                }
            }
            catch (Exception ex)
            {
                result = new Exception(ex.Message);
            }
            finally
            {
				assem = null;
            }
            return result;
        }

        /// <summary>
        /// Records where referenced assemblies are loaded from. Non-GAC assemblies are always
        /// recorded; GAC ones only when they are PIAs or their company lacks "Microsoft". A GAC
        /// assembly whose company contains "Microsoft" stops the recursion at that assembly; others
        /// are recursed once, guarded by checkList.
        /// </summary>
        private void ScanDependencies(AssemblyName assembly, SortedList dpnList)
        {
            bool stopScanning = false;
            object[] assemAttributes = null;
            // Loading by full name resolves through the child domain's base folder and the GAC; a
            // failure throws and ends GetAssemblyInfo with an error result.
            Assembly refAssem = AppDomain.CurrentDomain.Load(assembly.FullName);
            if (refAssem != null)
            {
                if (refAssem.GlobalAssemblyCache)
                {
                    assemAttributes = refAssem.GetCustomAttributes(false);
                    for (int i = 0; i < assemAttributes.Length; i++)
                    {
                        if (assemAttributes[i] is System.Runtime.InteropServices.PrimaryInteropAssemblyAttribute)
                        {
                            if (!dpnList.ContainsKey(refAssem.GetName().Name))
                                dpnList[refAssem.GetName().Name] = refAssem.Location;
                        }
                        else if (assemAttributes[i] is System.Reflection.AssemblyCompanyAttribute)
                        {
                            if (IndexOfOBDELIXString((assemAttributes[i] as AssemblyCompanyAttribute).Company, "Microsoft") == -1)
                            {
                                if (!dpnList.ContainsKey(refAssem.GetName().Name))
                                    dpnList[refAssem.GetName().Name] = refAssem.Location;
                            }
                            else
                            {
                                stopScanning = true;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    if (!dpnList.ContainsKey(refAssem.GetName().Name))
                        dpnList[refAssem.GetName().Name] = refAssem.Location;
                }
            }
            // Without the checkList test, two assemblies referencing each other would recurse
            // forever.
            if (!stopScanning && !checkList.ContainsKey(refAssem.GetName().Name))
            {
                checkList[refAssem.GetName().Name] = refAssem.Location;
                AssemblyName[] references = refAssem.GetReferencedAssemblies();
                for (int i = 0; i < references.Length; i++)
                    ScanDependencies(references[i], dpnList);
            }
        }

        /// <summary>
        /// Same AppDomain pattern as ExamineAssembly; types receives semicolon-separated public
        /// class names and the result is true when any were found.
        /// </summary>
        public static bool CollectAssemblyPublicTypes(string assemblyfile, string baseClassFullName, out string types)
        {
            Evidence baseEvidence = null;
            AppDomain newDomain = null;
            types = string.Empty;
            Utilities utilities = null;
            string appDomainName = "adxdeployment";

            string fullAssemblyPath = Path.GetFullPath(assemblyfile);

            AppDomain domain = null;
            try
            {
                AppDomainSetup domainSetup = new AppDomainSetup();
                domainSetup.ShadowCopyFiles = "false";
                domainSetup.ApplicationBase = Path.GetDirectoryName(assemblyfile);

                domain = AppDomain.CurrentDomain;
                domain.AssemblyResolve += AssemblyResolveEventHandler;

                newDomain = AppDomain.CreateDomain(appDomainName, baseEvidence, domainSetup);

                if (newDomain != null)
                {
					utilities = newDomain.CreateInstanceFromAndUnwrap(Assembly.GetAssembly(typeof(Utilities)).Location, 
						typeof(Utilities).FullName) as Utilities;	
					if (utilities != null)
                    {
                        Exception ex = utilities.GetAssemblyPublicClasses(fullAssemblyPath, baseClassFullName, ref types);
						if (ex != null)
							throw ex;
                    }
                    else
						throw new ApplicationException("Unable to create proxy for the Registrator class.");
                }
                else
                    throw new ApplicationException("Unable to create an instance of the AppDomain class.");
            }
            finally
            {
                if (domain != null)
                    domain.AssemblyResolve -= AssemblyResolveEventHandler;
                if (newDomain != null)
                    AppDomain.Unload(newDomain);
            }
            return !Utilities.IsNullOrEmpty(types);
        }

        /// <summary>
        /// Lists public classes: all of them when baseClassFullName is empty, otherwise those whose
        /// direct base has that full name, compared case-insensitively. Indirect subclasses are not
        /// listed.
        /// </summary>
        public Exception GetAssemblyPublicClasses(string assemblyfile, string baseClassFullName, ref string types)
        {
            Exception result = null;
			Assembly assem = null;
            try
            {
				assem = Utilities.LoadFrom(assemblyfile);
                if (assem != null)
				{
					Type[] Types = assem.GetTypes();

					foreach (Type ThisType in Types)
					{
						if (ThisType.IsClass && ThisType.IsPublic)
						{
							if (!string.IsNullOrEmpty(baseClassFullName))
							{
								if (ThisType.BaseType != null && Utilities.CompareOBDELIXStrings(ThisType.BaseType.FullName, baseClassFullName))
								{
									if (!string.IsNullOrEmpty(types))
										types += ";";
									types += ThisType.FullName;
								}
							}
							else
							{
								if (!string.IsNullOrEmpty(types))
									types += ";";
								types += ThisType.FullName;
							}
						}
					}
				}
            }
            catch (Exception ex)
            {
                result = new Exception(ex.Message);
            }
            finally
            {
				assem = null;
            }
            return result;
        }

        // FTP support
        public static void FtpDownloadFile(string serverUri, string filePath,
			int ftpLoginType, string ftpUserName, string ftpPassword)
        {
            // Downloads through WebClient and saves the bytes to filePath. The anonymous login
            // type sends "anonymous" as the user, and an empty password is passed as null.
            using (WebClient request = new WebClient())
            {
				request.Credentials = new System.Net.NetworkCredential((ftpLoginType == (int)ObroVik.Common.FTP_LOGIN_TYPE.ftpAnonimous) ?
					@"anonymous" : ftpUserName, string.IsNullOrEmpty(ftpPassword) ? null : ftpPassword);
                byte[] newFileData = request.DownloadData(serverUri);
                SaveDataItem(filePath, newFileData);
            }
        }

        /// <summary>
        /// A new request per call, not kept alive and without SSL; passive mode is used only when
        /// ftpPassiveMode equals the on value.
        /// </summary>
        public static System.Net.FtpWebRequest FtpGetRequest(string serverUri, System.Net.ICredentials credentials,
			int ftpPassiveMode)
        {
            System.Net.FtpWebRequest request = (System.Net.FtpWebRequest)System.Net.WebRequest.Create(serverUri);
            request.Credentials = credentials;
            request.KeepAlive = false;
            request.EnableSsl = false;
			request.UsePassive = (ftpPassiveMode == (int)ObroVik.Common.FTP_PASSIVE_MODE.ftpPassiveOn);

            return request;
        }

        /// <summary>
        /// Any failure, including a missing source file, returns false.
        /// </summary>
        public static bool FtpFileRename(string sourceUri, string newFileName, 
			System.Net.ICredentials credentials, int ftpPassiveMode)
        {
            System.Net.FtpWebRequest request = FtpGetRequest(sourceUri, credentials, ftpPassiveMode);
            request.Credentials = credentials;
            request.Method = System.Net.WebRequestMethods.Ftp.Rename;
            request.RenameTo = newFileName;
            try
            {
                FtpGetStringResponse(request);
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// All errors are ignored, so the method returns normally when the server rejects the
        /// request, for example for a directory that already exists.
        /// </summary>
        public static void FtpCreateDirectory(string serverUri, System.Net.ICredentials credentials,
			int ftpPassiveMode)
        {
            System.Net.FtpWebRequest request = FtpGetRequest(serverUri, credentials, ftpPassiveMode);
            request.Credentials = credentials;
            request.Method = System.Net.WebRequestMethods.Ftp.MakeDirectory;

            try
            {
                FtpGetStringResponse(request);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Existence is inferred from a successful file-size request; any error, including login or
        /// network errors, reads as missing.
        /// </summary>
        public static bool FtpFileExists(string serverUri, System.Net.ICredentials credentials, 
			int ftpPassiveMode)
        {
            System.Net.FtpWebRequest request = FtpGetRequest(serverUri, credentials, ftpPassiveMode);
            request.Credentials = credentials;
            request.Method = System.Net.WebRequestMethods.Ftp.GetFileSize;
            try
            {
                FtpGetStringResponse(request);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// TrimEnd with an empty array trims trailing white space from the URI.
        /// </summary>
        public static bool FtpDeleteFile(string serverUri, System.Net.ICredentials credentials, 
			int ftpPassiveMode)
        {
            string filter = serverUri.TrimEnd(new char[] { });
            System.Net.FtpWebRequest request = FtpGetRequest(filter, credentials, ftpPassiveMode);
            request.Credentials = credentials;
            request.Method = System.Net.WebRequestMethods.Ftp.DeleteFile;
            try
            {
                FtpGetStringResponse(request);
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The directory counts as existing when a listing of serverUri succeeds.
        /// </summary>
        public static bool FtpDirectoryExists(string serverUri, System.Net.ICredentials credentials, 
			int ftpPassiveMode)
        {
            if (FtpGetDirectoryList(serverUri, credentials, ftpPassiveMode) == null)
            {
                System.Net.FtpWebRequest request = FtpGetRequest(serverUri, credentials, ftpPassiveMode);
                request.Credentials = credentials;
                request.Method = System.Net.WebRequestMethods.Ftp.RemoveDirectory;
                try
                {
                    FtpGetStringResponse(request);
                }
                catch (Exception)
                {
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns null on any failure. Lines are split on line feed only, so a listing with CR LF
        /// endings keeps a carriage return on each name and ends with an empty entry.
        /// </summary>
        public static string[] FtpGetDirectoryList(string serverUri, System.Net.ICredentials credentials,
			int ftpPassiveMode)
        {
            string[] directoryList = null;
            System.Net.FtpWebRequest request = FtpGetRequest(serverUri, credentials, ftpPassiveMode);
            request.Method = System.Net.WebRequestMethods.Ftp.ListDirectory;
            request.Credentials = credentials;
            System.Net.FtpWebResponse response = null;
            try
            {
                response = (System.Net.FtpWebResponse)request.GetResponse();
                Stream responseStream = response.GetResponseStream();
                StreamReader streamReader = new StreamReader(responseStream, System.Text.Encoding.Default);
                // directories data
                string expandedListString = streamReader.ReadToEnd();
                // parse directories data and put into array
                directoryList = expandedListString.Split('\n');
                // release net resources
                response.Close();
            }
            catch (Exception)
            {
                if (response != null)
                    response.Close();
                return null;
            }
            return directoryList;
        }

        /// <summary>
        /// Reads the full response body as text. A WebException from GetResponse propagates, and
        /// the rename, create, exists and delete wrappers above rely on that to detect failure.
        /// </summary>
        public static string FtpGetStringResponse(System.Net.FtpWebRequest ftpRequest)
        {
            string result = "";
            using (System.Net.FtpWebResponse response = (System.Net.FtpWebResponse)ftpRequest.GetResponse())
            {
                using (Stream responseStream = response.GetResponseStream())
                {
                    using (StreamReader in_stream = new StreamReader(responseStream))
                    {
                        result = in_stream.ReadToEnd();
                        in_stream.Close();
                    }
                    responseStream.Close();
                }
                response.Close();
            }
            return result;
        }

		#endregion
	}
	#endregion
}
