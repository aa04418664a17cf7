/*
 * Marks this object in the editor with a cyan wire sphere of radius 1.
 */
using UnityEngine;

public class lookPoint : MonoBehaviour {

    void OnDrawGizmos()
    {
        Gizmos.color = Color.cyan;
        Gizmos.DrawWireSphere(transform.position, 1f);
    }
}
