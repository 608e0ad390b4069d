/*
 * Builds the playable stage from a 10 by 10 grid. GenerateStage first clears the walls and candies
 * left from the last build. InitStage then takes the grid from the saved stage PC.firstStage when
 * isSample is set, or from GC.stageData otherwise, and spawns a wall prefab or a candy for each
 * cell. While spawning, it files doors into GC.doors and renderers into UIC's colour lists, then
 * calls PC.SetTheme. ChangeCandyTheme later re-skins the candies kept in generatedCandyList.
 */
using System.Collections.Generic;
using UnityEngine;
using SVGImporter;

public class StageGenerator : MonoBehaviour
{
    public ProjectController PC;
    public GameController GC;

    public GameObject can, candyHolder, defaultStageChip, stageChip_Jump, defaultCandy;
    public List<GameObject> stageChips = new List<GameObject>();
    public List<SVGAsset> stageChipImage = new List<SVGAsset>();
    public List<candyThemeUnit> candyImage = new List<candyThemeUnit>();
    public List<GameObject> generatedCandyList = new List<GameObject>();
    /// <summary>
    /// When set, the stage is loaded from a save and built in Start, and candies are given no GC.
    /// </summary>
    public bool isSample;

    /// <summary>
    /// The grid from the last InitStage; outside sample mode it is the same array as GC.stageData.
    /// </summary>
    StageChip[,] stageData;



    void Start()
    {
        // Otherwise Start builds nothing, and the stage appears only when GenerateStage is called.
        if (isSample)
        {
            GenerateStage();
        }

    }

    public void GenerateStage()
    {
        // Clearing runs first so old chips leave the colour lists before new ones join.
        DestroyAllChildren();
        InitStage();
    }

    /// <summary>
    /// Children tagged "CandyChecker" are kept. Every renderer of a child, its own children's too,
    /// leaves UIC's theme lists before the child is destroyed.
    /// </summary>
    void DestroyAllChildren()
    {
        foreach (Transform child in can.transform)
        {
            if (child.gameObject.tag != "CandyChecker")
            {
                foreach (SVGRenderer renderer in child.gameObject.GetComponentsInChildren<SVGRenderer>())
                {
                    PC.UIC.color1_obj.Remove(renderer);
                    PC.UIC.color2_obj.Remove(renderer);
                    PC.UIC.color_sand_obj.Remove(renderer);
                }
                Destroy(child.gameObject);
            }
        }
        // Candies are destroyed without list removal, since InitStage never adds their renderers
        // to UIC's lists.
        foreach(Transform child in candyHolder.transform)
        {
            Destroy(child.gameObject);
        }
    }

