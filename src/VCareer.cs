/*
 * Career dialog showing the player's level, experience bar, gold per second and total gold, three
 * buff slots, and music and sound toggles. InitItems runs first: it finds the child objects, binds
 * the shared gold and diamond displays and the click handlers, and applies the stored sound
 * setting. SetContent reloads every shown value from DataManger each time the dialog opens. The
 * toggle handlers flip the stored flag, swap the on and off buttons and change audio at once. The
 * shop and toggle handlers do nothing while BackLock is set.
 */
using FairyGUI;
using System.Collections;
using UnityEngine;
using jalriNor.Cs;
using jalriNor.Excel;

public class VCareer : Dialog
{
    public GButton CloseBtn;
    public GTextField LevelText;
    public GTextField PerSecGoldText;
    public GTextField TotalGoldText;
    public GImage LevelBar;
    public GTextField Buff1Lv;
    public GTextField Buff2Lv;
    public GTextField Buff1Des;
    public GTextField Buff2Des;
    public GTextField Buff3Lv;
    public GTextField Buff3Des;
    public GTextField Title;
    public GTextField VersionText;

    public GGroup GBuff1;
    public GGroup Gbuff2;
    public GGroup Gbuff3;
    public GGroup GBuff1Unlock;
    public GGroup GBuff2Unlock;
    public GGroup GBuff3Unlock;

    public GButton MusicOnBtn;
    public GButton MusicOffBtn;
    public GButton SoundOnBtn;
    public GButton SoundOffBtn;

    public override void InitItems()
    {
        base.InitItems();

        // The shared helper keeps these two header fields showing the current diamonds and gold.
        UIMangerBase<UIManger>.Instance.GDHelper.AddDiamondText(FindObject("CareerPay", null).asCom.GetChild("Pay_n").asTextField);
        UIMangerBase<UIManger>.Instance.GDHelper.AddGoldText(FindObject("CareerGold", null)
            .asCom.GetChild("MainGold_t").asTextField);

        CloseBtn = FindObject("CareerClose", null).asButton;
        CloseBtn.onClick.Add(() =>
        {
            UIMangerBase<UIManger>.Instance.Close<VCareer>();
        });

        VersionText = FindObject("t4", null).asTextField;
        VersionText.text = GameParameter.GameVersion;

        GComponent career = FindObject("Career_STATS", null).asCom;

        LevelText = career.GetChild("Stats_Grade").asCom.GetChild("grade_n").asTextField;
        LevelBar = career.GetChild("n30").asCom.GetChild("n9").asImage;
        PerSecGoldText = career.GetChild("Stats_tN_EPC").asTextField;
        TotalGoldText = career.GetChild("Stats_tN_TE").asTextField;

        GComponent equipment = FindObject("Career_EQUIPMENTS", null).asCom;

        Buff1Lv = equipment.GetChild("T1").asTextField;
        Buff2Lv = equipment.GetChild("T4").asTextField;
        Buff3Lv = equipment.GetChild("T6").asTextField;

        GBuff1 = equipment.GetChild("n32").asGroup;
        Gbuff2 = equipment.GetChild("n33").asGroup;
        Gbuff3 = equipment.GetChild("n34").asGroup;

        GBuff1Unlock = equipment.GetChild("n42").asGroup;
        GBuff2Unlock = equipment.GetChild("n41").asGroup;
        GBuff3Unlock = equipment.GetChild("n43").asGroup;

        Buff1Des = equipment.GetChild("T2").asTextField;
        Buff2Des = equipment.GetChild("T3").asTextField;
        Buff3Des = equipment.GetChild("T5").asTextField;

        // All three equipment buttons lead to the same shop handler.
        equipment.GetChild("n39").asButton.onClick.Add(JunmpToShop);
        equipment.GetChild("n35").asButton.onClick.Add(JunmpToShop);
        equipment.GetChild("n37").asButton.onClick.Add(JunmpToShop);

        GComponent config = FindObject("Career_SETTING", null).asCom;
        MusicOnBtn = config.GetChild("Setting_ICON_OnMusic").asButton;
        MusicOnBtn.onClick.Add(MusicSwitch);
        MusicOffBtn = config.GetChild("Setting_ICON_OffMusic").asButton;
        MusicOffBtn.onClick.Add(MusicSwitch);

        SoundOnBtn = config.GetChild("Setting_ICON_OnSound").asButton;
        SoundOnBtn.onClick.Add(SoundSwitch);
        SoundOffBtn = config.GetChild("Setting_ICON_OffSound").asButton;
        SoundOffBtn.onClick.Add(SoundSwitch);

        // The stored sound flag, on by default, is applied during init, so root sound matches
        // storage before the dialog is first shown.
        var soudSwitch = DataManger.Instance.GetBool(DataManger.DataKey.SoundSwitch, true);
        if (!soudSwitch)
        {
            GRoot.inst.DisableSound();
        }
        else
        {
            GRoot.inst.EnableSound();
        }
    }

