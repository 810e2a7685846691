/*
 * Checks the string helpers of PathUtil and the target classification of
 * Utilities.ParseTargetLocation on fixed inputs. It also checks UrlExists against a local HTTP
 * listener. That test opens a server on the first free port from 38180 upwards. A background
 * thread answers exactly two requests, one for each URL the test asks about.
 */
using System;
using System.Net;
using System.Threading;
using ObroVik.Projects.Common;
using Xunit;

namespace ObroVik.Deployment.Tests
{
	public class PathUtilTests
	{
		[Fact]
		public void ClassifiesPathsAndUrls()
		{
			Assert.Equal(Utilities.PublishType.Ftp, Classify("ftp://host/dir"));
			// The upper-case HTTPS shows that scheme matching ignores case.
			Assert.Equal(Utilities.PublishType.WebSite, Classify("HTTPS://host/dir"));
			Assert.Equal(Utilities.PublishType.Local, Classify("/srv/updates"));
			Assert.True(PathUtil.IsSFtpUrl("sftp://host/dir"));
			Assert.False(PathUtil.IsFtpUrl("sftp://host/dir"));
			Assert.True(PathUtil.IsUrl("ftp://host/x"));
			Assert.False(PathUtil.IsUrl("file:///srv/x"));
			Assert.True(PathUtil.IsPath("a/b"));
			// A bare file name with no separator does not count as a path.
			Assert.False(PathUtil.IsPath("report.txt"));
			Assert.False(PathUtil.IsValidFileName("a?b"));
			Assert.True(PathUtil.HasUrlFragment("http://host/page.htm#top"));
			Assert.False(PathUtil.HasUrlFragment("page.htm#top"));
		}

		/// <summary>
		/// ParseTargetLocation takes its argument by ref, so passing this parameter keeps the
		/// caller's literal unchanged.
		/// </summary>
		private static Utilities.PublishType Classify(string location)
		{
			return Utilities.ParseTargetLocation(ref location, null);
		}

		[Fact]
		public void CombinesResolvesAndFormats()
		{
			Assert.Equal("http://host/dir/file.xml", PathUtil.CombineUrl("http://host/dir", "file.xml"));
			Assert.Equal("http://host/dir/file.xml", PathUtil.CombineUrl("http://host/dir/", "file.xml"));
			Assert.Equal("file.xml", PathUtil.CombineUrl("", "file.xml"));
			Assert.Equal("/srv/img/a.png", PathUtil.Resolve("../img/a.png", "/srv/site"));
			// The localhost host is replaced by the lower-cased machine name, while the port and
			// path stay.
			Assert.Equal("http://" + Environment.MachineName.ToLowerInvariant() + ":8080/x", PathUtil.Resolve("http://LocalHost:8080/x"));
			Assert.Equal("/etc/x", PathUtil.Resolve("/etc/x", "/srv"));
			Assert.Equal("/srv/site/a b.txt", PathUtil.Format("a b.txt", "/srv/site"));
			Assert.Equal("a/", PathUtil.AddTrailingSlash("a"));
			Assert.Equal("a\\b/", PathUtil.AddTrailingSlash("a\\b"));
			Assert.Equal("/srv/x", PathUtil.GetLocalPath("file:///srv/x"));
		}

		[Fact]
		public void SplitsAndComparesPaths()
		{
			// The path is split on every slash, and empty pieces between doubled slashes are kept,
			// but the trailing one is not: "/a//b/" gives "", a, "", b.
			Assert.Equal(new[] { "", "a", "", "b" }, PathUtil.GetPathSegments("/a//b/"));
			// The comparison ignores case and a trailing slash.
			Assert.True(PathUtil.IsEqualPath("http://host/A/", "http://host/a"));
			Assert.False(PathUtil.IsEqualPath("http://host/a", "http://host/b"));
			Assert.Throws<ArgumentNullException>(() => PathUtil.IsEqualPath(null, "a"));
		}

		[Fact]
		public void UrlExistsAsksTheServer()
		{
			HttpListener listener = null;
			string prefix = null;
			// The loop tries ports upwards until Start succeeds. A port already in use throws
			// HttpListenerException, which resets listener so the loop moves on.
			for (int port = 38180; listener == null; port++)
			{
				try
				{
					prefix = "http://127.0.0.1:" + port + "/";
					listener = new HttpListener();
					listener.Prefixes.Add(prefix);
					listener.Start();
				}
				catch (HttpListenerException)
				{
					listener = null;
				}
			}
			Thread server = new Thread(() =>
			{
				// Exactly two requests are served, matching the two UrlExists calls. Only
				// /setup.exe gets 200.
				for (int i = 0; i < 2; i++)
				{
					HttpListenerContext context = listener.GetContext();
					context.Response.StatusCode = context.Request.Url.AbsolutePath == "/setup.exe" ? 200 : 404;
					context.Response.Close();
				}
			});
			server.Start();
			try
			{
				Assert.True(PathUtil.UrlExists(prefix + "setup.exe"));
				Assert.False(PathUtil.UrlExists(prefix + "missing.exe"));
			}
			finally
			{
				// The join is bounded, so a request that never arrives cannot hang the test, and
				// the listener is closed either way.
				server.Join(5000);
				listener.Close();
			}
			// A string that is not a URL gives false without any server being involved.
			Assert.False(PathUtil.UrlExists("not a url"));
		}
	}
}
