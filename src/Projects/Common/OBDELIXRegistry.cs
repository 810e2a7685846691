/*
 * Wraps Windows registry access in two styles: instance methods that walk and create key paths
 * through the managed RegistryKey API, and static methods that call the native registry functions
 * through WinAPI with an explicit 32-bit or 64-bit view flag. The instance side starts from a root
 * property such as CurrentUser, then OpenKey or CreateKey replaces the current key and records
 * every key it opens so Free can close them. The static side opens a handle per call, acts on it,
 * and closes it in a finally block. The 32 and 64 static entry points differ only in the view flag
 * passed to the shared internal method.
 */
using System;
using Microsoft.Win32;
using System.Collections;
using System.Runtime.InteropServices;

namespace ObroVik.Projects.Common
{
	#region OBDELIXRegistry

	/// <summary>
	/// Holds a root key that it does not own plus a list of the keys it opened beneath it;
	/// disposing through IDisposable closes that list, never the root.
	/// </summary>
	[ComVisible(false)]
	internal class OBDELIXRegistry : IDisposable
	{
		#region Fields

		/// <summary>
		/// Default recursion flag copied into each instance at construction, so changing it later
		/// does not alter instances that already exist.
		/// </summary>
		public static bool RecursiveMode;

		/// <summary>
		/// Every RegistryKey opened or created by the last OpenKey or CreateKey call, in opening
		/// order; Free closes them in reverse.
		/// </summary>
		private ArrayList keys ;
		/// <summary>
		/// Starting point for path lookups; it is never added to keys and so is never closed by
		/// this object.
		/// </summary>
		private RegistryKey rootKey;
		/// <summary>
		/// Result of the last OpenKey or CreateKey call, or null after a failure; until one of them
		/// runs it equals rootKey.
		/// </summary>
		private RegistryKey currentKey;
		/// <summary>
		/// When true, a path is split on backslashes and opened one segment at a time, keeping each
		/// intermediate key open in keys.
		/// </summary>
		public bool recursive ;

		/// <summary>
		/// These are the Win32 predefined root handle values; unchecked is required because they
		/// exceed int.MaxValue, so 0x80000000 is stored as -2147483648.
		/// </summary>
		private const int HKEY_CLASSES_ROOT = unchecked((int)0x80000000);
		private const int HKEY_CURRENT_USER = unchecked((int)0x80000001);
		private const int HKEY_LOCAL_MACHINE = unchecked((int)0x80000002);
		private const int HKEY_USERS = unchecked((int)0x80000003);
		private const int HKEY_PERFORMANCE_DATA = unchecked((int)0x80000004);
		private const int HKEY_CURRENT_CONFIG = unchecked((int)0x80000005);
		private const int HKEY_DYN_DATA = unchecked((int)0x80000006);

		/// <summary>
		/// Win32 access masks combined below with one of the view flags to form the access rights
		/// for each native call.
		/// </summary>
		private const int KEY_READ = 0x20019;
		private const int KEY_WRITE = 0x20006;
		/// <summary>
		/// Select which registry view a native call sees: the 64-bit view or the 32-bit (WOW64)
		/// view, whatever the bitness of this process.
		/// </summary>
		private const int KEY_WOW64_64KEY = 0x0100;
		private const int KEY_WOW64_32KEY = 0x0200;

		#endregion

        /// <summary>
        /// Private, so instances come only from the root properties and the static OpenSubKey and
        /// CreateSubKey.
        /// </summary>
        private OBDELIXRegistry(RegistryKey rootKey, bool recursive)
        {
            this.rootKey = rootKey;
            this.recursive = recursive;
            this.keys = new ArrayList();
            this.currentKey = this.rootKey;
        }

		#region Public static properties

		/// <summary>
		/// Each root property builds a new instance on every access, capturing RecursiveMode at
		/// that moment.
		/// </summary>
		public static OBDELIXRegistry ClassesRoot
		{
			get 
			{
				return new OBDELIXRegistry(Registry.ClassesRoot, OBDELIXRegistry.RecursiveMode);
			}
		}

        public static OBDELIXRegistry CurrentUser
        {
            get
            {
                return new OBDELIXRegistry(Registry.CurrentUser, OBDELIXRegistry.RecursiveMode);
            }
        }

