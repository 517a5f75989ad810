/*
 * Handles clicks on the scene. A double click whose ray hits a collider on layer 10 asks
 * MainCamera for the small field of view.
 */
using FairyGUI;
using UnityEngine;

public class DragHelper {
    private GGraph Backgroud;
    private GameObject DragCamera;
    private Ray ray;
    private RaycastHit hit;

    public DragHelper(Main main) {
        DragCamera = GameObject.Find("Origin");
        Backgroud = main.Self.GetChild("turn").asGraph;
    }

    public void Click(EventContext evt) {
        if (evt.inputEvent.isDoubleClick) {
            ray = UnityEngine.Camera.main.ScreenPointToRay(Input.mousePosition);

            // The ray runs from the main camera through the mouse position, so single clicks and
            // misses leave the camera unchanged.
            if (Physics.Raycast(ray, out hit)) {
                GameObject go = hit.collider.gameObject;
                if (go != null && go.layer == 10) {
                    SingletonObject<MainCamera>.Instance.ChangeFov(MainCamera.FovType.Small);
                }
            }
        }
    }
}
