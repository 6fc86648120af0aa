/*
 * Starts a coroutine in Start that waits m_videoLength seconds (five) and then loads the MainMenu
 * scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class IntroWaiter : MonoBehaviour
{
    private float m_videoLength = 5f;

    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(WaitForVideo());
    }

    private IEnumerator WaitForVideo()
    {
        yield return new WaitForSeconds(m_videoLength);
        SceneManager.LoadScene("MainMenu");
    }
}
