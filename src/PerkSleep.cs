/// <summary>
/// Puts a character to sleep for SleepDuration, only where its Photon view is locally owned.
/// </summary>
public class PerkSleep : Bomb
{
    public float SleepDuration = 5.0f;

    protected override void ApplyEffect(Character character)
    {
        if (character.MyPhotonView.isMine)
        {
            character.Sleep(SleepDuration);
        }
    }
}
