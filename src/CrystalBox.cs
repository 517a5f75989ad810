/*
 * Drives a breakable box that shakes and runs its hit animation on every frame that Cut is called,
 * while a half-second timer counts down and is reported as a percentage. CutDown hides the box,
 * picks three free Grass or CameraTag tiles around the given node, and sends a crystal flying to
 * each. Reset refills the timer and shows the box again.
 */
using UnityEngine;
using System.Collections.Generic;

public class CrystalBox : MonoBehaviour
{
    public GrassNode[] CrystalNodes { get; set; }
    private Animation action;

    /// <summary>
    /// Set by Cut and cleared by LateUpdate, so the animation runs only on frames in which Cut was
    /// called.
    /// </summary>
    private bool isCut = false;
    private float alltime = 0.5f;
    private float time = 0.5f;

    public void OnEnable()
    {
        action = GetComponentInChildren<Animation>();
        action.enabled = false;
    }

    public int Cut()
    {
        isCut = true;
        this.transform.localRotation = Quaternion.Euler(Random.Range(-1.0f, 1.0f) * 5 ,180, Random.Range(-1.0f, 1.0f) * 5);
        time -= Time.deltaTime;
        // Remaining share of the timer as a percentage: with 0.48 seconds left, 0.48*100/0.5 gives
        // 96. The value goes below zero once the timer runs out.
        return (int)(time*100 / alltime);
    }

    public void LateUpdate()
    {
        if (isCut)
        {
            action.enabled = true;
            isCut = false;
        }
        else
        {
            action.enabled = false;
            return;
        }
    }

    public void CutDown(GrassNode grassNode)
    {
        SingletonObj<SoundManager>.Instance.PlayingSound("hitbox");
        gameObject.SetActiveRecursively(false);
        // Tiles must be picked before fly runs, because fly returns early while CrystalNodes is
        // null.
        randomCrystal(grassNode);
        fly();
    }

    void fly()
    {
        if (CrystalNodes == null)
        {

            return;
        }

        var stone = Resources.Load("Prefab/Stone/stone_Rare") as GameObject;
        GameObject[] cs = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            cs[i] = Instantiate(stone) as GameObject;
            cs[i].transform.position = this.transform.position;
            cs[i].transform.localScale = new Vector3(2.0f, 2.0f, 2.0f);
            Crystal crystal = cs[i].AddComponent<Crystal>();

            CrystalNodes[i].SetCrystal(cs[i]);

            crystal.SetEndNode(CrystalNodes[i]);
            crystal.Fly();
        }
    }

    public void randomCrystal(GrassNode grassNode)
    {
        // Tiles are chosen only once, and later calls keep the first three.
        if (CrystalNodes != null)
            return;

        var CurrentGrid = SingletonObj<SquareManger>.Instance.CurrentAbnormitySquare.Grid;
        List<GrassNode> nodeList = CurrentGrid.getNeibourhood(grassNode, 6, 1);
        List<GrassNode> grassNodeList = new List<GrassNode>();
        for (int i = 0; i < nodeList.Count; i++)
        {
            if (nodeList[i].NType == GrassNode.NodeType.CameraTag
                || nodeList[i].NType == GrassNode.NodeType.Grass)
                grassNodeList.Add(nodeList[i]);
        }
        if (grassNodeList.Count>=3)
        {
            CrystalNodes = new GrassNode[3];
            // Each pick removes its tile from the list, so the three crystal tiles are always
            // distinct.
            int index = UnityEngine.Random.Range(0, grassNodeList.Count);
            CrystalNodes[0] = grassNodeList[index];
            grassNodeList.RemoveAt(index);

            index = UnityEngine.Random.Range(0, grassNodeList.Count);
            CrystalNodes[1] = grassNodeList[index];
            grassNodeList.RemoveAt(index);

            index = UnityEngine.Random.Range(0, grassNodeList.Count);
            CrystalNodes[2] = grassNodeList[index];
            grassNodeList.RemoveAt(index);
            
        }
         
    }
    internal void Reset()
    {
        time = alltime;
        gameObject.SetActiveRecursively(true);
    }
}
