/*
 * Plays background music on one AudioSource and sound effects on another. Start plays BGMusicClip1
 * and starts a coroutine that waits out each clip's length, then switches to BGMusicClip2 and then
 * BGMusicClip3, which keeps playing with no further switch. Other scripts call the Play...Sound
 * methods, and each fires a clip through PlayOneShot on SFXSource so overlapping effects don't cut
 * each other off.
 */
using System.Collections;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    [Header("- Audio Source - ")]
    [SerializeField] AudioSource BGMusicSource;
    [SerializeField] AudioSource SFXSource;

    [Header("- Public Clip - ")]
    public AudioClip BGMusicClip;
    public AudioClip BGMusicClip1;
    public AudioClip BGMusicClip2;
    public AudioClip BGMusicClip3;

    public AudioClip Walking;
    public AudioClip LvlUpgrade;
    public AudioClip LvlNotUpgrade;
    public AudioClip Click;
    public AudioClip Chat;
    public AudioClip Buy;
    public AudioClip NotBuy;

    private MenuButton menuButton;

    void Awake()
    {
        menuButton = FindObjectOfType<MenuButton>();
    }

    void Start()
    {
        BGMusicSource.clip = BGMusicClip1;
        BGMusicSource.Play();
        StartCoroutine(PlayMusicSequence());
    }

    private IEnumerator PlayMusicSequence()
    {
        // WaitForSeconds counts scaled time, so the coroutine stalls while Time.timeScale is 0.
        yield return new WaitForSeconds(BGMusicClip1.length);
        BGMusicSource.clip = BGMusicClip2;
        BGMusicSource.Play();
        yield return new WaitForSeconds(BGMusicClip2.length);

        BGMusicSource.clip = BGMusicClip3;
        BGMusicSource.Play();
    }

    public void PlayWalkingSound(AudioClip audioClip)
    {
        SFXSource.PlayOneShot(Walking);
    }

    public void PlayUpgradeSound(AudioClip audioClip)
    {
        SFXSource.PlayOneShot(LvlUpgrade);
    }

    public void PlayNotUpgradeSound(AudioClip audioClip)
    {
        SFXSource.PlayOneShot(LvlNotUpgrade);
    }

    public void PlayClickSound(AudioClip audioClip)
    {
        // Plays whatever clip the caller passes, while the other Play...Sound methods each play
        // their own field.
        SFXSource.PlayOneShot(audioClip);
    }


    public void PlayChatSound(AudioClip audioClip)
    {
        SFXSource.PlayOneShot(Chat);
    }

    public void PlayBuySound(AudioClip audioClip)
    {
        SFXSource.PlayOneShot(Buy);
    }

    public void PlayNotBuySound(AudioClip audioClip)
    {
        SFXSource.PlayOneShot(NotBuy);
    }
}
