using UnityEngine;

/// <summary>
/// One cell of a stage. A struct, so the cells of a new StageChip[10, 10] are ready to fill.
/// </summary>
public struct StageChip
{
    public int type;
    public int chipIndex;
    public int ang;
    public GameObject obj;
}
