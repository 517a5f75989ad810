/*
 * Shows a timed loading screen. The progress bar fills over allTime seconds in two phases with a
 * random pause between them. Then the dialog goes back, loading is flagged as finished, and the
 * background music and tutorial start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;

public class VLoading : Dialog {
    public GImage ShurikenIcon;
    public GProgressBar Bar;

    public float allTime = 1.5f;
    public override void InitItems() {
        base.InitItems();
        Bar = FindObject("n3").asProgress;
        Bar.value = 0;
        ShurikenIcon = Bar.GetChild("n2").asImage;
    }
    public override void SetContent() {
        base.SetContent();

        StartCoroutine(Loading());
    }

    public IEnumerator Loading() {
        yield return null;
        DoodlePlatform.HideLoading();
        // With the default allTime of 1.5, the range is 0.5 to 0.5, so the first phase stops at
        // about a third of the bar.
        float time = UnityEngine.Random.Range(0.5f, allTime - 1f);
        float t = 0;
        while (t < time) {
            t += Time.deltaTime;
            Bar.value = t / allTime * 100f;
            yield return null;
        }

        yield return new WaitForSeconds(UnityEngine.Random.Range(1f, 1.5f));

        // The second phase finishes the bar while the icon spins 100 degrees per second.
        while (t < allTime) {
            t += Time.deltaTime;
            Bar.value = t / allTime * 100f;
            ShurikenIcon.rotation += Time.deltaTime * 100;
            yield return null;
        }
        UIManger.Instance.GoBack();

        // IsInLoading is cleared half a second after GoBack. The speed music plays if either the
        // speed-up or the earnings boost is active.
        yield return new WaitForSeconds(0.5f);
        UIManger.Instance.IsInLoading = false;
        if (SingletonObj<GameClock>.Instance.IsSpeedUp || SingletonObj<GameClock>.Instance.IsEaringsUp) {
            SingletonObj<SoundManager>.Instance.StartBGM( "bgm_speed");
        } else {
            SingletonObj<SoundManager>.Instance.StartBGM("bgm_1");
        }
        SingletonObj<TutorialManger>.Instance.StartTutorial();
    }
}
