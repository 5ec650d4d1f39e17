/*
 * Sizes a trigger box to the target camera's view and destroys any DamageObject whose collider
 * leaves it; Bounds and IsInArea let other code test positions against that box.
 */
using UnityEngine;

public class SpellItemArea : MonoBehaviour
{
    public BoxCollider Collider;
    public Camera TargetCamera;

    // Use this for initialization
    void Start()
    {
        // TargetCamera must be set before Start; the area is centered on the camera in x and y, at
        // z 0.
        Vector3 inPosition = TargetCamera.transform.position;
        inPosition.z = 0f;
        transform.position = inPosition;

        if(Collider != null)
        {
            Vector3 screenPos = new Vector3();
            Vector3 leftDownWorldPos = new Vector3();
            Vector3 rightUpWorldPos = new Vector3();

            // Viewport corners (0,0) and (1,1) at depth 0 give the visible world width and height;
            // the box takes those plus a fixed depth of 100.
            screenPos.Set(0f, 0f, 0f);
            leftDownWorldPos = TargetCamera.ViewportToWorldPoint(screenPos);
            screenPos.Set(1f, 1f, 0f);
            rightUpWorldPos = TargetCamera.ViewportToWorldPoint(screenPos);

            float width = rightUpWorldPos.x - leftDownWorldPos.x;
            float height = rightUpWorldPos.y - leftDownWorldPos.y;
            Collider.size = new Vector3(width, height, 100f);
        }
    }

    void OnTriggerExit(Collider inCollider)
    {
        DamageObject damageObj = inCollider.transform.root.GetComponentInChildren<DamageObject>();
        if (damageObj != null)
        {
            Debug.Log("damageObj[" + name + "] TriggerExit.");
            GameObject.Destroy(damageObj.gameObject);
        }
    }

    public Bounds Bounds
    {
        get
        {
            if(Collider != null)
                return Collider.bounds;

            return new Bounds();
        }
    }

    public bool IsInArea(Vector3 inPosition)
    {
        return Bounds.Contains(inPosition);
    }
}
