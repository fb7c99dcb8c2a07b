/*
 * Serializable arrow settings that Unity shows in the Inspector within the given ranges. Arrow
 * reads material, width, head_size, transitionSize and precision when it builds the mesh.
 */
using UnityEngine;

[System.Serializable]
public class ArrowModel
{
    public Material material = null;

    /// <summary>
    /// Arrow offsets each edge by this amount from the centre line, so the ribbon is twice this
    /// wide.
    /// </summary>
    [Tooltip( "the width of arrow for generated mesh" )]
    [Range( 0.01f, 10f )] 
    public float width = 0.5f;
    
    [Range( 0.01f, 10f )] 
    [Tooltip( "the size of the head, along axis ( head of the arrow is the upper part of the texture" )]
    public float head_size = 1f;

    [Range( 0f, 1f )] 
    [Tooltip( "the size of the smoothing transition along axis at each node" )]
    public float transitionSize = 0.3f;

    [Range( 0f, 1f )] 
    [Tooltip( "the precision for generating the mesh, too much at extra performance cost" )]
    public float precision = 0.1f;

    [Tooltip( "height of the arrow above ground" )]
    public float height = 1f;

    [Tooltip( "profile of height of the arrow above ground" )]
    public AnimationCurve heightProfile = new AnimationCurve( new Keyframe( 0f, 0f ) );

    public Color color = Color.white;
}
