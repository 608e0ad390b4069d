/*
 * Forwards this panel's grid cell i, j to the editor, but only while the left mouse button is
 * held.
 */
using UnityEngine;

public class StageChipInfo : MonoBehaviour
{
    public StageEditorController stageEditorController;
    public int i;
    public int j;

    public void ChangeStageData()
    {
        if (Input.GetMouseButton(0))
            stageEditorController.ChangeStageData(i, j);
    }
}
