/*
 * Extends the clipped bar with an effect object that follows the bar's leading edge and flashes
 * when progress jumps. The extra InitPogressBar overload records the bar's world-space left edge
 * and full width. It then collects the effect's sprite renderers and particle systems, inactive
 * children included. A rise larger than the minimum starts a fast fade to opaque, then a slow fade
 * out that ends by deactivating the effect. The tweens target effectAlpha, so each step pushes
 * alpha to every collected renderer and particle system.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class ProgressBarClippedEffect : ProgressBarClipped {
	
	private float TOTALLY_OPAQUE = 1;
	private float TOTALLY_TRANSPARENT = 0;
	private const float EFFECT_APPEAR_TIME = 0.1f;
	private const float EFFECT_DISAPPEAR_TIME = 1.0f;
	
	private Transform _effectObject;
	private float _startPosX;
	private float _fullBarWidth;
	private float 	_minAffectValue;
	
	private List<SpriteRenderer> _effectRenderers;
	private List<ParticleSystem> _effectParticles;

	private float _currentEffectAlpha;
	private Tweener _currentAlphaTweener;
	//------------------------------------------------------------------
	public void InitPogressBar(Transform containerTransform,  int minValue, int maxValue, bool horizontal, Transform effectObject, float minAffectValue = 0)
	{
		_effectObject = effectObject;
		_minAffectValue = minAffectValue;
		base.InitPogressBar(containerTransform, minValue, maxValue, horizontal);
		// Bounds are local, so the width is scaled by the local scale. The left edge is half that
		// width left of the sprite's position, which is taken as the centre.
		_fullBarWidth = _progressBar.GetBounds().size.x * _progressBar.transform.localScale.x;
		_startPosX = _progressBar.transform.position.x - _fullBarWidth * 0.5f;

		Transform[] childTransforms = _effectObject.GetComponentsInChildren<Transform>(true);
		_effectRenderers = new List<SpriteRenderer>();
		_effectParticles = new List<ParticleSystem>();
		foreach(Transform child in childTransforms)
		{
			if (child.gameObject.renderer!=null && child.gameObject.renderer is SpriteRenderer)
				_effectRenderers.Add((SpriteRenderer)(child.gameObject.renderer));
					
			if (child.gameObject.particleSystem!=null)
				_effectParticles.Add(child.gameObject.particleSystem);
		}
		
		// Applies the starting alpha, 0 unless effectAlpha was set earlier, so the effect starts
		// hidden.
		UpdateEffectAlpha();
	}
	//------------------------------------------------------------------
	protected override void SetProgressBarDimensions()
	{
		base.SetProgressBarDimensions();
		if (_effectObject!=null && _progressBar!=null)
		{
			// On the 0 to 1 range the tweened value is a fraction. At 0.25, on a 4-unit bar
			// starting at x = -2, the effect sits at -1.
			GOUtils.SetGlobalX(_effectObject, _startPosX + _fullBarWidth * _pTweenedValue);
		}
	}
	
	//------------------------------------------------------------------
	protected override void TweenCompleted()
	{
		
	}
	//------------------------------------------------------------------
	public float effectAlpha
	{
		get
		{
			return _currentEffectAlpha;
		}
		set
		{
			_currentEffectAlpha = value;
			UpdateEffectAlpha();
		}
	}
	//------------------------------------------------------------------
	private void UpdateEffectAlpha()
	{
		foreach(var renderer in _effectRenderers)
		{
			var col = renderer.color;
			col.a = _currentEffectAlpha;
			renderer.color = col;
		}
		
		foreach(var particle in _effectParticles)
		{
			var col = particle.startColor;
			col.a = _currentEffectAlpha;
			particle.startColor = col;
		}
		
	}
	//------------------------------------------------------------------
	private void EffectHided()
	{
		_effectObject.gameObject.SetActive(false);
	}
	//------------------------------------------------------------------
	private void KillAllAlphaTweeners()
	{
		if (_currentAlphaTweener!=null)
			{
			_currentAlphaTweener.Kill();
			_currentAlphaTweener = null;
		}
	}
	//------------------------------------------------------------------
	private void TweenEffectFromAlpha()
	{
		_effectObject.gameObject.SetActive(true);
		
		// Killing the running tweener first lets a new jump restart the flash instead of two fades
		// fighting over effectAlpha.
		KillAllAlphaTweeners();
		_currentAlphaTweener = HOTween.To(this, EFFECT_APPEAR_TIME, new TweenParms()
			.NewProp("effectAlpha", TOTALLY_OPAQUE)
			.OnComplete(new TweenDelegate.TweenCallback(EffectShowed)));
	}

	
	//------------------------------------------------------------------
	private void EffectShowed()
	{
		_currentAlphaTweener = HOTween.To(this, EFFECT_DISAPPEAR_TIME, new TweenParms()
			.NewProp("effectAlpha", TOTALLY_TRANSPARENT)
			.OnComplete(new TweenDelegate.TweenCallback(EffectHided)));
	}
	//------------------------------------------------------------------
	public override void UpdateProgress(float progressValue)
	{
		// This is checked against the current tweened value before the base call starts the new
		// tween. With _minAffectValue 0.1, a move from 0.3 to 0.35 shows no effect, but 0.3 to 0.5
		// does.
		if (progressValue > _pTweenedValue && progressValue - _pTweenedValue > _minAffectValue)
			TweenEffectFromAlpha();
		
		base.UpdateProgress(progressValue);
	}
}
