// Stand-in for the SVG Importer asset: the members the game's scripts use, with no drawing.
using UnityEngine;

namespace SVGImporter
{
    /// <summary>
    /// A blank placeholder for a piece of art, known by its name.
    /// </summary>
    public class SVGAsset : Object
    {
        public SVGAsset(string name)
        {
            this.name = name;
        }
    }

    public class SVGImage : MonoBehaviour
    {
        public SVGAsset vectorGraphics;
    }

    public class SVGRenderer : MonoBehaviour
    {
        public SVGAsset vectorGraphics;
        public Color color;
    }

    public class SVGCollider2D : MonoBehaviour
    {
        public float quality;
    }
}
