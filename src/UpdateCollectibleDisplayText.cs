/*
 * Keeps its own pickup count and last known total, and writes "picked/total" into the TextMeshPro
 * text.
 */
using TMPro;
using UnityEngine;

public class UpdateCollectibleDisplayText : MonoBehaviour
{
    private int m_collectedCollectibles;
    private int m_totalAmountCollectibles;

    public void UpdateCollectedAmount()
    {
        m_collectedCollectibles++;
        // Redraws with the stored total, so 2/5 becomes 3/5.
        UpdateText(m_totalAmountCollectibles);
    }

    public void UpdateText(int totalAmount)
    {
        m_totalAmountCollectibles = totalAmount;
        GetComponent<TextMeshProUGUI>().text = string.Format("Collectibles picked up: {0}/{1}", m_collectedCollectibles, totalAmount);
    }
}
