/*
 * Shows a floating message that drifts upward each frame at _speed and destroys itself two seconds
 * after Show.
 */
using TMPro;
using UnityEngine;

public class PopUpText : MonoBehaviour
{
    [SerializeField] private float _speed;
    [SerializeField] private TextMeshProUGUI _messageText;

    public void Show(string message, float yPos)
    {
        _messageText.text = message;
        transform.localPosition = new Vector3(0f, yPos);
        Destroy(gameObject, 2f);
    }

    private void Update()
    {
        transform.position += Vector3.up * Time.deltaTime * _speed;
    }
}
