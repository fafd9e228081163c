using System;
using UnityEngine;

/// <summary>
/// Marks an animated piece for the replay recorder; nothing is recorded through it yet.
/// </summary>
[Serializable]
public class RecordedAnimatedObject : MonoBehaviour
{
}
