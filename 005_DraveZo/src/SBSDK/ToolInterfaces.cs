namespace DraveZo.SBSDK
{
    /// <summary>
    /// Gives the ink tool that a pointer draws with.
    /// </summary>
    public interface IToolSource
    {
        InkTool GetToolForPointerId(int pointerId);
    }

    /// <summary>
    /// Sets board tools and sends input on behalf of the ink layer.
    /// </summary>
    public interface ISBSDKToolChanger
    {
        void SetToolForInputStream(int pointerId, ToolType tool, int width = 0, PenColor color = PenColor.None, bool isHighlighter = false);
        void SetSBSDKTool(InputType inputType, ToolType tool, int width = 0, PenColor color = PenColor.None, bool isHighlighter = false);
        void SetSBSDKToolEx(int boardNum, InputType inputType, ToolType tool, int pointerID = -1, int width = 0, PenColor color = PenColor.None, bool isHighlighter = false);
        void SendTextInput(string s);
        void SendMouseInput(SendInputUtils.MouseEventFlags flags, System.Drawing.Point ptScreen);
        void SendMouseInput(SendInputUtils.MouseEventFlags flags, System.Windows.Point ptScreen);
    }
}
