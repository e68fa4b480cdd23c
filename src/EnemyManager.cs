/*
 * Defines spawnable object categories and a serializable wave description holding jeep count,
 * squads and minimum wave.
 */
using System.Collections.Generic;
using UnityEngine;

public enum SpawnerObject { Other, Weapon, Health, Shield, LaserSight, Destructible }

[System.Serializable]
public struct WaveDesc
{
    public string Name;
    public int JeepCount;
    public List<SquadInfo> Squad;
    public int MinWave;
}
