/*
 * Edits a 10 by 10 stage grid on screen and saves it. Init builds one panel per cell from
 * stageData and links each panel back to this controller, so a held click calls ChangeStageData
 * with the selected chip type, index and stored angle. SaveStageData flattens the grid row by row
 * into a StageDataToSave, adds the star times and a hash, writes it, then reads it back to
 * compare. ReLoadStage loads a saved stage into the grid and then calls Init to redraw it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using SVGImporter;

public class StageEditorController : MonoBehaviour
{
    public GameObject2[] stageChipBtns;
    public GameObject emptyPanel;
    public GameObject stageParent;
    public int selectedChipType;
    public int selectedChipIndex;
    StageDataToSave rawStageData;
    int stageIndex;
    public InputField stageIndexInput;
    public InputField stageIndexToLoadInput;
    public List<SVGAsset> panelImages = new List<SVGAsset>();
    public List<SVGAsset> candyImages = new List<SVGAsset>();
    /// <summary>
    /// Stored angle in quarter turns, indexed by chip type (0 panel, 1 candy) and chip index;
    /// ChangeStageData copies it into each cell that gets placed.
    /// </summary>
    public int[,] selectedChipAngles = new int[2, 100];

    /// <summary>
    /// The grid model, indexed by row i and column j; Init draws it and SaveStageData flattens it.
    /// </summary>
    StageChip[,] stageData = new StageChip[10, 10];

    public InputField[] starTimeInput = new InputField[3];
    /// <summary>
    /// Star time limits, kept strictly falling by ChangeStarTime.
    /// </summary>
    int[] starTimes = new int[3];

    private void Start()
    {
        stageIndex = 0;
        starTimes[0] = 30;
        starTimes[1] = 20;
        starTimes[2] = 10;
        Init();
    }

    void Init()
    {
        // stageParent의 프리팹들을 보여주는 함수이다.
        selectedChipType = 0;
        // The selection goes back to panel chip 1 on every rebuild, including the one after a
        // reload.
        selectedChipIndex = 1;
        rawStageData = new StageDataToSave();

        // Removes every previous panel except children tagged Grid; stageData itself is kept, so a
        // loaded stage survives the rebuild.
        foreach (Transform child in stageParent.transform)
        {
            if (child.gameObject.tag != "Grid")
            { 
                Destroy(child.gameObject);
            }
        }

        for (int i = 0; i < 10; ++i)
        {
            for (int j = 0; j < 10; ++j)
            {
                GameObject obj = Instantiate(emptyPanel);
                obj.transform.parent = stageParent.transform;
                RectTransform rt = obj.GetComponent<RectTransform>();
                // Centres 50-unit cells: row 0, column 0 lands at (-225, 225) and row 9, column 9
                // at (225, -225).
                rt.localPosition = new Vector2(-250 + j * 50 + 25, 200 - i * 50 + 25);
                // The cell keeps its panel so ChangeStageData can restyle it later.
                stageData[i, j].obj = obj;

                if (stageData[i, j].type == 0)
                {
                    stageData[i, j].obj.GetComponent<SVGImage>().vectorGraphics = panelImages[stageData[i, j].chipIndex];
                    stageData[i, j].obj.GetComponent<RectTransform>().sizeDelta = new Vector2(50, 50);
                    stageData[i, j].obj.GetComponent<RectTransform>().localRotation = Quaternion.Euler(0, 0, stageData[i, j].ang * 90);
                    // Panels go near the front of the sibling order and draw behind candies, which
                    // go to the end of the order and draw on top.
                    stageData[i, j].obj.transform.SetSiblingIndex(1);
                }
                else
                {
                    stageData[i, j].obj.GetComponent<SVGImage>().vectorGraphics = candyImages[stageData[i, j].chipIndex];
                    stageData[i, j].obj.GetComponent<RectTransform>().sizeDelta = new Vector2(70, 70);
                    stageData[i, j].obj.GetComponent<RectTransform>().localRotation = Quaternion.Euler(0, 0, stageData[i, j].ang);
                    stageData[i, j].obj.transform.SetSiblingIndex(100);
                }

                // Gives the panel its cell and this controller, so its click reaches
                // ChangeStageData(i, j).
                StageChipInfo info = obj.GetComponent<StageChipInfo>();
                info.i = i;
                info.j = j;
                info.stageEditorController = this;
            }
        }

        // Shows the current star times, which are the loaded ones after ReLoadStage.
        for (int i = 0; i < 3; ++i)
        {
            starTimeInput[i].text = starTimes[i] + "";
        }
    }

    public void ChangeStageData(int i, int j)
    {
        stageData[i, j].type = selectedChipType;
        stageData[i, j].chipIndex = selectedChipIndex;
        // Uses the angle set for this chip through SetStageChipAngle, or 0 if it was never
        // rotated.
        stageData[i, j].ang = selectedChipAngles[selectedChipType, selectedChipIndex];
        if (selectedChipType == 0)
        {
            stageData[i, j].obj.GetComponent<SVGImage>().vectorGraphics = panelImages[selectedChipIndex];
            stageData[i, j].obj.GetComponent<RectTransform>().sizeDelta = new Vector2(50, 50);
            stageData[i, j].obj.GetComponent<RectTransform>().localRotation = Quaternion.Euler(0, 0, stageData[i, j].ang * 90);
            stageData[i, j].obj.transform.SetSiblingIndex(1);
        }
        else
        {
            stageData[i, j].obj.GetComponent<SVGImage>().vectorGraphics = candyImages[selectedChipIndex];
            stageData[i, j].obj.GetComponent<RectTransform>().sizeDelta = new Vector2(70, 70);
            stageData[i, j].obj.GetComponent<RectTransform>().localRotation = Quaternion.Euler(0, 0, stageData[i, j].ang * 90);
            stageData[i, j].obj.transform.SetSiblingIndex(100);
        }
    }

    /// <summary>
    /// Keeps time[0] &gt; time[1] &gt; time[2]; a rejected value or a text that is no number puts
    /// back the old text. With 30, 20, 10, entering 25 in slot 2 is rejected.
    /// </summary>
    public void ChangeStarTime(int i)
    {
        int num;
        // Slot 0 is checked only against slot 1, slot 2 only against slot 1, and slot 1 against
        // both of its neighbours.
        if (!int.TryParse(starTimeInput[i].text, out num) || (i >= 1 && starTimes[i - 1] <= num) || (i <= 1 && starTimes[i + 1] >= num))
            starTimeInput[i].text = starTimes[i] + "";
        else
            starTimes[i] = num;
    }

    public void SelectStageChip(int index)
    {
        selectedChipType = 0;
        selectedChipIndex = index;
    }

    public void selectCandy(int index)
    {
        selectedChipType = 1;
        selectedChipIndex = index;

    }

    public void SetStageIndex()
    {
        // int.Parse throws on text that is not an integer, and stageIndex then stays as it was.
        stageIndex = int.Parse(stageIndexInput.text);
    }

    public void SetStageChipAngle(int ang)
    {
        if (selectedChipType == 1)
            return; // 캔디는 회전 없음
        if (selectedChipIndex < 2)
            return; // 시작, 끝 지점 회전 없음
        // Quarter turns wrap at 4: with 3 stored, a step of 1 gives 0.
        selectedChipAngles[selectedChipType, selectedChipIndex] = (selectedChipAngles[selectedChipType, selectedChipIndex] + ang) % 4;
        // Turns the chip's selection button as well, so its preview matches.
        stageChipBtns[selectedChipType].obj[selectedChipIndex].GetComponent<RectTransform>().localRotation = Quaternion.Euler(0, 0, selectedChipAngles[selectedChipType, selectedChipIndex] * 90);
    }

    public void SaveStageData()
    {
        // 각 배열을 1차원 배열로 바꿔서 저장한다.
        for (int i = 0; i < 10; ++i)
        {
            for (int j = 0; j < 10; ++j)
            {
                // Row-major flattening: row 2, column 5 goes to slot 25.
                rawStageData.type[i * 10 + j] = stageData[i, j].type;
                rawStageData.chipIndex[i * 10 + j] = stageData[i, j].chipIndex;
                rawStageData.ang[i * 10 + j] = stageData[i, j].ang;
            }
        }

        rawStageData.time = starTimes;
        // The hash mixes every cell, stageIndex and the star times; GenerateHash shows how.
        rawStageData.hash = GenerateHash();
        
        SaveJson.Save(rawStageData, "StageData_" + stageIndex);

        // Reads the same key back; every cell and star time must match for the success log.
        rawStageData =  SaveJson.Load(rawStageData, "StageData_" + stageIndex);
        
        bool issave = true;
        for (int i = 0; i < 10; ++i)
        {
            for (int j = 0; j < 10; ++j)
            {
                if (stageData[i, j].type != rawStageData.type[i * 10 + j] ||
                    stageData[i, j].chipIndex != rawStageData.chipIndex[i * 10 + j] ||
                    stageData[i, j].ang != rawStageData.ang[i * 10 + j])
                    issave = false;
            }
        }
        for (int i = 0; i < 3; ++i)
        {
            if (starTimes[i] != rawStageData.time[i])
                issave = false;
        }

        if (issave)
            Debug.Log("Save Successful");
        else
            Debug.Log("Save Failed");
        
    }

    void LoadStageData(int index)
    {
        // 스테이지 정보 불러오기
        rawStageData = SaveJson.Load(rawStageData, "StageData_" + index);

        // 원래의 배열로 바꿔 게임 스테이지 배열에 저장하기
        for (int i = 0; i < 10; ++i)
        {
            for (int j = 0; j < 10; ++j)
            {
                stageData[i, j].type = rawStageData.type[i * 10 + j];
                stageData[i, j].chipIndex = rawStageData.chipIndex[i * 10 + j];
                stageData[i, j].ang = rawStageData.ang[i * 10 + j];
            }
        }

        // The loaded star times replace the editor's, and Init then shows them.
        starTimes = rawStageData.time;
    }

    public void ReLoadStage()
    {
        // Loading comes before Init so the rebuilt panels show the loaded grid; stageIndex, which
        // saving uses, is not changed by this.
        LoadStageData(int.Parse(stageIndexToLoadInput.text));
        Init();
    }

    private int GenerateHash()
    {
        int key = 0;

        // The seed starts at stageIndex + 1, so the slot number enters every term. With stageIndex
        // 0, cell (0,0) of type 0 and chip 1 adds (0+1)*(1+3)*1 = 4. The seed then grows by 3 per
        // cell and doubles after each row.
        int seed = stageIndex+1;
        for (int i = 0; i < 10; ++i)
        {
            for (int j = 0; j < 10; ++j)
            {
                key += (stageData[i,j].type + seed) * (stageData[i,j].chipIndex+3) * seed;
                seed += 3;
            }

            seed *= 2;
        }

        for (int i = 0; i < 10; ++i)
        {
            for (int j = 0; j < 10; ++j)
            {
                // The second pass weighs angles with the seed left by the first pass, taking 3 off
                // per cell and halving it after each row.
                key += stageData[i, j].ang * seed;
                seed -= 3;
            }

            seed /= 2;
        }

        // Uses integer division of the star times: 30, 20 and 10 give (30 + 10) / 20 = 2.
        key *= (starTimes[0] + starTimes[2]) / starTimes[1];
        
        // Cubes key, keeps the remainder modulo 1000000000 and turns it non-negative.
        long ret = key * key * key;
        ret %= 1000000000;
        int num = (int)(ret);
        
        num = Mathf.Abs(num);
        Debug.Log(num);
        return num;
    }
}
