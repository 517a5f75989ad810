/*
 * Drives one square level as a MonoBehaviour. Init builds the Grid and AStar for the given side
 * length and binds a FairyGUI text showing the blade count, so it must run before SetGrasses or
 * any node lookup. InitShuriken gives each blade a path, with the highest level first. Show raises
 * the grass 0.8 units over appearTime, brings the blades in one by one and then enables cutting.
 * Disappear sinks the square over disappearTime, destroys the grass root and starts the next cut.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using yX;
using FairyGUI;

public class Square : MonoBehaviour
{

    [HideInInspector]
    public AStar aStar;
    [HideInInspector]
    public Grid grid;


    [HideInInspector]
    public GameObject GrassRoot;
    [HideInInspector]
    public List<GameObject> Grasses;
    [HideInInspector]
    public List<GameObject> Shurikens;

    [HideInInspector]
    public GTextField SquareText;

    public int Side;

    /// <summary>
    /// Seconds.
    /// </summary>
    float appearTime = 1.0f;
  
    float disappearTime = 0.5f;

    public Square()
    {

    }


    public void Init(int side)
    {
        this.Side = side;

        // Each call replaces any earlier grid and path finder.
        grid = new Grid(side);
        aStar = new AStar(grid);

        Transform textTransform = transform.FindChild("SquareText");
        GameObject go = textTransform != null ? textTransform.gameObject : null;

        if(go != null)
        {
            // Reads the panel's child n0 as a text field.
            SquareText = go.GetComponent<UIPanel>().ui.GetChild("n0").asTextField;
            // Shows the blade count over the maximum; with three blades the text begins "3/".
            SetSquareKnifeCount(SingletonObj<ShurikenManger>.Instance.Shurikens.Count + "/" + ShurikenManger.MaxShurikenCut);
        }


    }

    public void SetSquareKnifeCount(string text)
    {
        if (SquareText != null)
        {
            SquareText.text = text;
        }
    }

    /// <summary>
    /// 会清除上一个格子的数据
    /// </summary>
    public void SetGrasses(List<GameObject> grasses, GameObject grassRoot)
    {

        this.Grasses = grasses;

        // The old root is destroyed only after the grid has the new list.
        grid.setGrasses(grasses);

        if (GrassRoot != null)
        {
            GameObject.Destroy(GrassRoot);
        }

        GrassRoot = grassRoot;
    }

    /// <summary>
    /// Re-sends the stored list; Grasses must already have been set.
    /// </summary>
    public void SetGrasses()
    {
        grid.setGrasses(Grasses);
    }

    public void InitShuriken()
    {
        // Shares the manager's list, not a copy.
        this.Shurikens = SingletonObj<ShurikenManger>.Instance.Shurikens;
        if (this.Shurikens == null || this.Shurikens.Count == 0)
        {
            return;
        }


        List<Shuriken> p = new List<Shuriken>();

        for (int i = 0; i < Shurikens.Count; i++)
        {
            p.Add(Shurikens[i].GetComponent<Shuriken>());
        }

        // Sorts by level, highest first; levels 1, 3, 2 become 3, 2, 1, so the first path goes to
        // the highest level.
        p.Sort((Shuriken a, Shuriken b) =>
        {
            //大的在前
            return b.Level - a.Level;
        });

        List<List<int>> paths = ShurikenPath.GetPath(p.Count);

        for (int i = 0; i < p.Count; i++)
        {
            p[i].SetPath(paths[i]);
            p[i].SetSquare(this);
            // Path and square are set before Init.
            p[i].Init();

        }


    }

    public Grid.NodeItem GetNearbyNode(Grid.NodeItem node, Grid.CheckType type)
    {
        return grid.GetNearbyNode( node, type);
    }

    public Grid.NodeItem GetNode(int num)
    {
        return grid.GetNode(num);
    }


    public Grid.NodeItem GetLeftDownNode()
    {
        // With side 5 this asks for node 5*4+1 = 21.
        return grid.GetNode(Side * (Side - 1) + 1);
    }

    public Grid.NodeItem GetLeftUpNode()
    {
        return grid.GetNode(1);
    }



    public Grid.NodeItem GetNode(Vector3 pos)
    {
        return grid.getItem(pos);
    }

    public void Show()
    {
        StartCoroutine(ShowSquare());
    }

    private IEnumerator ShowSquare()
    {
        SetGrassVisable();
  
        float x = 0;
        float y = 0;
        float z = 0;
        // The grass starts 0.8 below its resting height and is rotated 270 degrees on X before the
        // first frame.
        SetGrassPosition(new Vector3(x, y - 0.8f, z));
        InitGrassRotation();
        yield return null;
        
        float time = appearTime;
        while (time > 0)
        {
            time -= Time.deltaTime;
            // time/appearTime falls from 1 to 0, so the height climbs from y-0.8 to y; halfway
            // through it is -0.4. Lerp clamps t, so an overshoot below 0 still ends at y.
            SetGrassPosition(new Vector3(x, Mathf.Lerp(y, y - 0.8f, time / appearTime), z));
            SetRhizomePosition(new Vector3(x, Mathf.Lerp(y, y - 0.8f, time / appearTime), z));
            yield return null;
        }
        SetRhizomePosition(new Vector3(x, y, z));
        if (Shurikens != null)
        {
            for (int i = 0; i < Shurikens.Count; i++)
            {
                Shurikens[i].GetComponent<Shuriken>().Appear();
                // Blades appear 0.1 s apart in list order, not in sorted order.
                yield return new WaitForSeconds(0.1f);
            }
        }
        if (SingletonObj<GameClock>.Instance.IsSpeedUp)
        {
            SingletonObj<ShurikenManger>.Instance.SpeedCutter.Appear();
        }
        // Cutting is enabled only after every blade has appeared.
        SingletonObj<SquareManger>.Instance.isInCutting = true;
    }

    public bool CheckGrasses()
    {
        return grid.CheckGrass();
    }

    public void DisappearImmediately()
    {
        // Stops a running Show or Disappear before the objects it touches are destroyed.
        StopAllCoroutines();
        Destroy(GrassRoot);
        Destroy(gameObject);
    }

    public void Disappear(bool destroyAll)
    {
        StartCoroutine(DisappearSquare(destroyAll));
    }

    private IEnumerator DisappearSquare(bool destroyAll)
    {
        float x = 0;
        float y = 0;
        float z = 0;
        SetRhizomePosition(new Vector3(x, y, z));
        yield return null;
        float time = 0;
        while (time < disappearTime)
        {
            time += Time.deltaTime;
            // t climbs from 0 past 1, lowering by at most 0.04 since Lerp clamps.
            SetRhizomePosition(new Vector3(x, Mathf.Lerp(y, y - 0.04f, time / disappearTime), z));
            yield return null;
        }
        Destroy(GrassRoot);
        // The root goes first; the square object survives unless destroyAll is set.
        SingletonObj<GameManger>.Instance.StartCut();
        if (destroyAll)
        {
            Destroy(gameObject);
        }
    }

    private void SetRhizomePosition(Vector3 p)
    {
        for (int i = 0; i < Grasses.Count; i++)
        {
        }
    }

    private void SetGrassPosition(Vector3 p)
    {
        for (int i = 0; i < Grasses.Count; i++)
        {
            // Moves the inner Grass transform of each square in local space, so every square gets
            // the same offset.
            Grasses[i].GetComponent<GrassSquare>().Grass.transform.localPosition = p;
        }
    }

    private void InitGrassRotation()
    {
        for (int i = 0; i < Grasses.Count; i++)
        {
            Grasses[i].GetComponent<GrassSquare>().Grass.transform.localRotation = Quaternion.Euler(270.0f, 0, 0);
        }
    }

    private void SetGrassVisable()
    {
        for (int i = 0; i < Grasses.Count; i++)
        {
            Grasses[i].GetComponent<GrassSquare>().Grass.gameObject.SetActiveRecursively(true);
        }
    }

    /// <summary>
    /// 设置草的生命值
    /// </summary>
    public void SetGrassHealth()
    {
        // All squares share the manager's current grass data.
        jalriNor.Excel.Grass grassData = SingletonObj<GrassManger>.Instance.CurrentGrass;
        for (int i = 0; i < Grasses.Count; i++)
        {
            Grasses[i].GetComponent<GrassSquare>().SetGrassData(grassData);
        }
    }
}
