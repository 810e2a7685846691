/*
 * On the first access of Path, builds a signed test assembly and the signed library it references,
 * both in a fresh temporary folder. Build creates a key file with CreateSNKFile and compiles the
 * dependency. It then writes a binary resource file and compiles the main assembly, with the
 * dependency as a reference and the resource embedded. The source holds public, abstract,
 * internal, COM-hidden, value and derived types, plus version, product and company attributes, for
 * tests that inspect assemblies.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using System.Resources;
using Microsoft.CSharp;

namespace ObroVik.Deployment.Tests
{
	// A small assembly, signed with a key from CreateSNKFile, that references a second one beside it.
	internal static class SampleAssembly
	{
		/// <summary>
		/// Lazy runs Build at most once per process, even when several tests read Path at the same
		/// time.
		/// </summary>
		private static readonly Lazy<string> path = new Lazy<string>(Build);

		public static string Path { get { return path.Value; } }

		private static string Build()
		{
			string folder = TempFolder.Create();
			string snk = System.IO.Path.Combine(folder, "sample.snk");
			ObroVik.Projects.Common.Utilities.CreateSNKFile(null, snk);
			// The key path is quoted so that a temporary path with spaces still reaches the
			// compiler as a single option.
			string sign = "/keyfile:\"" + snk + "\"";
			string dependency = Compile(folder, "Dep.dll", "namespace Dep { public class Thing {} }", sign);
			string resources = System.IO.Path.Combine(folder, "Sample.Data.resources");
			using (ResourceWriter writer = new ResourceWriter(resources))
				writer.AddResource("payload", new byte[] { 1, 2, 3 });
			return Compile(folder, "Sample.dll", @"
using System.Reflection;
using System.Runtime.InteropServices;
[assembly: AssemblyVersion(""2.3.4.5"")]
[assembly: AssemblyProduct(""Sample Product"")]
[assembly: AssemblyCompany(""Sample Co"")]
namespace Sample {
	public class ADXRTDServerModule {}
	public class ADXIEModule {}
	public class Rtd : ADXRTDServerModule {}
	public class Bar : ADXIEModule {}
	public abstract class Abstract {}
	public class NoDefault { public NoDefault(int x) {} }
	[ComVisible(false)] public class Hidden {}
	public struct Point { public int X; }
	internal class Inner {}
	public class Uses { public Dep.Thing Thing = new Dep.Thing(); }
}", sign, dependency, resources);
		}

		private static string Compile(string folder, string name, string source, string options, params string[] referencesAndResources)
		{
			CompilerParameters parameters = new CompilerParameters();
			parameters.OutputAssembly = System.IO.Path.Combine(folder, name);
			parameters.CompilerOptions = options;
			foreach (string file in referencesAndResources)
				(file.EndsWith(".dll") ? parameters.ReferencedAssemblies : parameters.EmbeddedResources).Add(file);
			CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromSource(parameters, source);
			if (results.Errors.HasErrors)
				throw new InvalidOperationException(string.Join(Environment.NewLine, results.Output.Cast<string>()));
			return parameters.OutputAssembly;
		}
	}
}
