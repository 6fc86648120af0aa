/*
 * Each click flips m_active and shows or hides the tutorial message; the first click shows it.
 */
using UnityEngine;

public class TutorialButton : MonoBehaviour
{
    private bool m_active;
    [SerializeField] private GameObject m_tutorialMessage;

    //called by OnClick
    public void TutorialPopup()
    {
        m_active = !m_active;
        m_tutorialMessage.SetActive(m_active);
    }
}
