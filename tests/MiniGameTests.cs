// Plays the mini game the way its callers enter it (GameManger.ChangeGameType) through VGame's joystick
// and buttons; the blade is steered cell by cell with the joystick's own call where a path is long.
using UnityEngine;
using Xunit;

public class MiniGameTests
{
    static ManualGameManger Mini => GameManger.Instance.MGameManger;
    static AbnormitySquare Board => SquareManger.Instance.CurrentAbnormitySquare;
    static VGame View => Game.UI<VGame>();

    static void Enter(int stage = 0)
    {
        Game.Boot(("TutorialStep", 18), ("MaxShurikenLevel", 6));
        Mini.CurrentLvIndex = stage;
        GameManger.Instance.ChangeGameType(GameManger.GameType.ManuallyCut);
        Game.Wait(2);
        Assert.True(Mini.IsPlaying);
    }

    /// <summary>Steers the blade over the cells "row,col row,col ..." in turn, as the joystick does.</summary>
    static void Steer(string path)
    {
        foreach (string cell in path.Split(' '))
        {
            string[] rc = cell.Split(',');
            var target = new Vector2(int.Parse(rc[0]), int.Parse(rc[1]) + ManualGameManger.OFFSET);
            for (int frame = 0; frame < 90 && Mini.IsPlaying; frame++)
            {
                Vector3 p = Board.Shuriken.transform.position;
                Vector2 d = target - new Vector2(p.x, p.z);
                if (d.magnitude < 0.05f)
                    break;
                Board.Shuriken.SetTouchData(d.normalized, Mathf.Min(1, d.magnitude * 8));
                Game.Wait(1 / 30f);
            }
        }
        Board.Shuriken.SetTouchData(Vector2.zero, 0);
    }

    [Fact]
    public void JoystickCutsAndClearingWinsTheReward()
    {
        Enter();
        Vector3 start = Board.Shuriken.transform.position;
        Game.Drag("MiniGame/touch", "MiniGame/n0");
        Assert.True(Board.Shuriken.transform.position.x > start.x + 0.3f);
        Assert.True(Board.Grid.GrassCount < Board.Grid.InitGrassCount);

        // stage 1 has no reward: the next stage follows on its own board
        Steer("3,2 4,2 4,3 4,4 4,5 5,5 5,4 5,3 5,2 4,2 3,2 3,3 3,4 3,5 2,5 2,4 2,3 2,2");
        Assert.False(Mini.IsPlaying);
        Assert.True(View.WinG.visible);
        Assert.True(Mini.CrystalCount > 0);
        Game.Wait(4);
        Assert.Equal(1, Mini.CurrentLvIndex);
        Assert.True(Mini.IsPlaying);
        Assert.False(View.WinG.visible);

        // stage 2 gives 5 diamonds through the popup, then the field comes back
        int diamonds = DataManger.Instance.GetInt(DataManger.DataKey.Diamond, GameParameter.InitDiamond);
        Steer("2,3 2,4 3,4 3,3 3,2 4,2 4,3 4,4 4,5 4,6 5,6 6,6 6,5 5,5 6,5 6,4 6,3 6,2 5,2 5,3");
        Assert.False(Mini.IsPlaying);
        Game.Wait(3);
        Assert.Equal("VRewardPropup", UIManger.Instance.CurrentView);
        Game.Wait(1);
        Game.Click("Popup/n0");
        Game.Wait(2);
        Assert.Equal(diamonds + 5, DataManger.Instance.GetInt(DataManger.DataKey.Diamond));
        Assert.Equal(GameManger.GameType.Main, GameManger.Instance.CurrentGameType);
        Assert.Null(Board);
        Assert.Equal(2, Mini.CurrentLvIndex);
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void FallRevivesTimeOutRevivesAndBackReturns()
    {
        Enter();
        Steer("2,1");
        Assert.False(Mini.IsPlaying);
        Game.Wait(1.5f);
        Assert.Equal("LEVEL FAILED!", View.failedText.text);
        Game.Click("MiniGame/n36");
        Game.Wait(4);
        Assert.True(Mini.IsPlaying);
        Assert.Equal(new Vector2(2, 2 + ManualGameManger.OFFSET), Board.Shuriken.GetLastPos());

        // a tap after the offer plays the stage again on a new board
        Steer("2,1");
        Game.Wait(7);
        AbnormitySquare failed = Board;
        Game.Click("MiniGame/n23");
        Assert.NotSame(failed, Board);
        Assert.Equal(Board.Grid.InitGrassCount, Board.Grid.GrassCount);
        Game.Wait(2);
        Assert.True(Mini.IsPlaying);

        Game.Wait(46);
        Assert.False(Mini.IsPlaying);
        Assert.Equal("TIME OUT!", View.failedText.text);
        Game.Click("MiniGame/n36");
        Game.Wait(4);
        Assert.True(Mini.IsPlaying);
        Assert.True(View.Timer.value > 90);

        Game.Click("MiniGame/n4");
        Game.Wait(2);
        Assert.Equal(GameManger.GameType.Main, GameManger.Instance.CurrentGameType);
        Assert.Equal("Main", UIManger.Instance.CurrentView);
        Assert.Null(Board);
        Assert.NotNull(SquareManger.Instance.CurrentSquare);
        Assert.Empty(PlayerLoop.Errors);
    }
}