    void InitStage()
    {
        // Rebuilds five door groups, all active, before any door is filed.
        GC.doors.Clear();

        for (int i = 0; i < 5; ++i)
        {
            GC.doors.Add(new List<GameObject>());
            GC.doorsActive[i] = true;
        }

        // Drops the old candies from the list, so ChangeCandyTheme touches only candies from this
        // build.
        generatedCandyList.Clear();

        if (isSample)
        {
            stageData = new StageChip[10, 10];
            StageDataToSave rawStageData = new StageDataToSave();

            // Sample stages read the key StageData_ plus PC.firstStage and unflatten it row by
            // row, using index i * 10 + j.
            rawStageData = SaveJson.Load(rawStageData, "StageData_" + PC.firstStage);
            // 1차원 배열로 저장된 스테이지 데이터를 2차원 배열로 변환하기
            for (int i = 0; i < 10; ++i)
            {
                for (int j = 0; j < 10; ++j)
                {
                    stageData[i, j].type = rawStageData.type[i * 10 + j];
                    stageData[i, j].chipIndex = rawStageData.chipIndex[i * 10 + j];
                    stageData[i, j].ang = rawStageData.ang[i * 10 + j];
                }
            }
        } else
        {
            stageData = GC.stageData;
        }

        for (int i = 0; i < 10; ++i)
        {
            for (int j = 0; j < 10; ++j)
            {
                // 벽인 경우
                if (stageData[i, j].type == 0)
                {
                    // Wall chip 0 spawns nothing and leaves the cell empty.
                    if (stageData[i, j].chipIndex != 0)
                    {
                        GameObject stageChip = Instantiate(stageChips[stageData[i, j].chipIndex], Vector2.zero, Quaternion.identity);
                        stageChip.transform.parent = can.transform;
                        // Uses 0.9-unit cells centred on can: row 0, column 0 sits at (-4.05,
                        // 4.05) and row 9, column 9 at (4.05, -4.05).
                        stageChip.transform.localPosition = new Vector2(-4.5f + j * 0.9f + 0.45f, 3.6f - i * 0.9f + 0.45f);
                        stageChip.transform.localRotation = Quaternion.Euler(0, 0, stageData[i, j].ang * 90);
                        stageChip.transform.localScale = Vector2.one * 2f;
                        if(stageChip.GetComponent<SVGCollider2D>() != null)
                            stageChip.GetComponent<SVGCollider2D>().quality = 0.9f;

                        int chipIndex = stageData[i, j].chipIndex;
                        // WallInfo.type decides the handling, so the prefab needs a WallInfo; a
                        // null type falls to default.
                        switch(stageChip.GetComponent<WallInfo>().type)
                        {
                            case "door":
                                // The door group is chipIndex / 2 - 3 in integer math: chips 6 and
                                // 7 go to group 0, chips 14 and 15 to group 4, and only groups 0
                                // to 4 exist.
                                GC.doors[chipIndex/2 - 3].Add(stageChip);
                                break;
                            case "switch":
                                PC.UIC.color1_obj.Add(stageChip.GetComponent<SwitchChipParent>().obj.GetComponent<SVGRenderer>());
                                // The switch type is (chipIndex + 1) / 2 - 3: chip 5 or 6 gives 0,
                                // and chip 7 gives 1.
                                stageChip.GetComponent<SwitchChipParent>().col.GetComponent<SwitchChip>().type = (chipIndex + 1) / 2 - 3;
                                break;
                            case "sand":
                                foreach (Transform child in stageChip.transform)
                                {
                                    // Each direct child of a sand chip joins the sand colour list.
                                    PC.UIC.color_sand_obj.Add(child.GetComponent<SVGRenderer>());
                                }
                                break;
                            case "arrow":
                                PC.UIC.color1_obj.Add(stageChip.GetComponent<SVGRenderer>());
                                GameObject childarrow = stageChip.GetComponent<ArrowChipController>().arrow;
                                // The arrow body takes the first colour and its arrow child the
                                // second.
                                PC.UIC.color2_obj.Add(childarrow.GetComponent<SVGRenderer>());
                                break;
                            default:
                                if(chipIndex > 0)
                                    PC.UIC.color1_obj.Add(stageChip.GetComponent<SVGRenderer>());
                                break;
                        }
                    }
                }
                // 캔디인 경우
                else if (stageData[i, j].type == 1)
                {
                    GameObject candy = Instantiate(defaultCandy, Vector2.zero, Quaternion.identity);
                    candy.transform.parent = candyHolder.transform;
                    candy.transform.localPosition = new Vector2(-4.5f + j * 0.9f + 0.45f, 3.6f - i * 0.9f + 0.45f);
                    candy.transform.localScale = Vector2.one * 0.95f;
                    // Sample candies are left without a GC.
                    if(!isSample)
                        candy.GetComponent<CandyController>().GC = GC;
                    // The stored chip index lets ChangeCandyTheme pick the matching image later.
                    candy.GetComponent<CandyController>().type = stageData[i, j].chipIndex;
                    candy.GetComponent<SVGRenderer>().vectorGraphics = candyImage[PC.candyThemeIndex].candies[stageData[i, j].chipIndex];
                    // Candies 2 and 3 get their circle collider enabled, and every other candy its
                    // box collider.
                    if(stageData[i, j].chipIndex == 2 || stageData[i, j].chipIndex == 3)
                    {
                        candy.GetComponent<CircleCollider2D>().enabled = true;
                    }
                    else
                    {
                        candy.GetComponent<BoxCollider2D>().enabled = true;
                    }
                    generatedCandyList.Add(candy);
                }
            }
        }
        // Called only after every renderer of the new stage is in UIC's lists.
        PC.SetTheme();
    }

    public void ChangeCandyTheme()
    {
        foreach(GameObject candy in generatedCandyList)
        {
            // Takes the image from the current theme's candies at each candy's stored type.
            candy.GetComponent<SVGRenderer>().vectorGraphics = candyImage[PC.candyThemeIndex].candies[candy.GetComponent<CandyController>().type];
        }
    }

}
