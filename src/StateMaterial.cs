/*
 * Material states; DISSOLOVE is 10, which leaves a gap after NORMAL at 0.
 */
using UnityEngine;

public enum StateMaterial
{
    NORMAL = 0,
    DISSOLOVE = 10,
}
