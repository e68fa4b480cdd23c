/*
 * Shows the name of the skin the player uses and lets them pick another they hold; the choice goes
 * to PlayerData and the backend, and the label refreshes on enable, on login and after a pick.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The heroes screen's box: the skin the player plays, chosen among the skins they hold.
/// </summary>
public class UISkinBox : MonoBehaviour
{
    public Text SkinName;

    private void OnEnable()
    {
        Refresh();
    }

    private void Start()
    {
        PlayerData.Get.PlayerLogged += Refresh;
    }

    private void OnDestroy()
    {
        PlayerData.Get.PlayerLogged -= Refresh;
    }

    public void SelectSkin(int index)
    {
        Skin skin = SkinsManager.Get.Skins[index];
        if (!PlayerData.Get.HasSkin(skin.Name))
        {
            Sound.Get.Play(SoundNames.UI_ERROR);
            return;
        }

        Sound.Get.Play(SoundNames.UI_CONFIRM);
        // The skin is stored as its place in SkinsManager.Skins, and Refresh reads the name back
        // by that same place.
        PlayerData.Get.MyUserData.Skin = index;
        PlayFabServer.Get.UpdateUserData(new System.Collections.Generic.Dictionary<string, string> { { "Skin", index.ToString() } });
        Refresh();
    }

    void Refresh()
    {
        if (SkinsManager.Get != null && PlayerData.Get != null)
        {
            SkinName.text = SkinsManager.Get.Skins[PlayerData.Get.MyUserData.Skin].Name;
        }
    }
}
