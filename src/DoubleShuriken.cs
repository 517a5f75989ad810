/*
 * Moves two blades joined by a rope. Each frame the object spins around the current pivot blade.
 * While cutting is on, it measures how far the rope has swept from the direction saved by the last
 * SetCutStatue call and sends that angle and the reach to the current square's Cut. Appear drops
 * the object in, spins it up, starts cutting and grows the rope. ChangeOrigin swaps the pivot, and
 * ChangeToBuff lengthens the rope for a while. Any change of pivot, direction or length must be
 * followed by SetCutStatue, which resets the start vector and the cross history. Die and End stop
 * everything and shrink the rope to zero.
 */
using UnityEngine;
using System.Collections;

public class DoubleShuriken : MonoBehaviour
{
    /// <summary>
    /// 大忍刃最大旋转速度
    /// </summary>
    public const float MAX_SRK_ROTATE_SPEED = 120;

    /// <summary>
    /// 小忍刃最大旋转速度
    /// </summary>
    public const int MAX_SMALL_SRK_ROTATE_SPEED = 600;

    /// <summary>
    /// BUFF持续时间
    /// </summary>
    public const float BUFF_DURING_TIME = 10f;

    /// <summary>
    /// 出现时下落的高度
    /// </summary>
    public const int DROP_HEIGHT = 2;

    /// <summary>
    /// 大忍刃1、2对象
    /// </summary>
    public GameObject[] Shurikens;

    /// <summary>
    /// 小忍刃1、2对象
    /// </summary>
    public GameObject[] Tails;

    /// <summary>
    /// 尾焰1、2特效
    /// </summary>
    public ParticleSystem[] Particles;

    /// <summary>
    /// 绳索
    /// </summary>
    public GameObject Rope;

    /// <summary>
    /// 绳索普通长度
    /// </summary>
    private int RopeLength = 3;

    /// <summary>
    /// 绳索BUFF时长度
    /// </summary>
    private int BuffRopeLength = 5;

    /// <summary>
    /// 绳索左右长度，即从忍刃1、2到中心点的距离
    /// </summary>
    private float leftLength, rightLength;

    /// <summary>
    /// 忍刃单程尺寸
    /// </summary>
    private float halfShurikenLength;

    /// <summary>
    /// 绳索变形时的速度
    /// </summary>
    private float ReshapeSpeed = 2f;

    /// <summary>
    /// 忍刃和绳索本身的Z值
    /// </summary>
    private float initRopeZ;

    /// <summary>
    /// 忍刃1、2的本地坐标
    /// </summary>
    private Vector3 initOrigin1Pos, initOrigin2Pos;

    /// <summary>
    /// 大忍刃旋转脚本
    /// </summary>
    private ShurikenRotate[] sRotates;

    /// <summary>
    /// 出现的时间
    /// </summary>
    private float appearTime = .8f;

    /// <summary>
    /// 小忍刃旋转速度
    /// </summary>
    private float smallRotationSpeed;

    /// <summary>
    /// 大忍刃旋转速度
    /// </summary>
    private float rotationSpeed;

    /// <summary>
    /// 是否开始切割
    /// </summary>
    private bool isStartCut;

    /// <summary>
    /// 结束游戏
    /// </summary>
    private bool isEnd = false;

    /// <summary>
    /// 大忍刃的忍刃类型，1或2
    /// </summary>
    public enum Origin
    {
        O1 = 0,
        O2 = 1
    }

    /// <summary>
    /// 开始切割时绳索的方向
    /// </summary>
    private Vector2 vector;

    /// <summary>
    /// 上一帧绳索的叉乘
    /// </summary>
    private float foreCross = 0;

    /// <summary>
    /// 是否顺时针
    /// </summary>
    private bool isClockwise;

    /// <summary>
    /// 是否在改变长度
    /// </summary>
    private bool isChangeLength;

    /// <summary>
    /// 是否需要改变方向
    /// </summary>
    public bool isNeedChangDirection;

    /// <summary>
    /// 是否正在BUFF状态
    /// </summary>
    public bool isInBuff;

    /// <summary>
    /// 是否禁止改变忍刃的状态，用于长度改变、相机缩放等时
    /// </summary>
    public bool isStopChangeOrigin;

    /// <summary>
    /// 当前忍刃类型，1或者2
    /// </summary>
    private Origin origin;

