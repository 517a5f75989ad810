/*
 * Plays named sound effects, looping sounds and background music through AudioSources listed in
 * the inspector and looked up by GameObject name. Effect requests from PlayingSound are queued and
 * started together in LateUpdate, at most effectCount distinct names per frame. If a queued source
 * is still playing, playOther plays or creates a numbered clone of it. Background music is one
 * current track, switched with a one-second fade-out of the old track and fade-in of the new one.
 * Sound calls check the SoundSwitch setting and music calls check MusicSwitch, both read from
 * DataManger.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// 声音管理器
/// </summary>
public class SoundManager : MangerBase<SoundManager>
{
    /// <summary>
    /// Names queued for this frame; filled by PlayingSound, drained and cleared in LateUpdate.
    /// </summary>
    List<string> effects;

    /// <summary>
    /// Name-to-AudioSource tables built in initSounds; allSounds also gains clones named name plus
    /// an index from playOther.
    /// </summary>
    Hashtable allSounds;
    Hashtable allMusics;

    /// <summary>
    /// Upper bound on numbered clones tried per effect name, so one name plays on at most this many
    /// clones plus the original.
    /// </summary>
    public int MAX_SAME_SOUND_COUNT = 4;
    /// <summary>
    /// Maximum distinct effect names accepted per frame; with 3, a fourth request in the same frame
    /// is dropped.
    /// </summary>
    public int effectCount = 3;
    public List<AudioSource> SoundSources;
    public List<AudioSource> MusicSources;

    private AudioSource currentMusic;
    private int callCount = 0;
    public void OnEnable()
    {
        initSounds();
    }

    /// <summary>
    /// Rebuilt on every enable, so clones registered earlier by playOther are no longer in the
    /// table afterwards. Sources sharing a GameObject name overwrite each other, the last one in
    /// the list winning.
    /// </summary>
    void initSounds()
    {
        allSounds = new Hashtable();
        allMusics = new Hashtable();

        for(int i = 0; i < SoundSources.Count; i++)
        {
            allSounds[SoundSources[i].gameObject.name] = SoundSources[i];
        }
        for (int i = 0; i < MusicSources.Count; i++)
        {
            allMusics[MusicSources[i].gameObject.name] = MusicSources[i];
        }

        effects = new List<string>();
    }

    /// <summary>
    /// Only queues the name; playback happens in LateUpdate. Requests are dropped when sound is
    /// switched off, the queue is full, or the name is already queued this frame.
    /// </summary>
    public void PlayingSound(string _soundName)
    {
        if (!DataManger.Instance.GetBool(DataManger.DataKey.SoundSwitch, true) || effects.Count >= effectCount)
        {
            return;
        }
        if (effects.Contains(_soundName))
        {
            return;
        }
        effects.Add(_soundName);  
    }

    public void PlayingSoundLoop(string _soundName)
    {
        if (false == DataManger.Instance.GetBool(DataManger.DataKey.SoundSwitch, true))
            return;

        // Unknown names are ignored; an already playing source is left as is rather than
        // restarted.
        if (allSounds.Contains(_soundName))
        {
            AudioSource source =  allSounds[_soundName] as AudioSource;
            if (source.isPlaying)
            {
                return;
            }
            source.loop = true;
            source.Play();
        }
    }

    public void StopSoundLoop(string _soundName)
    {
        if(null == allSounds)
        {
            return;
        }
        if (allSounds.Contains(_soundName))
        {
            AudioSource source = allSounds[_soundName] as AudioSource;
            source.Stop();
        }
    }

    public void PlayingSoundOnce(string _soundName)
    {
        if (null == allSounds)
        {
            return;
        }

        if (false == DataManger.Instance.GetBool(DataManger.DataKey.SoundSwitch, true))
            return;

        // Unlike the queued path, a playing source is stopped and restarted from the beginning
        // instead of being cloned.
        if (allSounds.Contains(_soundName))
        {
            
            AudioSource source = allSounds[_soundName] as AudioSource;
            if(source.isPlaying)
            {
                source.Stop();
            }
            source.loop = false;
            source.Play();
        }
    }
    public void PlayingSoundOnce(string _soundName, float delay)
    {
        if (null == allSounds)
        {
            return;
        }

        if (false == DataManger.Instance.GetBool(DataManger.DataKey.SoundSwitch))
            return;

        if (allSounds.Contains(_soundName))
        {

            AudioSource source = allSounds[_soundName] as AudioSource;
            if (source.isPlaying)
            {
                source.Stop();
            }
            source.loop = false;
            source.PlayDelayed(delay);
        }
    }
    public void StopSoundOnce(string _soundName)
    {
        if (null == allSounds)
        {
            return;
        }
        if (allSounds.Contains(_soundName))
        {
            AudioSource source = allSounds[_soundName] as AudioSource;
            source.Stop();
        }
    }
    /// <summary>
    /// Runs after all Update calls so every effect requested this frame is started in one pass.
    /// While loading or with sound switched off the queue is discarded, not deferred.
    /// </summary>
    public void LateUpdate()
    {
        if(effects.Count == 0)
        {
            return;
        }

        if (UIManger.Instance.IsInLoading || false == DataManger.Instance.GetBool(DataManger.DataKey.SoundSwitch, true))
        {
            effects.Clear();
            return;
        }

        for (int i = 0; i < effects.Count;i++ )
        {
            string name = effects[i];
            if (allSounds.Contains(name))
            {
                AudioSource source = allSounds[name] as AudioSource;
                // A busy source is not interrupted; playOther starts another copy so overlapping
                // hits can sound together.
                if (source.isPlaying)
                {
                    playOther(name);
                    continue;
                }

                source.Play();
            }
        }

        effects.Clear();
    }

    /// <summary>
    /// Tries name0, name1, … up to MAX_SAME_SOUND_COUNT-1. An idle existing clone is played; at the
    /// first missing index a clone of the original is created under this object and played. If
    /// every clone exists and is playing, nothing plays.
    /// </summary>
    void playOther(string name)
    {
        for(int i = 0;i < MAX_SAME_SOUND_COUNT; i++)
        {
            if(allSounds.Contains(name + i))
            {
                AudioSource source = allSounds[name + i] as AudioSource;
                if (source.isPlaying)
                {
                    continue;
                }
                source.Play();
                break;
            }
            AudioSource sound = allSounds[name] as AudioSource;
            GameObject Clone = MonoBehaviour.Instantiate(sound.gameObject) as GameObject;
            Clone.transform.parent = transform;
            Clone.transform.name = name + i;
            allSounds[name + i] = Clone.GetComponent<AudioSource>();
            (allSounds[name + i] as AudioSource).Play();
            break;
        }
        
    }
    /// <summary>
    /// 停止所有的声音
    /// </summary>
    public void stopAll()
    {
        if (currentMusic != null)
        {
            currentMusic.Stop();
        }

        // Covers clones too, because they are stored in allSounds. currentMusic keeps its
        // reference, so a later StartBGM with the same name returns without restarting it.
        foreach (string key in allSounds.Keys)
        {
            AudioSource source = allSounds[key] as AudioSource;
            source.Stop();
        }

        effects.Clear();
    }

    /// <summary>
    /// Refuses to start music while loading; the delayed overload has no loading check.
    /// </summary>
    public void StartBGM(string name)
    {
        if (UIManger.Instance.IsInLoading)
            return;

        StartBGM(name, 0.0f);
    }

    public void StartBGM(string name, float delay)
    {
        if (false == DataManger.Instance.GetBool(DataManger.DataKey.MusicSwitch, true))
            return;

        // Requesting the current track does nothing, even if it is not playing; StopBGM clears
        // currentMusic so the same track can start again.
        if (null != currentMusic && currentMusic.gameObject.name == name)
            return;

        if (allMusics.Contains(name))
        {
            if (currentMusic != null && currentMusic.isPlaying)
            {
                StartCoroutine(FadeOut(currentMusic));
            }

            currentMusic = allMusics[name] as AudioSource;
            currentMusic.loop = true;
            StartCoroutine(FadeIn(currentMusic, delay));
        }
        
    }

    /// <summary>
    /// Waits the delay, then raises volume from 0 to 1 over about one second, one step per frame
    /// using elapsed Time.deltaTime.
    /// </summary>
    public IEnumerator FadeIn(AudioSource source, float delay = 0)
    {
        if (delay > 0)
            yield return new WaitForSeconds(delay);
        source.volume = 0;
        source.Play();

        float time = 0;
        while (time < 1.0f)
        {
            yield return null;
            time += Time.deltaTime;
            source.volume = BezierCurve.linear(0, 1, time / 1.0f);
        }
    }

    /// <summary>
    /// Forces volume to 1 before fading, then stops the source once about one second has passed.
    /// </summary>
    public IEnumerator FadeOut(AudioSource source)
    {
        source.volume = 1;

        float time = 0;
        while (time < 1.0f)
        {
            yield return null;
            time += Time.deltaTime;
            source.volume = BezierCurve.linear(1, 0, time / 1.0f);
        }
        source.Stop();
    }

    /// <summary>
    /// Stopping all coroutines also halts any fade in progress, leaving that source at its current
    /// volume.
    /// </summary>
    public void StopBGM()
    {
        StopAllCoroutines();
        if (currentMusic != null && currentMusic.isPlaying)
        {
            currentMusic.Stop();
        }

        currentMusic = null;
    }
    
}
