using UnityEngine;
using TMPro;

public class RainbowText : MonoBehaviour
{
    public TextMeshProUGUI text;
    public float speed = 2f; // tốc độ đổi màu

    void Update()
    {
        // Hue (0–1) thay đổi theo thời gian
        Color rainbowColor = Color.HSVToRGB(Time.time * speed % 1f, 1f, 1f);
        text.color = rainbowColor;
    }
}
