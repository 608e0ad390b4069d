/*
 * Start sets the BGM and SE toggles from SoundController's saved switches; Awake and SetTurnMode
 * do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingController : MonoBehaviour
{
    public SoundController SC;
    public Toggle BGM, SE;

    void Awake()
    {
    }
    
    void Start()
    {
        BGM.isOn = SC.BGMswitch_;
        SE.isOn = SC.SEswitch_;
    }

    public void SetTurnMode()
    {
    }
    
    
}