    /// <summary>
    /// Caches the starting local layout that SetRopeLength works from, so it must run before any
    /// reshape.
    /// </summary>
    public void Start()
    {
        initRopeZ = Rope.transform.localPosition.z;
        initOrigin1Pos = Shurikens[0].transform.localPosition;
        initOrigin2Pos = Shurikens[1].transform.localPosition;
        Tails[0].transform.localPosition = initOrigin1Pos;
        Tails[1].transform.localPosition = initOrigin1Pos;

        halfShurikenLength = Shurikens[0].renderer.bounds.size.z / 2;
        sRotates = new ShurikenRotate[2];
        sRotates[0] = Shurikens[0].GetComponent<ShurikenRotate>();
        sRotates[1] = Shurikens[1].GetComponent<ShurikenRotate>();
        isClockwise = false;
    }

    void Update()
    {
        //旋转绳索
        transform.RotateAround(Shurikens[(int)origin].transform.position, Vector3.up, (isClockwise ? rotationSpeed : -rotationSpeed) * Time.deltaTime);

        if (isStartCut)
        {
            //更新切割正方形
            float length = halfShurikenLength + leftLength + rightLength;
            // Vector2.Angle gives only 0 to 180. The y of the cross product tells the side, so the
            // angle is extended to 0 to 360. Example: start (1,0) and rope now (0,-1) give angle
            // 90 and cross.y 1, so it stays 90. Rope (0,1) gives cross.y -1, so it becomes 270.
            float angle = Vector2.Angle(vector, GetVector());
            float cross = Vector3.Cross(new Vector3(vector.x, 0, vector.y), new Vector3(GetVector().x, 0, GetVector().y)).y;
            angle = cross < 0 ? 360f - angle : angle;
            // The sign also flips at the half turn, where the angle is near 180. A flip from
            // negative to positive near the start direction means the sweep has come back to it,
            // so a full 360 is reported for that frame.
            if (foreCross < 0 && cross > 0 && angle < 90f)
            {
                angle = 360f;
            }
            // A flip from positive to negative near the start direction is the start line being
            // crossed the other way, so the sweep is reported as 0.
            if (foreCross > 0 && cross < 0 && angle > 270f)
            {
                angle = 0f;
            }
            foreCross = cross;

            // Sends the sweep, spin direction, reach and growth flag every frame while cutting.
            SingletonObj<SquareManger>.Instance.CurrentAbnormitySquare.Cut(angle, isClockwise, length, isChangeLength);

            if (isNeedChangDirection)
            {
                // Re-anchors right after reversing, with the current length, so the sweep restarts
                // from 0 in the new direction.
                ChangeDirection();
                SetCutStatue(isInBuff ? BuffRopeLength : RopeLength);
                isNeedChangDirection = false;
            }
        }
    }

    /// <summary>
    /// 改变方向
    /// </summary>
    public void ChangeDirection()
    {
        isClockwise = !isClockwise;
    }

    /// <summary>
    /// 改变忍刃
    /// </summary>
    public void ChangeOrigin()
    {
        // Swaps are refused after Die or End and while the rope or camera is changing.
        if (isEnd || isStopChangeOrigin)
            return;
        // Read before the swap. The far blade becomes the new pivot, and the camera moves to it at
        // height 0.
        Vector3 remotePos = GetRemoteOrigin();
        SingletonObject<MainCamera>.Instance.ChangePos(new Vector3(remotePos.x, 0, remotePos.z));
        origin = (Origin)(origin == Origin.O1 ? 1 : 0);
        // Re-anchors at the new pivot so the sweep and cross history start fresh.
        SetCutStatue(isInBuff ? BuffRopeLength : RopeLength);
        // Play(false) starts only this particle system, not its children.
        Particles[(int)origin].Play(false);
        isClockwise = !isClockwise;
    }

    /// <summary>
    /// 设置切割数据，0表示使用普通绳索长度
    /// </summary>
    public void SetCutStatue(float length = 0)
    {
        // Zero selects RopeLength, so SetCutStatue(0) and SetCutStatue(3) send the same reach of
        // halfShurikenLength + 3. The reach comes from the argument, not from the current
        // leftLength + rightLength.
        if (length == 0)
        {
            SingletonObj<SquareManger>.Instance.CurrentAbnormitySquare.InitEffectShuriken(
                GetOrigin(), GetVector(), halfShurikenLength + RopeLength);
        }
        else
        {
            SingletonObj<SquareManger>.Instance.CurrentAbnormitySquare.InitEffectShuriken(
                GetOrigin(), GetVector(), halfShurikenLength + length);
        }
        // Start direction for the angle measured in Update.
        vector = GetVector();
        isStartCut = true;
        foreCross = 0;
    }

    /// <summary>
    /// 返回绳索的远点坐标，用于相机
    /// </summary>
    /// <returns>绳索的远点坐标</returns>
    public Vector3 GetRemoteOrigin()
    {
        // Returns the non-pivot blade.
        return Shurikens[(int)(origin == Origin.O1 ? Origin.O2 : Origin.O1)].transform.position;
    }