    public void JunmpToShop()
    {
        if (BackLock)
        {
            return;
        }
        // The shop stays locked until the tutorial step is above 17; at step 17 only the toast
        // appears.
        if (SingletonObj<TutorialManger>.Instance.Step <= 17)
        {
            UIMangerBase<UIManger>.Instance.ShowToast("Unlock Require Knife Lv.9");
            return;
        }
        // This dialog is closed first, then the upgrade view is shown.
        UIMangerBase<UIManger>.Instance.GoBack();
        UIMangerBase<UIManger>.Instance.Show<VUpgrade>();
    }

    public void MusicSwitch()
    {
        if (BackLock)
        {
            return;
        }
        // isOn is the state before the toggle. If it was on (stored or by default), the flag
        // becomes false, the off button shows and BGM stops. Otherwise the flag becomes true and
        // BGM restarts.
        var isOn = DataManger.Instance.GetBool(DataManger.DataKey.MusicSwitch, true);
        DataManger.Instance.SetBool(DataManger.DataKey.MusicSwitch, !isOn);
        MusicOnBtn.visible = !isOn;
        MusicOffBtn.visible = isOn;
        if (isOn)
        {
            SingletonObj<SoundManager>.Instance.StopBGM();
        }
        else
        {
            // The speed track plays if either the speed boost or the earnings boost is active,
            // otherwise the normal track.
            if (SingletonObj<GameClock>.Instance.IsSpeedUp || SingletonObj<GameClock>.Instance.IsEaringsUp)
            {
                SingletonObj<SoundManager>.Instance.StartBGM("bgm_speed");
            }
            else
            {
                SingletonObj<SoundManager>.Instance.StartBGM("bgm_1");
            }
        }
    }

    public void SoundSwitch()
    {
        if (BackLock)
        {
            return;
        }
        var isOn = DataManger.Instance.GetBool(DataManger.DataKey.SoundSwitch, true);
        DataManger.Instance.SetBool(DataManger.DataKey.SoundSwitch, !isOn);
        SoundOnBtn.visible = !isOn;
        SoundOffBtn.visible = isOn;

        // Unlike music, the sound toggle switches FairyGUI's root sound rather than the
        // SoundManager.
        if (isOn)
        {
            GRoot.inst.DisableSound();
        }
        else
        {
            GRoot.inst.EnableSound();
        }
    }

