using UnityEngine;

/// <summary>
/// Moves the object's local position from "from" to "to" over duration seconds, starting delay
/// seconds after RePlay; with pingPong it goes out and comes back in the same time.
/// </summary>
public class TweenPosition : MonoBehaviour
{
    public Vector3 from;
    public Vector3 to;
    public float duration = 0.3f;
    public float delay;
    public bool pingPong;

    private float time = -1f; // below 0 when not playing

    /// <summary>
    /// Restarts from the beginning, even while playing.
    /// </summary>
    public void RePlay()
    {
        this.time = 0f;
        this.transform.localPosition = this.from;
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
        if (this.pingPong)
        {
            t = t < 0.5f ? t * 2f : (1f - t) * 2f;
        }
        this.transform.localPosition = new Vector3(this.from.x + (this.to.x - this.from.x) * t,
            this.from.y + (this.to.y - this.from.y) * t, this.from.z + (this.to.z - this.from.z) * t);
        if (this.time >= this.delay + this.duration)
        {
            this.time = -1f;
        }
    }
}
