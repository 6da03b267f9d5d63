/*
 * Mirrors a current/max health pair onto a UI slider.
 */
using UnityEngine;
using UnityEngine.UI;

public class HealthBar : MonoBehaviour
{
    [SerializeField] private Slider slider;

    public void UpdateHealth(int current, int max)
    {
        // The maximum is set first so the slider does not clamp the new value to the old maximum.
        slider.maxValue = max;
        slider.value = current;
    }
}
