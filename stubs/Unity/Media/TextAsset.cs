// Stand-in for the Unity engine's TextAsset: a text file shipped with the game, made by the host from its text.
namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset(string text) => this.text = text;
        public string text { get; }
    }
}
