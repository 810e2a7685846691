/*
 * Wraps a raw Windows registry key handle and reads, writes, lists and deletes its values and
 * subkeys through WinAPI calls. The 32-bit or 64-bit registry view is chosen by OR-ing a KEY_WOW64
 * flag into every access mask. Each key remembers its root key, its path below that root, whether
 * it was opened writable and which view it uses. CreateSubKey and OpenSubKey pass the joined path
 * and the parent's view on to the child key, and SwapPlatform reopens the same path in the other
 * view. Failures come back as false, null or an empty array rather than as exceptions, and Dispose
 * closes the handle only when the key was built as closable.
 */
using System;
using System.Collections;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Runtime.InteropServices;

namespace ObroVik.Projects.Common
{
	/// <summary>
	/// Represents the available target registry hives.
	/// </summary>
	public enum OBDELIXTargetRegistryHive
	{
		/// <summary>
		/// Platform-specific namespace (32-bit on 32-bit OS, or 64-bit on 64-bit OS).
		/// </summary>
		trhDefault = 0,
		/// <summary>
		/// 32-bit namespace.
		/// </summary>
		trh32Bits = 1,
		/// <summary>
		/// 64-bit namespace.
		/// </summary>
		trh64Bits = 2,
		/// <summary>
		/// Platform-independent namespace.
		/// </summary>
		trhAnyPlatform = 3
	}

	[System.Runtime.InteropServices.ComVisible(false)]
	internal class OBDELIXRegistryKey : System.IDisposable
	{
		/// <summary>
		/// These are the standard Windows access flags that pick the 64-bit or the 32-bit registry
		/// view, whichever view the calling process has.
		/// </summary>
		private const int KEY_WOW64_64KEY = 0x0100;
		private const int KEY_WOW64_32KEY = 0x0200;

		/// <summary>
		/// Raw handle; 0 means no key, and SetValue, GetValue and DeleteValue then return false
		/// without calling the API.
		/// </summary>
		private int hkey;
		private bool disposed;
		private bool x64Support;
		/// <summary>
		/// The view flag that OpenSubKey, CreateSubKey and DeleteSubKeyTree add to their access
		/// masks; it is 0 when no view is forced.
		/// </summary>
		private int x64Redirect;
		private bool writable;

		private OBDELIXRegistryRootKeys hBaseKey;

		/// <summary>
		/// With false, Dispose leaves the handle open, for handles that this object did not open.
		/// </summary>
		private bool closable = true;
		private string name = string.Empty;

