using UnityEngine;

public class AutoDestroyIfNoChild : MonoBehaviour
{
	public System.Action destroyCallback;

	// Update is called once per frame
	void Update ()
	{
		// This is checked every frame; the callback runs once, just before the object is
		// destroyed, when its last child is gone.
		if (transform.childCount <= 0) {
			if (destroyCallback != null)
				destroyCallback ();
			Destroy (gameObject);
		}
	}
}
