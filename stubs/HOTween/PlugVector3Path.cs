// Stand-in for Holoville.HOTween's Vector3 path plugin: a curved path from the current value through the given points.
using UnityEngine;

namespace Holoville.HOTween.Plugins.Core
{
    public abstract class ABSTweenPlugin
    {
    }
}

namespace Holoville.HOTween.Plugins
{
    public class PlugVector3Path : Core.ABSTweenPlugin
    {
        private readonly Vector3[] _points;
        internal readonly EaseType ease;

        public PlugVector3Path(Vector3[] path, EaseType easeType, PathType pathType)
        {
            _points = path;
            ease = easeType;
        }

        // The orientation is not simulated.
        public PlugVector3Path OrientToPath()
        {
            return this;
        }

        // Catmull-Rom through start and the points, one equal share of t per segment.
        internal Vector3 GetPoint(Vector3 start, float t)
        {
            Vector3[] p = new Vector3[_points.Length + 1];
            p[0] = start;
            _points.CopyTo(p, 1);
            int last = p.Length - 1;
            if (last == 0)
                return start;
            float x = t * last;
            int i = Mathf.Min((int)x, last - 1);
            float u = x - i;
            Vector3 a = p[Mathf.Max(i - 1, 0)], b = p[i], c = p[i + 1], d = p[Mathf.Min(i + 2, last)];
            return 0.5f * (2f * b + (c - a) * u + (2f * a - 5f * b + 4f * c - d) * (u * u) + (3f * b - a - 3f * c + d) * (u * u * u));
        }
    }
}
