// Stand-in for CefSharp's console-message event arguments and the script call with a script address
// and start line, which are not served here: the call hands the script to the frame.
using System;

namespace CefSharp
{
    public class ConsoleMessageEventArgs : EventArgs
    {
        public string Message { get; set; }
        public string Source { get; set; }
        public int Line { get; set; }
    }

    public static class FrameExtensions
    {
        public static void ExecuteJavaScriptAsync(this IFrame frame, string code, string scriptUrl, int startLine) => frame.ExecuteJavaScriptAsync(code);
    }
}
