using UnityEngine;

public class WallInfo : MonoBehaviour
{
    /// <summary>
    /// "door", "switch", "sand", "arrow", or another word for a plain chip.
    /// </summary>
    public string type;
}
