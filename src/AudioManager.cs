/*
 * Sound player kept across scenes, reached through Am. Awake keeps the first instance in _am and
 * destroys any later copy. Each one-shot method plays its fixed source. The looped sounds all go
 * through PlayLoop, and the current ambiance and alert are remembered so that StopAlert and
 * StopAllLoops can stop them later.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Persistent sound player: one-shot UI and fx sounds, and three loops (level ambiance, alert,
/// text typing) that play until stopped.
/// </summary>
public class AudioManager : MonoBehaviour
{
    /// <summary>
    /// energy has the value 0, so cast to int it picks the first entry of alerts in PlayAlert.
    /// </summary>
    public enum Alert
    {
        energy
    }

    private static AudioManager _am;

    [Header("one shots")]
    [SerializeField] private AudioSource windowOpen;
    [SerializeField] private AudioSource buttonOver;
    [SerializeField] private AudioSource unitSel;
    [SerializeField] private AudioSource unitAct;
    [SerializeField] private List<AudioSource> shots;

    [Header("loops")]
    [SerializeField] private List<AudioSource> ambiances;
    [SerializeField] private List<AudioSource> alerts;
    [SerializeField] private AudioSource textPrompt;

    /// <summary>
    /// Both stay null until the first PlayAmbiance or PlayAlert call, which is why the stop methods
    /// test them before calling Stop.
    /// </summary>
    private AudioSource curAmbiance;
    private AudioSource curAlert;

    public static AudioManager Am
    {
        get
        {
            return _am;
        }
    }

    private void Awake()
    {
        if (_am != null && _am != this)
        {
            Destroy(this.gameObject);
        }
        else
        {
            _am = this;
        }

        DontDestroyOnLoad(this.gameObject);
    }

    public void PlayWindowOpen() { windowOpen.Play(); }

    public void PlayButtonOver() { buttonOver.Play(); }

    public void PlayUnitSel() { unitSel.Play(); }

    public void PlayUnitAct() { unitAct.Play(); }

    /// <summary>
    /// idx indexes the shots list directly, so an index outside the list throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public void PlayShot(int idx) { shots[idx].Play(); }

    public void PlayAmbiance(int idx)
    {
        curAmbiance = ambiances[idx];
        PlayLoop(curAmbiance);
    }

    public void PlayAlert(int alertIdx)
    {
        curAlert = alerts[alertIdx];
        PlayLoop(curAlert);
    }

    public void StopAlert()
    {
        if (curAlert) curAlert.Stop();
    }

    /// <summary>
    /// Called in overlapping pairs (a prompt card and its typewriter), so a playing sound is not
    /// restarted.
    /// </summary>
    public void PlayTextPrompt() { PlayLoop(textPrompt); }

    public void StopTextPrompt() { textPrompt.Stop(); }

    public void StopAllLoops()
    {
        if (curAmbiance) curAmbiance.Stop();
        StopAlert();
        StopTextPrompt();
    }

    void PlayLoop(AudioSource source)
    {
        source.loop = true;
        // Setting loop before the isPlaying test makes a source that is already playing keep
        // looping, without restarting.
        if (!source.isPlaying) source.Play();
    }
}
