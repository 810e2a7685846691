/*
 * Tests the update checks in Utilities. They read adxloader.dll.manifest beside the assembly of
 * OBDELIXClickTwiceModule, then read version_info.xml at the installation URL named there. Deploy
 * writes both files. The manifest sets the current version, the language en and the temporary
 * folder as the URL. The version file lists a de product that must be ignored, plus the en
 * versions each test supplies. Dispose deletes the manifest after every test, which the test
 * without a manifest relies on.
 */
using System;
using System.IO;
using ObroVik.Projects.Common;
using Xunit;

namespace ObroVik.Deployment.Tests
{
	public class UpdateTests : IDisposable
	{
		/// <summary>
		/// CodeBase is a file URI, so it passes through Uri.LocalPath to become a plain folder
		/// path.
		/// </summary>
		private readonly string manifest = Path.Combine(Path.GetDirectoryName(new Uri(typeof(OBDELIXClickTwiceModule).Assembly.CodeBase).LocalPath), "adxloader.dll.manifest");
		private readonly string location = TempFolder.Create();
		private readonly OBDELIXClickTwiceModule module = new OBDELIXClickTwiceModule();

		public void Dispose()
		{
			File.Delete(manifest);
			Directory.Delete(location, true);
		}

		private void Deploy(string currentVersion, string versions)
		{
			File.WriteAllText(manifest, "<configuration><loaderSettings privileges=\"user\"/><msi><installationUrl>" + location +
				"</installationUrl><version>" + currentVersion + "</version><language>en</language><productCode>{P}</productCode></msi></configuration>");
			File.WriteAllText(Path.Combine(location, "version_info.xml"), "<application name=\"MyAddin\"><product language=\"de\">" +
				"<version name=\"9.0.0\" updateType=\"bootstrapper\" installationUrl=\"/de\"/></product><product language=\"en\">" + versions + "</product></application>");
		}

		[Fact]
		public void CheckForUpdatesReturnsTheNewestVersionsInstaller()
		{
			// Versions compare as numbers, not as text, so 1.10.0 beats 1.3.0. A bootstrapper
			// result is built as installationUrl/language/version/setup.exe.
			Deploy("1.2.0", "<version name=\"1.10.0\" updateType=\"bootstrapper\" installationUrl=\"/pub\"/>" +
				"<version name=\"1.3.0\" updateType=\"msi\" installationUrl=\"/old\"/><version name=\"1.1.9\" updateType=\"msi\" installationUrl=\"/older\"/>");
			Assert.True(Utilities.IsNetworkDeployed(module));
			Assert.Equal("/pub/en/1.10.0/setup.exe", Utilities.CheckForUpdates(module));
		}

		[Fact]
		public void CheckForUpdatesNamesTheAppInstallerOrTheWebPage()
		{
			Deploy("1.2.0", "<version name=\"1.2.1\" updateType=\"msi\" installationUrl=\"/pub\"/>");
			// An msi update names the installer after the application, MyAddin.exe. A webPage
			// update returns the preferences URL unchanged.
			Assert.Equal("/pub/en/1.2.1/MyAddin.exe", Utilities.CheckForUpdates(module));
			Deploy("1.2.0", "<version name=\"2.0.0\" updateType=\"webPage\"><preferences><webPage>http://example.invalid/new</webPage></preferences></version>");
			Assert.Equal("http://example.invalid/new", Utilities.CheckForUpdates(module));
		}

		[Fact]
		public void CheckForUpdatesFindsNothingWhenNoVersionIsNewer()
		{
			// The listed 2.0.0 equals the current version and is not newer, so the result is an
			// empty string rather than null.
			Deploy("2.0.0", "<version name=\"2.0.0\" updateType=\"msi\" installationUrl=\"/pub\"/><version name=\"1.9.9\" updateType=\"msi\" installationUrl=\"/pub\"/>");
			Assert.Equal(string.Empty, Utilities.CheckForUpdates(module));
		}

		[Fact]
		public void WithoutAManifestNothingIsDeployed()
		{
			Assert.False(Utilities.IsNetworkDeployed(module));
			Assert.False(Utilities.IsUpdatable(module));
			Assert.Equal(string.Empty, Utilities.CheckForUpdates(module));
		}

		[Fact]
		public void LaunchUpdatesOnAMissingFileThrows()
		{
			// A full path to a missing file throws FileNotFoundException, while a bare name with
			// no folder throws ApplicationException.
			Assert.Throws<FileNotFoundException>(() => Utilities.LaunchUpdates(module, Path.Combine(location, "setup.exe")));
			Assert.Throws<ApplicationException>(() => Utilities.LaunchUpdates(module, "setup"));
		}
	}

	/// <summary>
	/// Each call creates a new empty folder under the system temp path with a GUID in its name, and
	/// the caller deletes it.
	/// </summary>
	internal static class TempFolder
	{
		public static string Create()
		{
			string path = Path.Combine(Path.GetTempPath(), "obrovik-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(path);
			return path;
		}
	}
}
