/// <summary>
/// A crate or barrel of the arena: projectiles and bombs break it like any character, and it may
/// drop a pickup.
/// </summary>
public class DestructibleObject : Character
{
}
