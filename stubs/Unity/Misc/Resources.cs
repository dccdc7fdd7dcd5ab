// Stand-in for the Unity engine's Resources: the objects loaded now, assets as well as scene objects and prefabs.
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        public static T[] FindObjectsOfTypeAll<T>() where T : Object =>
            Engine.assets.OfType<T>().Concat(Engine.gameObjects.SelectMany(g => g.components.OfType<T>().Prepend(g as T)))
                .Where(o => o != null).Distinct().ToArray();
    }
}
