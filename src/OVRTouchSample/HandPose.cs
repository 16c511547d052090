using UnityEngine;

namespace OVRTouchSample {

/// <summary>
/// Pose information and logic to determine if hand strength meets pose requirements.
/// </summary>
public class HandPose : MonoBehaviour
{
	/// <summary>
	/// Allow the pose to accept a point gesture
	/// </summary>
	public bool AllowPointing => m_allowPointing;

	/// <summary>
	/// Allow the pose to accept a thumbs up gesture
	/// </summary>
	public bool AllowThumbsUp => m_allowThumbsUp;

	/// <summary>
	/// The PoseId this script corresponds to.
	/// </summary>
	public HandPoseId PoseId => m_poseId;

	/// <summary>
	/// Set only in the inspector; other code reads them through the read-only properties above.
	/// </summary>
	[SerializeField] private bool m_allowPointing = false;
	[SerializeField] private bool m_allowThumbsUp = false;
	[SerializeField] private HandPoseId m_poseId;
}
}
