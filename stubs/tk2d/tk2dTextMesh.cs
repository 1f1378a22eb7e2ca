// Stand-in for 2D Toolkit's text mesh, font data, camera and UI mask: state only, nothing is drawn.
using UnityEngine;

public class tk2dFontData
{
    public Vector2 texelSize = new Vector2(0.01f, 0.01f);
}

public class tk2dTextMesh : MonoBehaviour
{
    // Placeholder glyph size in local units: there is no font to measure.
    private const float CharWidth = 0.1f;
    private const float LineHeight = 0.15f;

    // Serialized as in 2D Toolkit; the font (never set here) is a new one's.
    [field: SerializeField] public string text { get; set; } = "";
    [field: SerializeField] public int maxChars { get; set; } = 16;
    [field: SerializeField] public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
    [field: SerializeField] public Vector3 scale { get; set; } = new Vector3(1f, 1f, 1f);
    [field: SerializeField] public TextAnchor anchor { get; set; } = TextAnchor.LowerLeft;
    public tk2dFontData font { get; set; } = new tk2dFontData();

    public void ForceBuild()
    {
    }

    public Bounds GetEstimatedMeshBoundsForString(string str)
    {
        string[] lines = (str ?? "").Split('\n');
        int longest = 0;
        foreach (string line in lines)
            longest = Mathf.Max(longest, line.Length);
        Vector3 size = new Vector3(longest * CharWidth * scale.x, lines.Length * LineHeight * scale.y, 0f);
        return new Bounds(Vector3.zero, size);
    }
}

public class tk2dCamera : MonoBehaviour
{
    public Camera ScreenCamera
    {
        get { return GetComponent<Camera>(); }
    }
}

public class tk2dUIMask : MonoBehaviour
{
    public Vector2 size = new Vector2(1f, 1f);

    public void Build()
    {
    }
}
