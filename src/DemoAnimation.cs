/*
 * Cycles the attached bone animation through its clips by index, every ChangeAnimationTime
 * seconds, wrapping back to clip 0 after the last. The first switch happens on the first Update,
 * because the switch time starts at zero.
 */
using UnityEngine;
using SmoothMoves;

[RequireComponent (typeof(BoneAnimation))]
public class DemoAnimation : MonoBehaviour
{
	public float ChangeAnimationTime = 2.0f;

	BoneAnimation _boneAnimation;
	int _clipCount;
	int _clipIndex;
	float _nextSwitchTime;

	void Start()
	{
		_boneAnimation = GetComponent<BoneAnimation>();
		_clipCount = _boneAnimation.GetClipCount();
	}

	void Update()
	{
		if (Time.time >= _nextSwitchTime)
		{
			SwitchAni();
			_nextSwitchTime = Time.time + ChangeAnimationTime;
		}
	}

	void SwitchAni()
	{
		if (_clipCount > 0)
		{
			_boneAnimation.Play(_clipIndex);

			_clipIndex++;
			if (_clipIndex >= _clipCount)
				_clipIndex = 0;
		}
	}
}
