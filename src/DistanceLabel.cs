/*
 * UI text showing a distance in metres that destroys itself once more than 100 world units left of
 * the screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class DistanceLabel : MonoBehaviour 
{

	public Text Label ;

	void Update () 
	{
		Vector3 tCam = Map.Instance.GameCamera.ScreenToWorldPoint(new Vector3(0,0,0));
		if(this.transform.position.x < tCam.x - 100f)
		{
			Destroy(gameObject);
		
		}

	}

	public void SetLabel(int distance)
	{
		Label.text = Mathf.RoundToInt(distance) + "m";
	}
}
