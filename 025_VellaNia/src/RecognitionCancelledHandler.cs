/*
 * Callback signature with no arguments; TextRecognitionBubble raises it when its close image is
 * pressed.
 */
namespace VellaNia
{
    public delegate void RecognitionCancelledHandler();
}
