/*
 * A bonus item that can hold a hidden item child and a back sprite. While enabled, the back sprite
 * blinks by fading its alpha from 1 to 0 and back in half-second halves, each half starting the
 * other. Disable hides the sprite and kills its tweens. ShowItem reveals the hidden child, and
 * rewards are placed using the item's own transform.
 */
using UnityEngine;
using Holoville.HOTween;


public class GranniesBonusItem : BaseBonusItem
{
    private Transform _item;

    private tk2dSprite _back;

    public override void Init()
    {
        base.Init();
        _item = transform.FindChild("item");

        if (_item != null)
        {
            _item.gameObject.SetActive(false);
        }

        Transform backTransform = transform.FindChild("back");

        if (backTransform != null)
        {
            _back = backTransform.GetComponent<tk2dSprite>();

            _back.gameObject.SetActive(false);
        }
    }

    public override void Enable()
    {
        base.Enable();
        if (_back != null)
        {
            _back.gameObject.SetActive(true);
            // Resetting to full alpha makes each enable start the fade from fully visible, even if
            // an earlier blink was killed midway.
            _back.color = new Color(1, 1, 1, 1);
            startBlick();
        }
    }

    public override void Disable()
    {
        base.Disable();
        if (_back != null)
        {
            _back.gameObject.SetActive(false);

            // Killing the tweens on _back stops the two halves from restarting each other while
            // the sprite is hidden.
            HOTween.Kill(_back);
        }
    }

    public void ShowItem()
    {
        _item.gameObject.SetActive(true);
    }

    private void startBlick()
    {

        HOTween.To(_back, 0.5f, new TweenParms()
                .Prop("color", new Color(1, 1, 1, 0))
                .OnUpdate(updateBlick)
                .OnComplete(endBlick));

    }

    private void endBlick()
    {

        HOTween.To(_back, 0.5f, new TweenParms()
                .Prop("color", new Color(1, 1, 1, 1))
                .OnUpdate(updateBlick)
                .OnComplete(startBlick));
    }

    private void updateBlick()
    {
        // The sprite is rebuilt on each tween update so the changing color shows.
        _back.Build();
    }

    public override void InitBounds()
    {
        
    }

    public override void SetReward(string prefix, float reward)
    {
        base.SetReward(prefix, reward);

        redifineRewardPos();
    }

    protected override Transform getRewardTransform()
    {
        return transform;
    }
}