		public static OBDELIXRegistry LocalMachine
		{
			get
			{
				return new OBDELIXRegistry(Registry.LocalMachine, OBDELIXRegistry.RecursiveMode);
			}
		}

		public static OBDELIXRegistry Users
		{
			get
			{
				return new OBDELIXRegistry(Registry.Users, OBDELIXRegistry.RecursiveMode);
			}
		}

		#region x86 registry

		/// <summary>
		/// The 32-bit view keys pass a predefined root handle with an empty name; they differ from
		/// the 64-bit ones below only in the fifth constructor argument.
		/// </summary>
		public static OBDELIXRegistryKey ClassesRoot32
		{
			get
			{
                return new OBDELIXRegistryKey(HKEY_CLASSES_ROOT, OBDELIXRegistryRootKeys.rrkClassesRoot, string.Empty, false, false, true);
			}
		}

		public static OBDELIXRegistryKey CurrentUser32
		{
			get
			{
                return new OBDELIXRegistryKey(HKEY_CURRENT_USER, OBDELIXRegistryRootKeys.rrkCurrentUser, string.Empty, false, false, true);
			}
		}

		public static OBDELIXRegistryKey LocalMachine32
		{
			get
			{
                return new OBDELIXRegistryKey(HKEY_LOCAL_MACHINE, OBDELIXRegistryRootKeys.rrkLocalMachine, string.Empty, false, false, true);
			}
		}

		public static OBDELIXRegistryKey Users32
		{
			get
			{
                return new OBDELIXRegistryKey(HKEY_USERS, OBDELIXRegistryRootKeys.rrkUsers, string.Empty, false, false, true);
			}
		}

		public static OBDELIXRegistryKey CurrentConfig32
		{
			get
			{
                return new OBDELIXRegistryKey(HKEY_CURRENT_CONFIG, OBDELIXRegistryRootKeys.rrkCurrentConfig, string.Empty, false, false, true);
			}
		}

		public static OBDELIXRegistryKey DynData32
		{
			get
			{
                return new OBDELIXRegistryKey(HKEY_DYN_DATA, OBDELIXRegistryRootKeys.rrkDynData, string.Empty, false, false, true);
			}
		}

		public static OBDELIXRegistryKey PerformanceData32
		{
			get
			{
                return new OBDELIXRegistryKey(HKEY_PERFORMANCE_DATA, OBDELIXRegistryRootKeys.rrkPerformanceData, string.Empty, false, false, true);
			}
		}

		#endregion

		#region x64 registry

		/// <summary>
		/// Same roots as the 32-bit group, with the fifth constructor argument set to true.
		/// </summary>
		public static OBDELIXRegistryKey ClassesRoot64
		{
			get
			{
				return new OBDELIXRegistryKey(HKEY_CLASSES_ROOT, OBDELIXRegistryRootKeys.rrkClassesRoot, string.Empty, false, true, true);
			}
		}

		public static OBDELIXRegistryKey CurrentUser64
		{
			get
			{
				return new OBDELIXRegistryKey(HKEY_CURRENT_USER, OBDELIXRegistryRootKeys.rrkCurrentUser, string.Empty, false, true, true);
			}
		}

		public static OBDELIXRegistryKey LocalMachine64
		{
			get
			{
				return new OBDELIXRegistryKey(HKEY_LOCAL_MACHINE, OBDELIXRegistryRootKeys.rrkLocalMachine, string.Empty, false, true, true);
			}
		}

		public static OBDELIXRegistryKey Users64
		{
			get
			{
				return new OBDELIXRegistryKey(HKEY_USERS, OBDELIXRegistryRootKeys.rrkUsers, string.Empty, false, true, true);
			}
		}

		public static OBDELIXRegistryKey CurrentConfig64
		{
			get
			{
				return new OBDELIXRegistryKey(HKEY_CURRENT_CONFIG, OBDELIXRegistryRootKeys.rrkCurrentConfig, string.Empty, false, true, true);
			}
		}

		public static OBDELIXRegistryKey DynData64
		{
			get
			{
				return new OBDELIXRegistryKey(HKEY_DYN_DATA, OBDELIXRegistryRootKeys.rrkDynData, string.Empty, false, true, true);
			}
		}

