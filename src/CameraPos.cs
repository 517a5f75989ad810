/*
 * Moves the camera rig between normal play and a mini-game view, and animates it on revive,
 * level-clear and next-step events. The rig's own position slides in x and z with easeOutQuart
 * over CameraMoveTime, while the child MainCamera's distance is set along the fixed
 * DoubleGrassCutCameraPos direction. Each transition runs as a coroutine, and most public entry
 * points stop every running coroutine first so that an earlier move or height change stops
 * writing. FixedUpdate separately follows ShurkenCenter while FollowShurken is set.
 */
using UnityEngine;
using System.Collections;

public class CameraPos : MonoBehaviour
{

    public GameObject MainCamera;
    [HideInInspector]
    public bool FollowShurken = false;
    public GameObject ShurkenCenter;

    public float CameraMoveTime = 1f;
    public float CameraHeightChangeTime = 1f;
    public Vector3 DoubleGrassCutCameraPos = new Vector3(-6, 10.5f, 0);
    public Vector3 DoubleGrassCutCameraRotation = new Vector3(60, 90, 0);
    public int InitHeight = 34;
    public int CutHeight = 24;
    float Smooth = 3;

    [ContextMenu("change")]
    public void ChangeToMini()
    {
        // The rig starts 20 units short of its target z, and PosChangeToManuallyCut then slides it
        // forward to CameraNode z + OFFSET.
        transform.position = SquareManger.Instance.CurrentAbnormitySquare.Grid.CameraNode.pos + new Vector3(0f, 0.608f, ManualGameManger.OFFSET - 20f);
        MainCamera.transform.localPosition = DoubleGrassCutCameraPos;
        MainCamera.transform.localEulerAngles = DoubleGrassCutCameraRotation;
        MainCamera.GetComponent<Camera>().fieldOfView = 30;
        // The camera distance starts at InitHeight, 34 by default, and later eases to CutHeight.
        setCameraHeight(InitHeight);
        StartCoroutine(PosChangeToManuallyCut());
    }
    public void ChangeToNormal()
    {
        StopAllCoroutines();
        MainCamera.GetComponent<Camera>().fieldOfView = 60;
        transform.position = Vector3.zero;
        FollowShurken = false;
        ShurkenCenter = null;
    }

    public IEnumerator PosChangeToManuallyCut()
    {
        // Waiting one frame means the start position is read on the next frame, after the caller's
        // setup has run.
        yield return null;
        float time = 0;
        float x = transform.position.x;
        float y = transform.position.y;
        float z = transform.position.z;
        float endZ = SquareManger.Instance.CurrentAbnormitySquare.Grid.CameraNode.pos.z + ManualGameManger.OFFSET;
        while (time < CameraMoveTime)
        {
            time += Time.deltaTime;
            transform.position = new Vector3(x, y, BezierCurve.easeOutQuart(z, endZ, time / CameraMoveTime));
            yield return null;
        }
        // This line is reached only after the slide finishes, and the height change then waits
        // another 0.5 seconds.
        changeCameraHeight(CutHeight);
    }
    void setCameraHeight(float height)
    {
        // Keeps the camera on the DoubleGrassCutCameraPos direction at a length equal to height:
        // with the default (-6, 10.5, 0) and a height of 34, the local position is about (-16.9,
        // 29.5, 0).
        Vector3 v = DoubleGrassCutCameraPos.normalized;
        MainCamera.transform.localPosition = v * height;
    }
    void changeCameraHeight(float height)
    {
        // Stopping by name cancels a changeCHeight started by this same string call, so a new
        // target replaces a pending one instead of running alongside it.
        this.StopCoroutine("changeCHeight");
        this.StartCoroutine("changeCHeight", height);
    }
   IEnumerator changeCHeight(float height)
    {
        yield return new WaitForSeconds(0.5f);
        Vector3 v = DoubleGrassCutCameraPos.normalized;
        // Eases from the current distance, so a call that arrives during a change carries on from
        // wherever the camera is.
        float current = MainCamera.transform.localPosition.magnitude;
        float time = 0;
        while (time < CameraHeightChangeTime)
        {
            time += Time.deltaTime;
            MainCamera.transform.localPosition = v * BezierCurve.easeOutQuad(current, height, time / CameraHeightChangeTime);
            yield return null;
        }
        // Snaps to the exact height because on the last frame time / CameraHeightChangeTime can go
        // past 1.
        MainCamera.transform.localPosition = v * height;
    }
    public void ReviveAction(Vector2 p)
    {
        // Stopping all coroutines also cancels any pending height change and leaves the current
        // camera distance in place.
        StopAllCoroutines();
        StartCoroutine(reviveAction(p));
    }
    IEnumerator reviveAction(Vector2 p)
    {
        yield return null;
        float time = 0;
        float x = transform.position.x;
        float y = transform.position.y;
        float z = transform.position.z;
        // The Vector2 gives world x in p.x and world z in p.y, and y stays the same.
        float endZ = p.y;
        float endX = p.x;
        while (time < CameraMoveTime)
        {
            time += Time.deltaTime;
            transform.position = new Vector3(BezierCurve.easeOutQuart(x, endX, time / CameraMoveTime), y, BezierCurve.easeOutQuart(z, endZ, time / CameraMoveTime));
            yield return null;
        }
    }

