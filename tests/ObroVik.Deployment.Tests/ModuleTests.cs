/*
 * Checks that OBDELIXClickTwiceModule forwards each installer callback to its event. Each Do
 * method puts its arguments into the event args. Values the handler changes are written back into
 * the caller's object array, in the same slot order. The second test shows that with no handlers
 * subscribed the arrays stay exactly as they were passed in.
 */
using System;
using Xunit;

namespace ObroVik.Deployment.Tests
{
	public class ModuleTests
	{
		[Fact]
		public void EachCallHandsTheHandlerItsDataAndWritesTheAnswersBack()
		{
			OBDELIXClickTwiceModule module = new OBDELIXClickTwiceModule(new IntPtr(42));
			string seen = null;
			module.OnInitialize += (s, e) => { seen = e.SourceLocation + "|" + e.ProductCode + "|" + e.LanguageID + "|" + e.Privileges; e.Cancel = true; };
			module.OnBeforeUninstall += (s, e) =>
			{
				seen = e.ProductCode + "|" + e.InstallLocation + "|" + e.MSIArguments + "|" + e.MSIUILevel;
				e.MSIArguments = "REMOVE=ALL";
				e.MSIUILevel = OBDELIXMsiInstallUILevel.None;
				e.Cancel = true;
			};
			module.OnBeforeInstall += (s, e) => { e.MSIArguments += " A=1"; e.MSIUILevel = OBDELIXMsiInstallUILevel.Full | OBDELIXMsiInstallUILevel.HideCancel; };
			module.OnInstallUIAction += (s, e) =>
			{
				seen = e.Message + "|" + e.MessageBoxStyle + "|" + e.MessageBoxIconType + "|" + e.DefaultButton + "|" + e.Result;
				e.Result = OBDELIXMsiActionResults.No;
			};
			string installed = null;
			module.OnAfterInstall += (s, e) => installed = e.InstallLocation;

			// The single slot carries the cancel flag in and out, so the handler's Cancel = true
			// comes back in slot 0.
			object[] init = { false };
			module.DoInitialize("/src", "Product", "{P}", "http://example.invalid/", "1.0.0", 1033, "user", init);
			Assert.Equal("/src|{P}|1033|user", seen);
			Assert.Equal(true, init[0]);

			// The slots are the arguments, the UI level as a uint and the cancel flag, in that
			// order. The handler sees the level as Basic, and its three new values replace all
			// three slots.
			object[] uninstall = { "/qn", (uint)OBDELIXMsiInstallUILevel.Basic, false };
			module.DoBeforeUninstall("{P}", "/old", uninstall);
			Assert.Equal("{P}|/old|/qn|Basic", seen);
			Assert.Equal(new object[] { "REMOVE=ALL", OBDELIXMsiInstallUILevel.None, true }, uninstall);

			object[] install = { "/qb", (uint)OBDELIXMsiInstallUILevel.Basic, false };
			module.DoBeforeInstall(install);
			Assert.Equal("/qb A=1", install[0]);
			// The handler's Full | HideCancel comes back as the number 0x25. The cancel slot stays
			// false because this handler does not set Cancel.
			Assert.Equal(0x25u, Convert.ToUInt32(install[1]));
			Assert.Equal(false, install[2]);

			// The handler sees Ignore as the incoming result and replaces it with No, which lands
			// in slot 0.
			object[] action = { 0 };
			module.DoInstallUIAction(0, (long)OBDELIXMsiInstallMessage.Warning, 0, (byte)OBDELIXMsiMessageBoxStyles.YesNoCancel,
				(byte)OBDELIXMsiMessageBoxIconTypes.Warning, (byte)OBDELIXMsiDefaultButtons.Cancel, action);
			Assert.Equal("Warning|YesNoCancel|Warning|Cancel|Ignore", seen);
			Assert.Equal(OBDELIXMsiActionResults.No, action[0]);

			module.DoAfterInstall("/new");
			Assert.Equal("/new", installed);
		}

		[Fact]
		public void WithoutHandlersValuesStayAsTheyWere()
		{
			OBDELIXClickTwiceModule module = new OBDELIXClickTwiceModule();
			object[] init = { true };
			object[] install = { "/qb", 3u, true };
			object[] action = { 6 };
			module.DoInitialize("/src", "Product", "{P}", "", "1.0.0", 1033, "user", init);
			// The same array serves both the uninstall and the install call, so it also shows that
			// neither call alters it without handlers.
			module.DoBeforeUninstall("{P}", "/old", install);
			module.DoBeforeInstall(install);
			module.DoInstallUIAction(0, 0, 0, 0, 0, 0, action);
			module.DoAfterInstall("/new");
			Assert.Equal(new object[] { true }, init);
			Assert.Equal(new object[] { "/qb", 3u, true }, install);
			Assert.Equal(new object[] { 6 }, action);
		}
	}
}
