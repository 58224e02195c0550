// Replacement for the sprite/GUI plugin's in-house add-on: a circular progress bar (0..1).
using UnityEngine;

public class lwEZUICircleProgressBar : MonoBehaviour
{
	public float Value;
}
