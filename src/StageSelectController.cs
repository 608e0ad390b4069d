using UnityEngine;

public class StageSelectController : MonoBehaviour
{
    public GameController GC;
    public StageGenerator stageGenerator;

    /// <summary>
    /// Loads the stage saved under the index, counted from 0, and generates it.
    /// </summary>
    public void StartGame(int stage)
    {
        StageDataToSave rawStageData = SaveJson.Load(new StageDataToSave(), "StageData_" + stage);
        for (int k = 0; k < 100; ++k)
        {
            GC.stageData[k / 10, k % 10].type = rawStageData.type[k];
            GC.stageData[k / 10, k % 10].chipIndex = rawStageData.chipIndex[k];
            GC.stageData[k / 10, k % 10].ang = rawStageData.ang[k];
        }
        stageGenerator.GenerateStage();
    }
}
