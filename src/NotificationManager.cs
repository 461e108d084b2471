/*
 * Shows a short on-screen message that fades in, stays for three seconds and fades out. Awake
 * builds a screen-space overlay canvas and a bottom-centred text when none is assigned, and gives
 * the text a CanvasGroup whose alpha drives visibility. ShowNotification swaps the text and
 * restarts the fade sequence, so a newer message replaces the timing of an older one. Awake must
 * run before ShowNotification, since it supplies the text and the group that the fades use.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class NotificationManager : MonoBehaviour
{
    public Canvas canvas;
    public TextMeshProUGUI notificationText;
    /// <summary>
    /// Its alpha is the only thing the fades change; the text itself stays active throughout.
    /// </summary>
    private CanvasGroup notificationCanvasGroup;
    /// <summary>
    /// Held so that a new message can stop the show-and-hide sequence that is still running.
    /// </summary>
    private Coroutine hideCoroutine;

    void Awake()
    {
        if (canvas == null)
        {
            GameObject canvasObj = new GameObject("NotificationCanvas");
            canvas = canvasObj.AddComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            CanvasScaler canvasScaler = canvasObj.AddComponent<CanvasScaler>();
            canvasScaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            // With scale-with-screen-size, the offsets and sizes below are in 1920x1080 reference
            // units and scale with the real resolution.
            canvasScaler.referenceResolution = new Vector2(1920f, 1080f);

            canvasObj.AddComponent<GraphicRaycaster>();
            // The canvas is its own root object, so DontDestroyOnLoad keeps it across scene loads
            // independently of the manager's object.
            DontDestroyOnLoad(canvasObj);
        }

        if (notificationText == null)
        {
            GameObject textObj = new GameObject("NotificationText");
            textObj.transform.SetParent(canvas.transform, false);
            notificationText = textObj.AddComponent<TextMeshProUGUI>();
            notificationText.fontSize = 25;
            notificationText.fontStyle = FontStyles.Bold;
            notificationText.outlineColor = Color.black;
            notificationText.outlineWidth = 2f;
            notificationText.alignment = TextAlignmentOptions.Center;
            notificationText.color = Color.white;
            notificationText.text = "";

            RectTransform rt = notificationText.GetComponent<RectTransform>();
            // Anchor and pivot both sit at bottom centre, so the 600x100 box starts 50 reference
            // units above the bottom edge of the screen.
            rt.anchorMin = new Vector2(0.5f, 0f);
            rt.anchorMax = new Vector2(0.5f, 0f);
            rt.pivot = new Vector2(0.5f, 0f);
            rt.anchoredPosition = new Vector2(0f, 50f);
            rt.sizeDelta = new Vector2(600f, 100f);
        }

        notificationCanvasGroup = notificationText.GetComponent<CanvasGroup>();
        if (notificationCanvasGroup == null)
        {
            notificationCanvasGroup = notificationText.gameObject.AddComponent<CanvasGroup>();
            // The message stays hidden until the first fade-in; a CanvasGroup that already existed
            // keeps its current alpha.
            notificationCanvasGroup.alpha = 0f;
        }
    }

    public void ShowNotification(string message)
    {
        if (notificationText != null)
        {
            // Stopping the old sequence keeps its pending fade-out from hiding the new text early;
            // the new fade-in starts from whatever alpha is current.
            if (hideCoroutine != null)
                StopCoroutine(hideCoroutine);

            notificationText.text = message;
            hideCoroutine = StartCoroutine(ShowAndHideNotification());
        }
    }

    private IEnumerator ShowAndHideNotification()
    {
        yield return FadeIn(notificationCanvasGroup, 0.1f);
        yield return new WaitForSeconds(3f);
        yield return FadeOut(notificationCanvasGroup, 0.3f);
    }

    private IEnumerator FadeIn(CanvasGroup group, float duration)
    {
        float elapsed = 0f;
        float start = group.alpha;
        // Alpha follows elapsed/duration, so 0.1 s at 60 fps is about six frames; the loop can
        // exit below 1, so the final assignment sets the exact value.
        while (elapsed < duration)
        {
            group.alpha = Mathf.Lerp(start, 1f, elapsed / duration);
            elapsed += Time.deltaTime;
            yield return null;
        }
        group.alpha = 1f;
    }

    private IEnumerator FadeOut(CanvasGroup group, float duration)
    {
        float elapsed = 0f;
        float start = group.alpha;
        while (elapsed < duration)
        {
            group.alpha = Mathf.Lerp(start, 0f, elapsed / duration);
            elapsed += Time.deltaTime;
            yield return null;
        }
        group.alpha = 0f;
    }
}
