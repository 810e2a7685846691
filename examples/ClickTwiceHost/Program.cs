/*
 * Does an installer downloader's part for the ClickTwice module: it creates the module, attaches a
 * handler to each of its events, calls the five Do* methods in the downloader's order and prints
 * what each call wrote back. The AfterInstall handler throws when the install folder does not
 * exist, which brings up the module's error dialog.
 * Usage: ClickTwiceHost.exe <install folder> "<msi arguments>"
 */
using System;
using System.IO;
using ObroVik.Deployment;

namespace ClickTwiceHost
{
	internal class Program
	{
		private const string ProductCode = "{7C1B6E2A-3D44-4F0B-9A51-2E8D6C0F1B93}";

		private static int Main(string[] args)
		{
			// Both arguments are needed: the folder goes into the BeforeInstall and AfterInstall
			// steps, and the MSI arguments go into two calls.
			if (args.Length < 2)
			{
				Console.Error.WriteLine("Usage: ClickTwiceHost.exe <install folder> \"<msi arguments>\"");
				return 1;
			}
			string installFolder = args[0];
			string msiArguments = args[1];

			OBDELIXClickTwiceModule module = new OBDELIXClickTwiceModule(IntPtr.Zero);
			module.ModuleName = "ClickTwiceHost sample module";
			module.OnInitialize += delegate(object sender, OBDELIXClickTwiceInitializeEventArgs e)
			{
				Console.WriteLine("OnInitialize: source {0}, product {1} {2} {3}, language {4}, privileges {5}",
					e.SourceLocation, e.ProductName, e.ProductCode, e.Version, e.LanguageID, e.Privileges);
				// Print below shows what DoInitialize then wrote back into values.
				e.Cancel = false;
			};
			module.OnBeforeUninstall += delegate(object sender, OBDELIXClickTwiceBeforeUninstallEventArgs e)
			{
				Console.WriteLine("OnBeforeUninstall: product {0} at {1}, arguments '{2}', UI level {3}",
					e.ProductCode, e.InstallLocation, e.MSIArguments, e.MSIUILevel);
				// values starts at Full for this call, so the printed result shows whether the
				// Basic level came back.
				e.MSIUILevel = OBDELIXMsiInstallUILevel.Basic;
			};
			module.OnBeforeInstall += delegate(object sender, OBDELIXClickTwiceBeforeInstallEventArgs e)
			{
				Console.WriteLine("OnBeforeInstall: arguments '{0}', UI level {1}", e.MSIArguments, e.MSIUILevel);
				// The quotes keep a folder with spaces as one property value; for C:\Apps the
				// arguments end with TARGETDIR="C:\Apps".
				e.MSIArguments += " TARGETDIR=\"" + installFolder + "\"";
				e.MSIUILevel = OBDELIXMsiInstallUILevel.Reduced;
			};
			module.OnInstallUIAction += delegate(object sender, OBDELIXClickTwiceInstallUIActionEventArgs e)
			{
				Console.WriteLine("OnInstallUIAction: {0}, style {1}, icon {2}, default button {3}",
					e.Message, e.MessageBoxStyle, e.MessageBoxIconType, e.DefaultButton);
				// values starts at Ignore, so an OK in the output shows the handler's answer was
				// written back.
				e.Result = OBDELIXMsiActionResults.OK;
			};
			module.OnAfterInstall += delegate(object sender, OBDELIXClickTwiceAfterInstallEventArgs e)
			{
				if (!Directory.Exists(e.InstallLocation))
					throw new DirectoryNotFoundException("The install folder '" + e.InstallLocation + "' does not exist.");
				Console.WriteLine("OnAfterInstall: installed into {0}", e.InstallLocation);
			};

			// One slot, which DoInitialize writes back into.
			object[] values = new object[] { false };
			// The base directory goes in both as a path and, through Uri, as a file URI. 1033 is
			// the locale ID for English (United States).
			module.DoInitialize(AppDomain.CurrentDomain.BaseDirectory, "Sample Add-in", ProductCode,
				new Uri(AppDomain.CurrentDomain.BaseDirectory).AbsoluteUri, "1.0.0", 1033, "user", values);
			Print("DoInitialize", values);

			// Each call gets a fresh array, so DoBeforeInstall starts from the original arguments
			// rather than from what DoBeforeUninstall wrote back.
			values = new object[] { msiArguments, (uint)OBDELIXMsiInstallUILevel.Full, false };
			module.DoBeforeUninstall(ProductCode, installFolder, values);
			Print("DoBeforeUninstall", values);

			values = new object[] { msiArguments, (uint)OBDELIXMsiInstallUILevel.Full, false };
			module.DoBeforeInstall(values);
			Print("DoBeforeInstall", values);

			values = new object[] { (int)OBDELIXMsiActionResults.Ignore };
			// The enumerations are cast to the long and byte types that the call takes.
			module.DoInstallUIAction(0, (long)OBDELIXMsiInstallMessage.Warning, 0, (byte)OBDELIXMsiMessageBoxStyles.OkCancel,
				(byte)OBDELIXMsiMessageBoxIconTypes.Warning, (byte)OBDELIXMsiDefaultButtons.OK, values);
			Print("DoInstallUIAction", values);

			// DoAfterInstall takes the folder directly and has no values array, so only its return
			// is printed.
			module.DoAfterInstall(installFolder);
			Console.WriteLine("DoAfterInstall: returned");
			return 0;
		}

		private static void Print(string call, object[] values)
		{
			// Each value goes through ToString, so { false } prints "DoInitialize wrote back:
			// False".
			Console.WriteLine("{0} wrote back: {1}", call, string.Join(", ", Array.ConvertAll(values, v => v.ToString())));
		}
	}
}
