using UnityEngine;

public static class hInput {

    /// <summary>
    /// When the finger is not down, this returns a default Touch. Callers cannot tell it from a
    /// real touch except by its fields.
    /// </summary>
    public static Touch TouchByFingerId(int fingerId) {
        for (int i = 0; i < Input.touchCount; i++) {
            Touch t = Input.touches[i];
            if (t.fingerId == fingerId) {
                return t;
            }
        }
        return new Touch();
    }

    /// <summary>
    /// Only the first two touches count, and only when both moved this frame. A positive result
    /// means the fingers moved closer, which is a pinch in. Example: 200 px apart before and 180 px
    /// now returns 20.
    /// </summary>
    public static float PinchToZoom() {
        if (Input.touchCount >= 2) {
            // These values are not used.
            float a = 0.5f;
            float b = 0.5f;

            // Store both touches.
            Touch touchZero = Input.GetTouch(0);
            Touch touchOne = Input.GetTouch(1);

            // Find the position in the previous frame of each touch.
            if (touchZero.phase == TouchPhase.Moved && touchOne.phase == TouchPhase.Moved) {
                Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
                Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

                // Find the magnitude of the vector (the distance) between the touches in each frame.
                float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
                float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

                // Find the difference in the distances between each frame.
                float deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;
                return deltaMagnitudeDiff;
            }
        }
        return 0;
    }
}
