/*
 * On enable, plays one clip, then crossfades into the fallback clip when one is named.
 */
using UnityEngine;

public class CinematicAnimation : MonoBehaviour
{
	public Animation actor;
	public string anim2play;
	public string anim2fallback;

	public void OnEnable()
	{
		actor.Play(anim2play);
		if (anim2fallback != string.Empty)
		{
			actor.CrossFadeQueued(anim2fallback, 1f);
		}
	}
}
