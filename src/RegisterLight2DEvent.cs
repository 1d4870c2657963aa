/*
 * Callback type taking a light and an object in it, plus the enter, stay and exit phases.
 */
using UnityEngine;

public delegate void Light2DEvent(Light2D lightObject, GameObject objectInLight);

public enum LightEventListenerType
{
    OnEnter = 0, OnStay = 1, OnExit = 2
}
