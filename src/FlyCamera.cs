using UnityEngine;

/// <summary>
/// A free camera for looking around: while it is enabled it owns the first player's view (Cam
/// leaves the view alone); the mouse turns it and the arrow keys, Page Up and Page Down move it.
/// </summary>
public class FlyCamera : MonoBehaviour
{
    static internal FlyCamera me;

    public float speed = 20;

    void OnEnable()
    {
        me = this;
    }

    void OnDisable()
    {
        if (me == this)
            me = null;
    }

    void LateUpdate()
    {
        Vector3 e = transform.eulerAngles;
        e.y += Input.GetAxis("Mouse X") * 5;
        e.x -= Input.GetAxis("Mouse Y") * 5;
        transform.eulerAngles = e;

        Vector3 move = Vector3.zero;
        if (Input.GetKey(KeyCode.UpArrow)) move.z += 1;
        if (Input.GetKey(KeyCode.DownArrow)) move.z -= 1;
        if (Input.GetKey(KeyCode.RightArrow)) move.x += 1;
        if (Input.GetKey(KeyCode.LeftArrow)) move.x -= 1;
        if (Input.GetKey(KeyCode.PageUp)) move.y += 1;
        if (Input.GetKey(KeyCode.PageDown)) move.y -= 1;
        // Unscaled time, so it flies while the game is paused too.
        transform.position += transform.rotation * move * speed * Time.unscaledDeltaTime;

        InputControl user = InputControl.GetFirstUser();
        if (user && user.unityCam)
        {
            Transform tr = user.unityCam.transform.parent;
            tr.position = transform.position;
            tr.rotation = transform.rotation;
        }
    }
}
