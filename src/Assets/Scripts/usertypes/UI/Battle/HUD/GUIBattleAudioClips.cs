/*
 * Groups six audio clips for battle events so they can be assigned together in the Unity
 * inspector: leader killed or wounded, pursuit, a side routed, a side winning and a side losing.
 */
using UnityEngine;
using System;

[Serializable]
public class GUIBattleAudioClips
{
    [SerializeField]
    public AudioClip leaderKilledClip    = null;
    [SerializeField]
    public AudioClip leaderWoundedClip   = null;
    [SerializeField]
    public AudioClip pursuitClip         = null;
    [SerializeField]
    public AudioClip sideRoutedClip      = null;
    [SerializeField]
    public AudioClip sideWinsClip        = null;
    [SerializeField]
    public AudioClip sideLoosesClip      = null;
}
