// Stand-in for Holoville.HOTween's tween settings, tweener, events, delegates and ease types.
using System;
using System.Collections.Generic;
using System.Reflection;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins;
using UnityEngine;

namespace Holoville.HOTween.Core
{
    public class TweenDelegate
    {
        public delegate void TweenCallback();
        public delegate void TweenCallbackWParms(TweenEvent p_callbackData);
    }
}

namespace Holoville.HOTween
{
    /// <summary>
    /// HOTween's own EaseType has many more curves than these five; any value Eased does not name
    /// gets EaseOutQuad's curve here.
    /// </summary>
    public enum EaseType
    {
        Linear,
        EaseInSine,
        EaseOutSine,
        EaseInOutSine,
        EaseOutQuad
    }

    /// <summary>
    /// HOTween's PathType also has Linear, but this stub defines only Curved, and PlugVector3Path
    /// ignores the path type it is given.
    /// </summary>
    public enum PathType
    {
        Curved
    }

    public class TweenEvent
    {
        public TweenEvent(object[] parms)
        {
            this.parms = parms;
        }

        public object[] parms { get; private set; }
    }

    public class TweenParms
    {
        internal readonly List<KeyValuePair<string, object>> props = new List<KeyValuePair<string, object>>();
        internal float delay;
        internal EaseType ease = EaseType.EaseOutQuad;
        internal TweenDelegate.TweenCallback onStart, onUpdate, onComplete;

        // endValue: float, int, long, Vector2, Vector3, Color, a Vector3 of Euler angles for a
        // Quaternion, or a PlugVector3Path for a Vector3.
        public TweenParms Prop(string propName, object endValue)
        {
            props.Add(new KeyValuePair<string, object>(propName, endValue));
            return this;
        }

        public TweenParms NewProp(string propName, object endValue)
        {
            props.Clear();
            return Prop(propName, endValue);
        }

        public TweenParms Ease(EaseType easeType)
        {
            ease = easeType;
            return this;
        }

        public TweenParms Delay(float seconds)
        {
            delay = seconds;
            return this;
        }

        public TweenParms OnStart(TweenDelegate.TweenCallbackWParms callback, params object[] parms)
        {
            onStart = () => callback(new TweenEvent(parms));
            return this;
        }

        public TweenParms OnUpdate(TweenDelegate.TweenCallback callback)
        {
            onUpdate = callback;
            return this;
        }

        public TweenParms OnComplete(TweenDelegate.TweenCallback callback)
        {
            onComplete = callback;
            return this;
        }

        public TweenParms OnComplete(TweenDelegate.TweenCallbackWParms callback, params object[] parms)
        {
            onComplete = () => callback(new TweenEvent(parms));
            return this;
        }
    }

    public class Tweener
    {
        private class PropTween
        {
            public MemberInfo member;
            public object start, end;
        }

        internal readonly object target;
        internal bool killed;
        private readonly float _duration;
        private readonly TweenParms _parms;
        private readonly List<PropTween> _props = new List<PropTween>();
        private float _elapsed;
        private bool _started;

        internal Tweener(object target, float duration, TweenParms parms)
        {
            this.target = target;
            _duration = duration;
            _parms = parms;
        }

        public void Kill()
        {
            killed = true;
        }

        internal void Advance(float deltaTime)
        {
            UnityEngine.Object unityTarget = target as UnityEngine.Object;
            if (target == null || (unityTarget is not null && unityTarget == null))
            {
                killed = true;
                return;
            }
            _elapsed += deltaTime;
            if (_elapsed < _parms.delay)
                return;
            if (!_started)
            {
                _started = true;
                Begin();
                _parms.onStart?.Invoke();
                if (killed)
                    return;
            }
            float t = _duration > 0f ? Math.Min(1f, (_elapsed - _parms.delay) / _duration) : 1f;
            foreach (PropTween prop in _props)
            {
                PlugVector3Path path = prop.end as PlugVector3Path;
                object value = path != null
                    ? path.GetPoint((Vector3)prop.start, Eased(path.ease, t))
                    : Lerp(prop.start, prop.end, Eased(_parms.ease, t));
                Set(prop.member, value);
            }
            _parms.onUpdate?.Invoke();
            if (t >= 1f && !killed)
            {
                killed = true;
                _parms.onComplete?.Invoke();
            }
        }

        // Start values are read when the tween starts, after its delay. Unknown names are skipped.
        private void Begin()
        {
            foreach (KeyValuePair<string, object> pair in _parms.props)
            {
                MemberInfo member = Find(target.GetType(), pair.Key);
                if (member == null)
                    continue;
                PropTween prop = new PropTween { member = member, start = Get(member), end = pair.Value };
                if (prop.start is Quaternion)
                {
                    // Euler angles, turned the short way round.
                    Vector3 from = ((Quaternion)prop.start).eulerAngles;
                    Vector3 to = (Vector3)prop.end;
                    prop.start = from;
                    prop.end = from + new Vector3(Turn(from.x, to.x), Turn(from.y, to.y), Turn(from.z, to.z));
                }
                _props.Add(prop);
            }
        }

        private static float Turn(float from, float to)
        {
            float delta = to - from;
            return delta - 360f * (float)Math.Round(delta / 360f);
        }

        private static MemberInfo Find(Type type, string name)
        {
            // NonPublic lets this stub tween private fields and properties, where HOTween tweens
            // only public ones. HOTween also logs a warning for a name it cannot use, while here
            // such a name is dropped silently in Begin.
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (; type != null; type = type.BaseType)
            {
                MemberInfo member = (MemberInfo)type.GetProperty(name, flags) ?? type.GetField(name, flags);
                if (member != null)
                    return member;
            }
            return null;
        }

        private object Get(MemberInfo member)
        {
            PropertyInfo property = member as PropertyInfo;
            return property != null ? property.GetValue(target) : ((FieldInfo)member).GetValue(target);
        }

        private void Set(MemberInfo member, object value)
        {
            PropertyInfo property = member as PropertyInfo;
            Type type = property != null ? property.PropertyType : ((FieldInfo)member).FieldType;
            if (type == typeof(Quaternion))
                value = Quaternion.Euler((Vector3)value);
            else if (value is double)
                value = Convert.ChangeType(value, type);
            if (property != null)
                property.SetValue(target, value);
            else
                ((FieldInfo)member).SetValue(target, value);
        }

        private static object Lerp(object from, object to, float t)
        {
            if (from is Vector3)
                return (Vector3)from + ((Vector3)to - (Vector3)from) * t;
            if (from is Vector2)
                return (Vector2)from + ((Vector2)to - (Vector2)from) * t;
            if (from is Color)
                return (Color)from + ((Color)to - (Color)from) * t;
            double start = Convert.ToDouble(from);
            return start + (Convert.ToDouble(to) - start) * t;
        }

        internal static float Eased(EaseType ease, float t)
        {
            switch (ease)
            {
                case EaseType.Linear: return t;
                case EaseType.EaseInSine: return 1f - (float)Math.Cos(t * Math.PI / 2);
                case EaseType.EaseOutSine: return (float)Math.Sin(t * Math.PI / 2);
                case EaseType.EaseInOutSine: return 0.5f * (1f - (float)Math.Cos(t * Math.PI));
                default: return t * (2f - t);
            }
        }
    }
}
