/*
 * Turns the assigned camera toward this object's position through the "look at" context menu.
 */
using UnityEngine;

/// <summary>
/// 给相机绑定,始终保持视野在当前物体上
/// </summary>
public class CameraLookAt : MonoBehaviour {
    public Camera camera;
    [ContextMenu("look at")]
    public void LookAtMe()
    {
        camera.transform.LookAt(this.transform.position);
    }
}
