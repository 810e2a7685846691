/*
 * Tests the registry helpers: the OBDELIXRegistry wrapper, and the Utilities lookups for installed
 * development tools, frameworks, the SDK folder and host applications. All of them are driven by
 * keys the test writes and by files under a temporary folder. Key records, for each path, the
 * shallowest level that was missing. Dispose deletes those subtrees in reverse order, resets
 * RecursiveMode and removes the folder. InteropTests also uses this class through Key and Dispose.
 * Because xUnit makes a new instance for each test, every test starts with an empty list and its
 * own folder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;
using ObroVik.Projects.Common;
using Xunit;

namespace ObroVik.Deployment.Tests
{
	// Writes the keys that a lookup reads into Mono's registry and removes them afterwards.
	public class RegistryTests : IDisposable
	{
		/// <summary>
		/// Each entry pairs a root hive with the subkey path whose tree is deleted on cleanup.
		/// </summary>
		private readonly List<KeyValuePair<RegistryKey, string>> written = new List<KeyValuePair<RegistryKey, string>>();
		private readonly string folder = TempFolder.Create();

		// Removes afterwards the first key of the path that did not exist yet.
		internal void Key(RegistryKey root, string path, params object[] namesAndValues)
		{
			// Example: for TypeLib\{X}\1.0, where TypeLib exists but {X} does not, the prefixes
			// checked are TypeLib, then TypeLib\{X}. The loop stops at the missing TypeLib\{X} and
			// records it. Deleting that tree later removes everything created below it but leaves
			// TypeLib.
			string[] parts = path.Split('\\');
			for (int i = 1; i <= parts.Length; i++)
			{
				string prefix = string.Join("\\", parts, 0, i);
				// OpenSubKey returns null for a missing key. When the key exists, the using
				// disposes the handle it opened.
				using (RegistryKey existing = root.OpenSubKey(prefix))
				{
					if (existing == null)
					{
						written.Add(new KeyValuePair<RegistryKey, string>(root, prefix));
						break;
					}
				}
			}
			// CreateSubKey creates all missing levels at once. Values come in name and value
			// pairs, so the list must have an even length. An empty name sets the key's default
			// value.
			using (RegistryKey key = root.CreateSubKey(path))
				for (int i = 0; i < namesAndValues.Length; i += 2)
					key.SetValue((string)namesAndValues[i], namesAndValues[i + 1]);
		}

		/// <summary>
		/// Creates any subfolders named in the argument and writes the name itself as the file's
		/// content, then returns the full path.
		/// </summary>
		internal string File(string name)
		{
			string path = Path.Combine(folder, name);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			System.IO.File.WriteAllText(path, name);
			return path;
		}

		public void Dispose()
		{
			// RecursiveMode is static, so it is reset here; otherwise a test that failed while it
			// was on would leave it on for later tests.
			OBDELIXRegistry.RecursiveMode = false;
			// The list is reversed so that later entries go first. Passing false to
			// DeleteSubKeyTree keeps it from throwing when a tree was already removed with an
			// earlier one.
			written.Reverse();
			foreach (KeyValuePair<RegistryKey, string> key in written)
				key.Key.DeleteSubKeyTree(key.Value, false);
			Directory.Delete(folder, true);
		}

		[Fact]
		public void OpensAndCreatesKeysAlsoInRecursiveMode()
		{
			Key(Registry.CurrentUser, @"Software\ObroVikTests");
			OBDELIXRegistry.RecursiveMode = true;
			// With RecursiveMode on, the nested a\b path is created in one call. The next block
			// opens it again level by level with the mode off.
			using (OBDELIXRegistry created = OBDELIXRegistry.CurrentUser.CreateKey(@"Software\ObroVikTests\a\b"))
				created.CurrentKey.SetValue("v", "deep");
			OBDELIXRegistry.RecursiveMode = false;
			using (OBDELIXRegistry parent = OBDELIXRegistry.CurrentUser.OpenKey(@"Software\ObroVikTests\a", false))
			using (OBDELIXRegistry child = OBDELIXRegistry.OpenSubKey(parent, "b", false))
				Assert.Equal("deep", child.CurrentKey.GetValue("v"));
			using (OBDELIXRegistry parent = OBDELIXRegistry.CurrentUser.OpenKey(@"Software\ObroVikTests", true))
			using (OBDELIXRegistry child = OBDELIXRegistry.CreateSubKey(parent, "c"))
				Assert.NotNull(child.CurrentKey);
			// Opening a missing key gives a wrapper whose CurrentKey is null rather than throwing.
			using (OBDELIXRegistry missing = OBDELIXRegistry.CurrentUser.OpenKey(@"Software\ObroVikTests\none", false))
				Assert.Null(missing.CurrentKey);
		}

		[Fact]
		public void FindsVisualStudioVersionsAndTheirTemplateFolders()
		{
			// Only 9.0 has an InstallDir, and only 9.0 is reported. The bare 10.0 key exists, yet
			// it is rejected.
			Key(Registry.LocalMachine, @"Software\Microsoft\VisualStudio\9.0", "InstallDir", "/vs9");
			Key(Registry.LocalMachine, @"Software\Microsoft\VisualStudio\10.0");
			// The expected C# template paths below begin with the InstallDir value /vs9.
			Key(Registry.LocalMachine, @"Software\Microsoft\VisualStudio\9.0\Projects\{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}");
			Key(Registry.LocalMachine, @"Software\Microsoft\VisualStudio\9.0\Projects\{F184B08F-C81C-45F6-A57F-5ABD9991F28F}",
				"ItemTemplatesDir", "/vs9/VB/VBProjectItems", "ProjectTemplatesDir", "/vs9/VB/VBProjects");
			Key(Registry.LocalMachine, @"Software\Microsoft\VCSExpress\9.0\Setup\VC#", "ProductDir", "/express");
			Key(Registry.LocalMachine, @"Software\Microsoft\VCSExpress\9.0", "InstallDir", "/express/ide");

			Assert.Equal("9.0", Utilities.GetInstalledVSVersions());
			string installDir = null;
			Assert.True(Utilities.CheckInstalledVSVersion("9.0", ref installDir));
			Assert.Equal("/vs9", installDir);
			Assert.False(Utilities.CheckInstalledVSVersion("10.0", ref installDir));
			Assert.Equal("/vs9/VC#/CSharpProjectItems", Utilities.GetVCSharpItemsTemplatesPath("9.0"));
			Assert.Equal("/vs9/VC#/CSharpProjects", Utilities.GetVCSharpProjectsTemplatesPath("9.0"));
			Assert.True(Utilities.CheckInstalledVCSExpressVersion("9.0", ref installDir));
			Assert.Equal(Path.Combine("/express", "CSharpProjectItems"), Utilities.GetVCSharpExpressItemsTemplatesPath("9.0"));
			// No key for this lookup is written, so it returns an empty string.
			Assert.Equal(string.Empty, Utilities.GetVBExpressProjectsTemplatesPath("9.0"));
		}

		[Fact]
		public void RegistersAndUnregistersItemTemplates()
		{
			Key(Registry.LocalMachine, @"Software\ObroVikTests\Projects\{P}");
			Utilities.RegisterItemsTemplates(typeof(Utilities), @"Software\ObroVikTests", "{P}");
			using (RegistryKey dirs = Registry.LocalMachine.OpenSubKey(@"Software\ObroVikTests\Projects\{P}\AddItemTemplates\TemplateDirs\{f030ce9b-52ab-4546-a980-356d27ce522f}\/1"))
			{
				Assert.Equal("ObroVik Items", dirs.GetValue(""));
				Assert.Equal(700, dirs.GetValue("SortPriority"));
				Assert.EndsWith(@"..\..\Templates\Items", (string)dirs.GetValue("TemplatesDir"));
			}
			// After unregistering, TemplateDirs still exists but has no subkeys left.
			Utilities.UnregisterItemsTemplates(@"Software\ObroVikTests", "{P}");
			using (RegistryKey dirs = Registry.LocalMachine.OpenSubKey(@"Software\ObroVikTests\Projects\{P}\AddItemTemplates\TemplateDirs"))
				Assert.Empty(dirs.GetSubKeyNames());
		}

		[Fact]
		public void ReadsTheProductsFolderEditionAndTargetHosts()
		{
			// This runs before any product key is written, so the edition lookup gives an empty
			// string.
			Assert.Equal(string.Empty, Utilities.GetOBDELIXProductEdition());
			Key(Registry.LocalMachine, @"SOFTWARE\Microsoft\.NETFramework\AssemblyFolders\ObroVik for Microsoft Office and .NET", "", "/opt/obrovik/bin");
			// Only the VS2008 value is 1. The flags come back as false, true, false, false,
			// whatever they held on entry: VS2010 has 0 and the other two have no value.
			Key(Registry.LocalMachine, @"SOFTWARE\ObroVik\InstalledProducts\ObroVik 7 for Microsoft Office and .NET", "Edition", "Premium", "VS2008", 1, "VS2010", 0);
			Assert.Equal("/opt/obrovik/bin", Utilities.GetOBDELIXProductBinDirectory());
			Assert.Equal("Premium", Utilities.GetOBDELIXProductEdition());
			bool vs2005 = true, vs2008 = false, vs2010 = true, vs11 = true;
			Utilities.GetProductTargetHost(false, ref vs2005, ref vs2008, ref vs2010, ref vs11);
			Assert.Equal(new[] { false, true, false, false }, new[] { vs2005, vs2008, vs2010, vs11 });
		}

		[Fact]
		public void FindsTheFrameworkVersionsAndTheSdkFolder()
		{
			// GetAvailableFrameworks lists both version folders but not vNext.x.
			// GetFrameworkVersions and GetLatestFrameworkVersion keep only v4.0.30319, the folder
			// that holds CONFIG\machine.config.
			string root = Path.GetDirectoryName(File(@"v4.0.30319/CONFIG\machine.config"));
			Directory.CreateDirectory(Path.Combine(folder, "v2.0.50727"));
			Directory.CreateDirectory(Path.Combine(folder, "vNext.x"));
			Key(Registry.LocalMachine, @"SOFTWARE\Microsoft\.NETFramework", "InstallRoot", folder);
			Assert.Equal(new object[] { "v2.0.50727", "v4.0.30319" }, new ArrayList(Utilities.GetAvailableFrameworks().Keys).ToArray());
			Assert.Equal("v4.0.30319", Utilities.GetLatestFrameworkVersion());
			Assert.Equal(new object[] { "v4.0.30319" }, Utilities.GetFrameworkVersions().ToArray());

			string sdk = Path.Combine(folder, "sdk");
			Directory.CreateDirectory(Path.Combine(sdk, "BootStrapper", "Packages"));
			// The v6.0A InstallationFolder has no BootStrapper\Packages directly below it. The
			// expected result is the CurrentInstallFolder value, which does have it.
			Key(Registry.LocalMachine, @"SOFTWARE\Microsoft\Microsoft SDKs\Windows\v6.0A", "InstallationFolder", folder);
			Key(Registry.LocalMachine, @"SOFTWARE\Microsoft\Microsoft SDKs\Windows", "CurrentInstallFolder", sdk);
			Assert.Equal(sdk, Utilities.GetSDKRootDirectory("v6.0A"));
		}

		[Fact]
		public void FindsOfficeExcelAndHostFoldersByTypeLibrary()
		{
			string office = File("office12/mso.dll");
			// Version 2.4 points at an existing file and counts as installed. Version 2.5 points
			// at a missing file and 2.6 is not registered, so both return false.
			Key(Registry.ClassesRoot, @"TypeLib\{2DF8D04C-5BFA-101B-BDE5-00AA0044DE52}\2.4\0\win64", "", office);
			Key(Registry.ClassesRoot, @"TypeLib\{2DF8D04C-5BFA-101B-BDE5-00AA0044DE52}\2.5\0\win32", "", Path.Combine(folder, "missing.dll"));
			Assert.True(Utilities.IsOfficeInstalled("2.4"));
			Assert.False(Utilities.IsOfficeInstalled("2.5"));
			Assert.False(Utilities.IsOfficeInstalled("2.6"));

			string excel = File("excel12/excel.exe");
			string excel8 = File("excel8/excel.exe");
			// Both registered versions have existing files, yet GetInstalledExcelVersions(false)
			// yields only 12. GetInstalledHostDirectories returns the folders of both, sorted here
			// so the comparison is stable.
			Key(Registry.ClassesRoot, @"TypeLib\{00020813-0000-0000-C000-000000000046}\1.6", "", "Microsoft Excel 12.0 Object Library");
			Key(Registry.ClassesRoot, @"TypeLib\{00020813-0000-0000-C000-000000000046}\1.6\0\win32", "", excel);
			Key(Registry.ClassesRoot, @"TypeLib\{00020813-0000-0000-C000-000000000046}\1.2", "", "Microsoft Excel 8.0 Object Library");
			Key(Registry.ClassesRoot, @"TypeLib\{00020813-0000-0000-C000-000000000046}\1.2\0\win32", "", excel8);
			Assert.Equal(new object[] { 12 }, Utilities.GetInstalledExcelVersions(false).ToArray());
			ArrayList hosts = Utilities.GetInstalledHostDirectories("{00020813-0000-0000-C000-000000000046}");
			hosts.Sort();
			Assert.Equal(new object[] { Path.GetDirectoryName(excel), Path.GetDirectoryName(excel8) }, hosts.ToArray());
		}
	}
}
