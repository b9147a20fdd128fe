/*
 * On Start, puts the vertices from initializeDragonVertices into the MeshFilter on the same
 * GameObject.
 */
using UnityEngine;

public class ParticlesMeshDragon : MonoBehaviour
{
	private Vector3[] vertices;

	public ParticlesMeshDragon()
	{
	}

	// -------------------------------------------------------
	private void Start()
	{
		initializeDragonVertices();
		
		Mesh mesh = GetComponent<MeshFilter>().mesh;
		// Clearing first drops old triangles that could index past the new vertex array.
		mesh.Clear();
		mesh.vertices = vertices;
	}

	// -------------------------------------------------------
	private void Update()
	{
	}
	
	// -------------------------------------------------------
	private void initializeDragonVertices()
	{
	}
}