    /// <summary>
    /// 获取忍刃坐标
    /// </summary>
    /// <returns>忍刃坐标位置</returns>
    public Vector2 GetOrigin()
    {
        // Projects onto the XZ plane, as GetVector does.
        Vector3 origin = Shurikens[(int)this.origin].transform.position;
        return new Vector2(origin.x, origin.z);
    }

    /// <summary>
    /// 返回忍刃本身的点的世界坐标
    /// </summary>
    /// <returns>忍刃世界坐标</returns>
    public Vector3 GetRealOrigin()
    {
        return Shurikens[(int)origin].transform.position;
    }

    /// <summary>
    /// 获取绳索的单位向量
    /// </summary>
    /// <returns>绳索的单位坐标</returns>
    public Vector2 GetVector()
    {
        // Points from the pivot toward the free blade. SetRopeLength pushes blade 2 along negative
        // local z and blade 1 along positive z, so the sign flips with the pivot.
        Vector3 v = (int)origin == 0 ? -Rope.transform.forward : Rope.transform.forward;
        return new Vector2(v.x, v.z).normalized;
    }

    /// <summary>
    /// 大忍刃出现
    /// </summary>
    public void Appear()
    {
        gameObject.SetActive(true);
        // The landing point is the camera node of the current square's grid plus a fixed offset.
        Vector3 pos = SingletonObj<SquareManger>.Instance.CurrentAbnormitySquare.Grid.CameraNode.pos + new Vector3(0, 0.57f, ManualGameManger.OFFSET);
        float y = pos.y;
        transform.position = pos + new Vector3(0, DROP_HEIGHT, 0);
        StartCoroutine(appear(y));
    }

    /// <summary>
    /// 大忍刃出现携程
    /// </summary>
    /// <param name="y">本关开始时的高度</param>
    /// <returns>协程对象</returns>
    private IEnumerator appear(float y)
    {
        // Waits one frame before the drop begins.
        yield return null;
        float time = 0;
        // time / appearTime rises from near 0 to just over 1 on the last frame. The snap at the
        // end sets the exact height.
        while (time <= appearTime)
        {
            time += Time.deltaTime;
            transform.position = new Vector3(transform.position.x,
                    BezierCurve.easeOutBounce(y + DROP_HEIGHT, y, time / appearTime), transform.position.z);
            yield return null;
        }
        // Called once at the landing point, before the spin-up.
        SingletonObj<SquareManger>.Instance.CurrentAbnormitySquare.CutOne(transform.position);
        transform.position = new Vector3(transform.position.x, y, transform.position.z);

        //加速
        yield return StartCoroutine(speedUp());

        //切割
        SingletonObj<GameManger>.Instance.ManuallyCutPlay();
        // Cutting starts with the normal reach while the rope is still growing, from 0 on the
        // first appearance.
        SetCutStatue(0);
        isChangeLength = true;

        //绳索变短
        yield return StartCoroutine(ReshapeRope(RopeLength));

        //禁止发送切割数据
        SetCutStatue(0);
        isChangeLength = false;
    }

    /// <summary>
    /// 忍刃加速出现
    /// </summary>
    /// <returns>协程对象</returns>
    private IEnumerator speedUp()
    {
        yield return null;
        // Counts down from appearTime / 2 (0.4 s), so the ratio passed to BezierCurve.linear runs
        // from 1 down to about 0.
        float time = appearTime / 2f;
        while (time > 0)
        {
            time -= Time.deltaTime;
            rotationSpeed = BezierCurve.linear(MAX_SRK_ROTATE_SPEED, 0, time / (appearTime / 2f));
            smallRotationSpeed = BezierCurve.linear(MAX_SMALL_SRK_ROTATE_SPEED, 0, time / (appearTime / 2f));
            sRotates[0].RotationSpeed = smallRotationSpeed;
            sRotates[1].RotationSpeed = smallRotationSpeed;
            yield return null;
        }
    }

    /// <summary>
    /// 绳索变形
    /// </summary>
    /// <param name="length">变形的长度</param>
    /// <returns>协程对象</returns>
    private IEnumerator ReshapeRope(int length)
    {
        //变长
        if (leftLength + rightLength < length)
        {
            while (leftLength + rightLength < length)
            {
                if (origin == Origin.O1)
                {
                    leftLength += Time.deltaTime * ReshapeSpeed;
                }
                else
                {
                    rightLength += Time.deltaTime * ReshapeSpeed;
                }
                SetRopeLength();
                yield return null;
            }
        }
        //变短
        else if (leftLength + rightLength > length)
        {
            while (leftLength + rightLength > length)
            {
                if (origin == Origin.O1)
                {
                    leftLength -= Time.deltaTime * ReshapeSpeed;
                }
                else
                {
                    rightLength -= Time.deltaTime * ReshapeSpeed;
                }
                SetRopeLength();
                yield return null;
            }
        }
        // Puts any overshoot or undershoot on the side that was moving.
        if (origin == Origin.O1)
        {
            leftLength = length - rightLength;
        }
        else
        {
            rightLength = length - leftLength;
        }
        //最终变形对象
        SetRopeLength();
    }