    public void ReviveOutTimeAction()
    {
        StopAllCoroutines();
        StartCoroutine(reviveOutTimeAction());
    }
    IEnumerator reviveOutTimeAction()
    {
        yield return null;
        float time = 0;
        float x = transform.position.x;
        float y = transform.position.y;
        float z = transform.position.z;
        float endZ = SquareManger.Instance.CurrentAbnormitySquare.Grid.CameraNode.pos.z + ManualGameManger.OFFSET;
        float endX = SquareManger.Instance.CurrentAbnormitySquare.Grid.CameraNode.pos.x;
        while (time < CameraMoveTime)
        {
            time += Time.deltaTime;
            transform.position = new Vector3(BezierCurve.easeOutQuart(x, endX, time / CameraMoveTime), y, BezierCurve.easeOutQuart(z, endZ, time / CameraMoveTime));
            yield return null;
        }
    }
    public void AllClearAction()
    {
        StopAllCoroutines();
        StartCoroutine(ClearAction());
    }
    IEnumerator ClearAction()
    {
        yield return null;
        float time = 0;
        float x = transform.position.x;
        float y = transform.position.y;
        float z = transform.position.z;
        Vector3 v = DoubleGrassCutCameraPos.normalized;
        float current = MainCamera.transform.localPosition.magnitude;
        float endZ = SquareManger.Instance.CurrentAbnormitySquare.Grid.CentreNode.pos.z + ManualGameManger.OFFSET;
        float endX = SquareManger.Instance.CurrentAbnormitySquare.Grid.CentreNode.pos.x;
        while (time < CameraMoveTime)
        {
            time += Time.deltaTime;
            transform.position = new Vector3(BezierCurve.easeOutQuart(x, endX, time / CameraMoveTime), y, BezierCurve.easeOutQuart(z, endZ, time / CameraMoveTime));
            // Eases the camera distance back to InitHeight while the rig moves to the grid centre;
            // height progress uses CameraHeightChangeTime while the loop runs for CameraMoveTime,
            // and both are 1 second by default.
            MainCamera.transform.localPosition = v * BezierCurve.easeOutQuad(current, InitHeight, time / CameraHeightChangeTime);
            yield return null;
        }
    }

    public void FixedUpdate()
    {
        if (FollowShurken && ShurkenCenter != null)
        {
            // Inside FixedUpdate, Time.deltaTime is the fixed step, so with 0.02 s and Smooth 3
            // the rig closes 6% of the remaining gap each step, y included.
            transform.position = Vector3.Lerp(transform.position, ShurkenCenter.transform.position, Time.deltaTime * Smooth);
        }
    }
    public void ToNextAction()
    {
        StartCoroutine(toNextAction());
    }
    public IEnumerator toNextAction()
    {
        yield return null;
        float time = 0;
        float x = transform.position.x;
        float y = transform.position.y;
        float z = transform.position.z;
        float endZ = SquareManger.Instance.CurrentAbnormitySquare.Grid.CameraNode.pos.z + ManualGameManger.OFFSET;
        // The target z comes from CameraNode, but the target x comes from CentreNode.
        float endX = SquareManger.Instance.CurrentAbnormitySquare.Grid.CentreNode.pos.x;
        while (time < CameraMoveTime)
        {
            time += Time.deltaTime;
            transform.position = new Vector3(BezierCurve.easeOutQuart(x, endX, time / CameraMoveTime), y, BezierCurve.easeOutQuart(z, endZ, time / CameraMoveTime));
            yield return null;
        }
        changeCameraHeight(CutHeight);
    }
        

}
