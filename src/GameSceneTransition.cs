/*
 * Plays a fade-out animation and loads a scene by build index 1.3 seconds later. Start wires the
 * three buttons so that end-day and restart load index 1 and home loads index 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameSceneTransition : MonoBehaviour
{
    public Animator animator;

    public Button endDayButton;
    public Button restartButton;
    public Button homeButton;

    public void FadeToLevel(int levelIndex)
    {
        animator.SetTrigger("FadeOutGame");

        StartCoroutine(LoadLevelAfterDelay(levelIndex));
    }

    private IEnumerator LoadLevelAfterDelay(int levelIndex)
    {
        // The wait gives the FadeOutGame animation time to play before the scene switches.
        yield return new WaitForSeconds(1.3f);

        SceneManager.LoadSceneAsync(levelIndex);   
    }

    private void Start()
    {
        endDayButton.onClick.AddListener(() => FadeToLevel(1));
        restartButton.onClick.AddListener(() => FadeToLevel(1));
        homeButton.onClick.AddListener(() => FadeToLevel(0));
    }
}