		public static OBDELIXRegistryKey PerformanceData64
		{
			get
			{
				return new OBDELIXRegistryKey(HKEY_PERFORMANCE_DATA, OBDELIXRegistryRootKeys.rrkPerformanceData, string.Empty, false, true, true);
			}
		}

		#endregion

		#endregion

		#region Dispose and clean

        /// <summary>
        /// Dispose(false) does no work, so keys opened by this object are closed only when
        /// IDisposable.Dispose is called.
        /// </summary>
        ~OBDELIXRegistry()
        {
            this.Dispose(false);
        }

        #region IDisposable Members

        /// <summary>
        /// Explicit interface implementation, so callers must hold the object as IDisposable (for
        /// example through a using statement) to reach it.
        /// </summary>
        void IDisposable.Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

		/// <summary>
		/// Only the disposing path frees managed RegistryKey objects; the finalizer path must not
		/// touch other managed objects.
		/// </summary>
		private void Dispose(bool disposing)
		{
			if (disposing)
                this.Free();
		}

		/// <summary>
		/// Closing from the end means, for a recursively opened path such as A\B\C, that C is
		/// closed before B and B before A.
		/// </summary>
		private void Free()
		{
            for (int i = this.keys.Count - 1; i >= 0; i--)
			{
                RegistryKey key = this.keys[i] as RegistryKey;
				if (key != null)
				{
					key.Close();
					key.Dispose();
				}
			}
            this.keys.Clear();
		}

		#endregion

		/// <summary>
		/// Null after a failed OpenKey or CreateKey; callers must check it, because those methods
		/// return this even on failure.
		/// </summary>
		public RegistryKey CurrentKey
		{
			get
			{
				return this.currentKey;
			}
		}

		/// <summary>
		/// The new instance uses the parent's current key as its root without taking ownership of
		/// it, so disposing the result leaves the parent's keys open; a null parent key gives a
		/// null CurrentKey, since the dereference throws inside OpenKey's catch.
		/// </summary>
		public static OBDELIXRegistry OpenSubKey(OBDELIXRegistry rootKey, string name, bool writable)
		{
			OBDELIXRegistry result = new OBDELIXRegistry(rootKey.CurrentKey, OBDELIXRegistry.RecursiveMode);
			return result.OpenKey(name, writable);
		}

		/// <summary>
		/// Same pattern as OpenSubKey, but missing keys along the path are created.
		/// </summary>
		public static OBDELIXRegistry CreateSubKey(OBDELIXRegistry rootKey, string name)
		{
			OBDELIXRegistry result = new OBDELIXRegistry(rootKey.CurrentKey, OBDELIXRegistry.RecursiveMode);
			return result.CreateKey(name);
		}

		/// <summary>
		/// Drops the previous result first, so calling OpenKey again on the same instance closes
		/// whatever the earlier call opened.
		/// </summary>
		public OBDELIXRegistry OpenKey(string name, bool writable)
		{
            this.currentKey = null;
            this.Free();
            // Recursive example: "Software\A\B" opens Software, then A under it, then B under A,
            // keeping all three in keys; if A is missing the loop stops with currentKey null.
            if (this.recursive)
			{
                // A null name throws here, outside the try block, rather than producing a null
                // CurrentKey.
                string[] names = name.Split(new char[] { '\\' }) ;
				if (names.Length > 0)
				{
					try 
					{
                        this.currentKey = this.rootKey;
						for (int i = 0; i < names.Length; i++)
						{
                            // Each segment is opened with the same writable flag, so intermediate
                            // keys are writable too when writable is true.
                            this.currentKey = this.currentKey.OpenSubKey(names[i], writable);
                            if (this.currentKey == null)
								break;
                            this.keys.Add(this.currentKey);
						}
					}
					catch
					{
                        // Any exception, such as denied access, is reported only as a null
                        // CurrentKey.
                        this.currentKey = null;
					}
				}
			}
			else
			{
				try 
				{
                    this.currentKey = this.rootKey.OpenSubKey(name, writable);
                    if (this.currentKey != null)
                        this.keys.Add(this.currentKey);
				}
				catch
				{
                    this.currentKey = null;
				}
			}
            // On failure the partially opened chain is closed at once, leaving keys empty.
            if (this.currentKey == null)
                this.Free();
            return this;
		}