		internal OBDELIXRegistryKey(int hkey, OBDELIXRegistryRootKeys hBaseKey, string name, bool closable, bool x64Support, bool writable)
		{
			this.hkey = hkey;
			this.name = name;
			this.writable = writable;
			this.hBaseKey = hBaseKey;
			this.closable = closable;
			this.x64Support = x64Support;
			// x64Support selects the 64-bit view; otherwise the 32-bit flag is used from XP on,
			// and 0 before that.
			this.x64Redirect = x64Support ? KEY_WOW64_64KEY : Utilities.IsXPAndAbove() ? KEY_WOW64_32KEY : 0;
		}
		public int HKey
		{
			get {return this.hkey;}
		}
		public string Name
		{
			get {return this.name;}
		}
		public OBDELIXRegistryRootKeys BaseKey
		{
			get {return this.hBaseKey;}
		}
		public bool Writable
		{
			get {return this.writable;}
		}
		internal OBDELIXTargetRegistryHive TargetRegistryHive
		{
			// Only the 64-bit flag reports trh64Bits; both the 32-bit flag and 0 report trh32Bits.
			get {return this.x64Redirect == KEY_WOW64_64KEY ? OBDELIXTargetRegistryHive.trh64Bits : OBDELIXTargetRegistryHive.trh32Bits;}
		}
		internal int Wow32_64
		{
			get {return this.x64Redirect;}
		}
		public bool SwapPlatform()
		{
			if(!Utilities.IsXPAndAbove())
				return false;
			
			// A key whose handle equals its root key value is the root itself, so there is nothing
			// to reopen and only the view flag flips.
			if((int)this.hBaseKey == this.hkey)
			{
				this.x64Support = !this.x64Support;
				this.x64Redirect = this.x64Support ? KEY_WOW64_64KEY : KEY_WOW64_32KEY;
				return true;
			}

			int phkResult = 0;
			// Asks for the view opposite to the current one: a key now in the 32-bit view is
			// reopened with KEY_WOW64_64KEY.
			int wow32_64 = !this.x64Support ? KEY_WOW64_64KEY : KEY_WOW64_32KEY;
			int samDesired = (int)(RegistryRights.ExecuteKey | RegistryRights.ReadKey) | wow32_64;
			if(this.writable)
				samDesired |= (int)RegistryRights.WriteKey;

			// The key is reopened by its full path below the root. The old handle is closed only
			// after the new open succeeds, so on failure the key keeps its handle and view.
			if(ObroVik.Projects.Common.WinAPI.RegOpenKeyEx((int)this.hBaseKey, ref this.name, 0, samDesired, ref phkResult) == 0)
			{
				ObroVik.Projects.Common.WinAPI.RegCloseKey(this.hkey);
				this.hkey = phkResult;
				this.x64Support = !this.x64Support;
				this.x64Redirect = this.x64Support ? KEY_WOW64_64KEY : KEY_WOW64_32KEY;
				return true;
			}
				
			return false;
		}
		/// <summary>
		/// Maps the .NET type to a registry type: string to String, byte[] to Binary, int or uint
		/// to DWord, long or ulong to QWord. Any other type leaves dwType at 0, so the API is not
		/// called and the method returns false.
		/// </summary>
		public bool SetValue(string strValue, object value)
		{
			IntPtr ptr = IntPtr.Zero;

			try
			{
				if(this.hkey != 0)
				{
					int cbData = 0;
					int dwType = 0;

					if(value is string)
					{
						dwType = (int)RegistryValueKind.String;
						ptr = System.Runtime.InteropServices.Marshal.StringToHGlobalUni((string)value);
						// The size includes the terminating UTF-16 null, so "abc" gives (3 + 1) *
						// 2 = 8 bytes.
						cbData = (((string)value).Length + 1) * 2;
					}
					else if(value is byte[])
					{
						dwType = (int)RegistryValueKind.Binary;
						cbData = ((byte[])value).Length;
						ptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(cbData);
						System.Runtime.InteropServices.Marshal.Copy((byte[])value, 0, ptr, cbData);
					}
					else if(value is System.Int32 || value is System.UInt32)
					{
						dwType = (int)RegistryValueKind.DWord;
						cbData = Marshal.SizeOf(typeof(System.Int32));
						ptr = Marshal.AllocHGlobal(cbData);
						// A uint is stored bit for bit, so 4294967295 is written as -1, which is
						// the same four 0xFF bytes.
						Marshal.WriteInt32(ptr, value is System.UInt32 ? unchecked((int)(uint)value) : (int)value);
					}
					else if(value is System.Int64 || value is System.UInt64)
					{
						dwType = (int)RegistryValueKind.QWord;
						cbData = Marshal.SizeOf(typeof(System.Int64));
						ptr = Marshal.AllocHGlobal(cbData);
						Marshal.WriteInt64(ptr, value is System.UInt64 ? unchecked((long)(ulong)value) : (long)value);
					}
					
					if(dwType != 0 && ObroVik.Projects.Common.WinAPI.RegSetValueEx(this.hkey, ref strValue, 0, dwType, ptr, cbData) == 0)
					{
						return true;
					}

				}
			}			
			finally
			{
				// The unmanaged buffer is freed on every path, including an API failure.
				if (ptr != IntPtr.Zero)
					Marshal.FreeHGlobal(ptr);
			}
			return false;
		}
		/// <summary>
		/// Queries twice: first with no buffer, to learn the type and byte size, and then into a
		/// buffer of that size.
		/// </summary>
		public bool GetValue(string strValue, ref object value)
		{
			IntPtr ptr = IntPtr.Zero;
			try
			{
				if(this.hkey != 0)
				{
					int cbData = 0;
					int valType = 0;

					if(ObroVik.Projects.Common.WinAPI.RegQueryValueEx(this.hkey, ref strValue, 0, ref valType, IntPtr.Zero, ref cbData) == 0)
					{
						ptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(cbData);
					}
					
					// A type of 0 (REG_NONE) or a failed first query ends in false.
					if(valType != 0 && ptr != IntPtr.Zero &&
						ObroVik.Projects.Common.WinAPI.RegQueryValueEx(this.hkey, ref strValue, 0, ref valType, ptr, ref cbData) == 0)
					{
						if(valType == (int)RegistryValueKind.String || valType == (int)RegistryValueKind.ExpandString
							|| valType == (int)RegistryValueKind.MultiString)
						{
							// Reads cbData / 2 characters and trims the trailing nulls. A
							// multi-string is then split on the inner nulls, so "a\0b\0\0" gives
							// {"a", "b"}.
							string text = Marshal.PtrToStringUni(ptr, cbData / 2).TrimEnd('\0');
							value = valType == (int)RegistryValueKind.MultiString ? (object)text.Split('\0') : text;
						}
						else if(valType == (int)RegistryValueKind.Binary)
						{
							value = new byte[cbData];
							System.Runtime.InteropServices.Marshal.Copy(ptr, (byte[])value, 0, cbData);
						}
						else if(valType == (int)RegistryValueKind.DWord)
						{
							// DWord and QWord come back signed, as int and long. Any other type
							// still returns true but leaves value unchanged.
							value = System.Runtime.InteropServices.Marshal.ReadInt32(ptr, 0);
						}
						else if(valType == (int)RegistryValueKind.QWord)
						{
							value = System.Runtime.InteropServices.Marshal.ReadInt64(ptr, 0);
						}
						return true;
					}
				}
			}
			finally
			{
				if(ptr != IntPtr.Zero)
					System.Runtime.InteropServices.Marshal.FreeHGlobal(ptr);
			}
			return false;
		}
		public bool DeleteValue(string strValue)
		{
			if(this.hkey != 0)
			{
				if(ObroVik.Projects.Common.WinAPI.RegDeleteValue(this.hkey, ref strValue) == 0)
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Opens the subkey or creates it, always with read and write access and in this key's
		/// view. The child is writable and closable, and its name is joined to this key's name:
		/// "Software\A" plus "B" gives "Software\A\B", while a root with an empty name gives just
		/// "B". A null or empty name returns null.
		/// </summary>
		public OBDELIXRegistryKey CreateSubKey(string subKeyName)
		{
			if(!Utilities.IsNullOrEmpty(subKeyName))
			{
				int phkResult = 0;
				int disposition = 0;

				if(ObroVik.Projects.Common.WinAPI.RegCreateKeyEx(this.hkey, ref subKeyName, 0, IntPtr.Zero, 0,
					(int)(RegistryRights.ExecuteKey | RegistryRights.WriteKey | RegistryRights.ReadKey) | this.x64Redirect,
					IntPtr.Zero, ref phkResult, ref disposition) == 0)
				{
					string name = subKeyName;
					if(!Utilities.IsNullOrEmpty(this.name))
						name = this.name + "\\" + name;
					return new OBDELIXRegistryKey(phkResult, this.BaseKey, name, true, this.x64Support, true);
				}
			}
			return null;
		}
		/// <summary>
		/// Like CreateSubKey, but the subkey must already exist, and write access is added only
		/// when asked for.
		/// </summary>
		public OBDELIXRegistryKey OpenSubKey(string subKeyName, bool writable)
		{
			if(!Utilities.IsNullOrEmpty(subKeyName))
			{
				int phkResult = 0;
				int samDesired = (int)(RegistryRights.ExecuteKey | RegistryRights.ReadKey) | this.x64Redirect;

				if(writable)
					samDesired |= (int)RegistryRights.WriteKey;

				if(ObroVik.Projects.Common.WinAPI.RegOpenKeyEx(this.hkey, ref subKeyName, 0, samDesired, ref phkResult) == 0)
				{
					string name = subKeyName;
					if(!Utilities.IsNullOrEmpty(this.name))
						name = this.name + "\\" + name;
					return new OBDELIXRegistryKey(phkResult, this.BaseKey, name, true, this.x64Support, writable);
				}
			}
			return null;
		}
		/// <summary>
		/// Deletes every subkey below hRootKey depth first, so a child's own subkeys go before the
		/// child. The names are collected by index first and deleted only after the enumeration
		/// ends, so deleting cannot shift the indexes while RegEnumKeyEx is still using them.
		/// </summary>
		private void DeleteSubKeyTree(int hRootKey, bool is64Bits)
		{
			int keysCount = GetSubKeysCount(hRootKey);
			if(keysCount > 0)
			{
				int max = 255;
				IntPtr lpNameValue = System.Runtime.InteropServices.Marshal.AllocHGlobal(max * 2);
				System.Runtime.InteropServices.ComTypes.FILETIME filetime;
				filetime = new System.Runtime.InteropServices.ComTypes.FILETIME();
				try
				{
					int hKey = 0;
					string keyName;
					ArrayList list = new System.Collections.ArrayList();
					int reg_rights = (int)(RegistryRights.ExecuteKey | RegistryRights.WriteKey | RegistryRights.ReadKey) | this.x64Redirect;
					for(int i = 0; i < keysCount; i++)
					{
						// RegEnumKeyEx overwrites max with the length of the name it returned, so
						// the buffer size is set again before each call. 255 characters is the
						// registry's limit for key names.
						max = 255;
						if(ObroVik.Projects.Common.WinAPI.RegEnumKeyEx(hRootKey, i, lpNameValue, ref max, 
							IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, ref filetime)  == 0)
						{
							keyName = System.Runtime.InteropServices.Marshal.PtrToStringUni(lpNameValue);
							// Only children that open are listed for deletion; a child that fails
							// to open is skipped and stays in place.
							if(ObroVik.Projects.Common.WinAPI.RegOpenKeyEx(hRootKey, ref keyName, 0, reg_rights, ref hKey) == 0)
							{
								list.Add(keyName);
								if(this.GetSubKeysCount(hKey) > 0)
								{
									this.DeleteSubKeyTree(hKey, is64Bits);
								}
								ObroVik.Projects.Common.WinAPI.RegCloseKey(hKey);
							}
						}
					}
					for(int i = 0; i < list.Count; i++)
					{
						keyName = (string)list[i];
						// RegDeleteKeyEx takes the view flag, so the key is deleted from this
						// key's view; RegDeleteKey has no such parameter.
						if(is64Bits)
							ObroVik.Projects.Common.WinAPI.RegDeleteKeyEx(hRootKey, ref keyName, this.x64Redirect, 0);
						else
							ObroVik.Projects.Common.WinAPI.RegDeleteKey(hRootKey, ref keyName);
					}
				}
				finally
				{
					if(lpNameValue != IntPtr.Zero)
						System.Runtime.InteropServices.Marshal.FreeHGlobal(lpNameValue);
				}
			}
		}
		/// <summary>
		/// With recursive set, the subtree is emptied first through a temporary writable handle,
		/// which is disposed before the key itself is deleted. Without recursive set, a key that
		/// still has subkeys is not deleted and the method returns false. A null or empty name
		/// returns false.
		/// </summary>
		public bool DeleteSubKey(string subKeyName, bool recursive)
		{
			bool bIsWow64Process = true;
			// The result chooses between RegDeleteKeyEx and RegDeleteKey here and in
			// DeleteSubKeyTree.
			bool is64Bits = Utilities.CheckSystemWow64Support(ref bIsWow64Process);
			if(!Utilities.IsNullOrEmpty(subKeyName))
			{
				if(recursive)
				{
					using(OBDELIXRegistryKey subKey = this.OpenSubKey(subKeyName, true))
					{
						if(subKey != null)
							this.DeleteSubKeyTree(subKey.HKey, is64Bits);
					}
				}

				if(is64Bits)
				{
					if(ObroVik.Projects.Common.WinAPI.RegDeleteKeyEx(this.hkey, ref subKeyName, this.x64Redirect, 0) == 0)
						return true;
				}
				else
				{
					if(ObroVik.Projects.Common.WinAPI.RegDeleteKey(this.hkey, ref subKeyName) == 0)
						return true;
				}
			}
			return false;
		}
		public bool HasSubKeys
		{
			get {return this.GetSubKeysCount(this.hkey) > 0;}
		}
		/// <summary>
		/// A failed query returns 0, so an unreadable key looks like a key with no subkeys.
		/// </summary>
		private int GetSubKeysCount(int hSubKey)
		{
			int classLength = 0;
			int subKeysCount = 0;
			int maxClassLength = 0;
			int valuesCount = 0;
			int maxValueLength = 0;

			if(ObroVik.Projects.Common.WinAPI.RegQueryInfoKey(hSubKey, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, 
				ref subKeysCount, ref classLength, IntPtr.Zero,
				ref valuesCount, ref maxValueLength,
				ref maxClassLength, IntPtr.Zero, IntPtr.Zero) == 0)
			{
				return subKeysCount;
			}
			return 0;
		}
		public string[] GetSubKeyNames()
		{
			int classLength = 0;
			int valuesCount = 0;
			int maxClassLength = 0;
			int subKeysCount = 0;
			int maxSubKeyLength = 0;

			// The count is read once before the loop, and indexes that fail to enumerate are
			// skipped. A failed query or a key with no subkeys returns an empty array.
			if(ObroVik.Projects.Common.WinAPI.RegQueryInfoKey(this.hkey, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, 
				ref subKeysCount, ref maxSubKeyLength, IntPtr.Zero,
				ref valuesCount, ref classLength,
				ref maxClassLength, IntPtr.Zero, IntPtr.Zero) == 0 && subKeysCount > 0)
			{
				ArrayList list = new ArrayList();
				int max = 255;
				IntPtr lpNameValue = System.Runtime.InteropServices.Marshal.AllocHGlobal(max * 2);
				System.Runtime.InteropServices.ComTypes.FILETIME filetime;
				filetime = new System.Runtime.InteropServices.ComTypes.FILETIME(); 
				try
				{
					for(int i = 0; i < subKeysCount; i ++)
					{
						max = 255;
						if(ObroVik.Projects.Common.WinAPI.RegEnumKeyEx(this.hkey, i, lpNameValue,
							ref max, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, ref filetime) == 0)
						{
							list.Add(System.Runtime.InteropServices.Marshal.PtrToStringUni(lpNameValue));
						}
					}
				}
				finally
				{
					if(lpNameValue != IntPtr.Zero)
						System.Runtime.InteropServices.Marshal.FreeHGlobal(lpNameValue);
				}
				return (string[])list.ToArray(typeof(string));
			}
			return new string[]{};
		}
		public string[] GetValueNames()
		{
			int classLength = 0;
			int subKeysCount = 0;
			int maxClassLength = 0;
			int valuesCount = 0;
			int maxValueLength = 0;
			if(ObroVik.Projects.Common.WinAPI.RegQueryInfoKey(this.hkey, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, 
				ref subKeysCount, ref classLength, IntPtr.Zero,
				ref valuesCount, ref maxValueLength,
				ref maxClassLength, IntPtr.Zero, IntPtr.Zero) == 0 && valuesCount > 0)
			{
				ArrayList list = new ArrayList();
				// 16383 characters is the registry's limit for value names, so the buffer is 16383
				// * 2 bytes.
				int max = 16383;
				IntPtr lpNameValue = System.Runtime.InteropServices.Marshal.AllocHGlobal(max * 2);
				try
				{
					for(int i = 0; i < valuesCount; i ++)
					{
						max = 16383;
						if(ObroVik.Projects.Common.WinAPI.RegEnumValue(this.hkey, i, lpNameValue,
							ref max, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero) == 0)
						{
							list.Add(System.Runtime.InteropServices.Marshal.PtrToStringUni(lpNameValue));
						}
					}
				}
				finally
				{
					if(lpNameValue != IntPtr.Zero)
						System.Runtime.InteropServices.Marshal.FreeHGlobal(lpNameValue);
				}
				return (string[])list.ToArray(typeof(string));
			}
			return new string[]{};
		}
		/// <summary>
		/// Closes the handle at most once, and only for closable keys, so root handles passed in
		/// with closable false stay open.
		/// </summary>
		public void Dispose()
		{
			if(!this.disposed)
			{
				this.disposed = true;
				if (this.hkey != 0 && this.closable)
				{
					ObroVik.Projects.Common.WinAPI.RegCloseKey(this.hkey);
				}
			}
			GC.SuppressFinalize(this);
		}
	}
}
