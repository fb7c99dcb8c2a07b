// Stand-in for UnityStandardAssets.ImageEffects (Unity Standard Assets): the camera's depth-of-field effect, switched on/off only.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	/// <summary>
	/// Carries no settings and draws no blur, unlike the Standard Assets effect.
	/// </summary>
	[RequireComponent(typeof(Camera))]
	public class DepthOfField : MonoBehaviour { }
}
