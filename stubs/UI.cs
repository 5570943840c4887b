// Stand-in for the Unity engine's UI components: just the members that the game's scripts call.
namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Image : Behaviour
    {
        public float fillAmount = 1f;
    }

    /// <summary>The scene wires its click to GameController.gamePlayButtonClick.</summary>
    public class Button : Behaviour { }
}
