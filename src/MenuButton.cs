/*
 * Settings-menu handlers for buttons and sliders. Each click plays the shared click sound, the
 * settings panel is shown or hidden, and quality and volume choices are applied to the mixer and
 * saved to PlayerPrefs. Start restores the saved volumes first and then finds the AudioManager by
 * the Audio tag.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Audio;

public class MenuButton : MonoBehaviour
{
    [SerializeField] private GameObject MainMenuPanel;

    [SerializeField] private AudioMixer audioMixer;
    [SerializeField] private Slider musicSlider;
    [SerializeField] private Slider sfxSlider;

    private AudioManager audiomanager;

    public void Start()
    {
        RenderVolume();

        GameObject audioGameObject = GameObject.FindGameObjectWithTag("Audio");
        if (audioGameObject != null)
        {
            audiomanager = audioGameObject.GetComponent<AudioManager>();
        }

        if (audiomanager == null)
        {
            Debug.Log("AudioManager not found. Please ensure an AudioManager exists in the scene with the 'Audio' tag.");
        }
    }

    public void BackMainMenu()
    {
        audiomanager.PlayClickSound(audiomanager.Click);
    }

    public void OpenSettings()
    {
        audiomanager.PlayClickSound(audiomanager.Click);
        MainMenuPanel.SetActive(true);
    }

    public void CloseSettings()
    {
        audiomanager.PlayClickSound(audiomanager.Click);
        MainMenuPanel.SetActive(false);
    }

    public void Retry()
    {
        audiomanager.PlayClickSound(audiomanager.Click);
    }

    public void SetQuality(int qualityIndex)
    {
        QualitySettings.SetQualityLevel(qualityIndex);
        // The index is saved under the same key that Graphics reads on start.
        PlayerPrefs.SetInt("user_quality", qualityIndex);
    }

    public void SetMusicVolume()
    {
        float volume = musicSlider.value;
        // The slider's linear gain is turned into decibels for the mixer: 1 gives 0 dB, 0.5 about
        // -6 dB and 0.1 gives -20 dB.
        audioMixer.SetFloat("Music", Mathf.Log10(volume) * 20);
        PlayerPrefs.SetFloat("user_music", volume);
    }

    public void SetSFXVolume()
    {
        float volume = sfxSlider.value;
        audioMixer.SetFloat("SFX", Mathf.Log10(volume) * 20);
        PlayerPrefs.SetFloat("user_sfx", volume);
    }

    public void LoadVolume()
    {
        musicSlider.value = PlayerPrefs.GetFloat("user_music");
        SetMusicVolume();
        sfxSlider.value = PlayerPrefs.GetFloat("user_sfx");
        SetSFXVolume();
    }

    public void RenderVolume()
    {
        // Only the music key is checked. If it exists, both volumes load from PlayerPrefs;
        // otherwise the sliders' current values are applied and saved.
        if (PlayerPrefs.HasKey("user_music"))
        {
            LoadVolume();
        }
        else
        {
            SetMusicVolume();
            SetSFXVolume();
        }
    }

    public void SFXClick()
    {
        audiomanager.PlayClickSound(audiomanager.Click);
    }
}
