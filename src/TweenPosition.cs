using UnityEngine;

/// <summary>
/// Moves the object's local position from "from" to "to"; with pingPong it goes out and comes
/// back in the same time.
/// </summary>
public class TweenPosition : Tweener
{
    public Vector3 from;
    public Vector3 to;
    public bool pingPong;

    protected override void Sample(float t)
    {
        if (this.pingPong)
        {
            t = t < 0.5f ? t * 2f : (1f - t) * 2f;
        }
        this.transform.localPosition = new Vector3(this.from.x + (this.to.x - this.from.x) * t,
            this.from.y + (this.to.y - this.from.y) * t, this.from.z + (this.to.z - this.from.z) * t);
    }
}
