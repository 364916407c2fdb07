/*
 * Converts between screen pixels and PowerPoint points using DPI factors that Init stores in
 * static fields, so they apply process-wide. The scaled variants also divide or multiply by a
 * presentation scale. dpiX and dpiY are factors relative to 96 DPI and stay 1.0 until Init is
 * called.
 */
using System;

namespace TelbeNor
{
    internal class PowerPointGeometry
    {
        internal static float dpiX = 1.0f, dpiY = 1.0f;

        internal static void Init(double dpix, double dpiy)
        {
            dpiX = (float)dpix;
            dpiY = (float)dpiy;
        }

        internal static float PixelsToScaledPointsX(double value, double presentationScale)
        {
            // A scale within 0.003 of zero is treated as 1 rather than divided by; for example,
            // 300 px at scale 1.5 and dpiX 1.0 becomes 200 px, which gives 150 points.
            return PixelsToPointsX(value / (nearf(presentationScale, 0.0) ? 1.0 : presentationScale));
        }

        internal static float PixelsToScaledPointsY(double value, double presentationScale)
        {
            return PixelsToPointsY(value / (nearf(presentationScale, 0.0) ? 1.0 : presentationScale));
        }

        internal static float PixelsToPointsX(double value)
        {
            // Points are 1/72 inch and a factor of 1.0 means 96 pixels per inch, so 96 px at dpiX
            // 1.5 gives 96 * 72 / 144 = 48 points.
            return (float)value * 72.0f / (dpiX * 96.0f);
        }

        internal static float PixelsToPointsY(double value)
        {
            return (float)value * 72.0f / (dpiY * 96.0f);
        }

        internal static double ScaledPointsToPixelsX(float value, double presentationScale)
        {
            return PointsToPixelsX(value) * (nearf(presentationScale, 0.0) ? 1.0 : presentationScale);
        }

        internal static double ScaledPointsToPixelsY(float value, double presentationScale)
        {
            return PointsToPixelsY(value) * (nearf(presentationScale, 0.0) ? 1.0 : presentationScale);
        }

        internal static double PointsToPixelsX(float value)
        {
            return value * (float)dpiX * 96.0f / 72.0f;
        }

        internal static double PointsToPixelsY(float value)
        {
            return value * (float)dpiY * 96.0f / 72.0f;
        }

        internal static bool nearf(double x1, double x2)
        {
            // The 0.003 tolerance lets the scaled conversions treat a near-zero scale as unset.
            return Math.Abs(x1 - x2) < 0.003;
        }
    }
}
