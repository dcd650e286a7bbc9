/*
 * At Start, and only in the premium version, shifts the object down by moveAmount: through the GUI
 * anchor's offset when one is set, otherwise through the transform's Y.
 */
using UnityEngine;

public class MoveDownOnPaid : MonoBehaviour {

	public Transform trans;
	public GuiAnchor guiAnchor;
    public float moveAmount = 100f;
	// Use this for initialization
	void Start () {
		if (trans == null)
			trans = transform;
		DoUpdate();
	}
	
    void DoUpdate() {
		if (Globals.norvitiaPlatform.IsPremiumVersion()) {
			if (guiAnchor != null) {
				guiAnchor.anchorOffset = new Vector2(guiAnchor.anchorOffset.x, guiAnchor.anchorOffset.y - moveAmount);
			} else
				trans.SetY(trans.localPosition.y - moveAmount);
		}
	}
}
