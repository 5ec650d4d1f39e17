/*
 * Walks the object to the right at MoveSpeed units per second and jumps it back to its start
 * position once it has moved LoopDistance along x. Each frame it also plays the clip named AniName
 * at the speed set by AnimationTime.
 */
using UnityEngine;
using SmoothMoves;
using System.Collections.Generic;

[RequireComponent (typeof(BoneAnimation))]
public class DemoWalk : MonoBehaviour
{
	public string AniName = string.Empty;

	public float AnimationTime = 1.0f;
	public float MoveSpeed = 1.0f;
	public float LoopDistance = 100.0f;

	Vector3 _originalPos;
	List<string> _clipNameList;
	BoneAnimation _boneAnimation;

	void Start()
	{
		_originalPos = transform.position;

		_clipNameList = new List<string>();

		_boneAnimation = GetComponent<BoneAnimation>();
	}

	void Update()
	{
		var pos = transform.position;

		// The reset happens before the move, so the frame that jumps back still advances one step.
		// For example, with LoopDistance 100, the object returns to the original x and then moves
		// by MoveSpeed * deltaTime.
		if (Mathf.Abs(pos.x - _originalPos.x) >= LoopDistance)
			pos = _originalPos;

		pos.x += MoveSpeed * Time.deltaTime;
		pos.z = pos.y;
		transform.position = pos;

		UpdateParam();
	}

	bool IsClipNameExist(string inName)
	{
		// An index of -1 means the animation has no clip by that name. In that case UpdateParam
		// does nothing.
		return !(_boneAnimation.GetAnimationClipIndex(inName) == -1);
	}

	void UpdateParam()
	{
		if (_boneAnimation != null && IsClipNameExist(AniName) == true)
		{
			var clip = _boneAnimation[AniName];
			if (clip == null) return;

			// Play and the speed assignment run every frame, so a change to AnimationTime in the
			// inspector takes effect at once.
			_boneAnimation.Play(AniName);
			clip.speed = AnimationTime;
		}
	}
}
