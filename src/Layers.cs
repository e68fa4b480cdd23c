/*
 * Builds the game's static layer masks from layer names. Init must run before any mask is read,
 * because until then every mask is 0 and matches no layer.
 */
using UnityEngine;

public class Layers 
{
	public static LayerMask Terrain;
	public static LayerMask Enemies;
	public static LayerMask Targets;
	public static LayerMask EnemyPathfind;
	public static LayerMask EnemyPathfindIgnoreCore;
	public static LayerMask UI3D;
	public static LayerMask OuterWalls;
	public static LayerMask LaserTargets;
	public static LayerMask LaserTargetsWall;
	public static LayerMask LaserSightTargets;
	public static LayerMask LaserTargetsAndProjectiles;
	public static LayerMask DashIgnored;
	
	public static void Init()
	{
		// Static geometry: the Default and OuterWalls layers.
		Terrain = 1 << LayerMask.NameToLayer("Default") | 1 << LayerMask.NameToLayer("OuterWalls");
		Enemies = (1 << LayerMask.NameToLayer("Enemies")) | 1 << LayerMask.NameToLayer("Player");
		Targets = (1 << LayerMask.NameToLayer("Player")) | (1 << LayerMask.NameToLayer("Enemies")) | (1 << LayerMask.NameToLayer("Box"));
		// Every layer except actors, pickups, projectiles and Ignore Raycast; the enemy sphere
		// casts and pathing treat these remaining layers as obstacles.
		EnemyPathfind = ~((1 << LayerMask.NameToLayer("Enemies")) | (1 << LayerMask.NameToLayer("Player")) | (1 << LayerMask.NameToLayer("Ignore Raycast")) |
							(1 << LayerMask.NameToLayer("Bonus")) | (1 << LayerMask.NameToLayer("Projectiles")) | (1 << LayerMask.NameToLayer("Companions")) |
							(1 << LayerMask.NameToLayer("NMIProjectiles")) | (1 << LayerMask.NameToLayer("NMIProjectilesNexus")));
		// The same set without Core as well.
		EnemyPathfindIgnoreCore = EnemyPathfind & ~(1 << LayerMask.NameToLayer("Core"));
		// This holds the layer index as NameToLayer returns it, not a shifted one-bit mask.
		UI3D = LayerMask.NameToLayer("UI3D");
		OuterWalls = 1 << LayerMask.NameToLayer("OuterWalls");
		LaserTargets = ~((1 << LayerMask.NameToLayer("Projectiles")) | (1 << LayerMask.NameToLayer("Bonus")) | (1 << LayerMask.NameToLayer("Core")) | (1 << LayerMask.NameToLayer("NMIProjectiles")));

		// Like LaserTargets, but Player is also left out.
		LaserTargetsWall = ~((1 << LayerMask.NameToLayer("Projectiles")) | (1 << LayerMask.NameToLayer("Bonus")) | (1 << LayerMask.NameToLayer("Core")) | (1 << LayerMask.NameToLayer("NMIProjectiles")) | (1 << LayerMask.NameToLayer("Player")));
		// Covers the same layers as LaserTargets.
		LaserSightTargets = ~((1 << LayerMask.NameToLayer("Projectiles")) | (1 << LayerMask.NameToLayer("Bonus")) | (1 << LayerMask.NameToLayer("Core")) | (1 << LayerMask.NameToLayer("NMIProjectiles")));
		// Adds both projectile layers back onto LaserTargets.
		LaserTargetsAndProjectiles = LaserTargets | (1 << LayerMask.NameToLayer("Projectiles")) | (1 << LayerMask.NameToLayer("NMIProjectiles"));
		// Everything except projectiles, pickups, actors, Core and Box.
		DashIgnored = ~((1 << LayerMask.NameToLayer("Projectiles")) | (1 << LayerMask.NameToLayer("Bonus")) | (1 << LayerMask.NameToLayer("Player")) | (1 << LayerMask.NameToLayer("Core")) | (1 << LayerMask.NameToLayer("Enemies")) | (1 << LayerMask.NameToLayer("Box")));
	}
}
