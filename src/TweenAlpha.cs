using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fades the alpha of the object's Graphic (Image or Text) from "from" to "to" over duration
/// seconds, starting delay seconds after RePlay.
/// </summary>
public class TweenAlpha : MonoBehaviour
{
    public float from = 1f;
    public float to = 0f;
    public float duration = 0.3f;
    public float delay;

    private float time = -1f; // below 0 when not playing

    /// <summary>
    /// Until it is first played the object rests at its end value (a mask stays clear).
    /// </summary>
    private void Awake()
    {
        this.SetAlpha(this.to);
    }

    /// <summary>
    /// Restarts from the beginning, even while playing.
    /// </summary>
    public void RePlay()
    {
        this.time = 0f;
        this.SetAlpha(this.from);
    }

    private void Update()
    {
        if (this.time < 0f)
        {
            return;
        }
        this.time += Time.deltaTime;
        float t = this.duration > 0f ? (this.time - this.delay) / this.duration : 1f;
        t = t < 0f ? 0f : t > 1f ? 1f : t;
        this.SetAlpha(this.from + (this.to - this.from) * t);
        if (this.time >= this.delay + this.duration)
        {
            this.time = -1f;
        }
    }

    private void SetAlpha(float a)
    {
        Graphic g = this.GetComponent<Graphic>();
        if (g != null)
        {
            Color c = g.color;
            c.a = a;
            g.color = c;
        }
    }
}
