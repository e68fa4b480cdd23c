/*
 * Health bar whose width scales with max HP and which shows a lagging damage fill. SetHP sets the
 * life fill at once, and Update drains the damage fill toward it at DamageUpdateSpeed per second.
 */
using UnityEngine;
using UnityEngine.UI;

public class LifeBar : MonoBehaviour
{
    private static float MIN_SIZE = 60;
    private static float MAX_SIZE = 320;
    private static float BASE_HP = 100;
    private static float CAP_HP = 1000;

    public Image Life;
    public Image Damage;
    public Text HP;
    public float DamageUpdateSpeed = 0.4f;
    

    private void OnEnable()
    {
        Damage.fillAmount = 1;
        Life.fillAmount = 1;
    }

    private void Update()
    {
        if (Damage.fillAmount > Life.fillAmount)
        {
            Damage.fillAmount -= Time.deltaTime * DamageUpdateSpeed;
        }

        // Healing raises the life fill above the damage fill, so the damage fill snaps up instead
        // of lagging.
        if (Damage.fillAmount < Life.fillAmount)
        {
            Damage.fillAmount = Life.fillAmount;
        }
    }

    public void SetHP(float hp, float maxHp)
    {
        RectTransform rt = GetComponent<RectTransform>();
        rt.sizeDelta = new Vector2(Width(maxHp), rt.sizeDelta.y);
        if (hp < 0)
        {
            hp = 0f;
        }

        float progression = hp / maxHp;
        if (HP != null)
        {
            HP.text = Mathf.Ceil(hp) + "/" + Mathf.Ceil(maxHp);
        }
        Life.fillAmount = progression;
        // At zero HP the damage fill empties at once instead of draining.
        if (progression == 0f)
        {
            Damage.fillAmount = Life.fillAmount;
        }
    }

    private float Width(float hp)
    {
        // Width follows the line through (BASE_HP, MIN_SIZE) and (CAP_HP, MAX_SIZE), with a slope
        // of 260/900 ≈ 0.289: 100 HP gives 60, 1000 gives 320, and values outside that range are
        // not clamped.
        float a = (MAX_SIZE - MIN_SIZE) / (CAP_HP - BASE_HP);
        float b = MIN_SIZE - (BASE_HP * a);
        return a * hp + b;
    }
}
