/*
 * Turns a vertical mouse drag into a train change. The start point is taken on the first drag
 * frame, and past MIN_DRAG world units an upward drag calls Change(false) and a downward one calls
 * Change(true).
 */
using UnityEngine;

public class DragToChangeTrain : MonoBehaviour {
    public MenuRails menu;
    private Vector3 mousePos;
    private Vector3 deltaPos;
    private bool mouseDown = false;
    private const float MIN_DRAG = 1.5f;

    void Update() {
        if (Input.GetMouseButtonUp (0)) {
            mouseDown = false;
        }
    }

    void OnMouseDrag() {
        if (!mouseDown) {
            mouseDown = true;
            mousePos = Camera.main.ScreenToWorldPoint (Input.mousePosition);
        }
        deltaPos = Camera.main.ScreenToWorldPoint (Input.mousePosition) - mousePos;
        if(deltaPos.y > MIN_DRAG) {
            // Clearing mouseDown makes the next drag frame record a new start, so one long drag
            // can step several trains.
            mouseDown = false;
            menu.Change (false);
        }
        else if(deltaPos.y < -MIN_DRAG) {
            mouseDown = false;
            menu.Change (true);
        }
    }
}
