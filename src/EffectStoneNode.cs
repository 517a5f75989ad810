/*
 * Treats a stone as a disc of the given radius, so it counts as reached when the sweep touches its
 * near edge rather than its centre.
 */
using UnityEngine;

public class EffectStoneNode : ENode {

    float angle1;
    float angle2;

    public EffectStoneNode(Vector2 o, Vector2 v, Vector3 pos,float radius)
    {
        Origin = o;
        Vector = v;
        GrassPos = new Vector2(pos.x, pos.z);

        Vector3 dir = Vector3.Cross(new Vector3(v.x, 0.0f, v.y), new Vector3(GrassPos.x - Origin.x, 0.0f, GrassPos.y - Origin.y).normalized);
        float a = Vector2.Angle(Vector, (GrassPos - Origin).normalized);
        angle = dir.y < 0.0f ? 360 - a : a;

        float length = Vector2.Distance(GrassPos, Origin);

        // Half the stone's angular width in degrees: radius 1 at distance 2 gives 30, so an angle
        // of 90 gives edges at 120 and 60. An edge past 0 or 360 is held there, since the sweep
        // already covers the stone from its start.
        float sin1 = Mathf.Asin(radius / length)*180/3.1415f;

        angle1 = angle + sin1 ;
        if (angle1 > 360) angle1 = 360;
        angle2 = angle - sin1 ;
        if (angle2 < 0) angle2 = 0;
    }

    


    public override bool CutDwon(float a, bool isClockwise, float length)
    {
        if (isClockwise)
        {
            return angle2 <= a ;
        }
        else
        {
            return angle1 >= a ;
        }
       

    }
}
