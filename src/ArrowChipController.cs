/*
 * Holds an arrow chip's drawn arrow child; copies point at their own child.
 */
using UnityEngine;

public class ArrowChipController : MonoBehaviour
{
    public GameObject arrow;
}
