/*
 * Like NumberControl but with a sign: the first renderer shows SpriteList[10] for positive numbers
 * and SpriteList[11] for zero or negative ones, and the rest show the digits of the absolute
 * value, all tinted with Color.
 */
using UnityEngine;
using System.Collections.Generic;


public class TipNumberControl : MonoBehaviour {

	public List<Sprite> SpriteList;
	public List<SpriteRenderer> SpriteRendererList;
	public Color Color;
	public int Number;
	public Animator _animator;
	public float XSize = 47.0f;
    
    


	// Use this for initialization
	void Start () {
        
		_animator = GetComponent<Animator>();
		ShowNumber();

	}

	private void ShowNumber() {
		if (Number > 0) {
			SpriteRendererList[0].sprite = SpriteList[10];
		} else {
			SpriteRendererList[0].sprite = SpriteList[11];
		}
		SpriteRendererList[0].color = Color;

		string aString = Mathf.Abs(Number).ToString();
		for (int i = 1; i < SpriteRendererList.Count; ++i) {
			SpriteRendererList[i].color = Color;
			// Renderer i shows digit i-1 because renderer 0 holds the sign.
			int aSpriteListIndex = i - 1;
			if (aSpriteListIndex < aString.Length) {	
				SpriteRendererList[i].sprite = SpriteList[int.Parse(aString[aSpriteListIndex].ToString())];
			} else {
				SpriteRendererList[i].gameObject.SetActive(false);
			}
		}

		// The offset counts only digits while the sign takes the first slot: for -25 with XSize 47
		// the sign sits at -23.5 and the digits at 23.5 and 70.5.
		float aPosX = -XSize * 0.5f * (aString.Length - 1);
		for (int i = 0; i < SpriteRendererList.Count; ++i) {
			if (!SpriteRendererList[i].gameObject.activeSelf) {
				break;
			}
			Vector3 aPos = SpriteRendererList[i].transform.localPosition;
			aPos.x =  aPosX;
			SpriteRendererList[i].transform.localPosition = aPos;
			aPosX += XSize;
		}
	}

	private Sprite GetSprite(string inSingle) {
		foreach (Sprite aSprite in SpriteList) {
			if (aSprite.name == inSingle) {
				return aSprite;
			}
		}
		return null;
	}

	// Update is called once per frame
	void Update () {
        
		// Destroys the object once the animation on layer 0 passes 85 percent.
		if (_animator.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.85f) {		
			Destroy(gameObject);
            
		}
        
	}
}
