/*
 * Declares callback types for board status, tool change, and ink start, move and end. Unlike the
 * COM tool change event, ToolChangeHandler also carries a pointer id.
 */
using System.Windows;

namespace ViewerSBSDKUtilities
{
	public delegate void BoardStatusChangeHandler();
	public delegate void ToolChangeHandler(int boardNum, int pointerId, string xmlTool);

	public delegate void SBInkStartHandler(int pointerId, Point pt);
	public delegate void SBInkMoveHandler(int pointerId, Point pt);
	public delegate void SBInkEndHandler(int pointerId, Point pt);
}