		/// <summary>
		/// Mirrors OpenKey, but uses CreateSubKey so missing segments are made, and existing ones
		/// are opened, always with write access.
		/// </summary>
		public OBDELIXRegistry CreateKey(string name)
		{
            this.Free();
            this.currentKey = null;
            if (this.recursive)
			{
                string[] names = name.Split(new char[] { '\\' });
				if (names.Length > 0)
				{
					try 
					{
                        this.currentKey = this.rootKey;
						for (int i = 0; i < names.Length; i++)
						{
                            this.currentKey = this.currentKey.CreateSubKey(names[i]);
                            if (this.currentKey == null)
								break;
                            this.keys.Add(this.currentKey);
						}
					}
					catch
					{
                        this.currentKey = null;
					}
				}
			}
			else
			{
				try 
				{
                    this.currentKey = this.rootKey.CreateSubKey(name);
                    if (this.currentKey != null)
                        this.keys.Add(this.currentKey);
				}
				catch
				{
                    this.currentKey = null;
				}
			}
            if (this.currentKey == null)
                this.Free();
            return this;
		}

		#region Static methods

        #region Create

        /// <summary>
        /// Returns true only when the key was created or already existed under strPath in the
        /// 32-bit view; the new key's handle is not kept.
        /// </summary>
        public static bool CreateKey32(OBDELIXRegistryRootKeys hRoot, string strPath, string NewKeyName)
        {
            return CreateKeyInternal(hRoot, strPath, NewKeyName, KEY_WOW64_32KEY);
        }

        public static bool CreateKey64(OBDELIXRegistryRootKeys hRoot, string strPath, string NewKeyName)
        {
			return CreateKeyInternal(hRoot, strPath, NewKeyName, KEY_WOW64_64KEY);
        }

        /// <summary>
        /// With an empty strPath the predefined root handle is used directly and never closed;
        /// otherwise the path is opened first and closed in the finally block.
        /// </summary>
        private static bool CreateKeyInternal(OBDELIXRegistryRootKeys hRoot, string strPath, string NewKeyName, int x64Redirect)
        {
            bool isOpened = false;
            int hRootKey = (int)hRoot;

            try
            {
                if (!Utilities.IsNullOrEmpty(strPath))
                {
                    // Reset so the create step below runs only if the open stored a handle.
                    hRootKey = 0;
                    if (ObroVik.Projects.Common.WinAPI.RegOpenKeyEx((int)hRoot, ref strPath, 0, KEY_READ | KEY_WRITE |
						x64Redirect, ref hRootKey) == 0)
                        isOpened = true;
                }
                if (hRootKey != 0)
                {
                    int hResult = 0;
                    int disposition = 0;
					// A zero return is treated as success; the resulting handle is closed at once
					// and the disposition value is not examined.
					if (ObroVik.Projects.Common.WinAPI.RegCreateKeyEx(hRootKey, ref NewKeyName, 0, IntPtr.Zero, 0, 
						    KEY_READ | KEY_WRITE |
							x64Redirect, IntPtr.Zero, ref hResult, ref disposition) == 0)
                    {
                        ObroVik.Projects.Common.WinAPI.RegCloseKey(hResult);
                        return true;
                    }
                }
            }
            finally
            {
                if (isOpened)
                    ObroVik.Projects.Common.WinAPI.RegCloseKey(hRootKey);
            }

            return false;
        }

        /// <summary>
        /// The view flag comes from the parent key's Wow32_64, so a child inherits the parent's
        /// registry view.
        /// </summary>
        public static OBDELIXRegistryKey CreateKey(OBDELIXRegistryKey hRoot, string NewKeyName)
        {
            return CreateKeyInternal(hRoot, NewKeyName, hRoot.Wow32_64);
        }

