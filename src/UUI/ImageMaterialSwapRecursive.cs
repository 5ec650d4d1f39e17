/*
 * When Active turns on, it saves the current material of every Image under this object, inactive
 * ones included, and puts SwapMaterial on each. When Active turns off, it restores the saved
 * materials and clears the record.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UUI
{
    /// <summary>
    /// 黑白（停用）切換：開啟時把自己與所有子物件 Image 的材質換成 SwapMaterial（灰階），關閉時換回原本的材質。
    /// </summary>
    public class ImageMaterialSwapRecursive : MonoBehaviour
    {
        public Material SwapMaterial;

        private bool _active;
        private readonly Dictionary<Image, Material> _originalMaterials = new Dictionary<Image, Material>();

        public bool Active
        {
            get { return _active; }
            set
            {
                // Repeated sets are ignored, so a second true cannot overwrite the saved originals
                // with SwapMaterial.
                if (_active == value)
                {
                    return;
                }
                _active = value;
                if (_active)
                {
                    foreach (Image image in GetComponentsInChildren<Image>(true))
                    {
                        _originalMaterials[image] = image.material;
                        image.material = SwapMaterial;
                    }
                }
                else
                {
                    foreach (KeyValuePair<Image, Material> pair in _originalMaterials)
                    {
                        // Images destroyed while swapped compare equal to null and are skipped;
                        // Images added after the swap are never touched.
                        if (pair.Key != null)
                        {
                            pair.Key.material = pair.Value;
                        }
                    }
                    _originalMaterials.Clear();
                }
            }
        }
    }
}
