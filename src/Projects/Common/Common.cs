/*
 * Supplies three independent groups of helpers. WinAPI declares registry, process and window
 * interop calls along with their access-right and value-type constants. PathUtil sorts, normalises
 * and resolves file paths, UNC paths and URLs, mostly by letting System.Uri parse them. The
 * toolbox attribute's array constructor calls SelectIconName before the base
 * ToolboxBitmapAttribute constructor runs. SelectIconName finds the host environment's automation
 * object through the COM running object table, caches it in a static field, reads a version from
 * its registry root and picks the icon file named for that version.
 */
namespace ObroVik.Projects.Common
{
	using System;
	using System.Diagnostics;
	using System.Drawing;
	using System.IO;
	using System.Net;
	using System.Reflection;
	using System.Runtime.InteropServices;
	using System.Runtime.InteropServices.ComTypes;
	using System.Text;
	using Microsoft.Win32;

	/// <summary>
	/// Holds raw P/Invoke declarations and the numeric flags passed to them. No method here checks
	/// results, so callers must test each returned status themselves; the registry functions return
	/// zero on success.
	/// </summary>
	internal class WinAPI
	{
		#region Constants

		/// <summary>
		/// Generic rights occupy the top four bits of an access mask. GENERIC_READ and
		/// GENERIC_WRITE are written in decimal but equal 0x80000000 and 0x40000000, which is why
		/// these are UInt32 rather than Int32.
		/// </summary>
		public const UInt32 GENERIC_ALL = 0x10000000;
		public const UInt32 GENERIC_EXECUTE = 0x20000000;
		public const UInt32 GENERIC_READ = 2147483648U;
		public const UInt32 GENERIC_WRITE = 1073741824U;
		public const Int32 DELETE = 0x10000;
		public const Int32 READ_CONTROL = 0x20000;
		public const Int32 WRITE_DAC = 0x40000;
		public const Int32 WRITE_OWNER = 0x80000;
		public const Int32 SYNCHRONIZE = 0x100000;
		/// <summary>
		/// Equals DELETE | READ_CONTROL | WRITE_DAC | WRITE_OWNER (0x10000 + 0x20000 + 0x40000 +
		/// 0x80000 = 0xF0000). Adding SYNCHRONIZE gives STANDARD_RIGHTS_ALL, 0x1F0000.
		/// </summary>
		public const Int32 STANDARD_RIGHTS_REQUIRED = 0xf0000;

		/// <summary>
		/// The read, write and execute standard rights all carry the same value as READ_CONTROL.
		/// </summary>
		public const Int32 STANDARD_RIGHTS_READ = 0x20000;
		public const Int32 STANDARD_RIGHTS_WRITE = 0x20000;
		public const Int32 STANDARD_RIGHTS_EXECUTE = 0x20000;
		public const Int32 STANDARD_RIGHTS_ALL = 0x1f0000;
		public const Int32 SPECIFIC_RIGHTS_ALL = 0xffff;

		public const Int32 KEY_QUERY_VALUE = 0x0001;
		public const Int32 KEY_SET_VALUE = 0x0002;
		public const Int32 KEY_CREATE_SUB_KEY = 0x0004;
		public const Int32 KEY_ENUMERATE_SUB_KEYS = 0x0008;
		public const Int32 KEY_NOTIFY = 0x0010;
		public const Int32 KEY_CREATE_LINK = 0x0020;
		/// <summary>
		/// These view flags are OR-ed into samDesired to pick the 32-bit or 64-bit registry view.
		/// KEY_WOW64_RES covers both bits.
		/// </summary>
		public const Int32 KEY_WOW64_32KEY = 0x0200;
		public const Int32 KEY_WOW64_64KEY = 0x0100;
		public const Int32 KEY_WOW64_RES = 0x0300;
		/// <summary>
		/// KEY_READ is STANDARD_RIGHTS_READ | KEY_QUERY_VALUE | KEY_ENUMERATE_SUB_KEYS | KEY_NOTIFY
		/// (0x20000 + 0x1 + 0x8 + 0x10 = 0x20019), and KEY_EXECUTE has the same value. KEY_WRITE is
		/// 0x20000 + KEY_SET_VALUE + KEY_CREATE_SUB_KEY = 0x20006.
		/// </summary>
		public const Int32 KEY_READ = 0x00020019;
		public const Int32 KEY_WRITE = 0x00020006;
		public const Int32 KEY_EXECUTE = 0x00020019;
		/// <summary>
		/// The low 0x3F is the sum of the six KEY_ rights above (1+2+4+8+0x10+0x20). 0xF0000 is
		/// STANDARD_RIGHTS_ALL without SYNCHRONIZE.
		/// </summary>
		public const Int32 KEY_ALL_ACCESS = 0x000F003F;

