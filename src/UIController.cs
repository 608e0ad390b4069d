using System.Collections.Generic;
using UnityEngine;
using SVGImporter;

public class UIController : MonoBehaviour
{
    // Renderers painted by ProjectController.SetTheme with the colour of the same name.
    public List<SVGRenderer> color1_obj = new List<SVGRenderer>();
    public List<SVGRenderer> color2_obj = new List<SVGRenderer>();
    public List<SVGRenderer> color_sand_obj = new List<SVGRenderer>();
}
