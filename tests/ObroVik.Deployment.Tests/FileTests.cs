/*
 * Checks the Utilities file helpers in a fresh temporary folder. xUnit creates a new instance for
 * each test and calls Dispose after it, which deletes the folder with everything in it.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using ObroVik.Projects.Common;
using Xunit;

namespace ObroVik.Deployment.Tests
{
	public class FileTests : IDisposable
	{
		private readonly string folder = TempFolder.Create();

		public void Dispose()
		{
			Directory.Delete(folder, true);
		}

		[Fact]
		public void SavesWritesAndLoadsFiles()
		{
			string item = Path.Combine(folder, "item.txt");
			File.WriteAllText(item, "a much longer text than the next one");
			// SaveItem replaces the whole file, so nothing of the longer old text is left after
			// the shorter one.
			Utilities.SaveItem(item, "short");
			Assert.Equal("short", File.ReadAllText(item));
			Utilities.SaveItem(item, "\u00e4", Encoding.Unicode);
			// Encoding.Unicode writes the byte order mark FF FE, and then ä as E4 00 in
			// little-endian order.
			Assert.Equal(new byte[] { 0xFF, 0xFE, 0xE4, 0 }, Utilities.LoadFile(item));

			string lines = Path.Combine(folder, "lines.txt");
			Utilities.WriteStrings(lines, new[] { "one", "two" });
			Assert.Equal(new[] { "one", "two" }, File.ReadAllLines(lines));

			string data = Path.Combine(folder, "data.bin");
			Utilities.SaveDataItem(data, new byte[] { 0, 1, 2 });
			Assert.Equal(new byte[] { 0, 1, 2 }, Utilities.LoadFile(data));
			Utilities.DeleteFile(data);
			// A second DeleteFile on a file that is already gone does not throw, while LoadFile
			// throws FileNotFoundException.
			Utilities.DeleteFile(data);
			Assert.False(File.Exists(data));
			Assert.Throws<FileNotFoundException>(() => Utilities.LoadFile(data));
		}

		[Fact]
		public void LoadsAnAssemblyAndExtractsItsResource()
		{
			Assembly sample = Utilities.LoadFrom(SampleAssembly.Path);
			Assert.NotNull(sample.GetType("Sample.Rtd"));
			string extracted = Path.Combine(folder, "payload.bin");
			// The embedded resource's three bytes must be written to the extracted file.
			Utilities.ExtractResource(sample, "Sample.Data", "payload", extracted);
			Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(extracted));
		}
	}
}