        /// <summary>
        /// Unlike the enum-based overload, the new handle is not closed here; it is handed to the
        /// returned key object, and null means the parent handle was zero or the call failed.
        /// </summary>
        private static OBDELIXRegistryKey CreateKeyInternal(OBDELIXRegistryKey hRoot, string NewKeyName, int x64Redirect)
        {
			int hRootKey = hRoot.HKey;
			if (hRootKey != 0)
			{
                int hResult = 0;
                int disposition = 0;
				if (ObroVik.Projects.Common.WinAPI.RegCreateKeyEx(hRootKey, ref NewKeyName, 0, IntPtr.Zero, 0,
					    KEY_READ | KEY_WRITE | x64Redirect, 
					    IntPtr.Zero, ref hResult, ref disposition) == 0)
				{
					// The child's name is the parent's name plus the new segment, e.g. parent
					// "Software" and "Foo" give "Software\Foo"; under a root with an empty name it
					// is just "Foo".
					string name = NewKeyName;
					if (!Utilities.IsNullOrEmpty(hRoot.Name))
						name = hRoot.Name + "\\" + name;
					return new OBDELIXRegistryKey(hResult, hRoot.BaseKey, name, true, true, true);
				}
                
            }
            return null;
        }

        #endregion

        #region Open

        /// <summary>
        /// Returns null when the subkey cannot be opened, so callers must check before using the
        /// result.
        /// </summary>
        public static OBDELIXRegistryKey OpenKey(OBDELIXRegistryKey hRoot, string subKeyName, bool writable)
        {
            return OpenKeyInternal(hRoot, subKeyName, writable, hRoot.Wow32_64);
        }

        private static OBDELIXRegistryKey OpenKeyInternal(OBDELIXRegistryKey hRoot, string subKeyName, bool writable, int x64Redirect)
        {
			int hRootKey = hRoot.HKey;
			if (hRootKey != 0)
			{
                int hResult = 0;
				// Read access is always requested; write access is added only when writable is
				// true, and writable is also passed on to the returned key.
				int permissions = KEY_READ | x64Redirect;
				if (writable)
					permissions |= KEY_WRITE;

				if (ObroVik.Projects.Common.WinAPI.RegOpenKeyEx(hRootKey, ref subKeyName, 0, permissions, ref hResult) == 0)
                {
                    string name = subKeyName;
                    if (!Utilities.IsNullOrEmpty(hRoot.Name))
                        name = hRoot.Name + "\\" + name;
                    return new OBDELIXRegistryKey(hResult, hRoot.BaseKey, name, true, true, writable);
                }
            }
            return null;

        }

        #endregion

        #region Delete

        public static bool DeleteKey32(OBDELIXRegistryRootKeys hRoot, string strPath, bool recursive)
        {
            return DeleteKeyInternal(hRoot, strPath, recursive, KEY_WOW64_32KEY);
        }

        public static bool DeleteKey64(OBDELIXRegistryRootKeys hRoot, string strPath, bool recursive)
        {
            return DeleteKeyInternal(hRoot, strPath, recursive, KEY_WOW64_64KEY);
        }

        /// <summary>
        /// A failed query returns 0, so a key that cannot be queried looks the same as a key with
        /// no subkeys.
        /// </summary>
        private static int GetSubKeysCount(int hSubKey)
        {
            int lpcSubKeys = 0;
            int MaxSubKeyLen = 0;
            int lpcValues = 0;
            int lpcbMaxValueNameLen = 0;
            int lpcbMaxValueLen = 0;

			if (ObroVik.Projects.Common.WinAPI.RegQueryInfoKey(hSubKey, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero,
                ref lpcSubKeys, ref MaxSubKeyLen, IntPtr.Zero, ref lpcValues, ref lpcbMaxValueNameLen,
                ref lpcbMaxValueLen, IntPtr.Zero, IntPtr.Zero) == 0)
            {
                return lpcSubKeys;
            }
            else
                return 0;
        }

