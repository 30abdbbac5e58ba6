using UnityEngine;

/// <summary>
/// Plays an animation's default clip even when it is already playing.
/// </summary>
public static class AnimationExtension
{
	public static void ForcePlay(this Animation animation, bool rewind)
	{
		if (rewind)
		{
			animation.Rewind();
		}
		animation.Play();
	}

	public static void ForcePlay(this Animation animation, float time)
	{
		animation.Play();
		animation[animation.clip.name].time = time;
	}
}
