/*
 * Shows this object in the editor as a solid cyan sphere of radius 1.
 */
using UnityEngine;

public class lookTarget : MonoBehaviour
{

	void OnDrawGizmos ()
	{
		Gizmos.color = Color.cyan;
		Gizmos.DrawSphere (transform.position, 1.0f);
	}
}
