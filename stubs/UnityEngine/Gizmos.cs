// Stands in for Unity's UnityEngine.Gizmos here: what is drawn is kept, with its colour, for
// Host.DrawGizmos to give back.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Gizmos
    {
        public sealed class Shape
        {
            public string Kind;
            public Color Color;
            public Vector3 From;
            public Vector3 To;
            public float Radius;
        }

        internal static readonly List<Shape> s_drawn = new List<Shape>();

        public static Color color { get; set; } = Color.white;

        public static void DrawLine(Vector3 from, Vector3 to)
        {
            s_drawn.Add(new Shape { Kind = "Line", Color = color, From = from, To = to });
        }

        public static void DrawSphere(Vector3 center, float radius)
        {
            s_drawn.Add(new Shape { Kind = "Sphere", Color = color, From = center, Radius = radius });
        }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
            s_drawn.Add(new Shape { Kind = "WireSphere", Color = color, From = center, Radius = radius });
        }
    }
}
