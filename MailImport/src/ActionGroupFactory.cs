/*
 * Resolves action groups by a type's full name or by a name; both overloads return null for any
 * input.
 */
using Gtk;
using System;

namespace MailImport {
	internal class ActionGroupFactory {
		public static ActionGroup GetActionGroup(System.Type type) {
			return ActionGroupFactory.GetActionGroup(type.FullName);
		}
		public static ActionGroup GetActionGroup(string name) {
			return null;
		}
	}
}
