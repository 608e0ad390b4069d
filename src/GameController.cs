/*
 * Stage state: a 10 by 10 cell grid filled from saves, door groups, five door flags.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameController : MonoBehaviour
{
    public List<List<GameObject>> doors = new List<List<GameObject>>();
    public bool[] doorsActive = new bool[5];
    public StageChip[,] stageData = new StageChip[10, 10];
}
