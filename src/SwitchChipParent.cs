/*
 * Links a switch chip to its drawn child and its SwitchChip child.
 */
using UnityEngine;

public class SwitchChipParent : MonoBehaviour
{
    public GameObject obj, col;
}
