/*
 * Singleton that owns the game's audio sources. At startup it loads the saved sound and music
 * choices, copies them into the settings toggles and starts the menu music. It then switches
 * between menu and battle music. Music can be turned on or off at runtime by a "MusicUpdate" call
 * from MainCallManager. When music is off, the code sets the AudioListener volume to 0 rather than
 * muting only the music sources, so other sounds go silent too.
 */
using My_General;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Audio;

public class Audio_Manager : MonoBehaviour
{
    public static Audio_Manager Instance;

    [Header("UI")]
    public AudioSource MenuClick_Audio;

    public AudioSource MenuBack_Audio;
    public AudioSource InApp_Audio;
    public AudioSource Reward_Audio;
    public AudioSource UpgradeCard_Audio;
    public AudioSource SpawnFail_Audio;

    [Header("Music")]
    public AudioSource BackGroundMusicMenu_Audio;

    public AudioSource BattleMusic_Audio;

    [Header("Values")]
    [Range(0, 1)]
    public float backgroundMusicVolume;

    [SerializeField]
    private bool canPlayMusic;

    void Awake()
    {
        Instance = this;
        // Audio_Init runs from Awake and reads Ui_Manager.Instance, so that singleton must already
        // be assigned before this component wakes.
        Audio_Init();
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
        if (values.ID == "MusicUpdate")
        {
            // Booleans[0] must be present, or the index throws.
            canPlayMusic = values.values.Booleans[0];
            PlayMenuMusic();
        }
    }

    void Audio_Init()
    {
        bool sound = PlayerPrefs_Settings.LoadSoundSetUp();
        canPlayMusic = PlayerPrefs_Settings.LoadMusicSetUp();

        Ui_Manager.Instance.settings_Gui.sound_Toggle.isOn = sound;
        Ui_Manager.Instance.settings_Gui.music_Toggle.isOn = canPlayMusic;

        // SendMessage finds HandleMusic and HandleSound by name on the Ui_Manager's GameObject, so
        // renaming those methods stops these calls without any error.
        Ui_Manager.Instance.SendMessage("HandleMusic", canPlayMusic);
        Ui_Manager.Instance.SendMessage("HandleSound", sound);

        PlayMenuMusic();
    }

    public void SetAudioListernerVolume(float value)
    {
        AudioListener.volume = value;
    }

    public void PlayMenuMusic()
    {
        if (canPlayMusic)
        {
            // Sets the listener back to full volume, which an earlier muted state may have set to
            // 0.
            SetAudioListernerVolume(1);
            BackGroundMusicMenu_Audio.Play();
            BattleMusic_Audio.Stop();
        }
        else
        {
            SetAudioListernerVolume(0);
        }
    }

    public void PlayBattleMusic()
    {
        if (canPlayMusic)
        {
            BackGroundMusicMenu_Audio.Stop();
            BattleMusic_Audio.Play();
        }
        else
        {
            SetAudioListernerVolume(0);
        }
    }

    public void MenuClick()
    {
        MenuClick_Audio.Play();
    }

    public void MenuBack()
    {
        MenuBack_Audio.Play();
    }

    public void InApp()
    {
        InApp_Audio.Play();
    }

    public void Reward()
    {
        Reward_Audio.Play();
    }

    public void UpgradeCard()
    {
        UpgradeCard_Audio.Play();
    }

    public void SpawnFail()
    {
        SpawnFail_Audio.Play();
    }

    private void InitBackGroundMusic()
    {
        // Ignoring the listener volume keeps this source audible even while the listener volume is
        // 0.
        this.BackGroundMusicMenu_Audio.ignoreListenerVolume = true;
        this.BackGroundMusicMenu_Audio.Play();
    }

    public void SetBackGroundMusicVolume(float value)
    {
        this.BackGroundMusicMenu_Audio.volume = value;
    }
}
