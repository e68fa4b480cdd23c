/*
 * On the master client only, marks a non-boss, non-immune character immune and sends it an
 * "Abduct" RPC with the flight settings.
 */
using UnityEngine;

public class PerkMIB : Bomb
{
    public float UpSpeed = 150.0f;
    public float DownAcceleration = 200.0f;
    public float MaxHeight = 150.0f;
    public float SleepDuration = 3.0f;

    protected override void ApplyEffect(Character character)
    {
        if (PhotonNetwork.isMasterClient &&  !character.Immune && !character.IsBoss)
        {
            character.Immune = true;
            character.MyPhotonView.RPC("Abduct", PhotonTargets.All, Damage, UpSpeed, DownAcceleration, MaxHeight, SleepDuration);
        }
    }
}
