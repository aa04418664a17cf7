using UnityEngine;

/// <summary>
/// Placed on a particle system of an effect prefab that moves or scales its particles while it
/// plays; Reset puts them back where the prefab had them, before the effect plays again.
/// </summary>
public class ParticleControl : MonoBehaviour
{
    private Vector3 mLocalPosition;
    private Vector3 mLocalScale;
    private bool mSaved;

    void Awake()
    {
        mLocalPosition = transform.localPosition;
        mLocalScale = transform.localScale;
        mSaved = true;
    }

    public void Reset()
    {
        if (mSaved)
        {
            transform.localPosition = mLocalPosition;
            transform.localScale = mLocalScale;
        }
    }
}
