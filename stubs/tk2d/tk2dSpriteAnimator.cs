// Stand-in for 2D Toolkit's sprite animator: plays a clip on the engine clock and raises its events.
using System;
using UnityEngine;

/// <summary>
/// Frames here carry only the event flag, so advancing a frame changes no sprite; 2D Toolkit's
/// animator also sets each frame's sprite.
/// </summary>
[Serializable]
public class tk2dSpriteAnimationFrame
{
    public bool triggerEvent;
}

[Serializable]
public class tk2dSpriteAnimationClip
{
    public tk2dSpriteAnimationFrame[] frames = new tk2dSpriteAnimationFrame[0];
    public float fps = 30f;

    public tk2dSpriteAnimationFrame GetFrame(int frame)
    {
        return frames[frame];
    }
}

public class tk2dSpriteAnimator : MonoBehaviour
{
    // Length of a clip that has no frames.
    private const float EmptyClipTime = 0.1f;

    public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted;
    public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip, int> AnimationEventTriggered;

    [SerializeField] private tk2dSpriteAnimationClip _defaultClip;
    private tk2dSpriteAnimationClip _clip;
    private float _time;
    private int _frame;
    private bool _playing;

    public tk2dSpriteAnimationClip DefaultClip
    {
        get { return _defaultClip ?? (_defaultClip = new tk2dSpriteAnimationClip()); }
        set { _defaultClip = value; }
    }

    public void Play()
    {
        Play(DefaultClip);
    }

    public void Play(tk2dSpriteAnimationClip clip)
    {
        _clip = clip ?? DefaultClip;
        _time = 0f;
        _frame = -1;
        _playing = true;
    }

    public void Stop()
    {
        _playing = false;
    }

    public void SetFrame(int frame)
    {
        tk2dSpriteAnimationClip clip = _clip ?? DefaultClip;
        _time = frame / clip.fps;
        _frame = frame - 1;
    }

    void Update()
    {
        if (!_playing)
            return;
        tk2dSpriteAnimationClip clip = _clip;
        int count = clip.frames.Length;
        _time += Time.deltaTime;
        int reached = Mathf.Min((int)(_time * clip.fps), count - 1);
        while (_frame < reached && _playing && _clip == clip)
        {
            _frame++;
            if (clip.frames[_frame] != null && clip.frames[_frame].triggerEvent && AnimationEventTriggered != null)
                AnimationEventTriggered(this, clip, _frame);
        }
        float length = count > 0 ? count / clip.fps : EmptyClipTime;
        // Every clip plays once and then raises AnimationCompleted; 2D Toolkit's clips have a wrap
        // mode, and looping ones do not complete.
        if (_playing && _clip == clip && _time >= length)
        {
            _playing = false;
            if (AnimationCompleted != null)
                AnimationCompleted(this, clip);
        }
    }
}
