using UnityEngine;

/// <summary>
/// The in-VR keyboard on which the room's code is typed.
/// </summary>
public class WvrKeyboard : MonoBehaviour
{
    public static string text = string.Empty;

    static WvrKeyboard current;

    public GameObject errorMessage;

    void Start()
    {
        current = this;
    }

    public static void ShowErrorMessage()
    {
        current.errorMessage.SetActive(true);
    }
}
