/*
 * Drags this object by the frame-to-frame world delta of the mouse or the first touch.
 * Vector3.zero in lastMousePosition means there is no previous sample, so the first frame of a
 * drag only records the position. Any step that would leave the object outside the rectangle from
 * (0,0) to the resolution bounds is rejected whole, not clamped.
 */
using UnityEngine;
using BaaBaaPlane;
using Env = BaaBaaPlane.Env;

public class DragItem : MonoBehaviour
{

    private bool isMouseDown = false;
    private Vector3 lastMousePosition = Vector3.zero;

    public void ResetState()
    {
        isMouseDown = false;
        lastMousePosition = Vector3.zero;
    }

    void Update()
    {
        // With zero or one touch, the mouse button state controls dragging. With two or more
        // touches, the first touch moves the object every frame and no press is needed.
        if (Input.touchCount <= 1)
        {
            if (Input.GetMouseButtonDown(0))
            {
                isMouseDown = true;
            }
            else if (Input.GetMouseButtonUp(0))
            {
                ResetState();
            }

            if (isMouseDown)
            {
                // The zero sentinel also matches a real sample at the world origin, which is then
                // treated as no previous sample.
                if (lastMousePosition != Vector3.zero)
                {
                    Vector3 deltaPos = Camera.main.ScreenToWorldPoint(Input.mousePosition) - lastMousePosition;

                    Vector3 target = transform.position + deltaPos;
                    if (target.x > 0 && target.y > 0 && target.x < Env.User.ResolutionWidth && target.y < Env.User.ResolutionHeight)
                    {
                        transform.position += deltaPos;
                    }
                }

                // The position is recorded even when the step was rejected, so the next delta is
                // measured from the pointer, not from the object.
                lastMousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            }
        }
        else
        {
            var mousePosition = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
            if (lastMousePosition != Vector3.zero)
            {
                Vector3 deltaPos = mousePosition - lastMousePosition;

                Vector3 target = transform.position + deltaPos;
                if (target.x > 0 && target.y > 0 && target.x < Env.User.ResolutionWidth && target.y < Env.User.ResolutionHeight)
                {
                    transform.position += deltaPos;
                }
            }

            // The touch path never resets this value, so a later touch gesture continues from the
            // last recorded sample.
            lastMousePosition = mousePosition;
        }
    }
}
