// Stand-in for the macOS host (AppKit): there is no AppKit here, and GTK needs nothing from it.
namespace AppKit
{
	public static class NSApplication
	{
		public static void Init() {
		}
	}
}
