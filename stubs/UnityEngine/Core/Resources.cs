// Stand-in for the Unity engine (UnityEngine.Resources): loads <Host.AssetsPath>/Resources/<path>.json through AssetLoader.
using System;

namespace UnityEngine
{
    public static class Resources
    {
        public static Object Load(string path) { return AssetLoader.LoadResource(path, typeof(Object)); }

        public static Object Load(string path, Type systemTypeInstance) { return AssetLoader.LoadResource(path, systemTypeInstance); }

        public static T Load<T>(string path) where T : Object { return (T)AssetLoader.LoadResource(path, typeof(T)); }
    }
}
