// Stand-in for Quick Outline: the outline component, drawn while enabled.
using UnityEngine;

/// <summary>
/// Draws an outline around the object's renderers while enabled (the stand-in draws nothing).
/// </summary>
public class Outline : MonoBehaviour
{
}
