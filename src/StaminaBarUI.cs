/*
 * Mirrors the shared stamina system onto a slider. The slider shows stamina divided by its
 * maximum, and the fill colour moves between a low and a normal colour through an animation curve.
 */
using UnityEngine;
using UnityEngine.UI;

public class StaminaBarUI : MonoBehaviour
{
    [SerializeField]
    private Slider _staminaSlider;

    [SerializeField]
    private Image _sliderFill;

    [SerializeField]
    private Color _staminaColor;

    [SerializeField]
    private Color _lowStaminaColor;

    private float _maxStamina;
    private float _currentStamina;

    [SerializeField]
    private AnimationCurve _staminaCurve;

    // Update is called once per frame
    void Update()
    {
        float stamina = StaminaSystem.Instance.CommonStamina;
        float maxStamina = StaminaSystem.Instance.MaxCommonStamina;
    
        // Skips UI updates when neither stamina nor its maximum changed.
        if (Mathf.Approximately(stamina, _currentStamina) && Mathf.Approximately(maxStamina, _maxStamina))
        {
            return;
        }

        _currentStamina = stamina;
        _maxStamina = maxStamina;
        _staminaSlider.value = _currentStamina / _maxStamina;
        // For 25 of 100 stamina the slider shows 0.25, and the curve's value at 0.25 picks the
        // colour: 0 gives the low colour and 1 the normal one.
        _sliderFill.color = Color.Lerp(_lowStaminaColor, _staminaColor, _staminaCurve.Evaluate(_currentStamina / _maxStamina));

    }
}
