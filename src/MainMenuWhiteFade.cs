/*
 * Tints a renderer's material over time. Each coroutine blends from one colour to another across
 * Duration seconds, measured from Time.timeSinceLevelLoad, then sets the final colour exactly. The
 * Start methods never stop a fade already running, so two fades started together both write the
 * colour every frame.
 */
using UnityEngine;
using System.Collections;

public class MainMenuWhiteFade : MonoBehaviour
{
    public Renderer WhitePlane;

    public Color ColorStart = Color.blue;
    public Color ColorEnd = Color.green;
    public Color ColorChestEnd = Color.green;
    public float Duration = 1.0f;

    public void StartFadeIn()
    {
        StartCoroutine(FadeIn());
    }

    public void StartFadeOut()
    {
        StartCoroutine(FadeOut());
    }

    public void StartFadeInChest()
    {
        StartCoroutine(FadeInChest());
    }

    public void StartFadeOutChest()
    {
        StartCoroutine(FadeOutChest());
    }

    public void SetToStartColor()
    {
        // Renderer.material gives this renderer its own material instance, so other objects that
        // share the material keep their colour.
        WhitePlane.material.color = ColorStart;
    }

    public void SetToEndColor()
    {
        WhitePlane.material.color = ColorEnd;
    }

    IEnumerator FadeIn()
    {
        // If Duration is zero the loop never runs and the end colour is set at once.
        float startTime = Time.timeSinceLevelLoad;

        // Fade image
        while (Time.timeSinceLevelLoad - startTime < Duration)
        {
            // Example: with Duration 2, after 0.5 s the colour is a quarter of the way from
            // ColorStart to ColorEnd.
            var lerp = (Time.timeSinceLevelLoad - startTime) / Duration;
            WhitePlane.material.color = Color.Lerp(ColorStart, ColorEnd, lerp);
            yield return null;
        }

        // Set to max
        WhitePlane.material.color = ColorEnd;
    }

    IEnumerator FadeOut()
    {
        float startTime = Time.timeSinceLevelLoad;

        // Fade image
        while (Time.timeSinceLevelLoad - startTime < Duration)
        {
            var lerp = (Time.timeSinceLevelLoad - startTime)/Duration;
            // The reverse fade blends from ColorEnd back to ColorStart.
            WhitePlane.material.color = Color.Lerp(ColorEnd, ColorStart, lerp);
            yield return null;
        }

        // Set to max
        WhitePlane.material.color = ColorStart;
    }

    IEnumerator FadeInChest()
    {
        float startTime = Time.timeSinceLevelLoad;

        // Fade image
        while (Time.timeSinceLevelLoad - startTime < Duration)
        {
            var lerp = (Time.timeSinceLevelLoad - startTime) / Duration;
            // The chest fades use ColorChestEnd in place of ColorEnd.
            WhitePlane.material.color = Color.Lerp(ColorStart, ColorChestEnd, lerp);
            yield return null;
        }

        // Set to max
        WhitePlane.material.color = ColorChestEnd;
    }

    IEnumerator FadeOutChest()
    {
        float startTime = Time.timeSinceLevelLoad;

        // Fade image
        while (Time.timeSinceLevelLoad - startTime < Duration)
        {
            var lerp = (Time.timeSinceLevelLoad - startTime) / Duration;
            WhitePlane.material.color = Color.Lerp(ColorChestEnd, ColorStart, lerp);
            yield return null;
        }

        // Set to max
        WhitePlane.material.color = ColorStart;
    }
}
