/// <summary>
/// Names the sound cues that can be requested, grouped by comment into camera, general, journal,
/// selection, tutorial voiceover and bird sounds. Values are implicit positions, so inserting a
/// member anywhere but the end renumbers every member after it.
/// </summary>
public enum AudioCueType
{
    /// <summary>
    /// None is 0, the value any unassigned field of this type holds.
    /// </summary>
    None,
    //Vibe Cam
    Cam_TakePhoto,
    Cam_Focus,
    Cam_ZoomIn,
    Cam_ZoomOut,
    Cam_Zoom_Loopable,
    Cam_Lens_Equip,
    //Vibe General
    Pickup,
    Drop,
    Collect_Bottlecaps,
    Collect_Bottlecaps_Begin,
    Collect_Bottlecaps_End,
    //Journal
    Journal_Open,
    Journal_Close,
    Journal_FlipPage,
    //Select
    Generic_Select_1,
    Generic_Select_2,
    //Tutorial Voiceover
    Tutorial_1,
    Tutorial_2,
    Tutorial_3,
    Tutorial_4,
    Tutorial_5,
    Tutorial_6,
    Tutorial_7,
    Tutorial_8,
    Tutorial_9,
    Tutorial_10,
    Tutorial_11,
    Tutorial_12,
    Tutorial_13,
    Tutorial_14,
    Tutorial_15,
    Tutorial_16,
    Tutorial_17,
    Tutorial_18,
    Tutorial_19,
    Tutorial_20,
    Tutorial_21,
    Tutorial_22,
    Tutorial_23,
    //Bird Sounds
    Bird_GrayFlycatcher_Intro,
    Bird_GrayFlycatcher_Near,
    Bird_GrayFlycatcher_Far,
    Bird_Mallard_Far,
    Bird_Mallard_Near,
    Bird_Mallard_Intro,
    Bird_Falcon_Far,
    Bird_Falcon_Near,
    Bird_Falcon_Intro,
}
