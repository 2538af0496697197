/*
 * Places the effect at a start transform and its hit marker at a target, gives both transforms to
 * each non-null path animation, and plays named clips on the attached Animation.
 */
using UnityEngine;
using MEC;
public class BattleSocketVFX : MonoBehaviour {

		public PathAnimation[] movingObjects;
		public Transform itemHit;
		private Animation anim;
		// Use this for initialization
		void Start () {
		
		
				// Cached in Start, so PlayAnimation called before Start runs does nothing.
				anim = GetComponent<Animation> ();
		}
		
    public void Init(Transform start, Transform target)
    {
        this.transform.position = start.position;
        this.itemHit.position = target.position;
        for (int i = 0; i < movingObjects.Length; ++i)
        {
            if (movingObjects[i] != null)
            {
                movingObjects[i].startTransform = start;
                movingObjects[i].endTransform = target;
            }
        }
    }

		public void PlayAnimation(string animName){
				if(anim != null && ! string.IsNullOrEmpty(animName))
						anim.Play(animName);
				
		}
	 
		 
}
