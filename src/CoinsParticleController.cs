/*
 * Singleton that flies batches of coin objects along curved HOTween paths from a start point to a
 * target, raising TargetAchievedEvent as each coin arrives. Targets can be registered under a key
 * and then used through animateCoinsToTargets. Each coin is created inactive and becomes visible
 * when its delayed tween starts. It is removed and destroyed when the tween completes, and
 * OnDestroy kills and destroys any coins still in flight.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins.Core;
using Holoville.HOTween.Plugins;
using System.Collections.Generic;

public class CoinsParticleController : MonoBehaviour
{
    public GameObject Particle;

    private static CoinsParticleController _instance;
    private List<GameObject> _particles;
    private Dictionary<ParticleTargetsConstant, Vector3> _targets;

    public static CoinsParticleController Instance
    {
        get { return _instance; }
    }

    //========================================================================

    public delegate void TargetAchievedEventHandler();
    public event TargetAchievedEventHandler TargetAchievedEvent;

    //========================================================================

    // Use this for initialization
    void Awake ()
    {
        // A later instance destroys its own GameObject, so only the first one survives scene
        // loads.
        if (_instance != null)
        {
            Destroy(this.gameObject);
            return;
        }

        _instance = this;
        DontDestroyOnLoad(this.gameObject);

        _particles = new List<GameObject>();
        _targets = new Dictionary<ParticleTargetsConstant, Vector3>();
	}

    void OnDestroy ()
    {
        if (_particles != null)
        {
            while(_particles.Count > 0)
            {
                GameObject coin = _particles[0];
                HOTween.Kill(coin.transform);
                _particles.RemoveAt(0);
                Destroy(coin);
            }
        }
    }

    public void animateCoins(Vector3 from, Vector3 to, float delay = 0.05f, CoinsParticleAnimationsType type = CoinsParticleAnimationsType.SIMPLE_BEZIER_CURVE, int coinsCount = 40)
    {
        for (int count = 0; count < coinsCount; count++)
        {
            GameObject particle = Instantiate(Particle) as GameObject;
            particle.transform.position = from;
            particle.SetActive(false);

            // The control point comes from GeometryUtils with a random offset between -3 and -0.5,
            // so each coin takes its own arc.
            Vector3 controlPoint = GeometryUtils.BuildNormalFromLineCenter(from.x, from.y, to.x, to.y, -UnityEngine.Random.Range(0.5f, 3));
            // Both path points keep the particle's own z, so the z of the target is ignored.
            Vector3[] points = new Vector3[] { new Vector3(controlPoint.x, controlPoint.y, particle.transform.position.z), new Vector3(to.x, to.y, particle.transform.position.z) };
            
            _particles.Add(particle);
            // Плавно в цель
            HOTween.To(particle.transform, 0.5f,
                new TweenParms()
                .Prop("position", new PlugVector3Path(points, EaseType.Linear, PathType.Curved).OrientToPath())
                .Delay(delay * count)
                .OnStart(coinsAnimStart, particle)
                .OnComplete(coinsAnimComplete, particle));
        }
    }

    public void animateCoinsToTargets(Vector3 from, ParticleTargetsConstant targetType, float delay = 0.05f, CoinsParticleAnimationsType type = CoinsParticleAnimationsType.SIMPLE_BEZIER_CURVE, int coinsCount = 30)
    {
        // Throws KeyNotFoundException if targetType was never registered.
        animateCoins(from, _targets[targetType], delay, type, coinsCount);
    }

    public void registerTargets(ParticleTargetsConstant targetType, Vector3 pos)
    {
        // Registering a key that already exists keeps the old position; call deleteTargets first
        // to move a target.
        if (!_targets.ContainsKey(targetType))
        {
            _targets.Add(targetType, pos);
        }
    }

    public void deleteTargets(ParticleTargetsConstant targetType)
    {
        if (_targets.ContainsKey(targetType))
        {
            _targets.Remove(targetType);
        }
    }

    private void coinsAnimStart(TweenEvent tweenEvent)
    {
        (tweenEvent.parms[0] as GameObject).SetActive(true);
    }

    private void coinsAnimComplete(TweenEvent tweenEvent)
    {
        _particles.Remove(tweenEvent.parms[0] as GameObject);
        Destroy(tweenEvent.parms[0] as GameObject);

        // Fires once per coin, so a default batch of 40 raises it 40 times.
        if (TargetAchievedEvent != null)
        {
            TargetAchievedEvent();
        }
    }
}