		public const UInt32 TOKEN_ASSIGN_PRIMARY = 0x00000001;
		public const UInt32 TOKEN_DUPLICATE = 0x00000002;
		public const UInt32 TOKEN_IMPERSONATE = 0x00000004;
		public const UInt32 TOKEN_QUERY = 0x00000008;
		public const UInt32 TOKEN_QUERY_SOURCE = 0x00000010;
		public const UInt32 TOKEN_ADJUST_PRIVILEGES = 0x00000020;
		public const UInt32 TOKEN_ADJUST_GROUPS = 0x00000040;
		public const UInt32 TOKEN_ADJUST_DEFAULT = 0x00000080;
		public const UInt32 TOKEN_ADJUST_SESSIONID = 0x00000100;
		/// <summary>
		/// STANDARD_RIGHTS_REQUIRED is an Int32 constant, but because it is a positive constant it
		/// converts implicitly to UInt32. The OR comes to 0xF00FF, and TOKEN_ALL_ACCESS adds
		/// TOKEN_ADJUST_SESSIONID to make 0xF01FF.
		/// </summary>
		public const UInt32 TOKEN_ALL_ACCESS_P = STANDARD_RIGHTS_REQUIRED | TOKEN_ASSIGN_PRIMARY
			| TOKEN_DUPLICATE | TOKEN_IMPERSONATE | TOKEN_QUERY
			| TOKEN_QUERY_SOURCE | TOKEN_ADJUST_PRIVILEGES | TOKEN_ADJUST_GROUPS
			| TOKEN_ADJUST_DEFAULT;
		public const UInt32 TOKEN_ALL_ACCESS = TOKEN_ALL_ACCESS_P | TOKEN_ADJUST_SESSIONID;

		/// <summary>
		/// The code GetBinaryType reports for a 64-bit Windows executable.
		/// </summary>
		public const UInt32 SCS_64BIT_BINARY = 6;

		/// <summary>
		/// These are the type codes reported in lpType by RegQueryValueEx and passed as dwType to
		/// RegSetValueEx.
		/// </summary>
		public const int REG_NONE = 0; // No value type
		public const int REG_SZ = 1; // Unicode nul terminated string
		public const int REG_EXPAND_SZ = 2; // Unicode nul terminated string w/enviornment var
		public const int REG_BINARY = 3; // Free form binary
		public const int REG_DWORD = 4; // 32-Bit number
		public const int REG_DWORD_LITTLE_ENDIAN = 4; // 32-Bit number (same as REG_DWORD)
		public const int REG_DWORD_BIG_ENDIAN = 5; // 32-Bit number
		public const int REG_LINK = 6; // Symbolic Link (unicode)
		public const int REG_MULTI_SZ = 7; // Multiple Unicode strings
		public const int REG_RESOURCE_LIST = 8; // Resource list in the resource map
		public const int REG_FULL_RESOURCE_DESCRIPTOR = 9; // Resource list in the hardware description
		public const int REG_RESOURCE_REQUIREMENTS_LIST = 10;
		public const int REG_QWORD = 11; // 64-bit number
		public const int REG_QWORD_LITTLE_ENDIAN = 11; // 64-bit number (same as REG_QWORD)

		#endregion

		#region Enumerations

		/// <summary>
		/// Members count up from zero in declaration order, so GRANT_ACCESS is 1 and
		/// SET_AUDIT_FAILURE is 6. Reordering or inserting members would change the numbers handed
		/// to native code.
		/// </summary>
		public enum ACCESS_MODE : uint
		{
			NOT_USED_ACCESS = 0,
			GRANT_ACCESS,
			SET_ACCESS,
			DENY_ACCESS,
			REVOKE_ACCESS,
			SET_AUDIT_SUCCESS,
			SET_AUDIT_FAILURE
		}

		#endregion

		#region P/Invoke API

		/// <summary>
		/// This overload passes handles and the result key as uint and marshals strings as plain
		/// LPWStr. SetLastError is off, so Marshal.GetLastWin32Error means nothing after it; read
		/// the returned status instead.
		/// </summary>
		[DllImport("Advapi32.dll", CharSet = CharSet.Unicode, SetLastError = false)]
		public static extern int RegCreateKeyEx(
			uint hKey,
			[MarshalAs(UnmanagedType.LPWStr)] string lpSubKey,
			uint reserved,
			[MarshalAs(UnmanagedType.LPWStr)] string lpClass,
			uint dwOptions,
			uint samDesired,
			IntPtr lpSecurityAttributes,
			ref uint phkResult,
			ref uint lpdwDisposition);

		[DllImport("Advapi32.dll", CharSet = CharSet.Unicode, SetLastError = false)]
		public static extern int RegFlushKey(uint hKey);

