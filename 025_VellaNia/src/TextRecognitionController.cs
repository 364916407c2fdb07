/*
 * Runs handwriting recognition for a set of strokes and manages the result bubble.
 * StartTextRecognition stores the strokes and the DPI-scaled position and bounds, then recognizes
 * on a new thread. The result is posted back to the main thread, where TextRecognitionDone either
 * opens an EEWindow or shows a TextRecognitionBubble. Later global mouse-downs go through
 * InjectRecognizedTextOnGlobalMouseDown. They either cancel, or fly the bubble to the click point;
 * when the fade ends, the text is sent through the tool changer. StopTextRecognition is the single
 * exit: it clears the text, closes any bubble and raises RecognitionCompleted.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation.Peers;
using VellaNia.EE;
using DraveZo;
using System.Windows.Controls;
using DraveZo.SBSDK;

namespace VellaNia
{
    class TextRecognitionController
    {
        /// <summary>
        /// bCancelled is false only after the text was injected at the end of the animation;
        /// cancelling, clicks and empty results pass true.
        /// </summary>
        public delegate void RecognitionCompletedHandler(bool bCancelled);
        public event RecognitionCompletedHandler RecognitionCompleted;
        public event TextRecognitionBubbleShownHandler TextRecognitionBubbleShown;

        private TextRecognitionBubble textRecognitionBubble;
        private EEWindow eeWindow;
        private List<InkBase> strokes;
        private Point fromPoint;
        private Rect parentRect;
        private string recognizedText;
        /// <summary>
        /// True from the start of the fly-away animation until AnimationCompleted, and global
        /// mouse-downs are ignored while it is set.
        /// </summary>
        private bool animationInProgress;
        /// <summary>
        /// May be null, in which case the animation still runs but no text input is sent.
        /// </summary>
        private ISBSDKToolChanger _toolChanger;

        public bool TextRecognitionAnimationInProgress
        {
            get
            {
                return this.animationInProgress;
            }
        }


        public TextRecognitionController(ISBSDKToolChanger toolChanger)
        {
            _toolChanger = toolChanger;
        }
        /// <summary>
        /// Returns at once; the work runs on a new thread, and the result arrives later through
        /// TextRecognitionDone on the main thread.
        /// </summary>
        public void StartTextRecognition(List<InkBase> strokesToRecognize, Point fromPointBubble, Rect rectParent)
        {
            this.strokes = strokesToRecognize;
            // Screen coordinates are divided by DPI so they match the device-independent units the
            // bubble window uses for Left, Top and the clamp bounds.
            this.fromPoint = DPIUtils.DivideByDPI(fromPointBubble);
            this.parentRect = DPIUtils.DivideByDPI(rectParent);
            this.recognizedText = null;

            new System.Threading.Thread(new System.Threading.ThreadStart(performTextRecognition)).Start();
        }


        public void StopTextRecognition(bool bCancelled)
        {
            this.recognizedText = null;
            DestroyTextRecognitionBubbleWindowIfAny();
            if (RecognitionCompleted != null)
            {
                RecognitionCompleted(bCancelled);
            }
        }

        /// <summary>
        /// Runs on the worker thread; an HWRException becomes a null result, which later leads to a
        /// cancel instead of an injection.
        /// </summary>
        private void performTextRecognition()
        {
            string result;

            try
            {
                result = HWRUtils.GetInstance().RecognizeStrokes(strokes);
            }
            catch (HWRException exc)
            {
                result = null;
                Logger.LogException("TextRecognitionController:performTextRecognition", exc);
            }

            // BeginInvoke moves the result to the main thread, where WPF windows can be created;
            // this thread returns without waiting.
            MainThreadInvoker.BeginInvoke(new Action<string>(TextRecognitionDone), result);
        }

        /// <summary>
        /// called when the recognition has finished
        /// </summary>
        private void TextRecognitionDone(string hwrText)
        {
            this.recognizedText = hwrText;

            // if recognizedText is one of the EE strings, then trigger EE here.
            if (CheckForEE(strokes, recognizedText))
            {
                // ee string matched. do EE before anything else
                recognizedText = null;
                DoEE();
                return;
            }

            // Reached only when no EE match occurred; the bubble is shown even if the result is
            // null or empty.
            CreateTextRecognitionBubbleWindow();
        }

        private void CreateTextRecognitionBubbleWindow()
        {
            // Closing any earlier bubble first keeps at most one bubble and one set of handler
            // subscriptions alive.
            DestroyTextRecognitionBubbleWindowIfAny();
            textRecognitionBubble = new TextRecognitionBubble(recognizedText, fromPoint, parentRect);
            textRecognitionBubble.RecognitionCancelled += textRecognitionBubble_RecognitionCancelled;
            textRecognitionBubble.Show();

            if (TextRecognitionBubbleShown != null)
                TextRecognitionBubbleShown();
        }

        private void DestroyTextRecognitionBubbleWindowIfAny()
        {
            if (textRecognitionBubble != null)
            {
                // Unsubscribing before Close stops a closing window from calling back into this
                // controller.
                textRecognitionBubble.RecognitionCancelled -= textRecognitionBubble_RecognitionCancelled;
                textRecognitionBubble.Close();
                textRecognitionBubble = null;
            }
        }

        /// <summary>
        /// Acts only while a bubble is shown and not animating. A RenteMex click cancels. A click
        /// outside the bubble that is not on the stroke adorner either flies the text to the point
        /// or, if there is no text, cancels. Clicks inside the bubble are left to the bubble.
        /// </summary>
        public void InjectRecognizedTextOnGlobalMouseDown(Point point, bool bIsRenteMexClick, bool bIsStrokeAdornerClick)
        {
            if (textRecognitionBubble != null && !animationInProgress)
            {
                if (bIsRenteMexClick)
                {
                    StopTextRecognition(true);
                    return;
                }
                // PointFromScreen makes the click bubble-local; a null hit means the click fell
                // outside every element of the bubble.
                IInputElement inputElement = textRecognitionBubble.InputHitTest(textRecognitionBubble.PointFromScreen(point));
                if (inputElement == null && !bIsStrokeAdornerClick)
                {
                    if(!string.IsNullOrEmpty(recognizedText))
                    {
                        //release window and inject the text
                        textRecognitionBubble.AnimationCompleted += textRecognitionBubble_AnimationCompleted;
                        // The animation target is scaled by DPI like fromPoint, because the
                        // bubble's Left and Top are in device-independent units.
                        Point injectPoint = DPIUtils.DivideByDPI(point);
                        textRecognitionBubble.AnimateToScreenPoint(injectPoint);
                        animationInProgress = true;
                    }
                    else
                    {
                        StopTextRecognition(true);
                    }
                }
            }
        }

        /// <summary>
        /// Clears the flag and unsubscribes before stopping, so a new bubble does not inherit this
        /// subscription; StopTextRecognition(false) reports a completed insert.
        /// </summary>
        public void textRecognitionBubble_AnimationCompleted()
        {
            animationInProgress = false;
            if (textRecognitionBubble != null)
            {
                textRecognitionBubble.AnimationCompleted -= textRecognitionBubble_AnimationCompleted;
            }

            // Empty text is never sent, so a null result or a missing tool changer ends the flow
            // without input.
            if (!string.IsNullOrEmpty(recognizedText) && _toolChanger != null)
            {
                _toolChanger.SendTextInput(recognizedText);
            }

            StopTextRecognition(false);
        }

        public void textRecognitionBubble_RecognitionCancelled()
        {
            StopTextRecognition(true);
        }

        /// <summary>
        /// Closes any earlier EEWindow before opening a new one, so only one is tracked.
        /// </summary>
        private void DoEE()
        {
            if (eeWindow != null)
            {
                eeWindow.Close();
                eeWindow = null;
            }
            eeWindow = new EEWindow();
            eeWindow.Show();
        }

        /// <summary>
        /// Returns true only when the lowercased text equals "who made this?" and the strokes
        /// together use all four ink colors Red, Blue, Green and Black.
        /// </summary>
        private bool CheckForEE(List<InkBase> strokes, string recognizedText)
        {
            if (!string.IsNullOrWhiteSpace(recognizedText) && strokes != null)
            {
                if (recognizedText.ToLower().Equals("who made this?") || recognizedText.ToLower().Equals("make me crash?"))
                {
                    bool red = false, blue = false, green = false, black = false;
                    // Each flag stays true once set. Example: strokes in Red, Red, Blue and Green
                    // leave black false, so the four-color test fails.
                    foreach (InkBase stroke in strokes)
                    {
                        red = red || (stroke.Color == DraveZo.InkTool.Red);
                        blue = blue || (stroke.Color == DraveZo.InkTool.Blue);
                        green = green || (stroke.Color == DraveZo.InkTool.Green);
                        black = black || (stroke.Color == DraveZo.InkTool.Black);
                    }

                    if (red && blue && green && black)
                    {
                        if (recognizedText.ToLower().Equals("who made this?"))
                        {
                            return true;
                        }

                        if (recognizedText.ToLower().Equals("make me crash?"))
                        {
                            // Integer division by zero
                            // Based on crash test: [REQ-READINESSCHANGEREQUEST-0011] [REQ-READINESSCHANGEREQUEST-0012] [REQ-READINESSCHANGEREQUEST-0013] [REQ-READINESSCHANGEREQUEST-0014] [REQ-READINESSCHANGEREQUEST-0015] [REQ-READINESSCHANGEREQUEST-0016] [REQ-READINESSCHANGEREQUEST-0017]
                            int denominator = 0;
                            int randomNumber = 100 / denominator; // The crash happens here!!
                        }
                    }
                }
            }
            // Any other text, whitespace-only text, null strokes or a missing color ends here and
            // leads to the normal bubble.
            return false;
        }
    }
}
