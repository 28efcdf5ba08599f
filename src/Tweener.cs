using UnityEngine;

/// <summary>
/// Base of the tweens: plays from "from" (t = 0) to "to" (t = 1) over duration seconds, starting
/// delay seconds after RePlay; Sample sets the value for t.
/// </summary>
public abstract class Tweener : MonoBehaviour
{
    public float duration = 0.3f;
    public float delay;

    private float time = -1f; // below 0 when not playing

    /// <summary>
    /// Restarts from the beginning, even while playing.
    /// </summary>
    public void RePlay()
    {
        this.time = 0f;
        this.Sample(0f);
    }

    private void Update()
    {
        if (this.time < 0f)
        {
            return;
        }
        this.time += Time.deltaTime;
        float t = this.duration > 0f ? (this.time - this.delay) / this.duration : 1f;
        this.Sample(t < 0f ? 0f : t > 1f ? 1f : t);
        if (this.time >= this.delay + this.duration)
        {
            this.time = -1f;
        }
    }

    protected abstract void Sample(float t);
}
