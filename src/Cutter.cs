/*
 * Moves a grass-cutting object across a square's grid and hands each grass node it reaches to
 * GrassSquare.Cut. SetPath, SetSquare and SetProperty supply the node indices, the grid and the
 * damage and speed stats. Init or InitPos place the object, and Appear or DelayAppear start the
 * coroutines that walk the path. When a node is skipped or lies far away, the walk finds a route
 * with the square's A* search, and it calls GameManger.CutEnd when it finishes. SpeedUp and
 * SpeedUpEnd swap the trailing child for a rainbow effect. SpeedEnd halts all motion and plays a
 * shrink-and-regrow sequence at the start corner.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using jalriNor.Excel;

public class Cutter : MonoBehaviour {
    public static int ShurikenDropHeight = 2;
    /// <summary>
    /// Fixed height used by Init, InitPos and the look target in startCut, so the object stays
    /// level with the grid.
    /// </summary>
    private static float Y = 0.032f;
    /// <summary>
    /// Grid indices in visiting order; Init places the object at Path[0].
    /// </summary>
    public List<int> Path;
    
    private Square square;
    private ItemInfo property;

    public float MoveSpeed = 2f;
    /// <summary>
    /// Set by SetProperty; GrassSquare divides grass hp by this value to get each cut's duration.
    /// </summary>
    public BigNumber Damage = new BigNumber();
    public int Level = 1;
    public int Location = 1;

    /// <summary>
    /// Read by GrassSquare's cut loops: when true they stop moving this object and end the cut at
    /// once.
    /// </summary>
    public bool isDestroy;
    private float appearTime = .5f;
    private float disappearTime = .5f;

    private Grid.CheckType checkType;

    private GameObject trailing;
    private GameObject rainbowPrefab;
    private GameObject rainbow;
    private GameObject particle;

    /// <summary>
    /// Runs on every enable. trailing and rainbowPrefab are set only here, and SpeedUp, SpeedUpEnd,
    /// startCut and endCut all dereference them.
    /// </summary>
    public void OnEnable()
    {
        rainbowPrefab = Resources.Load<GameObject>("Prefab/Shuriken/Rainbow/Rainbow");
        trailing = transform.FindChild("cutter_wei").gameObject;
    }

    /// <summary>
    /// Hides the trailing child and shows the rainbow. The rainbow is created once as a child at
    /// local origin, and later calls reuse it.
    /// </summary>
    private void SpeedUp()
    {
        trailing.SetActive(false);

        if (rainbow == null) {
            rainbow = Instantiate(rainbowPrefab) as GameObject;
            rainbow.transform.parent = transform;
            rainbow.transform.localPosition = Vector3.zero;
        }
        rainbow.SetActive(true);
    }

    /// <summary>
    /// Creates the rainbow here too, so it exists and can be hidden even if SpeedUp never ran.
    /// </summary>
    private void SpeedUpEnd()
    {
        trailing.SetActive(true);

        if (rainbow == null) {
            rainbow = Instantiate(rainbowPrefab) as GameObject;
            rainbow.transform.parent = transform;
            rainbow.transform.localPosition = Vector3.zero;
        }
        rainbow.SetActive(false);

    }

    public void SetPath(List<int> path)
    {
        Path = path;
    }

    public void SetSquare(Square s)
    {
        square = s;
    }

    /// <summary>
    /// Damage is item_dmg in dmg_unit times 2.5; speed is item_speed plus 10. Example: item_speed 3
    /// gives MoveSpeed 13, which moveToNode uses as units per second.
    /// </summary>
    public void SetProperty(ItemInfo prop)
    {
        property = prop;
        Level = property.item_level;
        Damage.SetNumber(prop.item_dmg, prop.dmg_unit);
        Damage.Times(2.5);
        MoveSpeed = property.item_speed + 10;
    }

    /// <summary>
    /// Parses "r,g,b" on a 0–255 scale into a 0–1 Color, so "255,128,0" gives (1, 0.502, 0). Null,
    /// empty, or any string that does not split into exactly three parts gives white; a non-numeric
    /// part makes float.Parse throw.
    /// </summary>
    private Color translateColor(string colorInfo)
    {
        if (!string.IsNullOrEmpty(colorInfo)) {
            string[] rgb = colorInfo.Split(',');
            if (rgb.Length == 3) {
                float r = float.Parse(rgb[0]) / 255f;
                float g = float.Parse(rgb[1]) / 255f;
                float b = float.Parse(rgb[2]) / 255f;

                return new Color(r, g, b);
            }
        }
        return Color.white;
    }

    /// <summary>
    /// After this, Init does nothing until both the path and the square are set again.
    /// </summary>
    public void ClearData()
    {
        square = null;
        Path = null;
    }

    /// <summary>
    /// Requires Path to hold at least one index; the object lands on the node of Path[0] at height
    /// Y.
    /// </summary>
    public void Init()
    {
        if (Path != null && square != null) {
            int start = Path[0];

            Vector3 position = square.GetNode(start).pos;
            position.y = Y;

            transform.position = position;
        }
    }     

    /// <summary>
    /// Visits Path in order. An index with no node or no grass is skipped and sets isNeedMoveTo, so
    /// the next grass node is reached by an A* route from the current node. With no skip, the
    /// object still routes if the node is more than 2 units away. It then faces the node and waits
    /// for GrassSquare.Cut to finish. CutEnd runs even when Path is null.
    /// </summary>
    IEnumerator cutWithPath()
    {
        if (Path != null) {
            bool isNeedMoveTo = false;
            for (int i = 0; i < Path.Count; i++) {
                int p = Path[i];
                
                Grid.NodeItem node = square.GetNode(p);
                
                if (node == null || node.Grass == null) {
                    isNeedMoveTo = true;
                    continue;
                }

                if (isNeedMoveTo) {
                    Grid.NodeItem start = square.GetNode(transform.position);
                    List<Grid.NodeItem> nodes = square.aStar.FindPath(start, node);

                    yield return StartCoroutine(moveWithPath(nodes));
                    isNeedMoveTo = false;
                }
                

                if (node != null && node.Grass != null) {
                    // Squared XZ distance against 4, i.e. 2 units. A node 3 units away (9 > 4) is
                    // routed to; a node 1 unit away goes straight to Cut, which slides the object
                    // onto it.
                    if (new Vector2(node.pos.x - transform.position.x, node.pos.z - transform.position.z).sqrMagnitude > 4) {
                        Grid.NodeItem start = square.GetNode(transform.position);
                        List<Grid.NodeItem> nodes = square.aStar.FindPath(start, node);

                        yield return StartCoroutine(moveWithPath(nodes));
                    }

                    // Checked again because the move above can take many frames.
                    if (node != null && node.Grass != null) {
                        gameObject.transform.LookAt(new Vector3(node.pos.x, gameObject.transform.position.y, node.pos.z));
                        GrassSquare gSquare = node.Grass.GetComponent<GrassSquare>();
                        yield return StartCoroutine(gSquare.Cut(this, node));
                    }else {
                        isNeedMoveTo = true;
                    }
                }
                else {
                    isNeedMoveTo = true;
                }

            }
        }

        SingletonObj<GameManger>.Instance.CutEnd();
    }


    /// <summary>
    /// Snaps to the current node, then repeatedly picks a random neighbour direction and cuts it if
    /// it has grass. The integer Random.Range(1, 9) yields CheckType values 1 to 8. The first pick
    /// with no node or no grass ends the loop and calls CutEnd.
    /// </summary>
    IEnumerator cutWithoutPath()
    {
        Grid.NodeItem node = square.GetNode(transform.position);

        yield return StartCoroutine(moveToNode(node));

        while (true) {
            Grid.NodeItem n = square.GetNearbyNode(node, (Grid.CheckType)(Random.Range(1, 9)));

            if (n != null && n.Grass != null) {
                // When the neighbour is the current node, no movement is needed before cutting.
                if (node != n) {
                    List<Grid.NodeItem> nodes = square.aStar.FindPath(node, n);
                    yield return StartCoroutine(moveWithPath(nodes));
                }

                if (n != null && n.Grass != null) {
                    GrassSquare gSquare = n.Grass.GetComponent<GrassSquare>();
                    yield return StartCoroutine(gSquare.Cut(this, n));
                }

                node = n;
            }
            else {
                break;
            }
        }

        SingletonObj<GameManger>.Instance.CutEnd();
    }

    /// <summary>
    /// When the last entry equals the third-from-last, the last two are dropped, removing a
    /// back-and-forth step. Example: [A,B,C,B] becomes [A,B], and only B is visited. Indices are
    /// walked from last down to 1, so entry 0 is never moved to. A null list or a list of one node
    /// causes no movement.
    /// </summary>
    IEnumerator moveWithPath(List<Grid.NodeItem> nodes)
    {
        if (nodes != null) {
            if (nodes.Count >= 3 && nodes[nodes.Count - 1] == nodes[nodes.Count - 3]) {
                nodes.RemoveAt(nodes.Count - 1);
                nodes.RemoveAt(nodes.Count - 1);
            }
        }
        if (nodes != null && nodes.Count > 1) {
            for (int i = nodes.Count - 1; i > 0; i--) {
                Grid.NodeItem n = nodes[i];
                yield return StartCoroutine(moveToNode(n));
            }
        }
    }

    /// <summary>
    /// Duration is the XZ distance divided by MoveSpeed, so 4 units at speed 12 takes 0.333 s.
    /// Height is kept from the start. At zero distance the loop is skipped, and the final
    /// assignment lands the object exactly on the node.
    /// </summary>
    IEnumerator moveToNode(Grid.NodeItem node)
    {
        GameObject sGo = gameObject;
        float x = sGo.transform.position.x;
        float y = sGo.transform.position.y;
        float z = sGo.transform.position.z;

        gameObject.transform.LookAt(new Vector3(node.pos.x, y, node.pos.z));

        float totalTime = new Vector2(node.pos.x - x, node.pos.z - z).magnitude / MoveSpeed;
        Vector3 postion = node.pos;
        float time = 0;
        while (time < totalTime) {
            time += Time.deltaTime;
            sGo.transform.position = new Vector3(Mathf.Lerp(x, postion.x, time / totalTime), y, Mathf.Lerp(z, postion.z, time / totalTime));

            yield return null;
        }

        sGo.transform.position = new Vector3(postion.x, y, postion.z);
    }


    /// <summary>
    /// Starts only while SquareManger reports cutting in progress; otherwise it does nothing.
    /// </summary>
    public void DelayAppear()
    {
        if (SingletonObj<SquareManger>.Instance.isInCutting) {
            StartCoroutine(startCut());
        }
        else {

        }
    }

    /// <summary>
    /// Turns toward the left-up node over appearTime, then slides there over another appearTime
    /// with the trailing hidden, then starts cutWithPath. The end rotation is captured by calling
    /// LookAt and reading the result, and the rotation is then lerped from the saved start.
    /// </summary>
    IEnumerator startCut()
    {
        float time = 0;
        Grid.NodeItem leftup = square.GetLeftUpNode();


        Quaternion startq = transform.rotation;
        transform.LookAt(new Vector3(leftup.pos.x, Y, leftup.pos.z));
        Quaternion endq = transform.rotation;

        trailing.SetActive(false);
        while (time <= appearTime) {
            time += Time.deltaTime;
            transform.rotation = Quaternion.Lerp(startq, endq, time / appearTime);
            
            yield return null;
        }

        time = 0;
        Vector3 startp = transform.position;
        Vector3 endp = leftup.pos;

        while (time <= appearTime) {
            time += Time.deltaTime;
            transform.position = Vector3.Lerp(startp, endp, time / appearTime);

            yield return null;
        }

        StartCoroutine(cutWithPath());
    }

    /// <summary>
    /// Stopping this object's coroutines ends any walk here, so CutEnd is not called for it. Loops
    /// that GrassSquare started on its own component keep running.
    /// </summary>
    public void SpeedEnd()
    {
        StopAllCoroutines();
        StartCoroutine(endCut());
    }

    /// <summary>
    /// Waits a frame, resets scale and hides the rainbow. It then shrinks 1→0 with easeInBack over
    /// disappearTime, jumps to InitPos, bounces back to scale 1 over appearTime, and shows the
    /// trailing.
    /// </summary>
    IEnumerator endCut()
    {
        yield return null;

        transform.localScale = Vector3.one;
        if (rainbow != null) {
            rainbow.SetActive(false);
        }
        
        float time = 0;
        float n = 1;

        while (time <= disappearTime) {
            time += Time.deltaTime;
            n = BezierCurve.easeInBack(1, 0, time / disappearTime);
            transform.localScale = new Vector3(n, n, n);

            yield return null;
        }

        InitPos();

        time = 0;

        // Starts from whatever scale the last shrink frame left, not exactly 0.
        float scaleStart = transform.localScale.x;
        float scaleEnd = 1;
        float scaleCurrent = 0;

        while (time <= appearTime) {
            time += Time.deltaTime;
            scaleCurrent = BezierCurve.easeOutBounce(scaleStart, scaleEnd, time / appearTime);
            transform.localScale = Vector3.one * scaleCurrent;

            yield return null;
        }

        trailing.SetActive(true);
    }

    /// <summary>
    /// One unit left in x of the square's left-up node, at height Y, turned to yaw -180.
    /// </summary>
    public void InitPos()
    {
        Grid.NodeItem n = square.GetLeftUpNode();
        transform.position = new Vector3(n.pos.x - 1, Y, n.pos.z);
        transform.localEulerAngles = new Vector3(0, -180, 0);
    }

    /// <summary>
    /// Chooses the effect from the game clock's speed-up state before enabling the object and
    /// starting the delayed walk.
    /// </summary>
    public void Appear()
    {
        if (SingletonObj<GameClock>.Instance.IsSpeedUp)
            SpeedUp();
        else
            SpeedUpEnd();

        gameObject.SetActive(true);
        trailing.SetActive(false);
        StartCoroutine(appear());
    }

    /// <summary>
    /// Waits one frame before walking the current Path.
    /// </summary>
    IEnumerator appear()
    {
        yield return null;
        yield return StartCoroutine(cutWithPath());
    }

    /// <summary>
    /// Stops all motion, then builds a new path from the current node. On the square's left-down
    /// node it takes the upward path, otherwise the downward one, both for the current side, and it
    /// binds the current square. Nothing here moves, hides or restarts the object.
    /// </summary>
    public void Disappear()
    {
        StopAllCoroutines();

        Grid.NodeItem currentNode = SingletonObj<SquareManger>.Instance.CurrentSquare.GetNode(transform.position);
        Grid.NodeItem start = SingletonObj<SquareManger>.Instance.CurrentSquare.GetLeftDownNode();
        if (currentNode == start) {
            SetPath(ShurikenPath.GetOnePathUp(SingletonObj<SquareManger>.Instance.CurrentSide, currentNode.x, currentNode.y));
        }
        else {
            SetPath(ShurikenPath.GetOnePathDown(SingletonObj<SquareManger>.Instance.CurrentSide, currentNode.x, currentNode.y));
        }
        SetSquare(SingletonObj<SquareManger>.Instance.CurrentSquare);

    }
}
