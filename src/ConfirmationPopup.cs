using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Asks the user to confirm or cancel. Either button runs its action, when there is one, and
/// closes the popup.
/// </summary>
public class ConfirmationPopup : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _messageText;
    [SerializeField] private TextMeshProUGUI _noteText;
    [SerializeField] private Button _confirmButton;
    [SerializeField] private Button _cancelButton;

    public void Show(string message, Action onConfirm, Action onCancel)
    {
        Show(message, "", onConfirm, onCancel);
    }

    public void Show(string message1, string message2, Action onConfirm, Action onCancel)
    {
        _messageText.text = message1;
        _noteText.text = message2;
        _confirmButton.onClick.AddListener(() => Close(onConfirm));
        _cancelButton.onClick.AddListener(() => Close(onCancel));
    }

    private void Close(Action action)
    {
        Destroy(gameObject);
        action?.Invoke();
    }
}
