// Plain stand-in for Unity's UI package (UnityEngine.UI), its events and its ads service
// (UnityEngine.Advertisements), which no registry serves. The components only hold their values
// (there is no renderer); a tap is Button.onClick.Invoke(); the ads service is not rebuilt.
using System;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        event UnityAction calls;
        public void AddListener(UnityAction call) => calls += call;
        public void Invoke() => calls?.Invoke();
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
    }

    public class Image : Component
    {
        public Sprite sprite;
        public Color color = new Color(1f, 1f, 1f);
    }

    public class Button : Component
    {
        public bool interactable = true;
        public Events.UnityEvent onClick = new Events.UnityEvent();
    }
}

namespace UnityEngine.Advertisements
{
    /// <summary>
    /// Plain stand-in for Unity's ads service, which is not rebuilt: it only says that an ad was
    /// shown.
    /// </summary>
    public static class Advertisement
    {
        public static void Show() => Console.WriteLine("[ad] an ad is shown");
    }
}
