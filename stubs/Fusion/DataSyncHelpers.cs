// Stand-in for Photon Fusion's DataSyncHelpers add-on: StreamSynchedBehaviour, ByteArrayTools, IRenderTextureProvider.
using Fusion;
using UnityEngine;

namespace Fusion.Addons.DataSyncHelpers
{
    public class StreamSynchedBehaviour : NetworkBehaviour
    {
        // The relay to other peers is not rebuilt: no other peer holds a copy of this object in this process.
        protected void Send(byte[] data) { }

        public virtual void OnDataChunkReceived(byte[] data, PlayerRef source, float time) { }
    }

    public interface IRenderTextureProvider
    {
        RenderTexture RenderTexture { get; }
    }

    public static class ByteArrayTools
    {
        public static byte[] TextureData(Texture2D texture) => texture.EncodeToPNG();

        public static byte[] TextureData(RenderTexture texture)
        {
            var previous = RenderTexture.active;
            RenderTexture.active = texture;
            var copy = new Texture2D(texture.width, texture.height, TextureFormat.RGBA32, false);
            copy.ReadPixels(new Rect(0, 0, texture.width, texture.height), 0, 0);
            copy.Apply();
            RenderTexture.active = previous;
            var data = copy.EncodeToPNG();
            Object.Destroy(copy);
            return data;
        }

        public static void FillTexture(ref Texture2D texture, byte[] data)
        {
            if (texture == null) texture = new Texture2D(2, 2);
            texture.LoadImage(data);
        }
    }
}
