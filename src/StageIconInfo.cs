/*
 * Logs the clicked icon's index and starts the game at index minus one, so icon 1 starts 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class StageIconInfo : MonoBehaviour
{
    public GameObject number, image;
    
    public int index;
    public StageSelectController stageSelectController;
    
    public void OnClick()
    {
        Debug.Log(index);
        stageSelectController.StartGame(index - 1);
    }
}
