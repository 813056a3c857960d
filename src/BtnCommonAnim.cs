/*
 * Pushes the target down by offset local units while the pointer is held, and restores the
 * position captured in Start on release.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class BtnCommonAnim : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{

	private Vector3 oriPosition;

	public float offset = 7;

	public Transform targetTransform;

    // Use this for initialization
    void Start()
    {
        if(targetTransform==null)
        {
            // With no target assigned, the button moves itself.
            targetTransform = transform;
        }

        oriPosition = targetTransform.localPosition;
    }

    public void OnPointerDown(PointerEventData eventData)
	{
		targetTransform.localPosition = new Vector3(oriPosition.x,oriPosition.y - offset,oriPosition.z);
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		targetTransform.localPosition = oriPosition;
	}
}
