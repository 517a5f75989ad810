/*
 * Models one cell of the square grid: its normalized type, its grid coordinates, its world
 * position and the scene object it spawns (grass, a pooled stone or a crystal box). A blade hit
 * enters through Cut. Cut first collects any attached Crystal. It then damages the grass square or
 * crystal box, shows a pooled HP bar when a hit leaves more than 75 points, and passes later hits
 * to that bar. When the HP reaches zero, Cut calls CutDown, which marks the cell cleared and,
 * for grass, counts progress and plays a sound. Reset readies the cell for another round, and
 * Clear hands its objects back to the pools.
 */
using UnityEngine;


public class GrassNode
{
    /// <summary>
    /// The values are single bits, so a raw type can combine flags; the constructor tests the Fence
    /// bit with a mask.
    /// </summary>
    public enum NodeType { Empty = 0x00, Grass = 0x100, CameraTag = 0x200, Stone = 0x400, Crystal = 0x800, Fence = 0x1000 };

    /// <summary>
    /// True means Cut ignores the node; stones start true, so they can never be damaged or counted.
    /// </summary>
    public bool IsCutDown;
    public NodeType NType;
    public Vector3 pos;

    public Vector2 RealPos;

    public int x;
    public int y;

    GameObject Stone;

    GameObject CrystalB;
    GameObject Crystal;
    public GameObject Grass;



    ManualGrassSquare grassSquare;
    CrystalBox crystalBox;
    public GrassHP HPBar;

    float perturbation = 0.05f;


    public GrassNode(AbnormityGrid grid, GameObject grassRoot, NodeType type, Vector3 pos, int x, int y, int grassLv)
    {
        NType = type;
        // Any value that is not exactly one of these four types is reduced: with the Fence bit set
        // it becomes Fence (for example 0x1100), otherwise Empty.
        if (NType != NodeType.Grass && NType != NodeType.CameraTag && NType != NodeType.Crystal && NType != NodeType.Stone)
        {
            if ((NType & NodeType.Fence) != 0)
            {
                NType = NodeType.Fence;
            }
            else
            {
                NType = NodeType.Empty;
            }

        }
        this.pos = pos;
        this.x = x;
        this.y = y;
        // XZ point shifted along z by the same OFFSET that is used to place the spawned objects;
        // CalculateSqrLength2 measures from it.
        RealPos = new Vector2( pos.x,  pos.z + ManualGameManger.OFFSET);
        // The raw type is passed, not NType, so a combined or fence value matches no case and
        // spawns nothing.
        initObject(type, grassRoot, grassLv);
    }


    void initObject(NodeType type, GameObject root, int grassLv)//点
    {
        switch (type)
        {
            case NodeType.Grass:
            case NodeType.CameraTag:
                
                Grass = SingletonObj<GrassManger>.Instance.GrassCreator.CreateMiniGameGrass(grassLv);
                Grass.transform.parent = root.transform;
                // Placed 0.51 above the node and shifted by OFFSET on z; Reset runs at once so the
                // square starts uncut.
                Grass.transform.position = pos + new Vector3(0, 0.51f, ManualGameManger.OFFSET);
                Grass.transform.localEulerAngles = Vector3.zero;
                grassSquare = Grass.GetComponent<ManualGrassSquare>();
                grassSquare.Reset();
                IsCutDown = false;
                break;
            case NodeType.Stone:
                // Taken from StonePool without a parent; Clear returns it to that pool.
                Stone = SingletonObj<PoolManger>.Instance.StonePool.Get();
                Stone.transform.position = pos + new Vector3(0, 0, ManualGameManger.OFFSET);
                IsCutDown = true;
                break;
            case NodeType.Crystal:
                // The box prefab is loaded and instantiated for each node and turned 180 degrees
                // about Y; Clear destroys it rather than pooling it.
                GameObject c = Resources.Load("Prefab/Stone/Stone_Box") as GameObject;
                CrystalB = GameObject.Instantiate(c) as GameObject;
                CrystalB.transform.position = pos + new Vector3(0, 0.55f, ManualGameManger.OFFSET);
                CrystalB.transform.localEulerAngles = new Vector3(0, 180, 0);
                crystalBox = CrystalB.AddComponent<CrystalBox>();
                IsCutDown = false;
                break;


        }
    }

    /// <summary>
    /// The attached object is consumed by the next Cut whatever the node's state.
    /// </summary>
    public void SetCrystal(GameObject c)
    {
        this.Crystal = c;
    }

    /// <summary>
    /// 判断当前点是否有地
    /// </summary>
    public bool CheckLand()
    {
        // Stone, Fence and Empty cells count as having no land.
        return NType == NodeType.CameraTag || NType == NodeType.Crystal || NType == NodeType.Grass;
    }

    /// <summary>
    /// Only HPBar is nulled here; the other references keep pointing at recycled or destroyed
    /// objects.
    /// </summary>
    public void Clear()
    {
   
        if (Grass != null)
        {
            SingletonObj<PoolManger>.Instance.GrassPool.Recycle(Grass);
        }
        if (Stone != null)
        {
            SingletonObj<PoolManger>.Instance.StonePool.Recycle(Stone);
        }
        if (CrystalB != null)
        {
            GameObject.Destroy(CrystalB);
        }
        if (Crystal != null)
        {
            GameObject.Destroy(Crystal);
        }
        if (HPBar != null)
        {
            HPBar.Recycle();
            HPBar = null;
        }
    }

