/*
 * Places a racing sprite near the left screen edge. Ran moves it to a finish X near the right
 * edge, using a randomly picked easing curve and setting the animator's running flag. When the run
 * ends, a reward label is shown: the player's label floats up with a sound, and any other label
 * holds still for the same second. The label is then hidden and RewardShowed fires, so a
 * controller can chain on one bug.
 */
using UnityEngine;
using Holoville.HOTween;

public class BugScript : MonoBehaviour {

	public float IndentStart;

	private EaseType[] EASY_TYPES;

	public Animator _anim;

	private float _posXFinish;

	private AutoScaleTextMesh _rewardText;

    public float Reward
    {
        get;
        set;
    }

    public bool IsPlayer
    {
        get;
        set;
    }

    public System.Action RewardShowed
    {
        get;
        set;
    }

	// Use this for initialization
	void Start () {

		Transform body = transform.FindChild ("body");

		Vector3 pos = transform.position;

		// This is the left edge of the visible world plus half the body width, so the body's left
		// side sits on the edge; IndentStart then shifts it right.
		float posX = MainScript.WorldScreenRectangle.xMin + body.GetComponent<tk2dSprite> ().GetBounds ().size.x / 2 + IndentStart;

		transform.position = new Vector3 (posX, pos.y, pos.z);
		
		_anim = GetComponent<Animator> ();

		_anim.SetBool ("IsRanning", false);

		EASY_TYPES = new EaseType[]{EaseType.Linear, EaseType.EaseInSine, EaseType.EaseOutSine, EaseType.EaseInOutSine};

		// The finish mirrors the start, 0.8 world units plus IndentStart in from the right edge.
		// Start must run before Ran, which reads this value and EASY_TYPES.
		_posXFinish = MainScript.WorldScreenRectangle.xMax - 0.8f - IndentStart;

	}

	public void Ran(float speed)
	{
		_anim.SetBool ("IsRanning", true);

        // speed is used as the tween duration in seconds, so a larger value gives a slower bug.
        HOTween.To(transform, speed, new TweenParms()
                .Prop("position", new Vector3(_posXFinish, transform.position.y, transform.position.z))
                .Ease(getRandomEaseType())
                .OnComplete(OnRanComplete));
	}

	private EaseType getRandomEaseType()
	{
		int id = Random.Range (0, EASY_TYPES.Length);

		return EASY_TYPES [id];
	}

	private void OnRanComplete()
	{
		_anim.SetBool ("IsRanning", false);

        _rewardText = transform.FindChild("reward").GetComponent<AutoScaleTextMesh>();

        _rewardText.gameObject.SetActive(true);
        _rewardText.Text = '+' + StringUtils.GetStringWithSeparator(Reward, 3, " ");

		if (IsPlayer) {

            SoundManager.Instance.playSfx("bonusWin");

            HOTween.To(_rewardText.transform, 1f, new TweenParms()
				.Prop ("position", new Vector3 (_rewardText.transform.position.x, _rewardText.transform.position.y + 1f, _rewardText.transform.position.z))
				.OnComplete (rewardShowComplete));

		} else
        {
            // The target equals the current position, so the label stays still but
            // rewardShowComplete still runs after one second.
            HOTween.To(_rewardText.transform, 1f, new TweenParms()
				.Prop ("position", new Vector3 (_rewardText.transform.position.x, _rewardText.transform.position.y, _rewardText.transform.position.z))
				.OnComplete (rewardShowComplete));
		}
	}

	private void rewardShowComplete()
	{
		_rewardText.gameObject.SetActive (false);

        if(RewardShowed != null)
        {
            RewardShowed.Invoke();
        }
	}

}
