/*
 * Plays flying-icon effects on a full-screen overlay that takes no input. A pooled particle of the
 * requested size is placed at a screen point, and its loaders are set to the gold or diamond icon.
 * Each icon then flies to the gold or diamond target read in SetContent. actionCount tracks
 * overlapping effects, and the dialog closes itself once the last one has returned its particle to
 * the pool.
 */
using UnityEngine;
using System.Collections;
using FairyGUI;
using System.Collections.Generic;

public class VGoldAction : Dialog {
    private Vector3 diamondEnd;
    private Vector3 GoldEnd;

    private string GoldIconUrl = "ui://qf7u6hrxq4vj5";

    private string DiamondIconUrl = "ui://qf7u6hrxq4vj2";

    public enum ActionSize {
        little, large
    }

    private int actionCount;

    public override void InitItems() {
        base.InitItems();
        // Input passes through, so the effect does not block the UI below it.
        Self.touchable = false;
    }
    public override void SetContent() {
        base.SetContent();
        GGraph diamondTarget = FindObject("n0").asGraph;
        GGraph goldTarget = FindObject("n1").asGraph;
        // The targets are read here, so the content must be set before a Play call for the icons
        // to reach them.
        diamondEnd = diamondTarget.position;
        GoldEnd = goldTarget.position;
    }



    public void PlayGoldAction(Vector2 start, ActionSize size) {
        List<GLoader> icons = new List<GLoader>();

        GComponent particle = GetGComponent(size);
        for (int i = 0; i < particle.numChildren; i++) {
            GLoader icon = particle.GetChildAt(i).asLoader;
            // A pooled particle may still carry the other currency's icon, so each loader is reset
            // when it differs.
            if (icon.url != GoldIconUrl) {
                icon.url = GoldIconUrl;
            }
            icons.Add(icon);
        }
        StartCoroutine(Action(start, GoldEnd, particle, icons, size));
    }

    public void PlayDiamondAction(Vector2 start, ActionSize size) {
        List<GLoader> icons = new List<GLoader>();

        GComponent particle = GetGComponent(size);
        for (int i = 0; i < particle.numChildren; i++) {
            GLoader icon = particle.GetChildAt(i).asLoader;
            if (icon.url != DiamondIconUrl) {
                icon.url = DiamondIconUrl;
            }
            icons.Add(icon);
        }
        StartCoroutine(Action(start, diamondEnd, particle, icons, size));
    }


    public GComponent GetGComponent(ActionSize size) {

        return SingletonObj<PoolManger>.Instance.GoldActionPool.Get(size);
    }

    private IEnumerator Action(Vector2 start, Vector2 end, GComponent particle, List<GLoader> icons, ActionSize size) {
        Self.AddChild(particle);
        Self.MakeFullScreen();
        // The start point is shifted by half the particle size, so the particle centres on the
        // given point.
        start = Self.GlobalToLocal(start - new Vector2(particle.width / 2, particle.height / 2));
        particle.position = start;
        // The count rises before the first yield, so an effect started meanwhile keeps the dialog
        // open.
        actionCount++;
        particle.GetTransition("t0").invalidateBatchingEveryFrame = true;
        particle.GetTransition("t0").Play();
        yield return null;
        for (int i = 0; i < icons.Count; i++) {
            icons[i].visible = true;
        }
        yield return new WaitForSeconds(1.1f);
        for (int i = 0; i < icons.Count; i++) {
            // Icons leave one frame apart. The particle is recycled one second later, after every
            // 0.5 second flight has ended.
            StartCoroutine(goldAction(particle, icons[i], end));

            yield return null;
        }

        yield return new WaitForSeconds(1f);

        Self.RemoveChild(particle);
        SingletonObj<PoolManger>.Instance.GoldActionPool.Recycle(particle, size);
        actionCount--;
        if (actionCount <= 0) {
            Close();
        }
    }


    private IEnumerator goldAction(GComponent root, GLoader icon, Vector2 end) {
        // The end point is converted into the particle's space. Vector2.Lerp clamps once time
        // passes 0.5 seconds, so the icon stops exactly on the target.
        Vector2 localEnd = Self.TransformPoint(end, root);
        Vector2 start = icon.position;
        icon.visible = true;
        float time = 0;
        while (time < 0.5f) {
            time += Time.deltaTime;
            icon.position = Vector2.Lerp(start, localEnd, time / 0.5f);
            yield return null;
        }
 

        icon.visible = false;
    }


}
