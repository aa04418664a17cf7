/*
 * Open and close states, each followed by its finished state.
 */
using UnityEngine;

public enum ShowStateType
{
    Begin       = 0,
    BeginOver   = 1,
    Close       = 2,
    CloseOver   = 3,
}
