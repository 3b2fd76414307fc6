// Stand-in for the Vectrosity line library: a line keeps its points, colours, width and state; Draw
// has nothing to render.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
    /// <summary>The object that carries a line in the hierarchy.</summary>
    public class VectorObject2D : MonoBehaviour
    {
        public VectorLine vectorLine;
    }

    public enum LineType { Continuous, Discrete, Points }

    public class VectorLine
    {
        public string name;
        public List<Vector2> points2;
        public Texture texture;
        public float lineWidth;
        public LineType lineType;
        public bool active = true;
        public Color color = Color.white;
        /// <summary>Colours set for single segments, by segment index.</summary>
        public readonly Dictionary<int, Color> segmentColors = new Dictionary<int, Color>();
        public RectTransform rectTransform { get; }
        public int drawCount { get; private set; }

        public VectorLine(string name, List<Vector2> points, Texture texture, float width, LineType lineType)
        {
            this.name = name;
            points2 = points;
            this.texture = texture;
            lineWidth = width;
            this.lineType = lineType;
            var go = new GameObject(name);
            go.AddComponent<VectorObject2D>().vectorLine = this;
            rectTransform = go.GetComponent<RectTransform>();
        }

        public void SetColor(Color newColor)
        {
            color = newColor;
            segmentColors.Clear();
        }

        public void SetColor(Color newColor, int index) => segmentColors[index] = newColor;

        public void Draw() => drawCount++;

        public static void Destroy(ref VectorLine line)
        {
            if (line != null) Object.Destroy(line.rectTransform.gameObject);
            line = null;
        }
    }
}
