/// <summary>
/// Weapon types. The order is one behind the weapon slots: (type + 1) % 4 gives slot 0 pistol,
/// 1 ball, 2 shuriken, 3 bomb.
/// </summary>
public enum BulletType
{
    Ball,
    Shuriken,
    Bomb,
    Bullet
}