        /// <summary>
        /// Deletes every descendant of hRootKey, depth first, but not hRootKey itself; any failure
        /// to enumerate, open or delete a subkey is skipped silently.
        /// </summary>
        private static void DeleteKeyTree(int hRootKey, int x64Redirect, bool is64Bits)
        {
            int subKeysCount = GetSubKeysCount(hRootKey);
            if (subKeysCount > 0)
            {
                // Buffer of 255 UTF-16 characters, so 510 bytes; an index whose enumeration call
                // returns nonzero, for instance a longer name, is skipped.
                int pcbName = 255;
                ArrayList subKeys = new ArrayList();
                IntPtr ptrName = Marshal.AllocHGlobal(pcbName * 2);
                System.Runtime.InteropServices.ComTypes.FILETIME pftLastWriteTime =
                    new System.Runtime.InteropServices.ComTypes.FILETIME();
                try
                {
                    int hSubKey = 0;
                    string subKeyName;
                    int permissions = KEY_READ | KEY_WRITE |
                        x64Redirect;
                    for (int index = 0; index < subKeysCount; index++)
                    {
                        // Reset before each call because the call replaces pcbName with the length
                        // it wrote.
                        pcbName = 255;
						if (ObroVik.Projects.Common.WinAPI.RegEnumKeyEx(hRootKey, index, ptrName, ref pcbName,
							    IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, ref pftLastWriteTime) == 0)
                        {
                            subKeyName = Marshal.PtrToStringUni(ptrName);
							if (ObroVik.Projects.Common.WinAPI.RegOpenKeyEx(hRootKey, ref subKeyName, 0, permissions,
								    ref hSubKey) == 0)
                            {
                                // Only names whose open succeeded are collected, so a subkey that
                                // cannot be opened with write access is left in place.
                                subKeys.Add(subKeyName);
                                if (GetSubKeysCount(hSubKey) > 0)
                                    DeleteKeyTree(hSubKey, x64Redirect, is64Bits);
                                ObroVik.Projects.Common.WinAPI.RegCloseKey(hSubKey);
                            }
                        }
                    }
                    // Deletion waits until enumeration has finished, because removing keys while
                    // enumerating by index would shift later indices and skip keys.
                    for (int index = 0; index < subKeys.Count; index++)
                    {
                        subKeyName = (string) subKeys[index];
                        // The extended delete takes the view flag; the plain delete is used when
                        // is64Bits is false.
                        if (is64Bits)
						    ObroVik.Projects.Common.WinAPI.RegDeleteKeyEx(hRootKey, ref subKeyName, x64Redirect, 0);
                        else
							ObroVik.Projects.Common.WinAPI.RegDeleteKey(hRootKey, ref subKeyName);
                    }
                }
                finally
                {
                    if (ptrName != IntPtr.Zero)
                        Marshal.FreeHGlobal(ptrName);
                }
            }
        }

        /// <summary>
        /// Returns true only if the key at strPath was deleted; an empty path returns false, so a
        /// predefined root is never deleted.
        /// </summary>
        private static bool DeleteKeyInternal(OBDELIXRegistryRootKeys hRoot, string strPath, bool recursive, int x64Redirect)
        {
            bool status = true;
            // status is passed by reference to the support check; only the returned flag is used
            // here, to choose between the two delete calls.
            bool is64bits = Utilities.CheckSystemWow64Support(ref status);
            if (!Utilities.IsNullOrEmpty(strPath))
            {
                // Without recursive, a key that still has subkeys is normally left in place,
                // because the Win32 delete call does not remove keys that have subkeys.
                if (recursive)
                {
                    int hRootKey = 0;
					int permissions = KEY_READ | KEY_WRITE |
							x64Redirect;
					if (ObroVik.Projects.Common.WinAPI.RegOpenKeyEx((int)hRoot, ref strPath, 0, permissions,
						    ref hRootKey) == 0)
                    {
                        DeleteKeyTree(hRootKey, x64Redirect, is64bits);
                        ObroVik.Projects.Common.WinAPI.RegCloseKey(hRootKey);
                    }
                }
                // The key itself is deleted from the predefined root by its full path, after its
                // tree has been cleared and its handle closed.
                if (is64bits)
                {
                    if (ObroVik.Projects.Common.WinAPI.RegDeleteKeyEx((int)hRoot, ref strPath, x64Redirect, 0) == 0)
                        return true;
                }
                else
                {
                    if (ObroVik.Projects.Common.WinAPI.RegDeleteKey((int)hRoot, ref strPath) == 0)
                        return true;
                }
            }
            return false;
        }

        #endregion

        #region SetValue

        public static bool SetValue32(OBDELIXRegistryRootKeys hRoot, string strPath, string strValue, object value)
        {
            return SetValueInternal(hRoot, strPath, strValue, value, KEY_WOW64_32KEY);
        }

        public static bool SetValue64(OBDELIXRegistryRootKeys hRoot, string strPath, string strValue, object value)
        {
            return SetValueInternal(hRoot, strPath, strValue, value, KEY_WOW64_64KEY);
        }

