// Stand-in for Holoville.HOTween's engine: a hidden object whose Update advances every tween on the frame clock.
using System.Collections.Generic;
using UnityEngine;

namespace Holoville.HOTween
{
    public class HOTween : MonoBehaviour
    {
        private static HOTween _instance;
        private readonly List<Tweener> _tweens = new List<Tweener>();

        public static void Init(bool permanentInstance)
        {
            Ticker();
        }

        public static Tweener To(object target, float duration, string propName, object endValue)
        {
            return To(target, duration, new TweenParms().Prop(propName, endValue));
        }

        public static Tweener To(object target, float duration, TweenParms parms)
        {
            Tweener tweener = new Tweener(target, duration, parms);
            Ticker()._tweens.Add(tweener);
            return tweener;
        }

        // Kills the given tweener, or every tween of the given target.
        public static void Kill(object target)
        {
            if (_instance == null)
                return;
            foreach (Tweener tweener in _instance._tweens)
            {
                if (tweener == target || tweener.target == target)
                    tweener.Kill();
            }
        }

        // Re-created when a reset has destroyed it; its tweens go with it.
        private static HOTween Ticker()
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("HOTween");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<HOTween>();
            }
            return _instance;
        }

        void Update()
        {
            float deltaTime = Time.deltaTime;
            foreach (Tweener tweener in _tweens.ToArray())
            {
                if (!tweener.killed)
                    tweener.Advance(deltaTime);
            }
            _tweens.RemoveAll(t => t.killed);
        }
    }
}
