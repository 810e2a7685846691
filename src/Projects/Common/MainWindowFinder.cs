/*
 * Finds the main window of a process by its id.
 */
using System;
using System.Diagnostics;

namespace ObroVik.Projects.Common {
	internal class MainWindowFinder {
		public static IntPtr Find(int processId) {
			using (Process process = Process.GetProcessById(processId))
				return process.MainWindowHandle;
		}
	}
}
