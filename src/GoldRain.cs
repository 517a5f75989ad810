/*
 * Holds two effects on one globally reachable instance: a coin rain tied to the income boost, and
 * a level-up burst shown through its own particle camera. OnEnable registers the instance and
 * hides everything. Start subscribes StopEff to the boost's end.
 */
using UnityEngine;
using System.Collections;

public class GoldRain : MonoBehaviour
{
    [SerializeField] public ParticleSystem Rain;
    [SerializeField] public ParticleSystem LevelUp;

    public static GoldRain Instance;

    public GameObject ParticleCamera;

    public void OnEnable()
    {
        Instance= this;
        Rain.gameObject.SetActive(false);
        LevelUp.gameObject.SetActive(false);
        ParticleCamera.SetActive(false);
    }


    public void Start()
    {
        GameClock.EaringsUpTimeOut += StopEff;
        StartCoroutine(SecondCheck());

    }

    public void OnDestroy()
    {
        GameClock.EaringsUpTimeOut -= StopEff;
    }

    public void PlayEff()
    {
        Rain.gameObject.SetActive(true);
        Rain.Play();
    }

    public void StopEff()
    {
        Rain.gameObject.SetActive(false);
        Rain.Stop();
    }

    /// <summary>
    /// Stops a rain still playing within about a second of the income boost being inactive. This
    /// covers rain started when no boost ends afterwards, which the timeout callback alone would
    /// not reach.
    /// </summary>
    IEnumerator SecondCheck()
    {
        yield return new WaitForSeconds(1);
        while (true)
        {
            yield return new WaitForSeconds(1);
            if (!GameClock.Instance.IsEaringsUp)
            {
                if (Rain.isPlaying) StopEff();
            }
        }
    }

    public void PlayLevelUp()
    {
        ParticleCamera.SetActive(true);
        LevelUp.gameObject.SetActive(true);
        LevelUp.Play();
    }

    public void StopLevelUp()
    {
        ParticleCamera.SetActive(false);
        LevelUp.gameObject.SetActive(false);
        LevelUp.Stop();
    }

    void Update()
    {
    }
}
