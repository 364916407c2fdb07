/*
 * Callback signature with no arguments; TextRecognitionController raises it right after showing
 * the recognition bubble.
 */
namespace VellaNia
{
    public delegate void TextRecognitionBubbleShownHandler();
}
