using UnityEngine;

public class BackGroundCamera : MonoBehaviour {
    public GameObject uiCamera;
	// Update is called once per frame
	void Update () {
        if (this.transform.position!=uiCamera.transform.position)
        {
            this.transform.position = uiCamera.transform.position;
        }
	}
}
