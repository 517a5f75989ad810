/*
 * A pooled FairyGUI health bar for one grass node. Show activates it and counts down HideTime
 * seconds. Each Cut resets the countdown, so the bar stays up while hits keep coming. When the
 * countdown ends, the bar returns to GrassHpPool and the node drops its reference. An HP of zero
 * or below recycles the bar at once.
 */
using UnityEngine;
using System.Collections;

using FairyGUI;

public class GrassHP : MonoBehaviour {

    const int HideTime = 2;
    private GProgressBar hp;
    private GrassNode node;
    private float hideTime = 0;

    void initHp()
    {
        // Looked up lazily on the first SetHP, which Cut may trigger before any other setup.
        hp = GetComponent<UIPanel>().ui.GetChild("n0").asProgress;
    }

    public void SetHP(int h)
    {
        if (hp == null) {
            initHp();
        }
        
        if (h <= 0) {
            StopAllCoroutines();
            SingletonObj<PoolManger>.Instance.GrassHpPool.Recycle(gameObject);
        }
        hp.value = h;
    }

    public void SetNode(GrassNode n)
    {
        node = n;
    }

    public void Show()
    {
        gameObject.SetActive(true);
        StartCoroutine(DelayHide());
    }

    public void Cut(int hp)
    {
        hideTime = HideTime;
        SetHP(hp);
    }

    IEnumerator DelayHide()
    {
        yield return null;
        hideTime = HideTime;
        while (hideTime > 0) {
            hideTime -= Time.deltaTime;
            yield return null;
        }

        SingletonObj<PoolManger>.Instance.GrassHpPool.Recycle(gameObject);

        if (node != null) {
            node.DeleteBar();
        }
    }

    public void Recycle()
    {
        StopAllCoroutines();
        SingletonObj<PoolManger>.Instance.GrassHpPool.Recycle(gameObject);
    }
}
