using UnityEngine;

public class DestroyAfter : MonoBehaviour {

	public float destroyTime;

	private float curTime;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Once elapsed frame time passes destroyTime, the game object is destroyed.
		curTime += Time.deltaTime;
		if (curTime > destroyTime) {
			Destroy (gameObject);
		}
	}
}
