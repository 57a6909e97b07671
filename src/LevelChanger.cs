/*
 * Starts the menu's fade-out animation from the play and save-and-play buttons. Update runs every
 * frame and attaches each button's listener once. The play button gets its listener after a
 * username is saved in PlayerPrefs, and the save button once the username field is non-blank and a
 * character index of 0 or more is selected.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;

public class LevelChanger : MonoBehaviour
{
    public Animator animator;

    public Button playButton;
    public Button savePlayButton;

    public TMP_InputField Username;

    private FirebaseController firebaseController;

    // Each button gets its fade listener once.
    private bool playListenerAdded;
    private bool saveListenerAdded;

    public void FadeToLevel(int levelIndex)
    {
        animator.SetTrigger("FadeOut");
    }

    private IEnumerator LoadLevelAfterDelay(int levelIndex)
    {
        yield return new WaitForSeconds(1.7f);

        SceneManager.LoadSceneAsync(levelIndex);   
    }

    private void Start()
    {
        firebaseController = GameObject.Find("FirebaseController").GetComponent<FirebaseController>();
    }

    private void Update()
    {
        // The flags stop a new listener being added every frame, which would make one click fire
        // the fade many times.
        if (!playListenerAdded && PlayerPrefs.GetString("user_username") != "")
        {
            playButton.onClick.AddListener(() => FadeToLevel(1));
            playListenerAdded = true;
        }

        if (!saveListenerAdded && Username.text.Trim() != "" && firebaseController.characterSelected >= 0)
        {
            savePlayButton.onClick.AddListener(() => FadeToLevel(1));
            saveListenerAdded = true;
        }
        
    }
    
}
