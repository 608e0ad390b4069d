using UnityEngine;

public class SwitchChip : MonoBehaviour
{
    /// <summary>
    /// The door group that the switch belongs to.
    /// </summary>
    public int type;
}
