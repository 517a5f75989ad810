/*
 * Runs the mini game. The stage list comes from FindMiniStages for the saved MiniLevel, with
 * CurrentLvIndex choosing the stage. play rebuilds the field, shuriken, camera and UI for the
 * current stage. AllClear moves the index on and, after the last stage, resets it to 0 and raises
 * MiniLevel. Die records how a run failed so that Revive knows which recovery to apply. IsPlaying
 * is cleared on death, on clear and when GameManger leaves the mini game.
 */
using System.Collections;
using UnityEngine;
using jalriNor.Excel;

/// <summary>
/// 小游戏（手动割草）流程：每个小游戏关卡（MiniLevel）有五个小关，依次通过
/// </summary>
public class ManualGameManger : MonoBehaviour
{
    /// <summary>
    /// 小游戏场地在 z 方向的偏移，和主场地分开
    /// </summary>
    public const int OFFSET = -200;

    public bool IsPlaying;
    public int CrystalCount;
    /// <summary>
    /// 当前小关在本关卡里的序号（0..4）
    /// </summary>
    public int CurrentLvIndex;

    private bool isTimeOut;

    public void AddCrystal()
    {
        CrystalCount++;
        UIManger.Instance.UI<VGame>().SetGem(CrystalCount);
    }

    public int GetCurrentGrassLv()
    {
        // Maps the stage's level_grass_id to its Grass row and returns that row's grass_order.
        return DataHelper.Instance.FindGrass(currentStage().level_grass_id).grass_order;
    }

    /// <summary>
    /// 挑战失败：掉出场地时刀片落水，超时则停在原地，之后界面给出复活选择
    /// </summary>
    public void Die(bool isTimeOut)
    {
        IsPlaying = false;
        this.isTimeOut = isTimeOut;
        // Only a fall calls the square's Die; on a timeout the shuriken stays where it is.
        if (!isTimeOut)
            SingletonObj<SquareManger>.Instance.CurrentAbnormitySquare.Die();
        UIManger.Instance.UI<VGame>().Die(isTimeOut);
    }

    /// <summary>
    /// 看完视频复活：落水的回到最后站过的地块继续，超时的草全部复原并重新计时
    /// </summary>
    public void Revive()
    {
        AbnormitySquare square = SingletonObj<SquareManger>.Instance.CurrentAbnormitySquare;
        // Uses the isTimeOut value stored by the last Die call.
        if (isTimeOut)
        {
            square.ReviveOutTime();
            UIManger.Instance.UI<VGame>().RefreshLevel();
        }
        else
        {
            square.Revive();
        }
    }

    /// <summary>
    /// 重玩当前小关
    /// </summary>
    public void Restart()
    {
        play();
    }

    /// <summary>
    /// 草全部割完：镜头拉远，有奖励的小关开宝箱领奖后回主界面，没有的稍后进入下一小关；五个小关都过了关卡加一
    /// </summary>
    public void AllClear()
    {
        IsPlaying = false;
        LevelInfoNew stage = currentStage();
        SingletonObj<SquareManger>.Instance.CurrentAbnormitySquare.DisappearShurken();
        SingletonObject<CameraController>.Instance.CPos.FollowShurken = false;
        SingletonObject<CameraController>.Instance.LevelClearAction();
        int lv = DataManger.Instance.GetInt(DataManger.DataKey.MiniLevel, 1);
        // The index moves on before play or next runs, so they build the following stage, while
        // stage still holds the one just cleared. Example: with 5 stages, index 4 becomes 5,
        // resets to 0 and MiniLevel goes up by one.
        CurrentLvIndex++;
        if (CurrentLvIndex >= DataHelper.Instance.FindMiniStages(lv).Count)
        {
            CurrentLvIndex = 0;
            DataManger.Instance.SetInt(DataManger.DataKey.MiniLevel, lv + 1);
        }
        VGame game = UIManger.Instance.UI<VGame>();
        game.AllClear();
        // A level_reward_id of "0" means the stage has no reward, so play continues after two
        // seconds.
        if (stage.level_reward_id != "0")
            game.Win();
        else
            StartCoroutine(next());
    }

    IEnumerator next()
    {
        yield return new WaitForSeconds(2);
        play();
    }

    /// <summary>
    /// 建当前小关的场地和刀片，旧场地在新的建好后再销毁
    /// </summary>
    void play()
    {
        SquareManger squares = SingletonObj<SquareManger>.Instance;
        // The shuriken is destroyed at once, while the old square is handed to
        // DelayDestoryAbnormitySquare and the new one is built immediately.
        Destroy(squares.CurrentAbnormitySquare.Shuriken.gameObject);
        squares.DelayDestoryAbnormitySquare();
        LevelInfoNew stage = currentStage();
        squares.CreateAbnormitySquare(stage);
        SingletonObject<CameraController>.Instance.ToNextAction();
        VGame game = UIManger.Instance.UI<VGame>();
        game.SetLevelInfo(stage);
        game.RefreshLevel();
        squares.CurrentAbnormitySquare.Show();
    }

    public LevelInfoNew currentStage()
    {
        // MiniLevel defaults to 1 when not saved, and CurrentLvIndex must be below that level's
        // stage count.
        return DataHelper.Instance.FindMiniStages(DataManger.Instance.GetInt(DataManger.DataKey.MiniLevel, 1))[CurrentLvIndex];
    }
}
