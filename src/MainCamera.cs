/*
 * Places and animates the camera rig and its child camera for the two game modes. SetPos snaps to
 * preset poses, while the other public methods start coroutines that ease position, distance,
 * field of view and tilt. Position moves the rig itself; distance scales the child camera's local
 * offset along the direction of DoubleGrassCutCameraPos. Coroutines started by name are stopped by
 * the same name first, so a new request replaces an unfinished one of the same kind.
 */
using UnityEngine;
using System.Collections;

public class MainCamera : SingletonObject<MainCamera>
{
    public Vector3 GrassCutPos;
    public Vector3 GrassCutCameraPos;
    public Vector3 GrassCutRotation;
    public int GrassCutFOV;

    public Vector3 DoubleGrassCutPos;
    public Vector3 DoubleGrassCutCameraPos;
    public Vector3 DoubleGrassCutRotation;
    public int DoubleGrassCutFOV;



    /// <summary>
    /// The numbers are only labels; the actual field of view comes from FovNear and FovFar. No
    /// member equals 0, which ChangeFov uses to mean toggle.
    /// </summary>
    public enum FovType
    {
        Far=60,
        Near=45,
        Small=Near

    }
    public int CameraMoveLength = 50;
    public float CameraMoveTime = 1;
    public float CameraHeightChangeTime = 0.1f;
    public float CameraChangeTime = 0.5f;
    public float CamereHeight = 100;

    public GameObject Camera;
   
    /// <summary>
    /// These four arrays are indexed by CurrentSide minus 8, so side 8 reads element 0. Sides below
    /// 8 or past the array length are out of range.
    /// </summary>
    public int[] FovNear;
    public int[] FovFar;

    public int[] RotationNear;
    public int[] RotationFar;

    FovType fType = FovType.Far;


    public void Start()
    {
        
    }

    /// <summary>
    /// StopAllCoroutines cancels any eased move, so it cannot overwrite the snap. In the other mode
    /// the rig is placed 200 - CameraMoveLength behind the grid's camera node, which is -150 on z
    /// with the default 50, and the child camera sits 150 units along the preset direction.
    /// </summary>
    public void SetPos(GameManger.GameType type)
    {
        StopAllCoroutines();
        if (type==GameManger.GameType.grasscut)
        {
            transform.position = GrassCutPos;
            Camera.transform.localEulerAngles = GrassCutRotation;    
            Camera.transform.localPosition = GrassCutCameraPos;
            Camera.camera.fieldOfView = GrassCutFOV;
        }else
        {
            transform.position= SquareManger.Instance.CurrentAbnormitySquare.Grid.CameraNode.pos+new Vector3(0,0,ManualGameManger.OFFSET+CameraMoveLength);
            Camera.transform.localEulerAngles = DoubleGrassCutRotation;
            Camera.transform.localPosition = DoubleGrassCutCameraPos.normalized * 150;
            Camera.camera.fieldOfView = DoubleGrassCutFOV;
           


        }
    }

    /// <summary>
    /// Eases only z, from the current value to 200 behind the camera node, over CameraMoveTime.
    /// After SetPos this covers the CameraMoveLength gap. Afterwards it starts the delayed change
    /// of distance to 100.
    /// </summary>
    public IEnumerator PosChangeToManuallyCut()
    {
        yield return null;
        float time = 0;
        float x = transform.position.x;
        float y = transform.position.y;
        float z = transform.position.z;

        float endZ= SquareManger.Instance.CurrentAbnormitySquare.Grid.CameraNode.pos.z + ManualGameManger.OFFSET;
        while (time < CameraMoveTime)
        {
            time += Time.deltaTime;



            transform.position = new Vector3(x, y, BezierCurve.easeOutQuart(z, endZ, time / CameraMoveTime));

            yield return null;
        }

        changeCameraHeight(100);
    }



    /// <summary>
    /// The default of 0 toggles between near and far; any other value sets that type. Restarting by
    /// name replaces an unfinished transition.
    /// </summary>
    public void ChangeFov(FovType type = 0)
    {
        if(type == 0)
        {
            fType = fType == FovType.Far ? FovType.Near : FovType.Far;
        }else
        {
            fType = type;
        }
        StopCoroutine("changeFov");
        StartCoroutine("changeFov");
    }

