/*
 * Binds a BaseCounter to a tk2dTextMesh and shows the counter's value as a dollar amount on every
 * tick and at the end. Init must be called first; it replaces any DoTick and DoEnd handlers
 * already on the counter.
 */
using System;
using UnityEngine;

public class BaseCounterTextFieldController : MonoBehaviour
{
	private BaseCounter _counter;
	private tk2dTextMesh _textMesh;
	private bool _needSound;

	public void Init(BaseCounter counter, tk2dTextMesh textMesh)
	{
		_counter = counter;
		_textMesh = textMesh;

		// attach action handlers to counter
		_counter.DoTick = new Action<BaseCounter>(tickHandler);
		_counter.DoEnd = new Action<BaseCounter>(endHandler);
	}

	public void SetValue(double value, bool needSound = false)
	{
		// Stopping without completion keeps the current value, so the new animation continues from
		// what is shown rather than jumping to the old target.
		_counter.StopWork(false);
		_counter.StartWork(value);

		_needSound = needSound;

		if (_needSound == true) {
			SoundManager.Instance.playSfx ("coins_win", 0.7f, SoundInterruptType.Interrupt);
		}
	}

	private void tickHandler(BaseCounter counter)
	{
		updateText ();
	}

	protected void endHandler(BaseCounter counter)
	{
		updateText ();
		SoundManager.Instance.stopSfx( "coins_win");
	}

	protected void updateText ()
	{
		// The value is rounded up before formatting. Zero or negative values show empty text.
		if (_counter.CurrentValue > 0) {
			_textMesh.text = "$ " + StringUtils.GetStringWithSeparator (Math.Ceiling (_counter.CurrentValue), 3, " ");
		} else {
			_textMesh.text = string.Empty;
		}
	}
}
