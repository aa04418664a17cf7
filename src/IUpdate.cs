/*
 * Contract for a per-frame tick that takes elapsed time, with a settable End flag.
 */
using UnityEngine;

public interface IUpdate
{
    bool End { get; set; }

    void Update(float deltaTime);
}
