/*
 * Handles a part-2 chest item. Animate routes the end of the chest's animation to itemAnimated,
 * which shows the reward text. ShowReward sets the value, fades the chest to 75% alpha and plays
 * the same animation.
 */
using UnityEngine;
using Holoville.HOTween;

public class PippiesBonusItemSecond : BaseBonusItem
{
    PippiesBonusCheast _cheast;

    public override void Init()
    {
        _cheast = transform.FindChild("cheast").GetComponent<PippiesBonusCheast>();
        base.Init();
    }
    public override void InitBounds()
    {

    }


    public override void Animate()
    {
        _cheast.OnAnimEnd = itemAnimated;
        _cheast.PlayAnim();
    }
    protected override void itemAnimated()
    {
        base.itemAnimated();
        _rewardText.gameObject.SetActive(true);

    }
    protected override Transform getRewardTransform()
    {
        return transform;
    }
    public override void ShowReward(float reward, string prefix)
    {
        SetReward(prefix, reward);
        _cheast.GetComponent<tk2dSprite>().color = new Color(1, 1, 1, 0.75f);
        Animate();
    }
}
