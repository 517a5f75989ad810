/*
 * Holds a node's angle around a sweep origin, and CutDwon reports the node reached once the sweep
 * angle a has passed it in the sweep's direction.
 */
using UnityEngine;

public class ENode
{
    public float angle;
    public Vector2 Origin;
    public Vector2 GrassPos;
    public Vector2 Vector;

    public virtual float GetDistance()
    {
        return Vector2.Distance(GrassPos, Origin);
    }

    public virtual bool CutDwon(float a,bool isClockwise,float length)
    {
        if (isClockwise)
        {
            return angle <= a;
        }
        else
        {
            return angle >= a;
        }
        
    }
}
