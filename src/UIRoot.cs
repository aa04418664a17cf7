/*
 * Keeps the GameObject carrying this component alive across scene loads.
 */
using UnityEngine;

public class UIRoot : MonoBehaviour
{
    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }
}
