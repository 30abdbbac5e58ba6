/*
 * Holds one UI object with its transform, animation, default animation state and main widget, and
 * offers helpers to show, hide, animate and destroy it. Assign fills every field from a GameObject
 * and clears them all for null. Rebuild calls Assign and then sets the object's active state. The
 * animation helpers expect gameObject and animation to be set before they are called.
 */
using System;
using UnityEngine;

/// <summary>
/// Storage and quick access to some properties, basically with convenient helper functions.
/// </summary>
[Serializable]
public sealed class UICache
{
    public GameObject gameObject;
    public Transform transform;
    public Animation animation;
    public AnimationState defaultAnimState;

    public UISprite sprite;
    public UITexture texture;
    public UILabel label;
    public UIWidget widget;

    public UICache(GameObject gameObjectTarget)
    {
        // Passes the object's current activeSelf, so construction leaves its active state as it
        // was; a null target clears all fields.
        Rebuild(gameObjectTarget, null != gameObjectTarget && gameObjectTarget.activeSelf);
    }

    public UICache(Transform transformTarget)
    {
        var gameObjectTarget = null != transformTarget ? transformTarget.gameObject : null;
        Rebuild(gameObjectTarget, null != gameObjectTarget && gameObjectTarget.activeSelf);
    }

    public void Assign(GameObject gameObjectTarget)
    {
        if (null != gameObjectTarget)
        {
            gameObject = gameObjectTarget;
            transform = gameObjectTarget.transform;
            animation = gameObjectTarget.GetComponent<Animation>();
            // The default state is the one for the animation's current clip; with no clip it stays
            // null.
            if (null != animation && null != animation.clip)
                defaultAnimState = animation[animation.clip.name];
            else
                defaultAnimState = null;
            texture = null;
            label = null;
            widget = null;
            // Only one widget type is kept, checked in order sprite, texture, label; the first
            // found becomes widget and the later fields stay null.
            sprite = gameObjectTarget.GetComponent<UISprite>();
            if (null != sprite)
            {
                this.widget = sprite;
            }
            else
            {
                texture = gameObjectTarget.GetComponent<UITexture>();
                if (null != texture)
                {
                    this.widget = texture;
                }
                else
                {
                    label = gameObjectTarget.GetComponent<UILabel>();
                    if (null != label)
                    {
                        widget = label;
                    }
                }
            }
        }
        else
        {
            this.gameObject = null;
            this.transform = null;
            this.animation = null;
            this.defaultAnimState = null;
            this.sprite = null;
            this.texture = null;
            this.label = null;
            this.widget = null;
        }
    }

    public void Rebuild(bool visible)
    {
        Rebuild(this.gameObject, visible);
    }

    public void Rebuild(GameObject gameObjectTarget, bool visible)
    {
        Assign(gameObjectTarget);
        if (gameObject)
            gameObject.SetActive(visible);
    }

    public void ChangeAnim(string name)
    {
        if (animation)
        {
            var newClip = animation.GetClip(name);
            ChangeAnimByClip(newClip);
        }
    }

    public void ChangeAnimByClip(AnimationClip newClip)
    {
        // Does nothing for a null clip or the clip already set, so defaultAnimState is not
        // replaced needlessly.
        if (newClip && animation.clip != newClip)
        {
            animation.clip = newClip;
            defaultAnimState = animation[newClip.name];
        }
    }

    public void ChangeAnimByClipAndState(AnimationClip newClip, AnimationState newState)
    {
        if (newClip && animation.clip != newClip)
        {
            animation.clip = newClip;
            defaultAnimState = newState;
        }
    }

    public static void Destroy(UICache target)
    {
        // The target test is the implicit operator below, a null check only; the gameObject test
        // also rejects destroyed objects. Exceptions are logged as warnings instead of being
        // thrown.
        if (target && target.gameObject)
        {
            try
            {
                UnityEngine.Object.Destroy(target.gameObject);
            }
            catch (Exception e)
            {
                Debug.LogWarning(e);
            }
        }
    }

    public static void Destroy(UICache target, float t)
    {
        if (target && target.gameObject)
        {
            try
            {
                UnityEngine.Object.Destroy(target.gameObject, t);
            }
            catch (Exception e)
            {
                Debug.LogWarning(e);
            }
        }
    }

    public void AnimationPlayAndShow(bool play, bool isRewind = true)
    {
        if (play)
        {
            if (!gameObject.activeSelf)
                gameObject.SetActive(true);

            // With isRewind false, an animation that is already playing is left running instead of
            // restarting.
            if (isRewind || !animation.isPlaying)
                animation.ForcePlay(true);
        }
        else
        {
            if (gameObject.activeSelf)
                gameObject.SetActive(false);
        }
    }

    public void AnimationPlayAndShow(bool play, float time)
    {
        if (play)
        {
            gameObject.SetActive(true);

            animation.ForcePlay(time);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    public bool AnimationAutoHide()
    {
        if (gameObject.activeSelf)
        {
            // Hides once the animation has stopped or the default state has reached the end
            // (normalized time 1 or more); returns true only when this call hid it.
            if ((null != animation && !animation.isPlaying)
                || (null != defaultAnimState && 1f <= defaultAnimState.normalizedTime))
            {
                gameObject.SetActive(false);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Determine validness of cache.
    /// </summary>
	public static bool IsValid(UICache cache)
    {
        return null != cache && cache.gameObject;
    }

    /// <summary>
    /// True for any non-null reference, even when its gameObject was destroyed; IsValid also checks
    /// the gameObject.
    /// </summary>
    public static implicit operator bool(UICache cache)
    {
        return null != cache;
    }
}
