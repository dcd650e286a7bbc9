/*
 * Spins a progress sprite in a coroutine at 360 degrees per second, in opposite directions for
 * Right and Left, until StopProgress clears isRotating. Stopping leaves the sprite visible. The
 * rotation is reset to identity only if snapOnFinish was requested, and DisableIndicator hides the
 * sprite.
 */
using UnityEngine;
using System.Collections;

public class ProgressButton : NorvitiaMonoBehaviour {

	public enum pDirection{Right, Left}
	
	public Transform transProgressSprite;
	public pDirection rotateDirection = pDirection.Right;
	bool doSnapOnFinish = false;
	
	public bool isRotating{get;private set;}
	
	public void StartProgress(bool snapOnFinish=false){
		// A call made while already spinning is ignored, including its snapOnFinish value.
		if (!isRotating)
		{
			doSnapOnFinish = snapOnFinish;
			transProgressSprite.gameObject.SetActive(true);
			isRotating = true;
			// A spin stopped in this frame has not ended yet; it ends here, so only one turns.
			StopCoroutine("Rotate");
			StartCoroutine("Rotate");
		}
	}
	
	public void StopProgress(){
		isRotating = false;
	}
	
	IEnumerator Rotate(){
		while(isRotating){
            transProgressSprite.Rotate((rotateDirection == pDirection.Right ? Vector3.back : Vector3.forward) * 360f * Time.deltaTime);
			yield return null;
		}
		
		if (doSnapOnFinish)
		{
			transProgressSprite.localRotation = Quaternion.identity;
			doSnapOnFinish = false;
		}
	}
	
	public void DisableIndicator(){
		transProgressSprite.gameObject.SetActive(false);
	}
}