		/// <summary>
		/// Key handles obtained from the int-based overloads must be released with this call;
		/// nothing in this class closes them automatically.
		/// </summary>
		[DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		public static extern int RegCloseKey(int hKey);

		/// <summary>
		/// The VBByRefStr overloads pass the string by reference so native code can write back into
		/// it. Callers must pass a variable, and any string used as an output buffer must already
		/// be long enough.
		/// </summary>
		[DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		public static extern int RegCreateKey(int hKey,
			[MarshalAs(UnmanagedType.VBByRefStr)] ref string lpSubKey,
			ref int phkResult);

		[DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		public static extern int RegOpenKey(int hKey,
			[MarshalAs(UnmanagedType.VBByRefStr)] ref string lpSubKey,
			ref int phkResult);

		[DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		public static extern int RegQueryValueEx(int hKey,
			[MarshalAs(UnmanagedType.VBByRefStr)] ref string lpValueName, int lpReserved, ref int lpType,
			[MarshalAs(UnmanagedType.VBByRefStr)] ref string lpData, ref int lpcbData);

		/// <summary>
		/// Passing IntPtr.Zero for lpData with a valid lpcbData reports the required byte size, so
		/// a caller can allocate before a second call. The string overload above suits REG_SZ data.
		/// </summary>
		[DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		public static extern int RegQueryValueEx(int hKey, 
			[MarshalAs(UnmanagedType.VBByRefStr)] ref string lpValueName, int lpReserved, ref int lpType,
			IntPtr lpData, ref int lpcbData);

		/// <summary>
		/// cbData is a byte count. For strings in this Unicode declaration that means two bytes per
		/// character, including the terminator.
		/// </summary>
		[DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		public static extern int RegSetValueEx(int hKey,
			[MarshalAs(UnmanagedType.VBByRefStr)] ref string lpValueName, int Reserved, int dwType,
			IntPtr lpData, int cbData);

		[DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		public static extern int RegSetValueEx(int hKey,
			[MarshalAs(UnmanagedType.VBByRefStr)] ref string lpValueName, int Reserved, int dwType,
			[MarshalAs(UnmanagedType.VBByRefStr)] ref string lpData, int cbData);

		[DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		public static extern int RegCreateKeyEx(int hKey,
			[MarshalAs(UnmanagedType.VBByRefStr)] ref string lpSubKey,
			int Reserved, IntPtr lpClass, int dwOptions, int samDesired,
			IntPtr lpSecurityAttributes, ref int phkResult, ref int lpdwDisposition);

		[DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		public static extern int RegDeleteKey(int hKey,
			[MarshalAs(UnmanagedType.VBByRefStr)] ref string lpSubKey);

		/// <summary>
		/// samDesired takes a WOW64 view flag so the key is deleted from the 32-bit or 64-bit view;
		/// Reserved must be zero.
		/// </summary>
		[DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		public static extern int RegDeleteKeyEx(int hKey,
			[MarshalAs(UnmanagedType.VBByRefStr)] ref string lpSubKey, int samDesired, int Reserved);

		/// <summary>
		/// ulOptions is normally zero. samDesired combines KEY_ rights with an optional view flag,
		/// and the opened handle comes back in phkResult.
		/// </summary>
		[DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		public static extern int RegOpenKeyEx(int hKey,
			[MarshalAs(UnmanagedType.VBByRefStr)] ref string lpSubKey, int ulOptions,
			int samDesired, ref int phkResult);

		/// <summary>
		/// Reads a value under a subkey without opening that subkey first. dwFlags restricts the
		/// accepted types, and pvData may be IntPtr.Zero to ask only for the size.
		/// </summary>
		[DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		public static extern int RegGetValue(int hkey,
			[MarshalAs(UnmanagedType.VBByRefStr)] ref string lpSubKey,
			[MarshalAs(UnmanagedType.VBByRefStr)] ref string lpValue, int dwFlags, ref int pdwType, IntPtr pvData, ref int pcbData);

		[DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		public static extern int RegDeleteValue(int hKey,
			[MarshalAs(UnmanagedType.VBByRefStr)] ref string lpValueName);

		/// <summary>
		/// Callers step dwIndex up from zero until a non-zero status signals there are no more
		/// items. lpcName is in characters and is overwritten with the name length, so it must be
		/// reset before each call.
		/// </summary>
		[DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		public static extern int RegEnumKeyEx(int hKey, int dwIndex, IntPtr lpName,
			ref int lpcName, IntPtr lpReserved, IntPtr lpClass, IntPtr lpcClass, ref System.Runtime.InteropServices.ComTypes.FILETIME lpftLastWriteTime);

		/// <summary>
		/// Returns subkey and value counts plus the longest name and data lengths, which callers
		/// use to size buffers for RegEnumKeyEx and RegEnumValue.
		/// </summary>
		[DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		public static extern int RegQueryInfoKey(int hKey, IntPtr lpClass, IntPtr lpcClass,
			IntPtr lpReserved, ref int lpcSubKeys, ref int lpcMaxSubKeyLen, IntPtr lpcMaxClassLen,
			ref int lpcValues, ref int lpcMaxValueNameLen, ref int lpcMaxValueLen,
			IntPtr lpcbSecurityDescriptor, IntPtr lpftLastWriteTime);

		[DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		public static extern int RegEnumValue(int hKey, int dwIndex, IntPtr lpValueName,
			ref int lpcValueName, IntPtr lpReserved, IntPtr lpType, IntPtr lpData, IntPtr lpcbData);

		/// <summary>
		/// wow64Process becomes true only for a 32-bit process on 64-bit Windows. A 64-bit process
		/// gets false, so this flag alone does not reveal the OS bitness.
		/// </summary>
		[DllImport("Kernel32.dll")]
		public static extern bool IsWow64Process(IntPtr hProcess, ref bool wow64Process);

		/// <summary>
		/// Returns the number of characters written. Zero means failure, for example on 32-bit
		/// Windows, and a value larger than uSize means the buffer was too small.
		/// </summary>
		[DllImport("kernel32.dll")]
		public static extern uint GetSystemWow64Directory(StringBuilder lpBuffer, uint uSize);

		[DllImport("kernel32.dll")]
		public static extern uint GetCurrentProcessId();

		[DllImport("kernel32.dll")]
		public static extern IntPtr GetCurrentProcess();

		/// <summary>
		/// Fills lpRect with screen coordinates and returns non-zero on success.
		/// </summary>
		[DllImport("user32")]
		public static extern int GetWindowRect(IntPtr hWnd, out RECT lpRect);

		#endregion

		#region Structures

		/// <summary>
		/// Explicit offsets 0, 4, 8 and 12 match the native four-int rectangle. The struct stores
		/// edges, not width and height.
		/// </summary>
		[StructLayout(LayoutKind.Explicit)] 
		public struct RECT
		{
			[FieldOffset(0)]
			public int Left;
			[FieldOffset(4)]
			public int Top;
			[FieldOffset(8)]
			public int Right;
			[FieldOffset(12)]
			public int Bottom;

			public RECT(int left, int top, int right, int bottom)
			{
				Left = left;
				Top = top;
				Right = right;
				Bottom = bottom;
			}

			/// <summary>
			/// Rectangle.Right and Bottom are X+Width and Y+Height, so edges are copied directly.
			/// </summary>
			public RECT(Rectangle rect)
			{
				Left = rect.Left;
				Top = rect.Top;
				Right = rect.Right;
				Bottom = rect.Bottom;
			}

			public Rectangle ToRectangle()
			{
				return Rectangle.FromLTRB(Left, Top, Right, Bottom);
			}
		}

		#endregion
	}

	/// <summary>
	/// Path, Uri, Fragment-friendly utilities.
	/// </summary>
	[ComVisible(false)]internal class PathUtil
	{
		/// <summary>
		/// Adds a trailing slash or backslash 
		/// depending what is found within the path.
		/// </summary>
		/// <param name="path">Path</param>
		/// <returns>Path with trailing slash or backslash.</returns>
		public static string AddTrailingSlash(string path)
		{
			// Null and empty are returned unchanged, and the separator already in use is kept.
			// "a/b" becomes "a/b/" and "a\b" becomes "a\b\". A path with both kinds gets '/', and
			// a bare "dir" gets the platform separator.
			if (string.IsNullOrEmpty(path)) 
				return path;
			if (path.EndsWith(Convert.ToString(Path.DirectorySeparatorChar)) || path.EndsWith(Convert.ToString(Path.AltDirectorySeparatorChar)))
				return path;
			if (path.IndexOf(Path.AltDirectorySeparatorChar) >= 0)
				return path + Path.AltDirectorySeparatorChar;
			return path + Path.DirectorySeparatorChar;
		}

		/// <summary>
		/// Appends a trailing backslash or forward slash to BaseUrl 
		/// and appends a RelativeUrl to the BaseUrl
		/// </summary>
		/// <param name="BaseUrl">Url to which RelativeUrl is appended (URL will be modified to have a trailing forward or backslash).</param>
		/// <param name="RelativeUrl">Url to append to the base URL. Pass this Url as a relative path: ie. "images/test.png".</param>
		/// <returns>Returns combined Url as a string</returns>
		public static string CombineUrl(string BaseUrl, string RelativeUrl)
		{
			if (string.IsNullOrEmpty(BaseUrl))
				return RelativeUrl;
			if (string.IsNullOrEmpty(RelativeUrl))
				return BaseUrl;
			
			// Only the base decides the separator style; RelativeUrl is never tested for UNC form.
			if (!IsUncPath(BaseUrl))
			{
				BaseUrl = BaseUrl.Replace(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
				RelativeUrl = RelativeUrl.Replace(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

				if (!BaseUrl.EndsWith(Convert.ToString(Path.AltDirectorySeparatorChar)))
					BaseUrl += Path.AltDirectorySeparatorChar;
			}
			else
			{
				BaseUrl = BaseUrl.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
				RelativeUrl = RelativeUrl.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);

				if (!BaseUrl.EndsWith(Convert.ToString(Path.DirectorySeparatorChar)))
					BaseUrl += Path.DirectorySeparatorChar;
			}
			
			return BaseUrl + RelativeUrl;
		}

		/// <summary>
		/// Formats a path according to OS.
		/// </summary>
		/// <param name="path">Path to format. Either web relative, local or full.</param>
		/// <returns>Fully qualified and OS formatted path.</returns>
		public static string Format(string path)
		{
			return Format(path, (string)null);
		}

		/// <summary>
		/// Formats a path according to OS.
		/// </summary>
		/// <param name="path">Path to format. Either web relative, local or full.</param>
		/// <param name="fullPath">Full path to use with the path. Overrides the application path used to map the path.</param>
		/// <returns>Fully qualified and OS formatted path.</returns>
		public static string Format(string path, string fullPath)
		{
			if (string.IsNullOrEmpty(path))
				return path;

			Uri xUrl = new Uri(PathUtil.Resolve(path, fullPath));
			return xUrl.IsFile ? xUrl.LocalPath : xUrl.AbsoluteUri;
		}

		/// <summary>
		/// Formats a path in a web friendly to a local OS appropriate format.
		/// </summary>
		/// <param name="filePath">Specifies path on web: app\default.aspx.</param>
		/// <returns>Operating system formatted path: app/default.aspx.</returns>
		public static string FormatPathForWeb(string filePath)
		{
			// Only swaps backslashes for forward slashes; a null argument throws
			// NullReferenceException.
			return filePath.Replace(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
		}

		/// <summary>
		/// Returns a full path from either a file:// or local file path
		/// If the path is a URL, empty is returned.
		/// </summary>
		/// <param name="Path">File: or File path.</param>
		/// <returns>A local file path, or empty</returns>
		public static string GetLocalPath(string Path)
		{
			try
			{
				Uri t = new Uri(Path, UriKind.RelativeOrAbsolute);
				if (!t.IsAbsoluteUri || !t.IsFile) return Path;
				return t.LocalPath;
			}
			catch (Exception) { }
			return String.Empty;
		}
		
		/// <summary>
		/// Segments a path into its components, splitting on slashes or
		/// backslashes. Empty components are kept as empty strings.
		/// </summary>
		/// <param name="path">Path to parse</param>
		/// <returns>an array of path segments</returns>
		public static string[] GetPathSegments(string path)
		{
			// Separators are unified first, and trailing ones are trimmed so a final slash adds no
			// empty segment. Leading or doubled separators still give empty entries: "/a//b/"
			// yields "", "a", "", "b". A null argument throws.
			path = path.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
			path = path.TrimEnd(Path.DirectorySeparatorChar);
			return path.Split(Path.DirectorySeparatorChar);
		}

		/// <summary>
		/// Determines whether I have a fragment (#anchor) associated with the Url.
		/// This method requires a valid URL (file:, local path)
		/// </summary>
		/// <param name="path"></param>
		/// <returns></returns>
		public static bool HasUrlFragment(string path)
		{
			Uri xUri = null;
			// Only absolute URIs are parsed, so a relative "page.htm#top" returns false.
			if (!Uri.TryCreate(path, UriKind.Absolute, out xUri) || xUri == null || string.IsNullOrEmpty(xUri.Fragment)) return false;
			return true;
		}

		/// <summary>
		/// Compares two paths and returns true if they are equal. Paths can be either 
		/// slash or backslash delimited.
		/// </summary>
		/// <param name="path1">Path 1 to compare</param>
		/// <param name="path2">Path 2 to compare</param>
		/// <returns>true if paths are the same, otherwise false</returns>
		public static bool IsEqualPath(string path1, string path2)
		{
			// Trailing separators are stripped, backslashes before slashes, so "c:\a\" and "c:/a"
			// compare equal. The comparison ignores case under the current culture, and text Uri
			// cannot parse throws UriFormatException.
			if (path1 == null) throw new ArgumentNullException("path1");
			if (path2 == null) throw new ArgumentNullException("path2");
			
			path1 = path1.TrimEnd(Path.DirectorySeparatorChar);
			path1 = path1.TrimEnd(Path.AltDirectorySeparatorChar);
			path2 = path2.TrimEnd(Path.DirectorySeparatorChar);
			path2 = path2.TrimEnd(Path.AltDirectorySeparatorChar);

			Uri xUri1 = new Uri(path1, UriKind.RelativeOrAbsolute);
			Uri xUri2 = new Uri(path2, UriKind.RelativeOrAbsolute);

			int lnResult = Uri.Compare(xUri1, xUri2, UriComponents.AbsoluteUri, UriFormat.SafeUnescaped, StringComparison.CurrentCultureIgnoreCase);
			return lnResult == 0;
		}

		/// <summary>
		/// Determines if a URL is FTP generally based on the url scheme.
		/// <seealso cref="PathUtil.IsSFtpUrl"/>
		/// </summary>		
		/// <param name="path">Url to check.</param>
		/// <returns>True if FTP false if not. False on invalid URL.</returns>
		public static bool IsFtpUrl(string path)
		{
			Uri xUri = null;
			// The scheme match ignores case, so only absolute ftp: addresses pass. An sftp address
			// fails here and is handled by IsSFtpUrl.
			if (!Uri.TryCreate(path, UriKind.Absolute, out xUri) || xUri == null || !string.Equals(xUri.Scheme, Uri.UriSchemeFtp, StringComparison.InvariantCultureIgnoreCase)) return false;
			return true;
		}

		/// <summary>
		/// Determines if a URL is SFTP generally based on the url scheme.
		/// <seealso cref="PathUtil.IsFtpUrl"/>
		/// </summary>		
		/// <param name="path">Url to check.</param>
		/// <returns>True if SFTP false if not. False on invalid URL.</returns>
		public static bool IsSFtpUrl(string path)
		{
			Uri xUri = null;
			// The scheme is compared as the literal text "sftp", ignoring case, because Uri
			// defines no constant for it.
			if (!Uri.TryCreate(path, UriKind.Absolute, out xUri) || xUri == null || !string.Equals(xUri.Scheme, "sftp", StringComparison.InvariantCultureIgnoreCase)) return false;
			return true;
		}
		
		/// <summary>
		/// Determines whether the path contains a backslash or forward slash.
		/// Used to determine whether a path is isn't just a generic filename.
		/// </summary>
		/// <param name="path">Path to check.</param>
		/// <returns>True if path, otherwise false</returns>
		public static bool IsPath(string path)
		{
			if (string.IsNullOrEmpty(path)) 
				return false;
			// A separator anywhere counts. "a/b", "\x" and "c:\" are paths, while "report.txt" and
			// "c:file.txt" are not.
			return path.IndexOfAny(new char[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }) >= 0;
		}
		
		/// <summary>
		/// Determines if a path is a UNC path or network path.
		/// </summary>
		/// <param name="path">Path to check. Path must be syntactically passable by Uri</param>
		/// <returns>True if path is UNC, false if not.</returns>
		public static bool IsUncPath(string path)
		{
			Uri xUri = null;
			if (!Uri.TryCreate(path, UriKind.Absolute, out xUri) || xUri == null || !xUri.IsUnc) return false;
			return true;
		}

		/// <summary>
		/// Determines if a path string is a URL and not a file based on
		/// the path syntax. This assumes URLs can be parsed by the System.Net.Uri
		/// class and syntax can be properly parsed.
		/// </summary>
		/// <param name="path">Path to check. Path must be syntactically passable by Uri</param>
		/// <returns>True if HTTP or other URL scheme, false for file path.</returns>
		public static bool IsUrl(string path)
		{
			Uri xUri = null;
			if (!Uri.TryCreate(path, UriKind.Absolute, out xUri) || xUri == null) return false;
			if (xUri.IsUnc || string.IsNullOrEmpty(xUri.Host)) return false;

			return true;
		}

		/// <summary>
		/// Tests whether a filename has any special characters
		/// \ / : * ? " &lt; &gt; | 
		/// </summary>
		/// <param name="path"></param>
		/// <returns></returns>
		public static bool IsValidFileName(string path)
		{
			// Only these nine characters are tested. An empty string passes, and null throws.
			return path.IndexOfAny(new char[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|' }) < 0;
		}

		/// <summary>
		/// Determines if a URL is HTTP based on the url scheme.
		/// <seealso cref="PathUtil.IsUrl"/>
		/// </summary>		
		/// <param name="path">Url to check.</param>
		/// <returns>True if HTTP false if not. False on invalid URL.</returns>
		public static bool IsWebUrl(string path)
		{
			Uri xUri = null;
			// The scheme must be http or https, ignoring case; anything that is not an absolute
			// URI returns false.
			if (!Uri.TryCreate(path, UriKind.Absolute, out xUri) || xUri == null) return false;
			if (!string.Equals(xUri.Scheme, Uri.UriSchemeHttp, StringComparison.InvariantCultureIgnoreCase) &&
				!string.Equals(xUri.Scheme, Uri.UriSchemeHttps, StringComparison.InvariantCultureIgnoreCase)) return false;

			return true;
		}

		/// <summary>
		/// Maps a relative path to the full path based on the current directory.
		/// UNC paths, URLs and rooted paths are returned as they are;
		/// a "localhost" host is replaced with the machine name.
		/// </summary>
		/// <param name="path">Path to fix. Should be a file path or URL</param>
		/// <returns>An absolute file or http:// URL path.</returns>
		public static string Resolve(string path)
		{
			return PathUtil.Resolve(path, (string)null);
		}

		/// <summary>
		/// Maps a relative path to the full path, optionally using a full path provided.
		/// UNC paths, URLs and rooted paths are returned as they are;
		/// a "localhost" host is replaced with the machine name.
		/// </summary>
		/// <param name="path">Path to fix. Should be a file path or URL</param>
		/// <param name="fullPath">Optional - base path to use instead of the current directory.</param>
		/// <returns>An absolute file or http:// URL path.</returns>
		public static string Resolve(string path, string fullPath)
		{
			// Checks run from most to least specific. UNC paths leave first, and URLs are handled
			// before IsPathRooted so an address never reaches the Path methods.
			if (string.IsNullOrEmpty(path)) return path;
			if (PathUtil.IsUncPath(path)) return path;		// \\machine path
			if (PathUtil.IsUrl(path))
			{
				Uri xUri = new Uri(path);
				if (string.Equals(xUri.Host, "localhost", StringComparison.InvariantCultureIgnoreCase))
				{
					int xIndex = path.ToLowerInvariant().IndexOf("localhost");
					if (xIndex >= 0)
					{
						return path.Substring(0, xIndex) + Environment.MachineName.ToLowerInvariant() + path.Substring(xIndex + "localhost".Length);
					}
				}
				
				return path; // http:// there is nothing to do
			}
			// Rooted includes drive-relative forms such as "\temp", which are returned without a
			// drive letter.
			if (Path.IsPathRooted(path))
				return path;			// fully qualified path: c:\temp\foo.txt

			// Relative paths resolve against the process's current directory, or against fullPath
			// when one is given. GetFullPath also collapses "..", so base c:\site with
			// "..\img\a.png" gives c:\img\a.png.
			if (string.IsNullOrEmpty(fullPath))
				return Path.GetFullPath(path);
			else
				return Path.GetFullPath(Path.Combine(fullPath, path));
		}

		/// <summary>
		/// Tests a URL for an HTTP URL's existence.
		/// </summary>
		/// <param name="url">Url to test. Must be a valid URL (http, https, file).</param>
		/// <returns>true or false</returns>
		public static bool UrlExists(string url)
		{
			// A HEAD request avoids downloading the body. Any exception returns false, including
			// WebException for error status codes, an unsupported scheme and a null or malformed
			// url. The finally block closes the response even on the success path, after the
			// return value is chosen; the response of an error status is closed in its catch.
			WebRequest xWeb = null;
			WebResponse xResponse = null;
			try
			{
				xWeb = WebRequest.Create(url);
				xWeb.Method = "HEAD";
				xResponse = xWeb.GetResponse();
				return true;
			}
			catch (WebException ex)
			{
				if (ex.Response != null) ex.Response.Close();
				return false;
			}
			catch
			{
				return false;
			}
			finally
			{
				if (xResponse != null) xResponse.Close();
			}
		}
	}

	/// <summary>
	/// The string and Type constructors pass straight to ToolboxBitmapAttribute. Only the array
	/// form looks up the running environment to choose an icon.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	internal class OBDELIXToolBoxItemAttribute : ToolboxBitmapAttribute
	{
		#region Fields
		/// <summary>
		/// The running object table lists COM objects that running processes have registered by
		/// moniker; the reserved argument must be zero.
		/// </summary>
		[DllImport("ole32.dll")]
		private static extern int GetRunningObjectTable(int reserved
				, out IRunningObjectTable prot);

		[DllImport("ole32.dll")]
		private static extern int CreateBindCtx(int reserved, out IBindCtx ppbc);

		/// <summary>
		/// Caches the environment's automation object in one static field shared by every instance
		/// of this attribute. It stays null when GetDTE finds nothing, so the next SelectIconName
		/// call searches again. There is no locking around it.
		/// </summary>
		private static object _DTE = null;
		#endregion

		#region Constructors

		public OBDELIXToolBoxItemAttribute(string imageFile) : base(imageFile) { }

		public OBDELIXToolBoxItemAttribute(Type t) : base(t) { }

		/// <summary>
		/// SelectIconName runs inside the base-constructor argument, before this instance exists,
		/// which is why it and everything it calls are static.
		/// </summary>
		public OBDELIXToolBoxItemAttribute(Type T, string[] iconNames)
			: base(T, OBDELIXToolBoxItemAttribute.SelectIconName(iconNames))
		{
		}

		#endregion

		#region Methods

		/// <summary>
		/// Walks every registered moniker and returns the first match of two kinds. A name starting
		/// with the DTE prefix and ending with this process id returns that object itself. A name
		/// with a .sln extension returns its Parent when the Parent's main window handle equals
		/// this process's main window. Returns null when nothing matches.
		/// </summary>
		private static object GetDTE()
		{
			object o;
			IntPtr intPtr = IntPtr.Zero;
			IRunningObjectTable ie;
			GetRunningObjectTable(0, out ie);
			IEnumMoniker im;
			ie.EnumRunning(out im);
			im.Reset();
			IMoniker[] iMoniker = new IMoniker[1];
			String displayName;
			IBindCtx pc;
			long idOfMainWindow = 0;
			bool problemDetected = false;
			String currentProcessId = System.Diagnostics.Process.GetCurrentProcess().Id.ToString();
			try
			{
				int pid = System.Diagnostics.Process.GetCurrentProcess().Id;
				// Any exception while finding the main window sets problemDetected, which later
				// lets the first solution entry match whatever its window.
				idOfMainWindow = (int)MainWindowFinder.Find(pid);
			}
			catch
			{
				problemDetected = true;
			}
			// Next returns zero while it fills the one-element array; IntPtr.Zero for the fetched
			// count is allowed because only one item is requested. Each moniker gets a fresh bind
			// context for reading its display name.
			while(im.Next(1, iMoniker, intPtr) == 0)
			{
				CreateBindCtx(0, out pc);
				iMoniker[0].GetDisplayName(pc, null, out displayName);
				if (displayName.StartsWith("!VisualStudio.DTE") 
					&& displayName.EndsWith(":" + currentProcessId))
				{
					ie.GetObject(iMoniker[0], out o);
					return o;
				}
				else if (
					Path.HasExtension(displayName) 
					&& Utilities.CompareOBDELIXStrings(Path.GetExtension(displayName), ".sln"))
				{
					ie.GetObject(iMoniker[0], out o);
					// These properties are read by late binding through InvokeMember, so no
					// interop assembly is needed. A missing property or null result throws here;
					// this method does not catch it, and the catch in SelectIconName absorbs it.
					object parent = o.GetType().InvokeMember("Parent", BindingFlags.GetProperty, null, o, null);
					object mainWnd = parent.GetType().InvokeMember("MainWindow", BindingFlags.GetProperty, null, parent, null);
					long HWnd = Convert.ToInt64(mainWnd.GetType().InvokeMember("HWnd", BindingFlags.GetProperty, null, mainWnd, null));
					if(idOfMainWindow == HWnd || problemDetected)
						return parent;
				}
			}
			return null;
		}
		/// <summary>
		/// Takes the last segment of RegistryRoot and keeps the text before its first dot. A root
		/// ending in "\10.0" yields "10", and "\12.0_Config" yields "12". A null cache, an empty
		/// root or any exception falls back to "8".
		/// </summary>
		private static String GetDTEVersion()
		{
			if (_DTE != null)
			{
				try
				{
					String registryRoot = (String)_DTE.GetType().InvokeMember("RegistryRoot", BindingFlags.GetProperty, null, _DTE, null);
					if (!String.IsNullOrEmpty(registryRoot))
					{
						String[] items = Path.GetFileName(registryRoot).Split(new Char[] { '.' });
						return items[0];
					}
				}
				catch (Exception)
				{ }
			}
			return "8";
		}
		/// <summary>
		/// Starts with the first name, then takes the first file whose name without extension,
		/// split on '-', has at least two parts and ends in the version text. With version "10",
		/// {"Grid.ico", "Grid-9.ico", "Grid-10.ico"} returns "Grid-10.ico"; with version "11" it
		/// stays "Grid.ico". A null or empty array returns an empty string.
		/// </summary>
		private static string SelectIconName(string[] iconNames)
		{
			String iconName = String.Empty;
			try
			{
				// GetDTE runs only while the cache is empty. If it throws, the cache stays empty and
				// the version falls back to "8", as GetDTEVersion does.
				try
				{
					if(_DTE == null)
						_DTE = GetDTE();
				}
				catch (Exception)
				{ }
				if (iconNames != null && iconNames.Length > 0)
				{
					//if we fail to obtain the version of DTE, iconName is set to [File name without extension]-8.ico
					//or [File name].ico and this is the first file from iconNames array
					iconName = iconNames[0];
					//A toolbar icon file should have one of the following name template:
					//[File name without extension]-[Major_Version].ico
					//or [File name].ico and it is a common case for all DTE IDEs
					String dteVersion = GetDTEVersion();
					foreach (String file in iconNames)
					{
						String[] items = Path.GetFileNameWithoutExtension(file).Split(new Char[] { '-' });
						if (items.Length > 1 && items[items.Length - 1] == dteVersion)
						{
							iconName = file;
							break;
						}
					}
				}
			}
			catch (Exception)
			{ }
			return iconName;
		}
		#endregion
	}
}