    /// <summary>
    /// Snaps straight to the far view for the current side, keeping a fixed yaw of 45.
    /// </summary>
    public void InitFov()
    {
        fType = FovType.Far;
        int side = SquareManger.Instance.CurrentSide;
        Camera.camera.fieldOfView = FovFar[side-8];
        Camera.transform.localEulerAngles = new Vector3(RotationFar[side - 8], 45, 0);
    }



    /// <summary>
    /// Eases field of view and tilt from their current values to the preset for the chosen type
    /// over CameraHeightChangeTime. The field of view and tilt are set exactly afterwards, because
    /// the last frame's progress can pass 1.
    /// </summary>
    IEnumerator changeFov()
    {
        int side = SquareManger.Instance.CurrentSide;
        float start = Camera.camera.fieldOfView;
        float end = fType == FovType.Near ? FovNear[side-8] : FovFar[side-8];
        float rotateStart = Camera.transform.localEulerAngles.x;

        float rotateEnd = fType == FovType.Near ? RotationNear[side - 8] : RotationFar[side - 8];
        float time = 0;
        while (time < CameraHeightChangeTime)
        {
            time += Time.deltaTime;
            Camera.camera.fieldOfView = BezierCurve.easeOutSine(start, end, time / CameraHeightChangeTime);
            Camera.transform.localEulerAngles = new Vector3(BezierCurve.easeOutSine(rotateStart, rotateEnd, time / CameraHeightChangeTime), 45, 0f);
            yield return null;
        }
        Camera.camera.fieldOfView = end;
        Camera.transform.localEulerAngles = new Vector3(rotateEnd, 45, 0f);
    }


    private void changeCameraHeight(float height)
    {
        StopCoroutine("changeCHeight");
        StartCoroutine("changeCHeight", height);
    }

    /// <summary>
    /// Waits half a second, then eases the child camera's distance from its current length to the
    /// target while keeping its direction.
    /// </summary>
    IEnumerator changeCHeight(float height)
    {
        yield return new WaitForSeconds(0.5f);
        Vector3 v = DoubleGrassCutCameraPos.normalized;
        float current = Camera.transform.localPosition.magnitude;
        float time = 0;
        while (time < CameraHeightChangeTime)
        {
            time += Time.deltaTime;
            Camera.transform.localPosition = v * BezierCurve.easeOutQuad(current, height, time / CameraHeightChangeTime);
            yield return null;
        }
        Camera.transform.localPosition = v * height;
    }

    /// <summary>
    /// Same distance change as changeCameraHeight, but it starts at once with no delay.
    /// </summary>
    public void ChangeHeight(float height)
    {
        StopCoroutine("changeHeight");
        StartCoroutine("changeHeight", height);
    }
    IEnumerator changeHeight(float height)
    {
        Vector3 v = DoubleGrassCutCameraPos.normalized;
        float current = Camera.transform.localPosition.magnitude;
        float time = 0;
        while (time < CameraHeightChangeTime)
        {
            time += Time.deltaTime;
            Camera.transform.localPosition = v * BezierCurve.easeOutQuad(current, height, time / CameraHeightChangeTime);
            yield return null;
        }
        Camera.transform.localPosition = v * height;

    }

    public void ChangePos(Vector3 pos)
    {
        StopCoroutine("changePos");
        StartCoroutine("changePos", pos);
    }

    /// <summary>
    /// Eases each axis separately from the rig's current position and ends with an exact snap to
    /// the target.
    /// </summary>
    IEnumerator changePos(Vector3 pos)
    {
        yield return null;
        float time = 0;
        float x = transform.position.x;
        float y = transform.position.y;
        float z = transform.position.z;

        float ex = pos.x;
        float ey = pos.y;
        float ez = pos.z;
        while (time < CameraChangeTime)
        {
            time += Time.deltaTime;

            float mx = BezierCurve.easeOutQuart(x, ex, time / CameraChangeTime);
            float my = BezierCurve.easeOutQuart(y, ey, time / CameraChangeTime);
            float mz = BezierCurve.easeOutQuart(z, ez, time / CameraChangeTime);

            transform.position = new Vector3(mx, my, mz);

            yield return null;
        }

        transform.position = pos;
    }

}
