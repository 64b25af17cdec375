/*
 * Plays named sound effects from pools of AudioSources built at startup. Awake publishes the
 * instance, fills each SoundFX's pool through GenerateSoundFX and loads the on/off setting into
 * SFXs, which a "SFXUpdate" call can later change. CallSoundFX hands out the first idle source for
 * a name, playing it only while SFXs is true, and grows the pool when CreateNewEffects is set.
 */
using System.Collections.Generic;
using UnityEngine;
using My_General;

public class SoundEffectsManager : MonoBehaviour
{

    /// <summary>
    /// One named effect: PoolNumbers sources are made for it, and a SoundClipVolume of 0 is treated
    /// as 1.
    /// </summary>
    [System.Serializable]
    public class SoundFX
    {
        public string NameFX;
        public AudioClip SoundClip;
        public int PoolNumbers;
        public float SoundClipVolume = 1;
        public List<AudioSource> PoolSounds = new List<AudioSource>();
    }

    /// <summary>
    /// Set in Awake, so the last instance to wake is the one callers reach.
    /// </summary>
    public static SoundEffectsManager Instance;
    public bool CreateNewEffects = false;

    public List<SoundFX> SoundFXs = new List<SoundFX>();
    public bool SFXs = false;

    public void Awake()
    {
        Instance = this;
        GenerateSoundFX();
        SFXs = PlayerPrefs_Settings.LoadSoundSetUp();
    }

    void OnEnable()
    {
        MainCallManager.OnCallMethod += Call;

    }

    void OnDisable()
    {
        MainCallManager.OnCallMethod -= Call;

    }

    void OnDestroy()
    {
        MainCallManager.OnCallMethod -= Call;

    }
    void Call(CallValues values)
    {
        if (values.ID == "SFXUpdate")
        {
            SFXs = values.values.Booleans[0];
        }

    }

    /// <summary>
    /// Runs from Awake and from the inspector menu; each run appends new child sources, named clip
    /// name, dash, index, to PoolSounds without clearing the old ones.
    /// </summary>
    [ContextMenu("Generate Sounds")]
    public void GenerateSoundFX()
    {
        var Clips = SoundFXs;
        for (int i = 0; i < Clips.Count; i++)
        {

            for (int o = 0; o < Clips[i].PoolNumbers; o++)
            {
                AudioSource source = new GameObject().AddComponent<AudioSource>();
                source.playOnAwake = false;
                if (Clips[i].SoundClipVolume == 0)
                {
                    source.volume = 1;

                }
                else
                {
                    source.volume = Clips[i].SoundClipVolume;
                }
                source.clip = Clips[i].SoundClip;
                Clips[i].PoolSounds.Add(source);
                source.gameObject.name = Clips[i].SoundClip.name + "-" + o;
                source.transform.SetParent(transform, false);
            }
        }
    }
    /// <summary>
    /// Returns null for an unknown name, or when every source is busy and CreateNewEffects is off.
    /// With SFXs false the source is returned unplayed, so it stays idle and the next call gets the
    /// same one.
    /// </summary>
    public AudioSource CallSoundFX(string NameFX)
    {

        var X = SoundFXs.FindIndex(fx => fx.NameFX == NameFX);
        if (X != -1)
        {
            bool found = false;
            for (int i = 0; i < SoundFXs[X].PoolSounds.Count; i++)
            {
                if (SoundFXs[X].PoolSounds[i].isPlaying == false)
                {
                    if (SFXs == true)
                    {
                        SoundFXs[X].PoolSounds[i].Play();
                    }
                    return SoundFXs[X].PoolSounds[i];
                }
            }
            if (found == false)
            {
                // Extra sources join the pool for later calls. They take the clip's volume like the
                // pooled ones and are not parented here.
                if (CreateNewEffects)
                {
                    AudioSource source = new GameObject().AddComponent<AudioSource>();
                    source.playOnAwake = false;
                    source.volume = SoundFXs[X].SoundClipVolume == 0 ? 1 : SoundFXs[X].SoundClipVolume;
                    source.clip = SoundFXs[X].SoundClip;
                    if (SFXs == true)
                    {
                        source.Play();
                    }
                    SoundFXs[X].PoolSounds.Add(source);
                    return source;
                }
            }
        }
        return null;
    }
}
