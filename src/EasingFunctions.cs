/*
 * Static helpers that map a progress value t in [0,1] onto eased curves, plus extension methods
 * that replace only the alpha of a Color or of a UI Image's color.
 */
using UnityEngine;
using UnityEngine.UI;

public static class EasingFunctions
{
    public static float QuadraticEaseInOut(float t)
    {
        // Doubling t splits the range into two halves. For example, t=0.5 becomes 1 and takes the
        // second branch, giving -.5f*(0*(-2)-1) = 0.5, so both halves meet at the midpoint.
        t *= 2;
        if (t < 1)
        {
            return .5f * t * t;
        }
        else
        {
            t--;
            return -.5f * (t * (t - 2) - 1);
        }
    }


    public static float CubicEaseInOut(float t)
    {
        t *= 2;
        if (t < 1)
        {
            return .5f * t * t * t;
        }
        else
        {
            t -= 2;
            return .5f * (t * t * t + 2);
        }
    }

    public static float EaseIn(this float t, float power = 2)
    {
        // With the default power of 2, t=0.5 gives 1-0.25 = 0.75.
        return (1 - Mathf.Pow(1 - t, power));
    }

    public static Color ChangeAlpha(this Color c, float alpha)
    {
        return new Color(c.r, c.g, c.b, alpha);
    }

    public static void ChangeAlpha(this Image image, float alpha)
    {
        // The recoloured copy is written back through the color property, so the Image itself
        // changes.
        image.color = image.color.ChangeAlpha(alpha);
    }
}
