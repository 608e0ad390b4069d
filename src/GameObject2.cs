using UnityEngine;

/// <summary>
/// The palette buttons of one chip type.
/// </summary>
[System.Serializable]
public class GameObject2
{
    public GameObject[] obj;
}
