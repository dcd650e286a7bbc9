/*
 * Sizes a scrollable area. SetupMasks places the bottom mask from the screen height, the area's
 * offset and the ad banner, then sets the visible length to the gap between the masks;
 * SetupMasksAndScrollbar also fits the scrollbar to that height. SetupContentLength sets the
 * content length from the combined mesh bounds under the content container, in that container's
 * local space. FadeInScrollbar makes the bar and knob opaque, then fades both out with separate
 * tweens that clear their fields when done.
 */
using DG.Tweening;
using UnityEngine;
using System.Collections.Generic;

public class ScrollHelperBehavior : NorvitiaMonoBehaviour
{
    public tk2dUIScrollableArea scrollArea;

    public Transform transBottomMask;
    public Transform transTopMask;
	
    public tk2dSlicedSprite spriteScrollBarBackground;
    public tk2dSlicedSprite spriteScrollKnob;
	
	Transform _transScrollArea = null;
    /// <summary>
    /// Caches the scroll area's transform on first read; the assignment inside the return stores
    /// it.
    /// </summary>
    public Transform transScrollArea
    {
        get
        {
            return _transScrollArea = _transScrollArea != null
                                        ? _transScrollArea
                                        : scrollArea.transform;
        }
    }

    Sequence tweenChainScrollBarVisibilityBackground = null;
    Sequence tweenChainScrollBarVisibilityKnob = null;


    /// <summary>
    /// Sign pattern of a box's eight corners; scaled by a bounds' extents and added to its center,
    /// each entry gives one corner.
    /// </summary>
    static readonly Vector3[] boxExtents = new Vector3[] {
		new Vector3(-1, -1, -1),
		new Vector3( 1, -1, -1),
		new Vector3(-1,  1, -1),
		new Vector3( 1,  1, -1),
		new Vector3(-1, -1,  1),
		new Vector3( 1, -1,  1),
		new Vector3(-1,  1,  1),
		new Vector3( 1,  1,  1)
	};
	
	public Bounds GetRendererBoundsInChildren(Transform root,
  	                                                Transform transform)
	{
		return GetRendererBoundsInChildren(root, new HashSet<Transform>(), 
  		                                   transform, true);
	}
	
	public Bounds GetRendererBoundsInChildren(Transform root, HashSet<Transform> ignoreItems,
  	                                                Transform transform, bool includeAllChildren)
	{
		// The min starts at float.MaxValue and the max at float.MinValue, so the first corner
		// replaces both. If no mesh is found, they stay unchanged and a zero-size Bounds at the
		// origin is returned.
		Vector3 vectorMax = new Vector3(float.MinValue, float.MinValue, float.MinValue);
		Vector3 vectorMin = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
		
        Vector3[] minMax = new Vector3[] { vectorMin, vectorMax };

		GetRendererBoundsInChildren(root.worldToLocalMatrix, minMax, ignoreItems, 
		                            transform, includeAllChildren);
		
		var bounds = new Bounds();
		if (minMax[0] != vectorMin && minMax[1] != vectorMax)
		{
			bounds.SetMinMax(minMax[0], minMax[1]);
		}
		return bounds;
	}
 
    // for performance this method works with passed-in minMax vector so no
    // vector is allocated per transform.
    private void GetRendererBoundsInChildren(Matrix4x4 rootWorldToLocal, Vector3[] minMax, HashSet<Transform> ignoreItems,
                                             Transform t, bool includeAllChildren)
    {
		if (ignoreItems.Contains(t))
			return;
		
		MeshFilter meshFilter = t.GetComponent<MeshFilter>();
        if (meshFilter != null && meshFilter.sharedMesh != null)
        {
            Bounds bounds = meshFilter.sharedMesh.bounds;
			
			// Maps mesh space into root space, so every mesh's corners are compared in one frame.
			// For example, extents (1, 2, 0) centred at world (0, 5, 0) under a root at the origin
			// gives Y from 3 to 7.
			var transLocalToRoot = rootWorldToLocal * t.localToWorldMatrix;
			
			for (int i = 0; i < boxExtents.Length; i++)
			{
			    Vector3 localSpaceCorner = bounds.center +
                                           Vector3.Scale(bounds.extents,
                                                         boxExtents[i]);
				Vector3 pointInRootSpace = transLocalToRoot.MultiplyPoint(localSpaceCorner);

				minMax[0] = Vector3.Min(minMax[0], pointInRootSpace);
				minMax[1] = Vector3.Max(minMax[1], pointInRootSpace);
			}
		}
		
        for (int i = 0; i < t.childCount; i++)
        {
            Transform child = t.GetChild(i);
			
			// With includeAllChildren false, a child that has a Collider is skipped together with
			// its whole subtree.
			if (includeAllChildren == false)
			{
				// trim bounds by looking for a collider
				if (child.GetComponent<Collider>() != null)
				{
					continue;
				}
			}
			
            GetRendererBoundsInChildren(rootWorldToLocal, minMax, ignoreItems,
			                            child, includeAllChildren);
        }    
    }
    public float SetupMasks(bool ignoreAd=false, float bottomMaskAdditionalY = 0f)
    {
        // Screen extents height minus the area's distance from the origin and a 100-unit margin; a
        // height of 960 and y of -200 give 660. AdHeight is added back when no banner shows, when
        // the ad is ignored, or when the ad test hides ads.
        float visibleLength = Globals.norvitiaPlatform.ScreenExtentsHeight - Mathf.Abs(transScrollArea.localPosition.y) - 100;
		if (Globals.norvitiaPlatform.IsShowingBannerAd() == false || ignoreAd || ((NorvitiaAdSystem.Instance != null && NorvitiaAdSystem.Instance.AbTestNotShowAds())))
		{
            visibleLength += Globals.norvitiaPlatform.AdHeight;	
        }
		// The returned height is the distance from this bottom mask up to the top mask, so
		// bottomMaskAdditionalY shortens the view.
		transBottomMask.SetY(-visibleLength + bottomMaskAdditionalY);
		
		float scrollviewHeight = transTopMask.localPosition.y - transBottomMask.localPosition.y;
        scrollviewHeight = Mathf.Abs(scrollviewHeight);
		scrollArea.VisibleAreaLength = scrollviewHeight;

        return scrollviewHeight;
    }
	
