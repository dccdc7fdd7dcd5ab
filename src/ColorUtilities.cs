/*
 * Colour helpers: random colours with optional fixed channels, and a transparent copy of a colour.
 */
using UnityEngine;

public static class ColorUtilities
{
    public static Color GetRandomColor(float red = -1, float green = -1, float blue = -1, float alpha = -1)
    {
        return new Color(
            red == -1 ? Random.Range(0.0f, 1.0f) : red,
             green == -1 ? Random.Range(0.0f, 1.0f) : green,
              blue == -1 ? Random.Range(0.0f, 1.0f) : blue,
               alpha == -1 ? Random.Range(0.0f, 1.0f) : alpha);
    }

    public static Color MakeClear(this Color original)
    {
        return new Color(original.r, original.g, original.b, 0);
    }
}