    public override void SetContent()
    {
        base.SetContent();
        SingletonObj<SoundManager>.Instance.PlayingSound("popup");
        // Level defaults to 1 when nothing is stored, and that level selects the experience table
        // entry.
        int playerLv = DataManger.Instance.GetInt(DataManger.DataKey.Level, 1);
        int playerXp = DataManger.Instance.GetInt(DataManger.DataKey.Exp);
        PlayerExp dataExp = DataHelper.Instance.FindExpData(playerLv);

        LevelText.text = playerLv + string.Empty;
        // The bar is emptied so the animation always grows from 0. Multiplying by 1f forces a
        // float division: 50 xp against a level_exp of 200 gives a fill of 0.25, reached over 1 s.
        LevelBar.fillAmount = 0;
        PlayExpAction(LevelBar, (playerXp * 1f) / dataExp.level_exp, 1f);

        // Gold per second is read from the Main view's SecondGold, not from storage.
        PerSecGoldText.text = UIMangerBase<UIManger>.Instance.UI<Main>().SecondGold.ToString();
        TotalGoldText.text = DataManger.Instance.GetBigNumber(DataManger.DataKey.TotalGold).ToString();

        int Buff1Level = DataManger.Instance.GetInt(DataManger.DataKey.KnifeDiscountBuffLv);
        int Buff2Level = DataManger.Instance.GetInt(DataManger.DataKey.EaringsUpBuffLv);
        int Buff3Level = DataManger.Instance.GetInt(DataManger.DataKey.OfflineEaringsUpBuffLv);

        // A null lookup shows the unlock group instead of the buff details; the other two buffs
        // follow the same pattern.
        var discountBuff = DataHelper.Instance.FindKnifeDisBuff(Buff1Level);
        if (discountBuff == null)
        {
            GBuff1.visible = false;
            GBuff1Unlock.visible = true;
        }
        else
        {
            GBuff1.visible = true;
            GBuff1Unlock.visible = false;
            Buff1Lv.text = "LV." + discountBuff.item_level;
            // The "##%" format multiplies by 100, so an item_price_grow of 0.15 reads "DISCOUNT"
            // then "+15%".
            Buff1Des.text = "DISCOUNT\n+" + discountBuff.item_price_grow.ToString("##%");
        }

        var earningBuff = DataHelper.Instance.FindEarningUpBuff(Buff2Level);
        if (earningBuff == null)
        {
            Gbuff2.visible = false;
            GBuff2Unlock.visible = true;
        }
        else
        {
            Gbuff2.visible = true;
            GBuff2Unlock.visible = false;
            Buff2Lv.text = "LV." + earningBuff.item_level;
            Buff2Des.text = "EARNINGS\n+" + earningBuff.item_price_grow.ToString("##%");
        }

        var offlineBuff = DataHelper.Instance.FindOfflineEarningUpBuff(Buff3Level);
        if (offlineBuff == null)
        {
            Gbuff3.visible = false;
            GBuff3Unlock.visible = true;
        }
        else
        {
            Gbuff3.visible = true;
            GBuff3Unlock.visible = false;
            Buff3Lv.text = "LV." + offlineBuff.item_level;
            Buff3Des.text = "OFFLINE\n+" + offlineBuff.item_price_grow.ToString("##%");
        }

        // Button visibility is rebuilt from storage on every show, with both flags on by default.
        var music = DataManger.Instance.GetBool(DataManger.DataKey.MusicSwitch, true);
        MusicOnBtn.visible = music;
        MusicOffBtn.visible = !music;

        var sound = DataManger.Instance.GetBool(DataManger.DataKey.SoundSwitch, true);
        SoundOnBtn.visible = sound;
        SoundOffBtn.visible = !sound;
    }

    /// <summary>
    /// Handle of the running bar animation, or null when none is running.
    /// </summary>
    private Coroutine expActionCoroutine;

    /// <summary>
    /// Any running animation is stopped first, so only one coroutine writes fillAmount; the new one
    /// starts from wherever the bar currently is.
    /// </summary>
    public void PlayExpAction(GImage image, float value, float time = 0.5f)
    {
        if (expActionCoroutine != null)
        {
            StopCoroutine(expActionCoroutine);
        }
        expActionCoroutine = StartCoroutine(expAction(image, value, time));
    }

    private IEnumerator expAction(GImage image, float value, float time)
    {
        // Each frame adds the frame time to t and sets the fill to easeOutQuad from the starting
        // fill to value at ratio t / time, until t passes time.
        var start = image.fillAmount;
        var end = value;
        var t = 0f;
        while (t <= time)
        {
            t += Time.deltaTime;
            image.fillAmount = BezierCurve.easeOutQuad(start, end, t / time);
            yield return null;
        }
        // Cleared so a later PlayExpAction does not stop a coroutine that has already ended.
        expActionCoroutine = null;
    }

    public override void SecondUpdateByShowing()
    {
        base.SecondUpdateByShowing();
        // Only total gold is refreshed here, in the ToMax5LengthString form instead of the
        // ToString form SetContent wrote.
        TotalGoldText.text = DataManger.Instance.GetBigNumber(DataManger.DataKey.TotalGold).ToMax5LengthString();
    }
}
