/*
 * Places a grass object around the sweep origin in the same way as the flower node, keeps its
 * index, and makes sure the object carries a TestGrass component.
 */
using UnityEngine;

public class EffectGrassNode : ENode {

    public GameObject Grass;
    public int Index;

    public EffectGrassNode(Vector2 o, Vector2 v, GameObject grass,int index)
    {
        Index = index;
        Grass = grass;
        Origin = o;
        Vector = v;
        GrassPos = new Vector2(grass.transform.position.x, grass.transform.position.z);

        Vector3 dir = Vector3.Cross(new Vector3(v.x, 0.0f, v.y),new Vector3(GrassPos.x - Origin.x, 0.0f, GrassPos.y- Origin.y).normalized);
        float a = Vector2.Angle(Vector, (GrassPos - Origin).normalized);
        // With v=(1,0) and an offset of (0,1), the cross product's y is -1, so the angle is 270
        // instead of 90.
        angle = dir.y < 0.0f ? 360 - a : a;

        TestGrass testGrass = Grass.GetComponent<TestGrass>();
        if (testGrass == null)
        {
            testGrass = Grass.AddComponent<TestGrass>();
        }
    }
}
