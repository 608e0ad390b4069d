using System.Collections.Generic;
using SVGImporter;

/// <summary>
/// One candy theme: an image per candy index.
/// </summary>
[System.Serializable]
public class candyThemeUnit
{
    public List<SVGAsset> candies = new List<SVGAsset>();
}
