/*
 * Holds a chip button's type and index as two integers.
 */
using UnityEngine;
using UnityEngine.UI;

public class StageChipBtnInfo : MonoBehaviour
{
    public int type;
    public int index;
}
