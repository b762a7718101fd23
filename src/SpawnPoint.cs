using UnityEngine;

/// <summary>
/// Where the team arrives when it comes from fromLevelID; TeamManager falls back to the first
/// spawn point when none matches.
/// </summary>
public class SpawnPoint : MonoBehaviour
{
    public string fromLevelID;
}
