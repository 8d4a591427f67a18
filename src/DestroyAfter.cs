using UnityEngine;

public class DestroyAfter : MonoBehaviour {

	public float destroyTime;

	private float curTime;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Once elapsed frame time passes destroyTime, this component removes itself.
		curTime += Time.deltaTime;
		if (curTime > destroyTime) {
			Destroy (this);
		}
	}
}