    /// <summary>
    /// 被刀片砍，根据类型执行不同的操作
    /// </summary>
    public void Cut(ManualShuriken shuriken)
    {
        // Runs before the IsCutDown check, so a crystal is collected even on a cleared or stone
        // node.
        if (Crystal != null)
        {
            Crystal.GetComponent<Crystal>().Cut();
            Crystal = null;
        }

        if (IsCutDown)
        {
            return;
        }

        if (NType == NodeType.Crystal)
        {
            if (CrystalB == null)
            {
                return;
            }
            if (crystalBox != null)
            {
                int hp = crystalBox.Cut();
                // The bar is created only when a hit leaves more than 75 points: a hit leaving 80
                // shows a bar set to 80, one leaving 60 shows none.
                if (HPBar == null)
                {
                    if(hp > 75)
                    {
                        GameObject g = SingletonObj<PoolManger>.Instance.GrassHpPool.Get();
                        g.transform.position = CrystalB.transform.position + new Vector3(0, 1, 0);
                        HPBar = g.GetComponent<GrassHP>();
                        HPBar.SetNode(this);
                        HPBar.SetHP(hp);               
                        HPBar.Show();
                    }
                }
                else
                {
                    HPBar.Cut(hp);                    
                }
                if (hp <= 0)
                {
                    // The reference is dropped before CutDown so a later Clear won't recycle this
                    // bar.
                    HPBar = null;
                    CutDown();
                }
            }
        }
        else
        {
            if (Grass == null)
            {
                return;
            }
            if (grassSquare != null)
            {
                int hp = grassSquare.Cut(shuriken);
                if (HPBar == null)
                {
                   
                    if (hp > 75)
                    {
                        GameObject g = SingletonObj<PoolManger>.Instance.GrassHpPool.Get();
                        g.transform.position = Grass.transform.position + new Vector3(0, 1, 0);
                        HPBar = g.GetComponent<GrassHP>();
                        HPBar.SetNode(this);
                        HPBar.SetHP(hp);
                        HPBar.Show();
                    }
                }
                else
                {
                    HPBar.Cut(hp);
                }
                if (hp <= 0)
                {
                    HPBar = null;
                    CutDown();
                }
            }
        }

    }

    /// <summary>
    /// Drops the bar reference without recycling it; the bar received this node through SetNode.
    /// </summary>
    public void DeleteBar()
    {
        HPBar = null;

    }

    /// <summary>
    /// 求距离的平方
    /// </summary>
    public float CalculateSqrLength(Vector2 o)
    {
        // Nodes without grass return MaxValue so nearest-node comparisons never pick them.
        // Example: grass at x 4, z 6 measured from (1,2) gives 9+16=25.
        if(Grass == null)
        {
            return float.MaxValue;
        }
        return new Vector2(Grass.transform.position.x - o.x , Grass.transform.position.z - o.y).sqrMagnitude;
    }

    public float CalculateSqrLengthBox(Vector2 o)
    {
        if (CrystalB == null)
        {
            return float.MaxValue;
        }        
        return new Vector2(CrystalB.transform.position.x - o.x, CrystalB.transform.position.z - o.y).sqrMagnitude;
    }

    /// <summary>
    /// Uses the fixed RealPos, so it works for every node type, including those with no spawned
    /// object.
    /// </summary>
    public float CalculateSqrLength2(Vector2 o)
    {
        return new Vector2(RealPos.x - o.x, RealPos.y - o.y).sqrMagnitude;
    }

    /// <summary>
    /// 执行砍后的点的动态效果，并标识把当前草以砍掉
    /// </summary>
    internal void CutDown()
    {
        // The flag is set once, but the effects below run again on every call.
        if (!IsCutDown)
        {
            IsCutDown = true;
        }
        // Crystal boxes hand this node to the box and skip the grid count and sound.
        if (NType == NodeType.Crystal)
        {
            if(crystalBox != null)
            {
                crystalBox.CutDown(this);
            }
        }
        else
        {
            if (grassSquare != null)
            {
                grassSquare.CutDown();
               
            }
            if (SingletonObj<SquareManger>.Instance.CurrentAbnormitySquare != null)
            {
                // Counts one cleared cell on the current square's grid, when one exists.
                SingletonObj<SquareManger>.Instance.CurrentAbnormitySquare.Grid.CutOne();
            }

            SingletonObj<SoundManager>.Instance.PlayingSound("rotate2");

            
      
        }

    }

    internal void Reset()
    {
        // Only cleared grass nodes are restored; stones keep IsCutDown true because their type is
        // excluded.
        if (NType == NodeType.Grass || NType == NodeType.CameraTag)
        {
            if (IsCutDown)
            {
                IsCutDown = false;
                if (grassSquare != null)
                {
                    grassSquare.Reset();
                }
            }
        }

        if (NType == NodeType.Crystal && IsCutDown)
        {
            IsCutDown = false;
            if (crystalBox != null)
            {
                crystalBox.Reset();
            }
        }
        // The attached crystal is destroyed on every reset.
        if (Crystal != null)
        {
            
            GameObject.Destroy(Crystal);
        }
    }
}
