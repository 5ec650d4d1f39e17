using UnityEngine;

//角色模型 (BoneAnimation) 上的動畫控制, BaseRoleControl.AniamtionControl 取得
public class RoleAnimationControl : MonoBehaviour
{
}
