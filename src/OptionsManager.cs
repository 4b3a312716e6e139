/*
 * Sets the music and SFX sliders to the audio manager's current volumes at start, hides the
 * options panel, and flips its visibility whenever Escape is pressed.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SceneManagement;

public class OptionsManager : MonoBehaviour
{
    [SerializeField]
    private Slider _musicSlider;
    [SerializeField]
    private Slider _sfxSlider;

    public GameObject OptionsPanel;

    // Start is called before the first frame update
    void Start()
    {
        _musicSlider.value = AudioManager.Instance.MusicVolume;
        _sfxSlider.value = AudioManager.Instance.SFXVolume;

        OptionsPanel.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            TogglePanel();
        }
    }

    public void TogglePanel()
    {
        // The panel's own active state is the only open/closed state, so Escape and any other
        // caller of this method share it.
        OptionsPanel.SetActive(!OptionsPanel.activeSelf);
    }
}
