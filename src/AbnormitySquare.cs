/*
 * Owns one mini-level. Init builds the grid under a new grass root, then a hidden shuriken placed
 * over the grid's CameraNode, so Init must run before any other call. Show, Revive and
 * ReviveOutTime all end in the same timed sequence that makes the shuriken appear and hands it to
 * the camera. Clear tears everything down at once and DelayDestroy does so after two seconds; both
 * drop the Shuriken reference, so later shuriken calls throw.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AbnormitySquare : MonoBehaviour
{
    private GameObject squareRoot;
    private GameObject grassRoot;

    public AbnormityGrid Grid;
    public ManualShuriken Shuriken;

    public void Init(List<int> blocks,int  side)
    {
        initGrass( blocks, side);
        initShuriken();
    }

    private void initGrass(List<int> blocks, int side)
    {
        grassRoot = new GameObject("AbnormityGrasses");
        this.Grid = new AbnormityGrid(blocks, side,grassRoot);
    }

    private void initShuriken()
    {
        int shurikenLevel=DataManger.Instance.GetInt(DataManger.DataKey.MaxShurikenLevel, 1, 0);
        this.Shuriken=SingletonObj<ShurikenManger>.Instance.CreateMiniGameShuriken(shurikenLevel);
        this.Shuriken.gameObject.SetActive(false);
        // Needs a CameraTag cell; otherwise CameraNode is null and this line throws.
        this.Shuriken.gameObject.transform.position=this.Grid.CameraNode.pos+new Vector3(0,0.608f,ManualGameManger.OFFSET);
        this.Shuriken.SetSquare(this);
    }

    public void SetSquare(GameObject root)
    {
        squareRoot = root;
    }

    public void DisappearShurken()
    {
        Shuriken.Disappear();
    }

    public void Show()
    {
        StartCoroutine(ShowSquare());
    }

    /// <summary>
    /// Waits one second before the shuriken appears and half a second more before the camera starts
    /// following it.
    /// </summary>
    IEnumerator ShowSquare()
    {
        yield return new WaitForSeconds(1f);
        Shuriken.Appear();
        yield return new WaitForSeconds(0.5f);
        SingletonObject<CameraController>.Instance.CPos.ShurkenCenter=Shuriken.gameObject;
        SingletonObject<CameraController>.Instance.CPos.FollowShurken=true;

    }

    public void Revive()
    {
        Shuriken.Revive();
        SingletonObject<CameraController>.Instance.ReviveAction(Shuriken.GetLastPos());
        StartCoroutine(ShowSquare());
    }

    public void Die()
    {
        Shuriken.Drop();
    }

    public void Clear()
    {
        this.Grid.Clear();
        this.Shuriken=null;
        GameObject.Destroy(squareRoot);
        GameObject.Destroy(grassRoot);
    }

    public void DelayDestroy()
    {
        StartCoroutine(delayDestroy());
    }

    IEnumerator delayDestroy()
    {
        yield return new WaitForSeconds(2f);
        this.Grid.Clear();
        this.Shuriken=null;
        GameObject.Destroy(grassRoot);
        GameObject.Destroy(squareRoot);
    }

    /// <summary>
    /// Unlike Revive, this restores every grass node and the count and moves the shuriken back over
    /// the start cell.
    /// </summary>
    internal void ReviveOutTime()
    {
        Shuriken.ReviveOutTime();
        Grid.ResetGrassAndCount();
        Shuriken.gameObject.transform.position=this.Grid.CameraNode.pos+new Vector3(0,0.608f,ManualGameManger.OFFSET);
        SingletonObject<CameraController>.Instance.ReviveOutTimeAction();
        StartCoroutine(ShowSquare());
    }
}
