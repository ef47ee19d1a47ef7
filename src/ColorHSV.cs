using UnityEngine;

public class ColorHSV {
    /// <summary>
    /// The colour of hue h (0 to 360 degrees), saturation s and value v (0 to 1).
    /// </summary>
    public static Color GetRandomColor(float h, float s, float v) {
        float c = v * s;
        float sector = (h % 360f) / 60f;
        float x = c * (1 - Mathf.Abs (sector % 2 - 1));
        float m = v - c;
        if (sector < 1) return new Color (c + m, x + m, m);
        if (sector < 2) return new Color (x + m, c + m, m);
        if (sector < 3) return new Color (m, c + m, x + m);
        if (sector < 4) return new Color (m, x + m, c + m);
        if (sector < 5) return new Color (x + m, m, c + m);
        return new Color (c + m, m, x + m);
    }
}