	public void SetupMasksAndScrollbar(float bottomMaskAdditionalY = 0f)
	{
		float scrollviewHeight = SetupMasks(false, bottomMaskAdditionalY);
		// The scrollbar and its background are made 6 units shorter than the view. The masks are
		// already set even if the method returns early for lack of a scrollbar.
		scrollviewHeight -= 6;

		if (scrollArea.scrollBar == null)
		{
			Debug.Log("WARNING: Add scrollbar reference to the ScrollableArea");
			return;
		}
		else {
			tk2dUIScrollbar scrollbar = scrollArea.scrollBar;
			scrollbar.scrollBarLength = scrollviewHeight;
			spriteScrollBarBackground.dimensions = new Vector2(spriteScrollBarBackground.dimensions.x, scrollviewHeight);
		}
		UpdateMouseWheelScroll();
	}
	
	public void UpdateMouseWheelScroll()
	{
	}
	
	public void SetupContentLength(float additionalLength = 0f)
	{
        // Only the Y size of the content bounds is used, plus additionalLength.
        scrollArea.ContentLength = additionalLength + this.GetRendererBoundsInChildren(scrollArea.contentContainer.transform, scrollArea.contentContainer.transform).size.y;
        UpdateMouseWheelScroll();
	}
	
	public void FadeInScrollbar(float showLength = 1.5f)
	{
		if (scrollArea.scrollBar == null)
		{
			Debug.Log("WARNING: Add scrollbar reference to the ScrollableArea");
			return;
		}
		
		// Does nothing while the scrollbar is inactive. Running fades are killed first, so a
		// repeated call restarts the visible period instead of stacking fades.
		if (scrollArea.scrollBar.gameObject.activeSelf)
		{
			if( tweenChainScrollBarVisibilityBackground != null )
	        {
	            tweenChainScrollBarVisibilityBackground.Kill(false);
	            tweenChainScrollBarVisibilityBackground = null;
	        }
			if( tweenChainScrollBarVisibilityKnob != null )
	        {
	            tweenChainScrollBarVisibilityKnob.Kill(false);
	            tweenChainScrollBarVisibilityKnob = null;
	        }
		
			spriteScrollBarBackground.color = new Color(spriteScrollBarBackground.color.r, spriteScrollBarBackground.color.g, spriteScrollBarBackground.color.b, 1);
			spriteScrollKnob.color = new Color(spriteScrollKnob.color.r, spriteScrollKnob.color.g, spriteScrollKnob.color.b, 1);
			
			tweenChainScrollBarVisibilityBackground = DOTween.Sequence();
	
	        tweenChainScrollBarVisibilityBackground.OnComplete(OnCompleteTweenBackground);
	
	        // Stays opaque for showLength seconds, then fades alpha to 0 over 0.8 s; the default
	        // of 1.5 s gives 2.3 s in all.
	        tweenChainScrollBarVisibilityBackground.AppendInterval(showLength);
	        tweenChainScrollBarVisibilityBackground.Append(spriteScrollBarBackground.DOColor(new Color(spriteScrollBarBackground.color.r, spriteScrollBarBackground.color.g, spriteScrollBarBackground.color.b, 0), 0.8f));
	
	        tweenChainScrollBarVisibilityBackground.Play();	
			
			tweenChainScrollBarVisibilityKnob = DOTween.Sequence();
	
	        tweenChainScrollBarVisibilityKnob.OnComplete(OnCompleteTweenKnob);
	
	        tweenChainScrollBarVisibilityKnob.AppendInterval(showLength);
	        tweenChainScrollBarVisibilityKnob.Append(spriteScrollKnob.DOColor(new Color(spriteScrollKnob.color.r, spriteScrollKnob.color.g, spriteScrollKnob.color.b, 0), 0.8f));
	
	        tweenChainScrollBarVisibilityKnob.Play();	
		}
	}
	
	void OnCompleteTweenBackground()
	{
		tweenChainScrollBarVisibilityBackground = null;
	}
	void OnCompleteTweenKnob()
	{
		tweenChainScrollBarVisibilityKnob = null;
	}
}
