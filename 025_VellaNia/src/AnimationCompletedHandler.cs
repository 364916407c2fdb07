/*
 * Callback signature with no arguments; TextRecognitionBubble raises it once its fade-out
 * finishes.
 */
namespace VellaNia
{
    public delegate void AnimationCompletedHandler();
}
