/*
 * Handles a part-1 cage item. Animate shows the reward text and scales the "keys" child from 0.1
 * to full size over one second, then calls itemAnimated. ShowReward is used for cages that were
 * not picked: it shows the value and keys at once and calls itemAnimated after two seconds.
 */
using UnityEngine;
using System.Collections;

using Holoville.HOTween;

public class PippiesBonusItemFirst : BaseBonusItem
{

    public override void Init()
    {
        base.Init();
        _keys = transform.FindChild("keys").gameObject;
        _keys.SetActive(false);
    }
    protected override Transform getRewardTransform()
    {
        return transform.FindChild("keys");
    }
    GameObject _keys;
    public override void Animate()
    {
        _rewardText.gameObject.SetActive(true);
        // Scaling starts at a tenth of full size so the keys appear to grow; the reward sits on
        // this keys transform.
        _keys.transform.localScale = new Vector3(0.1f, 0.1f, 1f);
        HOTween.To(_keys.transform, 1,
            new TweenParms()
            .Prop("localScale", new Vector3(1f, 1f, 1f))
            .OnComplete(itemAnimated)
            );
        _keys.SetActive(true);
    }

    public override void ShowReward(float reward, string prefix)
    {
        SetReward(prefix, reward);
        _rewardText.gameObject.SetActive(true);
        _keys.SetActive(true);
        StartCoroutine(waitCorutine());
    }

    protected override void itemAnimated()
    {
        base.itemAnimated();
        _rewardText.gameObject.SetActive(true);
    }


    public override void InitBounds()
    {

    }

    public IEnumerator waitCorutine()
    {
        yield return new WaitForSeconds(2);
        itemAnimated();
    }
}
