/*
 * Exercises the FTP helpers in Utilities against a live server and checks each remote effect
 * through the FTP calls and, where it can, directly on disk. Both tests need the two environment
 * variables to be set. They build their names from a per-instance GUID, so repeated runs do not
 * reuse names.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using ObroVik.Common;
using ObroVik.Projects.Common;
using Xunit;

namespace ObroVik.Deployment.Tests
{
	// Runs against the FTP server that .ci/run starts: OBROVIK_FTP_URL is its address, OBROVIK_FTP_ROOT the folder it serves.
	public class FtpTests
	{
		private const int Passive = (int)FTP_PASSIVE_MODE.ftpPassiveOn;
		private readonly string url = Environment.GetEnvironmentVariable("OBROVIK_FTP_URL");
		private readonly string root = Environment.GetEnvironmentVariable("OBROVIK_FTP_ROOT");
		/// <summary>
		/// xUnit creates a new instance for each test, so each test gets its own suffix. Format "N"
		/// gives 32 hex digits without hyphens.
		/// </summary>
		private readonly string unique = Guid.NewGuid().ToString("N");
		private readonly ICredentials anonymous = new NetworkCredential("anonymous", "tests@");

		[Fact]
		public void CreatesAFolderAndChecksThatItExists()
		{
			string folder = url + "folder-" + unique + "/";
			Assert.False(Utilities.FtpDirectoryExists(folder, anonymous, Passive));
			Utilities.FtpCreateDirectory(folder, anonymous, Passive);
			Assert.True(Utilities.FtpDirectoryExists(folder, anonymous, Passive));
			// The server's side is checked through the file system, which works only because root
			// is the folder that the server serves.
			Assert.True(Directory.Exists(Path.Combine(root, "folder-" + unique)));
		}

		[Fact]
		public void ListsDownloadsRenamesAndDeletesAFile()
		{
			string name = "file-" + unique + ".txt", renamed = "renamed-" + unique + ".txt";
			File.WriteAllText(Path.Combine(root, name), "published");
			Assert.True(Utilities.FtpFileExists(url + name, anonymous, Passive));
			Assert.Contains(name, Utilities.FtpGetDirectoryList(url, anonymous, Passive).Select(line => line.Trim()));

			string local = Path.GetTempFileName();
			// This download overload takes a login type instead of credentials, so it is given the
			// anonymous type with a null user and password.
			Utilities.FtpDownloadFile(url + name, local, (int)FTP_LOGIN_TYPE.ftpAnonimous, null, null);
			Assert.Equal("published", File.ReadAllText(local));
			File.Delete(local);

			Assert.True(Utilities.FtpFileRename(url + name, renamed, anonymous, Passive));
			Assert.False(Utilities.FtpFileExists(url + name, anonymous, Passive));
			Assert.True(Utilities.FtpDeleteFile(url + renamed, anonymous, Passive));
			Assert.False(File.Exists(Path.Combine(root, renamed)));
			// A second delete of the already removed file returns false rather than throwing.
			Assert.False(Utilities.FtpDeleteFile(url + renamed, anonymous, Passive));
		}
	}
}