        /// <summary>
        /// The value's .NET type sets the registry type; any other type leaves dwType at zero, so
        /// nothing is written and false is returned.
        /// </summary>
        private static bool SetValueInternal(OBDELIXRegistryRootKeys hRoot, string strPath, string strValue, object value, int x64Redirect)
        {
            bool isOpened = false;
            int hRootKey = (int)hRoot;
            IntPtr ptr = IntPtr.Zero;
            try
            {
                // An empty strPath writes the value straight under the predefined root.
                if (!Utilities.IsNullOrEmpty(strPath))
                {
                    hRootKey = 0;
					int permissions = KEY_READ | KEY_WRITE |
							x64Redirect;
					if (ObroVik.Projects.Common.WinAPI.RegOpenKeyEx((int)hRoot, ref strPath, 0, permissions,
						    ref hRootKey) == 0)
                        isOpened = true;
                }
                if (hRootKey != 0)
                {
                    int valueLength = 0;
                    int dwType = 0;
                    if (value is string)
                    {
                        dwType = WinAPI.REG_SZ;
                        ptr = Marshal.StringToHGlobalUni((string)value);
                        // Includes the terminating null in UTF-16 bytes: "abc" is (3 + 1) * 2 = 8
                        // bytes.
                        valueLength = (((string)value).Length + 1) * 2;
                    }
                    else if (value is byte[])
                    {
                        dwType = WinAPI.REG_BINARY;
                        valueLength = ((byte[])value).Length;
                        ptr = Marshal.AllocHGlobal(valueLength);
                        Marshal.Copy((byte[])value, 0, ptr, valueLength);
                    }
                    else if (value is int || value is uint)
                    {
                        // A uint is stored by its bit pattern, so 4294967295u is written as the
                        // same four bytes as -1.
                        dwType = WinAPI.REG_DWORD;
                        valueLength = Marshal.SizeOf(typeof(int));
                        ptr = Marshal.AllocHGlobal(valueLength);
                        Marshal.WriteInt32(ptr, value is int ? (int)value : unchecked((int)(uint)value));
                    }
                    else if (value is long || value is ulong)
                    {
                        // long and ulong take eight bytes; ulong values above long.MaxValue keep
                        // their bit pattern in the same way.
                        dwType = WinAPI.REG_QWORD;
                        valueLength = Marshal.SizeOf(typeof(long));
                        ptr = Marshal.AllocHGlobal(valueLength);
                        Marshal.WriteInt64(ptr, value is long ? (long)value : unchecked((long)(ulong)value));
                    }

                    // A zero return is treated as success; either way the finally block frees the
                    // buffer and closes any key opened here.
                    if (dwType != 0 && ObroVik.Projects.Common.WinAPI.RegSetValueEx(hRootKey, ref strValue, 0, dwType, ptr, valueLength) == 0)
                        return true;
                }
            }
            finally
            {
                if (ptr != IntPtr.Zero)
                    Marshal.FreeHGlobal(ptr);
                if (isOpened)
                    ObroVik.Projects.Common.WinAPI.RegCloseKey(hRootKey);
            }
            return false;
        }

        #endregion

        #region GetValue

        public static bool GetValue32(OBDELIXRegistryRootKeys hRoot, string strPath, string strValue, ref object value)
        {
            return GetValueInternal(hRoot, strPath, strValue, ref value, KEY_WOW64_32KEY);
        }

        public static bool GetValue64(OBDELIXRegistryRootKeys hRoot, string strPath, string strValue, ref object value)
        {
            return GetValueInternal(hRoot, strPath, strValue, ref value, KEY_WOW64_64KEY);
        }

