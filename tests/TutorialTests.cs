/*
 * Drives the tutorial from a fresh boot or from saved steps and checks three things: a forced step
 * lets only its own target respond, a restart resumes at the saved step, and missions, spin and
 * upgrade open as their steps pass. The ThrowsAny asserts depend on Game.Click and Game.Drag
 * throwing when the tutorial blocks the touched target.
 */
using System;
using Xunit;

public class TutorialTests
{
    static TutorialManger Tutorial => TutorialManger.Instance;
    static string View => UIManger.Instance.CurrentView;

    [Fact]
    public void AForcedStepLetsTheFingerTouchOnlyItsTarget()
    {
        // A boot with no saved step starts forced at step 2. Only dragging slot 0's knife to the
        // turn is accepted, and it moves the tutorial to step 3.
        Game.Boot();
        Assert.Equal(2, Tutorial.Step);
        Assert.True(Tutorial.IsInForceTech);
        Assert.ThrowsAny<Exception>(() => Game.Click("Main/BTBuyDarts"));
        Assert.ThrowsAny<Exception>(() => Game.Drag("Main/MainSlot/1/DartsIcon", "Main/turn"));
        Game.Drag("Main/MainSlot/0/DartsIcon", "Main/turn");
        Assert.Equal(3, Tutorial.Step);
        Game.Wait(2);
        // Step 3 targets slot 2's background, so the knife in slot 0 is blocked; clicking the
        // target gives step 4.
        Assert.ThrowsAny<Exception>(() => Game.Click("Main/MainSlot/0/DartsIcon"));
        Game.Click("Main/MainSlot/2/Dartsbg2");
        Assert.Equal(4, Tutorial.Step);
    }

    [Fact]
    public void ARestartResumesAtTheSavedStep()
    {
        Game.Boot();
        // Knife count before step 2. The drag adds one knife, and it is still there after the
        // restart.
        int knives = Game.Main.Shurikens.Count;
        Game.Drag("Main/MainSlot/0/DartsIcon", "Main/turn");
        Game.Wait(2);
        Game.Restart();
        Assert.Equal(3, Tutorial.Step);
        Assert.Equal(knives + 1, Game.Main.Shurikens.Count);
        Game.Click("Main/MainSlot/2/Dartsbg2");
        Game.Restart();
        Assert.Equal(4, Tutorial.Step);
        // At step 4 the buy button stays blocked until slot 2's knife is dragged to the turn. The
        // buy then brings step 6.
        Assert.ThrowsAny<Exception>(() => Game.Click("Main/BTBuyDarts"));
        Game.Wait(1);
        Game.Drag("Main/MainSlot/2/DartsIcon", "Main/turn");
        Game.Click("Main/BTBuyDarts");
        Assert.Equal(6, Tutorial.Step);
    }

    [Fact]
    public void MissionsOpenOnlyAfterStep12()
    {
        // n254 opens missions only from step 13; at step 12 the click leaves the view on Main.
        Game.Boot(("TutorialStep", 12));
        Game.Click("Main/n254");
        Assert.Equal("Main", View);
        Game.Boot(("TutorialStep", 13));
        Game.Click("Main/n254");
        Assert.Equal("VMission", View);
    }

    [Fact]
    public void SpinAndUpgradeOpenAsTheLastStepsPassAndMaxStepEndsIt()
    {
        // Two level-7 knives at step 15: merging them shows the unlock page, and closing it brings
        // step 16, the spin button and the upgrade page.
        Game.Boot(("TutorialStep", 15), ("MaxShurikenLevel", 7), ("Level", 5),
            ("Shurikens", "[{\"Location\":1,\"level\":7,\"isInSquare\":false},{\"Location\":2,\"level\":7,\"isInSquare\":false}]"));
        Assert.False(Game.Main.SpinBtn.visible);
        Game.Drag("Main/MainSlot/1/DartsIcon", "Main/MainSlot/0/DartsIcon");
        Game.Wait(3);
        Game.Click("Unlock/Unlock_CloseDown");
        Game.Wait(3);
        Assert.Equal(16, Tutorial.Step);
        Assert.True(Game.Main.SpinBtn.visible);
        Assert.Equal("VUpgrade", View);
        Game.Click("Upgrade/n19/n9");
        Assert.Equal(17, Tutorial.Step);
        Game.Click("Upgrade/ShopClose");
        // Closing the upgrade page ends the tutorial at MaxStep with neither teaching flag set;
        // afterwards n339 opens the upgrade page freely.
        Assert.Equal(TutorialManger.MaxStep, Tutorial.Step);
        Assert.False(Tutorial.IsInTeching || Tutorial.IsInForceTech);
        Game.Wait(2);
        Game.Click("Popup/n0");
        Game.Wait(2);
        Game.Click("Main/n339");
        Assert.Equal("VUpgrade", View);
    }
}
