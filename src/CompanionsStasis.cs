using UnityEngine;

/// <summary>
/// Counts the companions liberated into stasis. Nothing else sets GameManager.companionsStasis,
/// so it registers itself there.
/// </summary>
public class CompanionsStasis : MonoBehaviour
{
    public int stasisCount;

    void Start()
    {
        GameManager.Gm.companionsStasis = this;
    }

    public void AddStasis()
    {
        stasisCount++;
    }
}
