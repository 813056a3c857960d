/// <summary>
/// 分裂子弹 of the Fen Lie shooter.
/// </summary>
public class FenLieBullet : PlayerBullet
{
}
