/*
 * Builds and tears down the square playing field whose side length comes from the player's level,
 * or from DebugSide when lDebug is set. Init sets up the creators and reads the side, and loads
 * level layouts from a JSON resource one frame later. CreateSquare builds a Square only when none
 * exists, wiring the speed cutter to it, and always adds fresh grass. The Disappear methods
 * re-read the side and drop CurrentSquare when it changed, so the next CreateSquare builds one of
 * the new size. Irregular squares are built from the loaded level layouts and released separately.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using jalriNor.Excel;
using System;

/// <summary>
/// 方阵管理器
/// </summary>
public class SquareManger : MangerBase<SquareManger>
{
    public enum RelativeLocation : int
    {
        left = 0, 
        right = 1,
        middle = 2,
        up = 3, 
        down = 4,
    }

    /// <summary>
    /// Default side length; DebugSide and CurrentSide start from this value.
    /// </summary>
    public static int  SIDE = 9;

    public bool lDebug = false;

    public int  DebugSide = SIDE;
    public int  CurrentSide = SIDE;

    public SquareCreator SCreator;
    public AbnormitySquareCreator ASCreator;
    public Square CurrentSquare;
    public AbnormitySquare CurrentAbnormitySquare;

    public bool isInCutting = false;

    public List<LevelData> Levels;

    public override void Init()
    {
        SCreator = new SquareCreator();
        CurrentSide = GetCurrentLvSide();
        ASCreator = new AbnormitySquareCreator();

        if (UnityEngine.Application.isPlaying)
        {
            StartCoroutine(LoadLevel());
        }
        
    }

    /// <summary>
    /// Waits one frame before reading the resource; until then Levels is null and
    /// CreateAbnormitySquare does nothing.
    /// </summary>
    System.Collections.IEnumerator LoadLevel()
    {
        yield return null;
        ////加载关卡数据
        string data = Resources.Load<TextAsset>(@"Level/levels").text;
        Levels = LevelDataLoad.LoadFromJson(data);
    }

    public void Next()
    {
        CreateSquare();
        CurrentSquare.Show();
    }

    public void ChangeSquare()
    {
        StartCoroutine(changeSquare());
    }

    /// <summary>
    /// The 0.75-second wait lets the curtain cover the screen before the field is removed. The
    /// camera type is the side minus 6, so side 9 selects type 3.
    /// </summary>
    IEnumerator changeSquare()
    {
        UIManger.Instance.ShowCurtain();
        yield return new WaitForSeconds(0.75f);
        DisappearImmediately();
       
        yield return null;
        UIManger.Instance.UI<Main>().ChangeBackgroud((CameraController.CameraType)((lDebug ? DebugSide : CurrentSide) - 6));
        GameManger.Instance.StartCut();
    }

    /// <summary>
    /// Resets isInCutting and removes shurikens and the current square at once; CurrentSquare is
    /// kept for reuse unless the level's side changed.
    /// </summary>
    public void DisappearImmediately()
    {
        int side = GetCurrentLvSide();
        isInCutting = false;
        ShurikenManger.Instance.DisappearAllImmediately();
        if (CurrentSquare != null)
        {
            CurrentSquare.DisappearImmediately();
        }

        if (side != CurrentSide)
        {
            CurrentSquare = null;
            CurrentSide = side;
        }
    }

    public void Disappear()
    {
        ////级别提升的下一个级别，在级别提升的动画里面收掉了Square
        if (UIManger.Instance.UI<VLevelUp>().Self.onStage && UIManger.Instance.UI<VLevelUp>().isNeedSquareDiaappear)
            return;

        int side = GetCurrentLvSide();
        isInCutting = false;
        if (CurrentSquare != null)
        {
            // Passing true tells the square that the side changed, since it is discarded
            // afterwards.
            CurrentSquare.Disappear(!(side == CurrentSide));
        }
        ShurikenManger.Instance.DisappearAll();

        if (side != CurrentSide)
        {
            CurrentSquare = null;
            CurrentSide = side;
        }
    }

    /// <summary>
    /// An existing square is reused, so camera size and speed cutter setup happen only when a new
    /// one is built. Grass is created every call, under a new "Grasses" object parented to the
    /// square.
    /// </summary>
    public Square CreateSquare()
    {
        if (CurrentSquare == null)
        {
            GameObject SquareGo = SCreator.CreateSquare(lDebug ? DebugSide : CurrentSide);
            CurrentSquare = SquareGo.GetComponent<Square>();
            CurrentSquare.Init(lDebug ? DebugSide : CurrentSide);
            SingletonObject<CameraController>.Instance.ChangeSize((CameraController.CameraType)((lDebug ? DebugSide : CurrentSide) - 6));
            ShurikenManger.Instance.SpeedCutter.SetSquare(CurrentSquare);
            ShurikenManger.Instance.SpeedCutter.InitPos();

            ///指定急速飞镖插入点
            Grid.NodeItem point = CurrentSquare.GetLeftUpNode();

            // The speed cutter's downward path starts from the square's top-left node.
            ShurikenManger.Instance.SpeedCutter.SetPath(ShurikenPath.GetOnePathDown(CurrentSide, point.x, point.y));
            ShurikenManger.Instance.SpeedCutter.SetSquare(CurrentSquare);
        }

        GameObject grasses = new GameObject("Grasses");
        List<GameObject> gs =  GrassManger.Instance.CreateSquareGrass(lDebug ? DebugSide : CurrentSide, grasses);
        grasses.transform.parent = CurrentSquare.transform;
        CurrentSquare.SetGrasses(gs, grasses);
        CurrentSquare.InitShuriken();
        CurrentSquare.SetGrassHealth();
        
        return CurrentSquare;
    }

    /// <summary>
    ///  根据当前级别 获得 方阵的边长
    /// </summary>
    /// <returns></returns>
    public int GetCurrentLvSide()
    {
        if (lDebug)
        {
            return DebugSide;
        }
        // The level defaults to 1 when no value is stored; the side is that level's grass_square
        // entry.
        int lv = DataManger.Instance.GetInt(DataManger.DataKey.Level, 1, 0);
        jalriNor.Excel.PlayerExp data = DataHelper.Instance.FindExpData(lv);
        return data.grass_square;
    }

    /// <summary>
    /// level_scene is 1-based: level_scene 3 uses Levels[2]. Levels past the loaded count build
    /// nothing. CurrentAbnormitySquare is overwritten without releasing the previous one, so
    /// callers release it first.
    /// </summary>
    public void CreateAbnormitySquare(jalriNor.Excel.LevelInfoNew Level)
    {
        if (null == Levels)
            return;
        int level = Level.level_scene;
        if (level <= Levels.Count)
        {
            LevelData ldata = Levels[level - 1];
            List<int> data = ldata.LandData.GetRealData();
          
            GameObject AbnormitySquareGo = ASCreator.CreateSquare(data, ldata.LandData.Side);
            CurrentAbnormitySquare = AbnormitySquareGo.AddComponent<AbnormitySquare>();
            CurrentAbnormitySquare.Init(data, ldata.LandData.Side);
            CurrentAbnormitySquare.SetSquare(AbnormitySquareGo);

        }
    }


    ////场景全部创建完成了之后，再销毁旧的
    public void DelayDestoryAbnormitySquare()
    {
        if (CurrentAbnormitySquare != null)
        {
            CurrentAbnormitySquare.DelayDestroy();
            CurrentAbnormitySquare = null;
        }
    }

    /// <summary>
    /// Unlike DelayDestoryAbnormitySquare, this clears the square immediately; both drop the
    /// reference so a new one can be created.
    /// </summary>
    public void ClearAbnormitySquare()
    {
        if (CurrentAbnormitySquare != null)
        {
            CurrentAbnormitySquare.Clear();
            CurrentAbnormitySquare = null;
        }
    }
}
