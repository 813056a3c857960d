/*
 * Holds the tag names used to tell game objects apart as string constants, each value matching its
 * field name, so code can compare tags without retyping literals.
 */
using UnityEngine;

/// <summary>
/// 游戏中的Tag定义
/// </summary>
public class GameTagDef
{
    public const string destroy_area = "destroy_area";
    public const string player = "player";
    public const string player_bullet = "player_bullet";
    public const string enemy = "enemy";
    public const string enemy_static = "enemy_static";
    public const string enemy_bullet = "enemy_bullet";
    public const string drop_item = "drop_item";
    public const string brick = "brick";
}
