using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fades the alpha of the object's Graphic (Image or Text) from "from" to "to".
/// </summary>
public class TweenAlpha : Tweener
{
    public float from = 1f;
    public float to = 0f;

    /// <summary>
    /// Until it is first played the object rests at its end value (a mask stays clear).
    /// </summary>
    private void Awake()
    {
        this.Sample(1f);
    }

    protected override void Sample(float t)
    {
        Graphic g = this.GetComponent<Graphic>();
        if (g != null)
        {
            Color c = g.color;
            c.a = this.from + (this.to - this.from) * t;
            g.color = c;
        }
    }
}
