/*
 * Serializable record of a player's trophies and rank in one PVP arena.
 */
using System;
using UnityEngine;

[Serializable]
public class ScoringArenaPVP
{
    public int ArenaId;
    public int Trophies;
    public int CurrentRank;
}
