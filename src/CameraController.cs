/*
 * Places the camera for the current board size and passes mode changes on to the CameraPos rig.
 * Each size type maps to one saved V preset, and SetPos picks that preset, lengthens its distance
 * on narrow screens and sets the local pose. The Set6 to Set12 context-menu commands store the
 * current pose in the matching preset. ChangeSize switches type, repositions the camera and tells
 * the Main view to change its background, while the other public actions only delegate to CPos.
 */
using UnityEngine;

public class CameraController : SingletonObject<CameraController> 
{
    public CameraPos CPos;
    /// <summary>
    /// Saved camera preset: Pos and Rotation are local values, Root is the world position of the
    /// Root object, and Distance is the world distance from Root to the camera when the preset was
    /// stored.
    /// </summary>
    [System.Serializable]
    public class V
    {
        public Vector3 Pos;
        public Vector3 Rotation;
        public float Distance;
        public Vector3 Root;
    }
    public enum CameraType
    {
        S6,
        S7,
        S8,
        S9,
        S10,
        S11,
        S12,

    }
    public GameObject Root;
    public GameObject BackgroundCamera;
    [HideInInspector]
    int[] MinRatios = new int[]{54,60,64,69,74,78,83,};
    [HideInInspector]
    float[] Ratios = new float[]{0.305715f,
                        0.3464f,
                        0.3749216f,
                        0.4123686f,
                        0.4521324f,
                        0.4858705f,
                        0.5308352f,};

    /// <summary>
    /// Starts at a value that matches no enum member, so the first SetPos falls back to Square6 and
    /// the first ChangeSize call with any declared type never hits the early return.
    /// </summary>
    [HideInInspector]
    CameraType Type = (CameraType)10086;

    public V Square6;
    public V Square7;
    public V Square8;
    public V Square9;
    public V Square10;
    public V Square11;
    public V Square12;

    public void SetPos()
    {
        V v = Square6;
        switch (Type)
        {
            case CameraType.S6:
                v = Square6;
                break;
            case CameraType.S7:
                v = Square7;
                break;
            case CameraType.S8:
                v = Square8;
                break;
            case CameraType.S9:
                v = Square9;
                break;
            case CameraType.S10:
                v = Square10;
                break;
            case CameraType.S11:
                v = Square11;
                break;
            case CameraType.S12:
                v = Square12;
                break;
        }
        // Distance grows on screens narrower than a 0.6 width-to-height ratio and otherwise stays
        // at the preset: at 1080x2160 the ratio is 0.5, so a preset Distance of 20 becomes 0.6 /
        // 0.5 × 20 = 24, while at 1080x1620 it would be 18 and the check below raises it back to
        // 20.
        float distance = 0.6f / ((float)Screen.width/Screen.height)*v.Distance;
        if (distance<v.Distance)
        {
            distance = v.Distance;
        }
        // Steps back from Root along the direction toward the saved Pos, so the camera ends up
        // exactly distance away from Root and keeps the saved viewing direction.
        transform.localPosition = v.Root - (v.Root - v.Pos).normalized*distance;
        transform.localEulerAngles = v.Rotation;
    }


    public void ChangeToMiniGame()
    {
        CPos.ChangeToMini();
    }
    /// <summary>
    /// After CPos resets its mini-game state, SetPos applies the preset for the current Type again,
    /// since ChangeToMiniGame never calls SetPos.
    /// </summary>
    public void ChangeToNormal()
    {
        CPos.ChangeToNormal();
        SetPos();
    }
    public void LevelClearAction()
    {
        CPos.AllClearAction();
    }
    public void ToNextAction()
    {
        CPos.ToNextAction();
    }
    public void ReviveAction(Vector2 p)
    {
        CPos.ReviveAction(p);
    }
    public void ReviveOutTimeAction()
    {
        CPos.ReviveOutTimeAction();
    }
    void Start()
    {
        SetPos();
    }
    public void ChangeSize(CameraType type)
    {
        
      
        // Returning early on an unchanged type skips repositioning and avoids asking Main to load
        // the background again.
        if (type==Type)
        {
            return;
        }
        Type = type;
        SetPos();
        UIManger.Instance.UI<Main>().ChangeBackgroud(type);
    }

    [ContextMenu("CalcuateRatio")]
    public void CalcuateRatio()
    {
        for (int i = 0; i < MinRatios.Length; i++)
        {
            
        }
    }

    /// <summary>
    /// Editor helper that stores the current pose in Square6, and Set7 to Set12 do the same for
    /// their presets; Pos and Rotation are local values, while Root and Distance use world
    /// positions.
    /// </summary>
    [ContextMenu("Set6")]
    public void Set6()
    {
        Square6.Pos = transform.localPosition;
        Square6.Rotation = transform.localEulerAngles;
        Square6.Root = Root.transform.position;
        Square6.Distance = (Root.transform.position - transform.position).magnitude;
    }
    [ContextMenu("Set7")]
    public void Set7()
    {
        Square7.Pos = transform.localPosition;
        Square7.Rotation = transform.localEulerAngles;
        Square7.Root = Root.transform.position;
        Square7.Distance = (Root.transform.position - transform.position).magnitude;
    }
    [ContextMenu("Set8")]
    public void Set8()
    {
        Square8.Pos = transform.localPosition;
        Square8.Rotation = transform.localEulerAngles;
        Square8.Root = Root.transform.position;
        Square8.Distance = (Root.transform.position - transform.position).magnitude;
    }

    [ContextMenu("Set9")]
    public void Set9()
    {
        Square9.Pos = transform.localPosition;
        Square9.Rotation = transform.localEulerAngles;
        Square9.Root = Root.transform.position;
        Square9.Distance = (Root.transform.position - transform.position).magnitude;
    }
    [ContextMenu("Set10")]
    public void Set10()
    {
        Square10.Pos = transform.localPosition;
        Square10.Rotation = transform.localEulerAngles;
        Square10.Root = Root.transform.position;
        Square10.Distance = (Root.transform.position - transform.position).magnitude;
    }
    [ContextMenu("Set11")]
    public void Set11()
    {
        Square11.Pos = transform.localPosition;
        Square11.Rotation = transform.localEulerAngles;
        Square11.Root = Root.transform.position;
        Square11.Distance = (Root.transform.position - transform.position).magnitude;
    }
    [ContextMenu("Set12")]
    public void Set12()
    {
        Square12.Pos = transform.localPosition;
        Square12.Rotation = transform.localEulerAngles;
        Square12.Root = Root.transform.position;
        Square12.Distance = (Root.transform.position - transform.position).magnitude;
    }
}
