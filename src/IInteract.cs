/*
 * Contract for objects that can be switched off through one Disable call.
 */
using UnityEngine;

public interface IInteract
{
    void Disable();
}
