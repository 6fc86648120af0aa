using UnityEngine;
using UnityEngine.UI;

public class TimerBoxColourChange : MonoBehaviour
{
    [SerializeField] private Color m_newColor;
    private Color m_initialColor;

    // Start is called before the first frame update
    void Start()
    {
        // The initial colour is captured in Start, so TurnRed must not run before Start.
        m_initialColor = transform.gameObject.GetComponent<Image>().color;
    }

    //invoked via inspector
    public void TurnRed()
    {
        transform.gameObject.GetComponent<Image>().color = m_newColor;
    }

    public void ReturnToInitialColor()
    {
        transform.gameObject.GetComponent<Image>().color = m_initialColor;
    }
}
