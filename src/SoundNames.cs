/// <summary>
/// The names of the sounds that the game plays through Sound.
/// </summary>
public static class SoundNames
{
    /// <summary>
    /// Each value is the exact key that Sound looks up; StopSound and StopAllOfSound compare clip
    /// names with case, so a sound has to be stopped with this same string.
    /// </summary>
    public const string UI_BACK = "UI_Back";
    public const string UI_BUY_CHESTS = "UI_BuyChests";
    public const string UI_CONFIRM = "UI_Confirm";
    public const string UI_DUPLICATEITEM = "UI_DuplicateItem";
    public const string UI_ERROR = "UI_Error";
    public const string UI_INVITEFRIEND = "UI_InviteFriend";
    public const string UI_MOVE = "UI_Move";
    public const string UI_NUMBERSINCREMENTATION_STEP = "UI_NumbersIncrementation_Step";
    public const string UI_OPENCHEST_JINGLE = "UI_OpenChest_Jingle";
    public const string UI_OPENCHESTP1 = "UI_OpenChestP1";
    public const string UI_OPENCHESTP2 = "UI_OpenChestP2";
    public const string UI_OPENCHESTP3 = "UI_OpenChestP3";
    public const string UI_PLAYERLEVELPROGRESS = "UI_PlayerLevelProgress";
    /// <summary>
    /// The name holds "loop", so Sound.Create plays it looping and keeps it until StopSound or
    /// StopAllOfSound releases it.
    /// </summary>
    public const string UI_PLAYERLEVELPROGRESSLOOP = "UI_PlayerLevelProgress_Loop";
    /// <summary>
    /// This name holds no "loop", so it plays once and its object is destroyed after
    /// Sound.SoundDuration seconds.
    /// </summary>
    public const string UI_PLAYERLEVELPROGRESSSTOP = "UI_PlayerLevelProgress_Stop";
    public const string UI_PLAYERLEVELUP = "UI_PlayerLevelUp";
    public const string UI_POPUP = "UI_Popup";
    public const string UI_STARTGAME = "UI_StartGame";

    public const string DEATH_ORGANIC_ENEMIES = "Death_Organic_Enemies";
    public const string ENEMY_HIT_ORGANIC = "Enemy_Hit_Organic";
    public const string KAMIKAZE_SCREAM = "Kamikaze_Scream";
    public const string OBJ_SPAWNPICKUPMEDALS = "Obj_SpawnPickupMedals";
}
