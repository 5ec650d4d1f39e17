using System;
using UnityEngine;

//閃電特效: 從 Source 連到 Target, Jitter 為抖動幅度 (畫面表現)
public class LightningBolt : MonoBehaviour
{
    [Serializable]
    public class BoltSetting
    {
        public Vector3 Source;
        public Vector3 Target;
        public Vector2 Jitter;
    }

    public BoltSetting Setting = new BoltSetting();
}
