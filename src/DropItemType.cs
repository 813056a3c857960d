/// <summary>
/// 掉落物品的种类
/// </summary>
public enum DropItemType
{
    /// <summary>
    /// Unity saves DropItem.dropItemType by its number, so add new kinds at the end; reordering
    /// these would change what saved prefabs hold.
    /// </summary>
    Gold,
    Magnet,
    Shooter_Row_Wave,
    Shooter_Auto_Follow,
    Shooter_Lian_Dao,
    Shooter_Liu_Xing,
    Shooter_Ji_Qiang,
    Shooter_Laser_White,
    Shooter_Laser_Green,
    Shooter_Laser_Fire,
    Shooter_Fen_Lie,
    Shooter_Dao_Dan,
    Shooter_Gong_Jian,
    Shooter_Auto_Follow_Big,
    Shield,
    Bomb,
}
