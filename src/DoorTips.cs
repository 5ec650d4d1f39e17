/*
 * Floats an item tip above a portal block. SetTips binds the block and the item and shows the tip.
 * Update then keeps the tip one block size above that block while it is a portal, and hides it as
 * soon as it is not.
 */
using UnityEngine;

public class DoorTips : MonoBehaviour
{
    public ItemUI ItemUI;

    private Block Block;

    // Use this for initialization
    void Start()
    {
    }

    public void SetTips(Block inBlock, string inItemId)
    {
        this.Block = inBlock;
        Debug.Log("ItemID:" + inItemId);
        this.ItemUI.Refresh(inItemId, 0);
        gameObject.SetActive(true);
    }

    void Update()
    {
        // With no bound block, the tip stays where it is.
        if(this.Block == null)
        {
            this.Block = null;
            return;
        }

        if(!this.Block.IsPortal)
        {
            this.gameObject.SetActive(false);
            return;
        }
        Vector3 theBlockPosition = Block.transform.position + new Vector3(0,Map.Instance.Generator.BlockSize, 0);
        // Keeps the tip's own z, so its depth is not taken from the block.
        theBlockPosition.z = this.transform.position.z;
        this.transform.position = theBlockPosition;
    }
}
