// Stand-in for the in-app web view plugin that GSYS.webViewReq/Exit/PageUp/PageDown drive. It shows
// nothing: the address asked for is recorded where the host reads the addresses
// Application.OpenURL was asked for, and closing or paging does nothing.
public static class WebView {
	// l, t, r, d: margins in pixels from the screen edges
	public static void open(string url, int l, int t, int r, int d) { UnityEngine.Application.OpenURL(url); }
	public static void close() {}
	public static void page_up() {}
	public static void page_down() {}
}
