/*
 * Scales the object uniformly in Start so that its starting localScale, treated as its size in
 * world units, spans the orthographic camera's full view width or height.
 */
using UnityEngine;

public class FullScreenImage : MonoBehaviour {

	public FullScreenImage() {
	
	}

	void Awake() {
		
	}

	// Use this for initialization
	void Start () {
		MeshRenderer meshRenderer = GetComponent<MeshRenderer> ();

		float worldScreenHeight = Camera.main.orthographicSize * 2.0f; 
		Vector2 worldScreenSize = new Vector2(Camera.main.aspect * worldScreenHeight, worldScreenHeight);

		Vector2 textureSize = gameObject.transform.localScale;
		Vector3 targetScale = transform.localScale;
		// The longer screen side sets the factor: orthographicSize 5 and aspect 2 give a 20 by 10
		// view, so a (4, 2) scale is multiplied by 20/4 and becomes (20, 10).
		if (worldScreenSize.x >= worldScreenSize.y) {
			targetScale *= worldScreenSize.x / textureSize.x;
		} else {
			targetScale *= worldScreenSize.y / textureSize.y;
		}

		transform.localScale = targetScale;
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
