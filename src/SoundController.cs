/*
 * Plays background music and sound effects, gated by two switches. Awake reads the saved BGM and
 * SE flags into BGMswitch_ and SEswitch_, with on as the default, but the switches that take
 * effect start on. Update keeps the music volume at 1 or 0 to match BGMswitch. ToggleBGM and
 * ToggleSE flip a switch and store it as 1 or 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoundController : MonoBehaviour
{
    public AudioSource BGM, gameClear, gameOver, button;
    public bool BGMswitch, SEswitch;
    public bool BGMswitch_, SEswitch_;

    void Awake()
    {
        BGMswitch_ = PlayerPrefs.GetInt("BGM", 1) == 1;
        SEswitch_ = PlayerPrefs.GetInt("SE", 1) == 1;
        BGMswitch = true;
        SEswitch = true;
    }

    void Start()
    {
        BGM.volume = BGMswitch? 1: 0;
        BGM.Play();
    }

    void Update()
    {
        BGM.volume = BGMswitch? 1: 0;
    }

    public void GameClear()
    {
        // When SEswitch is off, the effect is skipped rather than played at zero volume.
        if (SEswitch)
            gameClear.Play();
    }

    public void GameOver()
    {
        if (SEswitch)
            gameOver.Play();
    }

    public void Button()
    {
        if (SEswitch)
            button.Play();
    }

    public void ToggleBGM()
    {
        BGMswitch = !BGMswitch;
        BGM.volume = BGMswitch? 1: 0;
        PlayerPrefs.SetInt("BGM", BGMswitch? 1: 0);
        PlayerPrefs.Save();
    }

    public void ToggleSE()
    {
        SEswitch = !SEswitch;
        PlayerPrefs.SetInt("SE", SEswitch? 1: 0);
        PlayerPrefs.Save();
    }
}
