/*
 * Menu play box that switches the menu bars on and off and initializes the Shop and IAP menus
 * whenever store items arrive from the server. The store-items handler is attached only while this
 * object is enabled, and the login handler from Start until destruction.
 */
using UnityEngine;

/// <summary>
/// Script attach on the GameObject PlayBox in the Menu 
/// </summary>
public class UIPlayBox : MonoBehaviour
{
    /// <summary>
    /// Scene panel in the Main Menu. Linked from inspector.
    /// </summary>
    public GameObject ChestBox;

    bool mShopItemsReceived;
    bool mPlayerLogged;

    public UIPlayBox() {}

    // Use this for initialization
    void Start()
    {
        PlayerData.Get.PlayerLogged += OnPlayerLogged;
    }

    private void OnEnable()
    {
        EnablePlayButtons(true);

        PlayFabServer.Get.StoreItemsReceived += Get_StoreItemsReceived;

    }

    private void OnDisable()
    {
        PlayFabServer.Get.StoreItemsReceived -= Get_StoreItemsReceived;
    }

    private void OnDestroy()
    {
        PlayerData.Get.PlayerLogged -= OnPlayerLogged;
    }

    public void EnablePlayButtons(bool enable)
    {
        MenuManager.Get.MenuBars.enabled = enable;

        // Disabling schedules RestoreButtons after 5 seconds, so the bars come back even if
        // nothing else re-enables them.
        if (!enable)
            Invoke("RestoreButtons", 5.0f);
    }

    private void RestoreButtons()
    {
        // Hides the waiting panel, re-enables the bars and returns to the main menu if the menu
        // manager is active.
        MenuManager.Get.EnableWaitingPanel(false);
        EnablePlayButtons(true);

        if (MenuManager.Get.gameObject.activeSelf)
        {
            MenuManager.Get.GoToMenu(MenuManager.MenuType.Main);
        }
    }

    void OnPlayerLogged()
    {
        mPlayerLogged = true;
    }

    void Get_StoreItemsReceived()
    {
        mShopItemsReceived = true;

        // Runs on every StoreItemsReceived event while enabled, initializing Shop before IAP.
        MenuManager.Get.Shop.Init();
        MenuManager.Get.IAP.Init();
    }
}
