/*
 * Tests how CreateInterops and CopyInterops in Utilities turn registered type libraries, or a
 * redistributable set, into files under an Interops folder of the target. Registry keys are
 * written through a RegistryTests instance, which also removes them when it is disposed. Each
 * instance gets its own temporary folder, which Dispose deletes. A small shell script written as
 * the importer records the arguments it receives, so a test can see which library file and
 * namespace were chosen.
 */
using System;
using System.IO;
using Microsoft.Win32;
using ObroVik.Projects.Common;
using Xunit;

namespace ObroVik.Deployment.Tests
{
	public class InteropTests : IDisposable
	{
		private const string TypeLib = "{0D2B3C4E-1F20-4A5B-8C6D-7E8F90A1B2C3}";
		/// <summary>
		/// This instance is used only for its Key helper and its cleanup, and it is disposed
		/// together with this class.
		/// </summary>
		private readonly RegistryTests registry = new RegistryTests();
		private readonly string folder = TempFolder.Create();

		public void Dispose()
		{
			registry.Dispose();
			Directory.Delete(folder, true);
		}

		[Fact]
		public void CreateInteropsImportsTheNewestRegisteredTypeLibrary()
		{
			registry.Key(Registry.ClassesRoot, @"TypeLib\" + TypeLib + @"\9.0\0\win32", "", "/libs/old.tlb");
			// Type-library version keys are hexadecimal, so "a.0" is 10.0 and outranks "9.0". Its
			// path is expected even though it sits under a different platform subkey.
			registry.Key(Registry.ClassesRoot, @"TypeLib\" + TypeLib + @"\a.0\0\win64", "", "/libs/new.tlb");
			string importer = Path.Combine(folder, "tlbimp");
			// The script picks out /out:, /namespace: and the .tlb argument and writes "<tlb>
			// <namespace>" into the output file, which the final assertion reads back.
			File.WriteAllText(importer, "#!/bin/sh\nfor a in \"$@\"; do case \"$a\" in /out:*) out=\"${a#/out:}\";; /namespace:*) ns=\"${a#/namespace:}\";; *.tlb) tlb=\"$a\";; esac; done\necho \"$tlb $ns\" > \"$out\"\n");
			// Files written with WriteAllText are not executable, so chmod must run first.
			// WaitForExit makes sure the mode has changed before CreateInterops starts the script.
			System.Diagnostics.Process.Start("chmod", "+x " + importer).WaitForExit();

			var created = Utilities.CreateInterops(folder, "/bin", importer, false, new[] { TypeLib }, new[] { "Sample.Interop" },
				new[] { "Interop.Sample.dll" }, null, false);
			string interop = Path.Combine(folder, "Interops", "Interop.Sample.dll");
			Assert.Equal(new object[] { interop }, created.ToArray());
			Assert.Equal("/libs/new.tlb Sample.Interop", File.ReadAllText(interop).Trim());
		}

		[Fact]
		public void CreateInteropsFailsWhenTheRegisteredPiaIsNotInTheGac()
		{
			// A library that has only a PrimaryInteropAssemblyName value, naming an assembly that
			// is absent from the GAC, makes CreateInterops throw ApplicationException.
			registry.Key(Registry.ClassesRoot, @"TypeLib\" + TypeLib + @"\1.0", "PrimaryInteropAssemblyName", "Sample.Interop, Version=1.0.0.0, Culture=neutral, PublicKeyToken=0123456789abcdef");
			ApplicationException error = Assert.Throws<ApplicationException>(() => Utilities.CreateInterops(folder, "/bin", "/none", false,
				new[] { TypeLib }, new[] { "Sample.Interop" }, new[] { "Interop.Sample.dll" }, null, false));
			Assert.Contains("doesn't exist in the GAC folder", error.Message);
		}

		[Theory]
		[InlineData(RedistLib.LibVersion.lvOffice2003, @"..\Redistributables\Interop Assemblies", "Office 2003")]
		[InlineData(RedistLib.LibVersion.lvOfficeVersionNetral, @"..\Redistributables\Interop Assemblies\VersionNeutral", "")]
		internal void CopyInteropsTakesTheSetOfTheOfficeVersion(RedistLib.LibVersion version, string redist, string office)
		{
			string bin = Path.Combine(folder, "bin");
			// This is the folder that the given version is expected to copy from. An empty office
			// name leaves the redist folder itself, as for the version-neutral set.
			string source = Path.Combine(bin, redist, office);
			Directory.CreateDirectory(source);
			File.WriteAllText(Path.Combine(source, "Office.dll"), "interop");
			// Only Office.dll exists, so Absent.dll adds no entry. The result lists just the one
			// copied file under project/Interops.
			var copied = Utilities.CopyInterops(Path.Combine(folder, "project"), bin, (int)version, new[] { "Office.Missing, Version=9.9.9.9" }, new[] { "Office.dll", "Absent.dll" });
			Assert.Equal(new object[] { Path.Combine(folder, "project", "Interops", "Office.dll") }, copied.ToArray());
		}
	}
}
