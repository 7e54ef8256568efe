// Stand-in for Vectrosity (the line-drawing plug-in): VectorLine and its enums, with the members
// the game's scripts call. A line keeps its points, material and state; nothing is rendered.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
    public enum EndCap
    {
        Both,
    }

    public enum LineType
    {
        Continuous,
    }

    public enum Joins
    {
        Weld,
    }

    /// <summary>
    /// A 2D line in screen space. Width, line type and joins only shape the drawing, which this
    /// stand-in does not do.
    /// </summary>
    public class VectorLine
    {
        /// <summary>
        /// End caps registered by name: their type, material and textures.
        /// </summary>
        static Dictionary<string, object[]> endCaps = new Dictionary<string, object[]>();

        public string name { get; private set; }
        public Vector2[] points2 { get; private set; }
        public Material material { get; private set; }
        public string endCap { get; set; }
        public bool continuousTexture { get; set; }

        /// <summary>
        /// True once Draw has been called, until the line is destroyed.
        /// </summary>
        public bool isDrawn { get; private set; }

        public VectorLine(string lineName, Vector2[] linePoints, Material lineMaterial, float width, LineType lineType, Joins joins)
        {
            name = lineName;
            points2 = linePoints;
            material = lineMaterial;
        }

        /// <summary>
        /// Registers an end cap under a name, for lines whose endCap is that name.
        /// </summary>
        public static void SetEndCap(string name, EndCap capType, Material material, params Texture2D[] textures)
        {
            endCaps[name] = new object[] { capType, material, textures };
        }

        public static void RemoveEndCap(string name)
        {
            endCaps.Remove(name);
        }

        /// <summary>
        /// Destroys the line and sets the caller's reference to null.
        /// </summary>
        public static void Destroy(ref VectorLine line)
        {
            if (line != null)
            {
                line.isDrawn = false;
            }
            line = null;
        }

        /// <summary>
        /// Fills the line's points with a Catmull-Rom spline through the given points, from the first
        /// to the last.
        /// </summary>
        public void MakeSpline(Vector2[] splinePoints)
        {
            int segments = points2.Length - 1;
            int last = splinePoints.Length - 1;
            for (int i = 0; i <= segments; i++)
            {
                float t = (float)i / segments * last;
                int p = Math.Min((int)t, last - 1);
                float u = t - p;
                Vector2 p0 = splinePoints[Math.Max(p - 1, 0)];
                Vector2 p1 = splinePoints[p];
                Vector2 p2 = splinePoints[p + 1];
                Vector2 p3 = splinePoints[Math.Min(p + 2, last)];
                points2[i] = new Vector2(CatmullRom(p0.x, p1.x, p2.x, p3.x, u), CatmullRom(p0.y, p1.y, p2.y, p3.y, u));
            }
        }

        static float CatmullRom(float p0, float p1, float p2, float p3, float u)
        {
            return 0.5f * (2f * p1 + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * u * u + (3f * p1 - p0 - 3f * p2 + p3) * u * u * u);
        }

        public void Draw()
        {
            isDrawn = true;
        }
    }
}
