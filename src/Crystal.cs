/*
 * Animates a crystal pickup. After SetEndNode, Fly arcs the crystal onto that cell, and Update
 * spins it every frame. Cut makes it leap and spin faster, then awards one crystal and destroys
 * it.
 */
using System.Collections;
using UnityEngine;

public class Crystal : MonoBehaviour
{
	private GrassNode node;
    private float realRotateSpeed = 80f;
    
    internal void SetEndNode(GrassNode grassNode)
    {
        node=grassNode;
    }
    internal void Fly()
    {
        StartCoroutine(fly());
    }

    IEnumerator fly()
    {
        float time=0;
        float all=1f;
        
        float x=transform.position.x;
        float y=transform.position.y;
        float z=transform.position.z;

        // The target sits 0.7 above the cell, shifted by OFFSET on z into world space.
        Vector3 endP=node.pos+new Vector3(0,0.7f,ManualGameManger.OFFSET);
        float EndX=endP.x;
        float MidY=2f;
        float EndZ=endP.z;
        while(time<all)
        {
            time+=Time.deltaTime;
            // x and z run easeOutQuart over the whole second. y's fraction climbs from 0 to 1 in
            // the first half and falls back in the second, so y rises toward 2 and then returns.
            transform.position=new Vector3(BezierCurve.easeOutQuart(x,EndX,time/all)
            , BezierCurve.easeOutQuart(y,MidY,time<all/2?time/(all/2):(all-time)/(all/2)),BezierCurve.easeOutQuart(z,EndZ,time/all)); 
            yield return null;
        }
      // Snaps to endP, since the last step can carry time past all.
      transform.position=endP;
    }
     /// <summary>
     /// After half a second, bobs y linearly between its start and one unit higher, 0.7 seconds
     /// each way, with no end of its own.
     /// </summary>
     IEnumerator upAndDown()
    {
        yield return new WaitForSeconds(0.5f);
        float x = transform.position.x;
        float y = transform.position.y;
        float z = transform.position.z;
        float up = 1f;
        float time = 0;
        float all = 0.7f;
        bool isForward = true;

        while (true)
        {
            if (isForward)
            {
                time += Time.deltaTime;
                if (time > all)
                {
                    isForward = false;
                }
            }
            else
            {
                time -= Time.deltaTime;
                if (time <= 0)
                {
                    isForward = true;
                }
            }
            transform.position = new Vector3(x, BezierCurve.linear(y, y + up, time / all), z);
            yield return null;
        }
    }
    public void Cut()
    {
         StartCoroutine(CutAction());
    }
    /// <summary>
    /// The crystal is awarded only when the 0.3 second rise ends; each Cut call starts its own run,
    /// and each run awards once.
    /// </summary>
    IEnumerator CutAction()
    {
        float x = transform.position.x;
        float y = transform.position.y;
        float z = transform.position.z;
        float time = 0;
        float all = 0.3f;
        float MidY = 2f;
        realRotateSpeed = 160f;
        while (time < all)
        {
            time += Time.deltaTime;
            transform.position = new Vector3(x, BezierCurve.easeOutCubic(y, MidY, time / all), z);
            yield return null;
        }
        SingletonObj<GameManger>.Instance.MGameManger.AddCrystal();
        Destroy(this.gameObject);
    }
    public void Update()
    {
        // Spins at realRotateSpeed degrees per second, which Cut doubles from 80 to 160.
        transform.Rotate(Vector3.forward, -Time.deltaTime * realRotateSpeed);
    }
}
