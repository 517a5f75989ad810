using UnityEngine;

public class ModelRotate : MonoBehaviour {

    public static int RotateSpeed=20;

	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

        transform.Rotate(Vector3.up, Time.deltaTime * RotateSpeed);
	}
}
