/*
 * Keeps the product's message boxes by name, from their creation until they are deleted.
 */
using System.Collections;

namespace ObroVik.Projects.Common {
	internal class MessageBoxExManager {
		private static Hashtable messageBoxes = new Hashtable();

		public static MessageBoxEx CreateMessageBox(string name) {
			MessageBoxEx messageBox = new MessageBoxEx();
			messageBoxes[name] = messageBox;
			return messageBox;
		}

		public static void DeleteMessageBox(string name) {
			MessageBoxEx messageBox = (MessageBoxEx)messageBoxes[name];
			messageBoxes.Remove(name);
			if (messageBox != null)
				messageBox.Dispose();
		}
	}
}
