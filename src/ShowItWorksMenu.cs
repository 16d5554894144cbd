/*
 * Swaps between two menu objects: each public method activates one of them and hides the other.
 */
using UnityEngine;

public class ShowItWorksMenu : MonoBehaviour
{
    public GameObject howItWorksMenu;
    public GameObject mainMenu;

    public void ShowHowItWorksMenu()
    {
        howItWorksMenu.SetActive(true);
        mainMenu.SetActive(false);
    }
    public void ShowMainMennu()
    {
        howItWorksMenu.SetActive(false);
        mainMenu.SetActive(true);
    }
}
