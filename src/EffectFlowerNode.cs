/*
 * Records a flower's ground position on x and z and its angle from the reference direction around
 * the origin, from 0 to 360 degrees.
 */
using UnityEngine;

public class EffectFlowerNode : ENode {

    public EffectFlowerNode(Vector2 o, Vector2 v, Vector3 pos)
    {
        Origin = o;
        Vector = v;
        GrassPos = new Vector2(pos.x, pos.z);

        Vector3 dir = Vector3.Cross(new Vector3(v.x, 0.0f, v.y), new Vector3(GrassPos.x - Origin.x, 0.0f, GrassPos.y - Origin.y).normalized);
        float a = Vector2.Angle(Vector, (GrassPos - Origin).normalized);
        angle = dir.y < 0.0f ? 360 - a : a;
    }
}
