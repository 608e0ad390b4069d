/*
 * Holds a candy's type and GameController; sample candies keep it null.
 */
using UnityEngine;

public class CandyController : MonoBehaviour
{
    public GameController GC;
    public int type;
}
