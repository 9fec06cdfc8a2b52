/*
 * Makes this object follow the `from` transform every LateUpdate, keeping the position offset and
 * relative rotation measured in Start. Awake separately bakes a fixed rotation into the mesh's own
 * vertices, so that rotation adds to the copied one.
 */
using UnityEngine;

public class CopyMovement : MonoBehaviour {
	protected Vector3 dp0 = Vector3.zero;
	protected Vector3 dr0 = Vector3.zero;
	public bool position = true;
	public bool rotation = true;
	public bool offsetRotation = true;
	public Transform from;
	public bool makeOriginalInvisible;
	// Use this for initialization
	void Start () {
		if(!from) {
			return;
		}
		
		dp0 = gameObject.transform.position - from.transform.position;
		// This is the rotation relative to `from`, in `from`'s frame. LateUpdate reapplies it as
		// `from.rotation * offset`, so the starting angle between the two objects is kept.
		dr0 = (Quaternion.Inverse(from.transform.rotation) * gameObject.transform.rotation).eulerAngles;
		
		if(makeOriginalInvisible) {
			from.gameObject.GetComponent<MeshRenderer>().enabled = false;
		}
	}
	
	public Vector3 axis = Vector3.up;
	public float permanentRotation = 0;
	Quaternion Rotation;
	
	void Awake() {
		// This rotates the vertex data, not the transform, so it stays in place when LateUpdate
		// overwrites the rotation.
		Rotation = Quaternion.AngleAxis(permanentRotation,axis);
		
		Mesh mesh = GetComponent<MeshFilter>().mesh;
		Vector3[] vertices = mesh.vertices;
		for(int i = 0; i < vertices.Length; i++) {
			vertices[i] = Rotation * vertices[i];
			mesh.vertices = vertices;
			mesh.RecalculateNormals();
		}
	}
	
	// Update is called once per frame
	void LateUpdate () {
		if(!from) {
			return;
		}
		if(position) {
			// LateUpdate runs after every Update, so this follows `from`'s final position for the
			// frame.
			gameObject.transform.position = from.transform.position + dp0;
		}
		if(rotation) {
			gameObject.transform.rotation = from.transform.rotation * Quaternion.Euler(
				offsetRotation?dr0 : Vector3.zero);
		}
	}
}
