/*
 * Drives a launcher update screen. On start, an endless coroutine animates a status label. Outside
 * callers push download progress into UpdatePercentageText. On failure they call
 * ErrorDownloadingUpdate, which stops the animation and shows an error message and a close button.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using UnityEngine.UI;
using System.IO.Compression;
using System.Runtime.Remoting;


public class LauncherUpdateUI : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI _statusText;
    [SerializeField]
    private TextMeshProUGUI _percentText;
    [SerializeField]
    private TextMeshProUGUI _errorText;
    [SerializeField]
    private GameObject _closeBtn;
    [SerializeField]
    private Image _progressBar;
    

    private float updateInterval = 0.5f;
    /// <summary>
    /// Starts at -1 so that the first call, even with 0, passes the one-percent threshold.
    /// </summary>
    private int _percentValue = -1;


    // Coroutine to animate "Updating" text
    private IEnumerator Start()
    {
        yield return StartCoroutine(UpdatingTextCoroutine());
    }
    private IEnumerator UpdatingTextCoroutine()
    {
        var builder = new System.Text.StringBuilder("Updating");
        int dotCount = 0;

        while (true)
        {
            // Clear dots and rebuild the "Updating..." string efficiently
            builder.Length = 8; // Length of "Updating"
            // Cutting the builder back to the base word first means each pass rebuilds the dots
            // from none, and dotCount cycles 0 to 3.
            for (int i = 0; i < dotCount; i++)
            {
                builder.Append('.');
            }
            _statusText.text = builder.ToString();

            // Update dot count cyclically
            dotCount = (dotCount + 1) % 4;

            // Wait for 0.5 seconds
            yield return new WaitForSeconds(updateInterval);
        }
    }

    public void UpdatePercentageText(float newValue)
    {
        // Skips any change smaller than one whole percent above the value shown: with 42 shown,
        // 42.7 is ignored, while 43.1 shows 43% and fills the bar to 0.431.
        if (newValue >= _percentValue + 1)
        {
            _percentValue = (int)newValue;
            _progressBar.fillAmount = newValue / 100f;

            //Update the Text also 
            _percentText.text = string.Format("{0}%", _percentValue);
        }


    }

    public void ErrorDownloadingUpdate()
    {
        // Halts the endless dot animation so that it no longer rewrites the status text.
        StopAllCoroutines();
        _statusText.gameObject.SetActive(false);
        _errorText.gameObject.SetActive(true);
        _errorText.text = "Error occured while downloading updates.";

        _closeBtn.SetActive(true);
    }

    public void DestroyUI()
    {
        Destroy(this.gameObject);
    }
}
