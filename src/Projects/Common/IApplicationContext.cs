/*
 * Gives a host's product, module and type names and the window that owns its dialogs.
 */
using System.Windows.Forms;

namespace ObroVik.Projects.Common {
	internal interface IApplicationContext {
		string ProductName { get; }
		string ModuleName { get; }
		string TypeName { get; }
		IWin32Window ParentWindowHandle { get; }
	}
}