        /// <summary>
        /// Writes to value only when the registry type is a string, multi-string, binary, DWORD or
        /// QWORD; for any other type it returns true and leaves value as it was.
        /// </summary>
        public static bool GetValueInternal(OBDELIXRegistryRootKeys hRoot, string strPath, string strValue, ref object value, int x64Redirect)
        {
            bool isOpened = false;
            int hRootKey = (int)hRoot;
            IntPtr ptr = IntPtr.Zero;
            try
            {
                if (!Utilities.IsNullOrEmpty(strPath))
                {
                    hRootKey = 0;
					int permissions = KEY_READ |
						x64Redirect;
					if (ObroVik.Projects.Common.WinAPI.RegOpenKeyEx((int)hRoot, ref strPath, 0, permissions,
						    ref hRootKey) == 0)
                        isOpened = true;
                }
                if (hRootKey != 0)
                {
                    int valueLength = 0;
                    int dwType = 0;
                    // First query passes no buffer, only to learn the type and byte size; a
                    // missing value makes it fail, so ptr stays zero and false is returned.
                    if (ObroVik.Projects.Common.WinAPI.RegQueryValueEx(hRootKey, ref strValue, 0, ref dwType, IntPtr.Zero, ref valueLength) == 0)
                        ptr = Marshal.AllocHGlobal(valueLength);
                    // Second query fills the buffer just allocated with the size reported by the
                    // first.
                    if (dwType != 0 && ptr != IntPtr.Zero && ObroVik.Projects.Common.WinAPI.RegQueryValueEx(hRootKey, ref strValue, 0, ref dwType, ptr, ref valueLength) == 0)
                    {
                        if (dwType == WinAPI.REG_SZ || dwType == WinAPI.REG_EXPAND_SZ || dwType == WinAPI.REG_MULTI_SZ)
                        {
                            // The byte count is halved into UTF-16 characters, and trailing nulls
                            // are trimmed so the terminator does not appear in the string.
                            string text = Marshal.PtrToStringUni(ptr, valueLength / 2).TrimEnd('\0');
                            // Multi-string data such as "a\0b\0\0" trims to "a\0b" and splits into
                            // { "a", "b" }; the other string types yield one string.
                            value = dwType == WinAPI.REG_MULTI_SZ ? (object)text.Split('\0') : text;
                        }
                        else if (dwType == WinAPI.REG_BINARY)
                        {
                            value = new byte[valueLength];
                            Marshal.Copy(ptr, (byte[])value, 0, valueLength);
                        }
                        else if (dwType == WinAPI.REG_DWORD || dwType == WinAPI.REG_DWORD_LITTLE_ENDIAN)
                            value = Marshal.ReadInt32(ptr, 0);
                        else if (dwType == WinAPI.REG_QWORD || dwType == WinAPI.REG_QWORD_LITTLE_ENDIAN)
                            value = Marshal.ReadInt64(ptr, 0);

                        // Success is reported even when the type matched none of the branches
                        // above.
                        return true;
                    }
                }
            }
            finally
            {
                if (ptr != IntPtr.Zero)
                    Marshal.FreeHGlobal(ptr);
                if (isOpened)
                    ObroVik.Projects.Common.WinAPI.RegCloseKey(hRootKey);
            }
            return false;
        }

        #endregion

        #region DeleteValue

        public static bool DeleteValue32(OBDELIXRegistryRootKeys hRoot, string strPath, string strValue)
        {
            return DeleteValueInternal(hRoot, strPath, strValue, KEY_WOW64_32KEY);
        }

        public static bool DeleteValue64(OBDELIXRegistryRootKeys hRoot, string strPath, string strValue)
        {
            return DeleteValueInternal(hRoot, strPath, strValue, KEY_WOW64_64KEY);
        }

        /// <summary>
        /// Removes one named value; an empty strPath deletes it directly under the predefined root,
        /// and only a key opened here is closed afterwards.
        /// </summary>
        private static bool DeleteValueInternal(OBDELIXRegistryRootKeys hRoot, string strPath, string strValue, int x64Redirect)
        {
            bool isOpened = false;
            int hRootKey = (int)hRoot;
            try
            {
                if (!Utilities.IsNullOrEmpty(strPath))
                {
                    hRootKey = 0;
					int permissions = KEY_READ | KEY_WRITE |
						x64Redirect;
					if (ObroVik.Projects.Common.WinAPI.RegOpenKeyEx((int)hRoot, ref strPath, 0, permissions,
						    ref hRootKey) == 0)
                        isOpened = true;
                }
                // A zero return is treated as success; a missing value or a failed open returns
                // false.
                if (hRootKey != 0 && ObroVik.Projects.Common.WinAPI.RegDeleteValue(hRootKey, ref strValue) == 0)
                    return true;
            }
            finally
            {
                if (isOpened)
                    ObroVik.Projects.Common.WinAPI.RegCloseKey(hRootKey);
            }
            return false;
        }

        #endregion

        #endregion
	}
	#endregion
}
