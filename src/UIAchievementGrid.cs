/*
 * Lists one UIAchievementSlot per achievement, reusing existing children and taking new ones from
 * PoolManager. When enabled it registers as the manager's Grid, so UpdateAcv can refresh it. Every
 * child is hidden first, and Refresh then shows only as many as there are entries.
 */
using UnityEngine;

public class UIAchievementGrid : MonoBehaviour
{
    public GameObject PrefabSlot;

    private void OnEnable()
    {
        if (AchievementManager.Get)
        {
            AchievementManager.Get.Grid = this;
        }

        Clear();
        Refresh();
    }

    public void Refresh()
    {
        int currentNumberChild = transform.childCount;

        // Reads AcvDatas directly, so the achievement list must have been received.
        for (int i = 0; i < AchievementManager.Get.AcvDatas.Count; ++i)
        {
            GameObject go;

            // Object already exist, just update the values
            if (i < currentNumberChild)
            {
                go = transform.GetChild(i).gameObject;
                go.SetActive(true);
            }
            else
            {
                // Pooled slots are reparented and reset in scale and position so the layout places
                // them.
                go = PoolManager.Get.GetObject(PrefabSlot);

                go.transform.SetParent(transform);
                go.transform.localScale = Vector3.one;
                go.transform.localPosition = Vector3.zero;
            }

            UIAchievementSlot slot = go.GetComponent<UIAchievementSlot>();
            if (slot)
            {
                slot.Init(AchievementManager.Get.AcvDatas[i]);
            }
        }
    }

    private void Clear()
    {
        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(false);
        }
    }
}
