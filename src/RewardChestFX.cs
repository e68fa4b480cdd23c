using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// Plays the weapon shop reward FX
/// Here the different anim/FX are called
/// </summary>
public class RewardChestFX : MonoBehaviour
{
    /// <summary>
    /// Allows to setup 
    /// The Potential trail fx of each chest
    /// Coz different models need different FX
    /// And an optional FX on item reveal
    /// </summary>
    [System.Serializable]
    public class RewardFxPrefab
    {
        public GameObject Fx;
        public GameObject TrailFx;

    }


    //-- UNITY --------------------------------------------//

    private static RewardChestFX sInstance;
    public RewardsManager RewardManager;



    [Header("FX  lists")]
    public List<RewardFxPrefab> Fxs;


    [Header("Chest Animators per type")]
    public Animator[] ChestAnimators;

    //-- UNITY --------------------------------------------//
    public static RewardChestFX Get
    {
        get
        {
            return sInstance;
        }
    }

    //- UNITY ------------------------------------------------------------------
    void Awake()
    {
        // The most recently woken instance becomes the one returned by Get.
        sInstance = this;
    }

    //- METHODS  --------------------------------------------//

    /// <summary>
    /// plays the rotation fx 
    /// </summary>
    public void PlayChestAnim(ChestRarity rarity)
    {
        // Only the animator for the given rarity stays active. ChestAnimators is indexed by the
        // ChestRarity value, so its order must follow that enum.
        for (int i = 0; i < ChestAnimators.Length; i++)
        {
            ChestAnimators[i].gameObject.SetActive(false);
        }
        ChestAnimators[(int)rarity].gameObject.SetActive(true);

    }

    /// <summary>
    /// Plays the gif open fx
    /// </summary>
    public void PlayChestOpenedAnim(ChestRarity rarity)
    {
        Sound.Get.Play(SoundNames.UI_OPENCHESTP2);
        Sound.Get.Play(SoundNames.UI_OPENCHEST_JINGLE);
        // Plays on the animator that PlayChestAnim activated for the same rarity.
        ChestAnimators[(int)rarity].Play("A_ChestOpening");
    }

    /// <summary>
    /// Instantiates the Fx according to rarity 
    /// </summary>
    public void InstantiateFx(int RewardSlot)
    {
        //Fx to play depending on items rarity
        if (RewardSlot < 1 || RewardSlot > transform.childCount)
        {
            Debug.LogError("the reward slot not exist", this);
            return;
        }


        // RewardSlot is 1-based: slot n uses child n − 1 and UIRewards[n − 1]. The range check
        // above is against the number of children.
        UIReward reward = RewardManager.UIRewards[(RewardSlot - 1)];
        RewardType type = reward.RewardType;
        RewardRarity rarity = reward.RewardRarity;

        GameObject Fx = PoolManager.Get.GetObject(GetFx(type, rarity).Fx);

        Fx.transform.parent = (transform.GetChild(RewardSlot - 1)); //give the FX the rights slot parent

        Fx.transform.position = transform.GetChild(RewardSlot - 1).position;

        Fx.GetComponent<ParticleSystem>().Play();

        //show the actual item
        RewardManager.UIRewards[(RewardSlot - 1)].gameObject.SetActive(true);
    }

    /// <summary>
    /// Instantiates the Fx According to type
    /// </summary>
    public void InstantiateTrailFx(int RewardSlot)
    {
        //Fx to play depending on items rarity
        if (RewardSlot < 1 || RewardSlot > transform.childCount)
        {
            Debug.LogError("the reward slot not exist", this);
            return;
        }


        UIReward reward = RewardManager.UIRewards[(RewardSlot - 1)];
        RewardType type = reward.RewardType;
        RewardRarity rarity = reward.RewardRarity;

        GameObject Fx = PoolManager.Get.GetObject(GetFx(type, rarity).TrailFx);

        Fx.transform.parent = (transform.GetChild(RewardSlot - 1)); //give the FX the rights slot parent

        Fx.transform.localPosition = Vector3.zero; //we want it at the reward exact pos

        Fx.GetComponent<ParticleSystem>().Play();

        // Kept on the reward so DestroyTrailFx and DestroyAllTrail can release it later.
        RewardManager.UIRewards[(RewardSlot - 1)].TrailFx = Fx;
    }


    /// <summary>
    /// Destroys the trail fx
    /// </summary>
    public void DestroyTrailFx(int RewardSlot)
    {
        // The slot is 1-based, as in InstantiateTrailFx.
        GameObject Fx = RewardManager.UIRewards[(RewardSlot - 1)].TrailFx;
        if (Fx)
        {
            PoolManager.Get.Release(Fx);
        }
    }

    /// <summary>
    /// Just a security if for any reason we fail to destroy one trail
    /// </summary>
    public void DestroyAllTrail()
    {
        foreach (UIReward reward in RewardManager.UIRewards)
        {
            if (reward.TrailFx)
            {
                PoolManager.Get.Release(reward.TrailFx);
            }
        }
    }

    /// <summary>
    /// Allows the txt to appear with sound
    /// </summary>
    public void PlayP3()
    {
        Sound.Get.Play(SoundNames.UI_OPENCHESTP3);
    }

    /// <summary>
    /// Looks for the corresponding Fx
    /// </summary>
    private RewardFxPrefab GetFx(RewardType type, RewardRarity rarity)
    {
        // The order of Fxs is fixed: 0 common weapon, 1 rare weapon, 2 epic weapon and skin, 3
        // medals, 4 gems, 5 legendary weapon. Any other type returns null.
        switch (type)
        {
            case RewardType.Medals:
            {
                return Fxs[3];
            }

            case RewardType.Skin:
            {
                return Fxs[2];
            }

            case RewardType.Gems:
            {
                return Fxs[4];
            }

            case RewardType.Weapon:
            {
                switch (rarity)
                {
                    case RewardRarity.Common:
                    {
                        return Fxs[0];
                    }


                    case RewardRarity.Rare:
                    {
                        return Fxs[1];
                    }

                    case RewardRarity.Epic:
                    {
                        return Fxs[2];
                    }

                    case RewardRarity.Legendary:
                    {
                        return Fxs[5];
                    }

                    default:
                    {
                        return Fxs[0];
                    }

                }
            }
        }
        return null;


    }



}