    /// <summary>
    /// 通过当前的leftLength和rightLength改变绳索及忍刃位置
    /// </summary>
    private void SetRopeLength()
    {
        // The z scale equals the total length.
        Rope.transform.localScale = new Vector3(Rope.transform.localScale.x, Rope.transform.localScale.y, leftLength + rightLength);
        // Shifts the centre by (rightLength - leftLength) / 2 so the rope stays between the
        // blades. Example: left 3, right 0 gives initRopeZ - 1.5.
        Rope.transform.localPosition = new Vector3(0, 0, initRopeZ - leftLength / 2 + rightLength / 2);
        // Moves only the free blade and its tail; the pivot stays at its cached position.
        if (origin == Origin.O1)
        {
            Shurikens[1].transform.localPosition = new Vector3(initOrigin2Pos.x, initOrigin2Pos.y, initOrigin2Pos.z - leftLength);
            Tails[1].transform.localPosition = new Vector3(initOrigin2Pos.x, initOrigin2Pos.y, initOrigin2Pos.z - leftLength);
        }
        else
        {
            Shurikens[0].transform.localPosition = new Vector3(initOrigin1Pos.x, initOrigin1Pos.y, initOrigin1Pos.z + rightLength);
            Tails[0].transform.localPosition = new Vector3(initOrigin1Pos.x, initOrigin1Pos.y, initOrigin1Pos.z + rightLength);
        }
    }

    /// <summary>
    /// 变成BUFF强化状态
    /// </summary>
    public void ChangeToBuff()
    {
        // A second call during a buff is ignored and does not extend the timer.
        if(isInBuff)
            return;
        StartCoroutine(changeToBuff());
    }

    /// <summary>
    /// 变成BUFF强化状态协程
    /// </summary>
    /// <returns>协程</returns>
    private IEnumerator changeToBuff()
    {
        isInBuff = true;
        // While the rope grows, the spin stops and swaps are blocked. The camera rises to 1.2
        // times its height.
        rotationSpeed = 0;
        isStopChangeOrigin = true;
        SingletonObject<MainCamera>.Instance.ChangeHeight(SingletonObject<MainCamera>.Instance.CamereHeight * 1.2f);
        yield return StartCoroutine(ReshapeRope(BuffRopeLength));
        // Re-anchors with the longer reach before spinning resumes.
        SetCutStatue(BuffRopeLength);
        isStopChangeOrigin = false;
        rotationSpeed = MAX_SRK_ROTATE_SPEED;

        float time = 0;
        while (time < BUFF_DURING_TIME)
        {
            time += Time.deltaTime;
            yield return null;
        }
        // Reverses the buff with the same order: stop, restore camera height, shrink, re-anchor,
        // spin.
        isInBuff = false;
        rotationSpeed = 0;
        isStopChangeOrigin = true;
        SingletonObject<MainCamera>.Instance.ChangeHeight(SingletonObject<MainCamera>.Instance.CamereHeight);
        yield return StartCoroutine(ReshapeRope(RopeLength));
        isStopChangeOrigin = false;
        SetCutStatue(RopeLength);
        rotationSpeed = MAX_SRK_ROTATE_SPEED;
    }

    /// <summary>
    /// 结束当前关卡游戏
    /// </summary>
    internal void Die()
    {
        // Stops a running buff, which would otherwise restore the spin and cutting afterwards.
        StopAllCoroutines();
        // isEnd blocks ChangeOrigin, and clearing isStartCut stops the Cut calls in Update.
        isEnd = true;
        isStartCut = false;
        rotationSpeed = 0;
        // Shrinks the rope to zero at 10 units per second instead of the normal 2.
        ReshapeSpeed = BUFF_DURING_TIME;
        StartCoroutine(ReshapeRope(0));
    }

    /// <summary>
    /// 游戏结束
    /// </summary>
    internal void End()
    {
        // Same shutdown as Die, but the rope shrinks at 15 units per second.
        StopAllCoroutines();
        isEnd = true;
        isStartCut = false;
        rotationSpeed = 0;
        ReshapeSpeed = 15f;
        StartCoroutine(ReshapeRope(0));
    }
}
