/*
 * Plays the victory comic on UI images: a black fade, then three panels fading in one after
 * another, each caption appearing at once when its panel finishes. PlayVictorySequence activates
 * the object and starts one coroutine, whose flag keeps later calls from starting a second run.
 * With default timings it lasts 0.6 + 3 × 0.8 + 2 × 0.4 + 3 = 6.8 seconds.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class VictoryComicSequenceController : SingletonClass<VictoryComicSequenceController>
{
    [Header("Panels")]
    public Image FadeBlack;
    public Image Panel1;
    public Image Panel2;
    public Image Panel3;

    [Header("Timing")]
    public float FadeToBlackTime = 0.6f;
    public float PanelFadeTime = 0.8f;
    public float DelayBetweenPanels = 0.4f;
    public float FinalHoldTime = 3f;
    
    [Header("Panel Texts")]
    public TMPro.TextMeshProUGUI panel1Text;
    public TMPro.TextMeshProUGUI panel2Text;
    public TMPro.TextMeshProUGUI panel3Text;

    private bool _playing;

    protected override void Awake()
    {
        // Images start hidden; captions are hidden only when the sequence plays.
        base.Awake(); 
        // start invisible
        SetAlpha(FadeBlack, 0f);
        SetAlpha(Panel1, 0f);
        SetAlpha(Panel2, 0f);
        SetAlpha(Panel3, 0f);
    }

    public void PlayVictorySequence()
    {
        if (_playing) return;
        Debug.Log("playing victory sequence");
        // Activated first because Unity cannot start a coroutine on an inactive object.
        gameObject.SetActive(true);
        StartCoroutine(PlayRoutine());
    }

    private IEnumerator PlayRoutine()
    {
        // StartCoroutine runs up to the first yield at once, so the flag is set before
        // PlayVictorySequence returns.
        _playing = true;

        SetAlpha(FadeBlack, 0f);
        SetAlpha(Panel1, 0f);
        SetAlpha(Panel2, 0f);
        SetAlpha(Panel3, 0f);
        
        SetTextAlpha(panel1Text, 0f);
        SetTextAlpha(panel2Text, 0f);
        SetTextAlpha(panel3Text, 0f);

        yield return Fade(FadeBlack, 0f, 1f, FadeToBlackTime);

        yield return Fade(Panel1, 0f, 1f, PanelFadeTime);
        SetTextAlpha(panel1Text, 1f);
        yield return new WaitForSeconds(DelayBetweenPanels);

        yield return Fade(Panel2, 0f, 1f, PanelFadeTime);
        SetTextAlpha(panel2Text, 1f);
        yield return new WaitForSeconds(DelayBetweenPanels);

        yield return Fade(Panel3, 0f, 1f, PanelFadeTime);
        SetTextAlpha(panel3Text, 1f);

        yield return new WaitForSeconds(FinalHoldTime);
    }

    private void SetTextAlpha(TMPro.TextMeshProUGUI text, float alpha)
    {
        if (text == null) return;

        Color c = text.color;
        c.a = alpha;
        text.color = c;
    }

    private IEnumerator Fade(Image image, float from, float to, float duration)
    {
        float timer = 0f;

        // Linear fade: with duration 0.8, a timer of 0.4 gives alpha halfway between from and to;
        // a duration of 0 or less skips the loop.
        while (timer < duration)
        {
            float t = timer / duration;
            SetAlpha(image, Mathf.Lerp(from, to, t));
            timer += Time.deltaTime;
            yield return null;
        }

        // Sets the exact end value, since the last looped frame stops short of it.
        SetAlpha(image, to);
    }

    private void SetAlpha(Image image, float alpha)
    {
        Color c = image.color;
        c.a = alpha;
        image.color = c;
    }
}
