using UnityEngine;
using SVGImporter;

public class ProjectController : MonoBehaviour
{
    public UIController UIC;
    public int firstStage;
    public int candyThemeIndex;
    // Colour themes: one colour per theme for each list of renderers that UIC holds.
    public int colorThemeIndex;
    public Color[] color1, color2, color_sand;

    public void SetTheme()
    {
        foreach (SVGRenderer renderer in UIC.color1_obj)
            renderer.color = color1[colorThemeIndex];
        foreach (SVGRenderer renderer in UIC.color2_obj)
            renderer.color = color2[colorThemeIndex];
        foreach (SVGRenderer renderer in UIC.color_sand_obj)
            renderer.color = color_sand[colorThemeIndex];
    }
}
