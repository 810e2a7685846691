/*
 * Checks the Utilities helpers that inspect assemblies and project files, using the sample
 * assembly at SampleAssembly.Path and the files beside it. Each test compares the results with the
 * sample's expected metadata, public types or references.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using ObroVik.Projects.Common;
using Xunit;

namespace ObroVik.Deployment.Tests
{
	public class AssemblyTests
	{
		[Fact]
		public void ExamineAssemblyReadsTheAssemblyInASeparateDomain()
		{
			string processor = null, version = null, token = "", culture = null, dependencies = "", product = null, company = null, runtime = null;
			int apps = 0;
			// The ref parameters are filled in by the call; the first argument is true, which this
			// test expects to read the assembly in a separate domain.
			Utilities.ExamineAssembly(true, SampleAssembly.Path, 0, ref processor, ref version, ref token, ref culture,
				ref dependencies, ref product, ref company, ref apps, ref runtime);
			Assert.Equal("MSIL", processor);
			Assert.Equal("2.3.4.5", version);
			// The token must come back as 16 lowercase hexadecimal digits.
			Assert.Matches("^[0-9a-f]{16}$", token);
			Assert.Equal("neutral", culture);
			Assert.Equal("Sample Product", product);
			Assert.Equal("Sample Co", company);
			Assert.Equal(0x801, apps);
			Assert.Equal("v4.0.30319", runtime);
			// Dependencies come back as full paths separated by semicolons, and Dep.dll beside the
			// sample must be one of them.
			Assert.Contains(Path.Combine(Path.GetDirectoryName(SampleAssembly.Path), "Dep.dll"), dependencies.Split(';'));
		}

		[Fact]
		public void ExamineAssemblyReportsAFileThatIsNoAssembly()
		{
			string file = Path.Combine(Path.GetDirectoryName(SampleAssembly.Path), "sample.snk");
			string s = "", d = "";
			int apps = 0;
			// One string is passed for every string slot because only the exception matters:
			// sample.snk is a key file, not an assembly.
			Assert.ThrowsAny<Exception>(() => Utilities.ExamineAssembly(false, file, 0, ref s, ref s, ref s, ref s, ref d, ref s, ref s, ref apps, ref s));
		}

		[Fact]
		public void CollectsPublicTypesByBaseClass()
		{
			string types;
			// The base class is given in lowercase and still finds Sample.Rtd, so the match
			// ignores case. A name that matches nothing returns false, and null lists every public
			// type, sorted here because the test does not fix their order.
			Assert.True(Utilities.CollectAssemblyPublicTypes(SampleAssembly.Path, "sample.adxrtdservermodule", out types));
			Assert.Equal("Sample.Rtd", types);
			Assert.False(Utilities.CollectAssemblyPublicTypes(SampleAssembly.Path, "Sample.None", out types));
			Utilities.CollectAssemblyPublicTypes(SampleAssembly.Path, null, out types);
			Assert.Equal(new[] { "Sample.ADXIEModule", "Sample.ADXRTDServerModule", "Sample.Abstract", "Sample.Bar", "Sample.Hidden", "Sample.NoDefault", "Sample.Rtd", "Sample.Uses" },
				types.Split(';').OrderBy(t => t, StringComparer.Ordinal).ToArray());
		}

		[Fact]
		public void ReadsAProjectFilesReferences()
		{
			string project = Path.Combine(Path.GetDirectoryName(SampleAssembly.Path), "Sample.csproj");
			// References get ".dll" appended only when they lack it, and their folder is dropped;
			// "lib/Extra.DLL" gives "Extra.DLL". ComReference entries are included too.
			File.WriteAllText(project, "<Project><ItemGroup><Reference Include=\"System.Xml\"/><Reference Include=\"lib/Extra.DLL\"/>" +
				"<ComReference Include=\"Office\"/></ItemGroup></Project>");
			Assert.Equal(new object[] { "System.Xml.dll", "Extra.DLL", "Office.dll" }, Utilities.GetReferenceList(new { FileName = project }).ToArray());
			// The same file is overwritten in the second shape, where a RelativePath attribute
			// gives the file name.
			File.WriteAllText(project, "<Project><AssemblyReference RelativePath=\"bin/Silver.dll\"/></Project>");
			Assert.Equal(new object[] { "Silver.dll" }, Utilities.GetReferenceList(new { FileName = project }).ToArray());
		}

		// Mono has no Marshal.IsTypeVisibleFromCom, the last rule, so only the rules before it run here.
		[Fact]
		public void RegistersNoAbstractOrUncreatableTypes()
		{
			Utilities utilities = Utilities.Instance;
			Assembly sample = Assembly.LoadFrom(SampleAssembly.Path);
			// Abstract classes, classes without a default constructor and interfaces need no
			// registration, and Sample.Rtd is not taken for a COM type.
			Assert.False(utilities.TypeRequiresRegistration(sample.GetType("Sample.Abstract")));
			Assert.False(utilities.TypeRequiresRegistration(sample.GetType("Sample.NoDefault")));
			Assert.False(utilities.TypeRequiresRegistration(typeof(IDisposable)));
			Assert.False(utilities.TypeRepresentsComType(sample.GetType("Sample.Rtd")));
		}

		[Fact]
		public void CreateSNKFileWritesAKeyPair()
		{
			string snk = Path.Combine(Path.GetDirectoryName(SampleAssembly.Path), "other.snk");
			Utilities.CreateSNKFile(null, snk);
			// 160 bytes is the size of the public key blob of a 1024-bit RSA key pair.
			Assert.Equal(160, new StrongNameKeyPair(File.ReadAllBytes(snk)).PublicKey.Length);
		}
	}
}
