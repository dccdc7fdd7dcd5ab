/*
 * ScriptableObject asset, created from the Audio/Radio Playlist menu, that only stores a radio's
 * tracks and a shuffle flag.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "RadioPlaylist", menuName = "Audio/Radio Playlist")]
public class RadioPlaylist : ScriptableObject
{
    [Tooltip("Songs this radio can play.")]
    public List<AudioClip> tracks = new();

    [Tooltip("Shuffle order each cycle without immediate repeats until all tracks played.")]
    public bool shuffle = true;
}
