using SmoothMoves;
using SyreVik.Util;

//角色模型的載入
public static class RoleHelper
{
    //載入角色模型 (例如 "Prefabs/Role/" + Model) 並播放待機動畫, 沒有模型時回傳 null
    public static BoneAnimation LoadRole(string inPath)
    {
        BoneAnimation role = ResourceHelper.Load<BoneAnimation>(inPath);
        if (role != null)
        {
            role.Play("idle");
        }
        return role;
    }
}
