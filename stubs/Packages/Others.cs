// Stand-ins for three small asset-store packages: ToJ's mask, CameraTransitions (the transition
// only swaps which camera's object is active) and d4160's mail helper (opens a mailto: URL).
using System;
using UnityEngine;

namespace ToJ
{
    public class Mask : Behaviour
    {
        public bool isMaskingEnabled;
    }
}

namespace CameraTransitions
{
    public class CameraTransitionsAssistant : MonoBehaviour
    {
        public Camera cameraA, cameraB;

        public void ExecuteTransition()
        {
            cameraA.gameObject.SetActive(false);
            cameraB.gameObject.SetActive(true);
        }
    }
}

namespace d4160
{
    public static class SendMailCrossPlatform
    {
        public static void SendEmail(string to, string subject, string body) =>
            Application.OpenURL("mailto:" + to + "?subject=" + Uri.EscapeDataString(subject) + "&body=" + Uri.EscapeDataString(body));
    }
}
