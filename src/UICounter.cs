/*
 * Shows the player's gems or medals and counts up or down to the new total when PlayerData raises
 * GemsUpdated or MedalsUpdated. OnEnable reads the current total and subscribes; OnDisable
 * unsubscribes. Each update stops any count still running and starts UpdateTotal from the value on
 * screen, so a new amount carries on from where the last count was cut. When directSet is set, the
 * total is shown at once with no sound. mBeginPickingCurrencies holds the total from the last
 * finished count.
 */
using System.Collections;
using TMPro;
using UnityEngine;


public class UICounter : MonoBehaviour
{
    /// <summary>
    /// Which currency would it update.
    /// </summary>
    public enum CurrencyType
    {
        Gems,
        Medals,
    }
     public TextMeshProUGUI Currency;
    public CurrencyType CurrentCurrencyType;
    public bool PlaySound;
    public bool NoAddAnimation;
    public float UpdateCurrencyDuration = 0.5f;

    private int mCurrencies;
    private int mBeginPickingCurrencies;
    private bool mUpdatingCurrencies;
    /// <summary>
    /// The running count, kept so the next update can stop it.
    /// </summary>
    private Coroutine mUpdateTotal;

    private void OnEnable()
    {
        switch (CurrentCurrencyType)
        {
            case CurrencyType.Gems:
                mCurrencies = PlayerData.Get.Currencies.Gems;
                PlayerData.Get.GemsUpdated += UpdatePlayerCurrencies;
                break;
            case CurrencyType.Medals:
                mCurrencies = PlayerData.Get.Currencies.Medals;
                PlayerData.Get.MedalsUpdated += UpdatePlayerCurrencies;
                break;
        }

        mBeginPickingCurrencies = mCurrencies;
        if (Currency != null)
        {
            Currency.text = mCurrencies.ToString();
        }
    }

    private void OnDisable()
    {
        switch (CurrentCurrencyType)
        {
            case CurrencyType.Gems:
                PlayerData.Get.GemsUpdated -= UpdatePlayerCurrencies;
                break;
            case CurrencyType.Medals:
                PlayerData.Get.MedalsUpdated -= UpdatePlayerCurrencies;
                break;
        }

        // A count cut short stops the sounds that its end would have stopped.
        if (mUpdatingCurrencies && PlaySound)
        {
            Sound.Get.StopAllOfSound(SoundNames.UI_PLAYERLEVELPROGRESS);
            Sound.Get.StopAllOfSound(SoundNames.UI_PLAYERLEVELPROGRESSLOOP);
        }
    }

    public void UpdatePlayerCurrencies(int amount, bool directSet)
    {
        // A running count is stopped before a new one starts, so only one coroutine writes the
        // text at a time.
        if (mUpdatingCurrencies)
        {
            StopCoroutine(mUpdateTotal);
        }

        switch (CurrentCurrencyType)
        {
            case CurrencyType.Gems:
                if (!directSet)
                {
                    if (NoAddAnimation)
                    {
                        PlayDropMedalFX(amount);
                    }
                    else
                    {
                        // The amount is measured from the last finished total: begin 100 and gems
                        // now 130 give 30, even after several updates during one count.
                        PlayDropMedalFX(PlayerData.Get.Currencies.Gems - mBeginPickingCurrencies);
                    }
                }

                mUpdateTotal = StartCoroutine(UpdateTotal(mCurrencies, PlayerData.Get.Currencies.Gems, directSet));
                break;
            case CurrencyType.Medals:
                if (!directSet)
                {
                    if (NoAddAnimation)
                    {
                        PlayDropMedalFX(amount);
                    }
                    else
                    {
                        PlayDropMedalFX(PlayerData.Get.Currencies.Medals - mBeginPickingCurrencies);
                    }
                }

                mUpdateTotal = StartCoroutine(UpdateTotal(mCurrencies, PlayerData.Get.Currencies.Medals, directSet));
                break;
        }
    }

    private void PlayDropMedalFX(int currencyCount)
    {
    }

    /// <summary>
    /// Moves linearly from start to end over UpdateCurrencyDuration seconds: 100 to 200 over 0.5 s
    /// shows 150 after 0.25 s. Time.timeSinceLevelLoad follows Time.timeScale, so the count does
    /// not advance while the game is paused. The sounds play only when the value rises.
    /// </summary>
    public IEnumerator UpdateTotal(int start, int end, bool directSet)
    {
        mUpdatingCurrencies = true;

        if (directSet)
        {
            mCurrencies = end;
            Currency.text = mCurrencies.ToString();

            mBeginPickingCurrencies = mCurrencies;

            mUpdatingCurrencies = false;

            yield break;
        }

        float startTime = Time.timeSinceLevelLoad;
        if (start < end && PlaySound)
        {
            Sound.Get.Play(SoundNames.UI_PLAYERLEVELPROGRESS);
            Sound.Get.Play(SoundNames.UI_PLAYERLEVELPROGRESSLOOP);
        }

        while (true)
        {
            float elapsedTime = Time.timeSinceLevelLoad - startTime;
            float ratio = elapsedTime / UpdateCurrencyDuration;
            // Once past the duration the exact end value is shown, which covers frames that
            // overshoot.
            if (ratio > 1)
            {
                mCurrencies = end;
                Currency.text = mCurrencies.ToString();

                mBeginPickingCurrencies = mCurrencies;

                mUpdatingCurrencies = false;
                if (start < end && PlaySound)
                {
                    Sound.Get.StopAllOfSound(SoundNames.UI_PLAYERLEVELPROGRESS);
                    Sound.Get.StopAllOfSound(SoundNames.UI_PLAYERLEVELPROGRESSLOOP);
                    Sound.Get.Play(SoundNames.UI_PLAYERLEVELPROGRESSSTOP);
                }

                yield break;
            }

            // The cast cuts off any fraction.
            mCurrencies = (int)((1 - ratio) * start + ratio * end);
            Currency.text = mCurrencies.ToString();

            yield return null;
        }
    }
}
