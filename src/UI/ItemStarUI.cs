/*
 * Setting TurnOn keeps the two images in step, with exactly one of them active, and the flag
 * changes only through that setter.
 */
using UnityEngine;

namespace UI
{
    /// <summary>
    /// 道具強化等級的一顆星：亮或暗。
    /// </summary>
    public class ItemStarUI : MonoBehaviour
    {
        public GameObject OnImage;
        public GameObject OffImage;

        private bool _turnOn;

        public bool TurnOn
        {
            get { return _turnOn; }
            set
            {
                _turnOn = value;
                OnImage.SetActive(_turnOn);
                OffImage.SetActive(!_turnOn);
            }
        }
    }
}
